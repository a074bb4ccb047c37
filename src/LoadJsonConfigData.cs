using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using System.Collections;
using ELRENOR;
using Debug = UnityEngine.Debug;
using UnityEngine.Networking;
using Object = UnityEngine.Object;


/// <summary>
/// Mirrors the JSON file; JsonUtility matches keys to these field names exactly.
/// </summary>
[Serializable]
public class ConfigBuildObject
{
    /// <summary>
    /// Compared with "color" and "sprite" (case-sensitive); any other value leaves the splash
    /// background settings as they were.
    /// </summary>
    public string backgroundType;
    public Color backgroundColor;
    public string backgroundSprite;
    public bool isTapToSkip;
    public List<SplashContainer> splashContainer;

    /// <summary>
    /// Names must match SystemLanguage member names, e.g. "French"; anything else is dropped during
    /// conversion.
    /// </summary>
    public List<string> supportedLanguages;
    public string gameTitle;
    public string copyrightNotice;
    public bool isDisableSDKs;
    public bool isDisableExternalLinks;
    public bool isDisableSteam;
    public bool isCollectorsEdition;
}

/// <summary>
/// One splash entry. A non-empty video path makes it a video splash and the other fields are
/// ignored; otherwise image, duration, zoom and imageMode describe an image splash. Paths are
/// relative to the streaming assets folder.
/// </summary>
[Serializable]
public class SplashContainer
{
    public string video;
    public string image;
    public float duration;
    public float zoom;
    public string imageMode;
}


public class LoadJsonConfigData : ELRENORMono
{
    /// <summary>
    /// Base name only; Awake appends ".json", so the default reads config.json.
    /// </summary>
    [SerializeField] private string _configFile = "config";
    [SerializeField] private SplashscreenManager splashscreenManager;

    /// <summary>
    /// Starts as an empty object so FromJsonOverwrite has a target. It is set to null when no text
    /// is read, and that makes the chain skip the splashes.
    /// </summary>
    private ConfigBuildObject _configBuildObject;
    /// <summary>
    /// Result fields written by the read coroutines and read by their callers right after the
    /// yield.
    /// </summary>
    private string _textData;
    private byte[] _byteData;

    private string rootPath;

    private Sprite _loadedSprite;


    private void Awake()
    {
        rootPath = Application.streamingAssetsPath;
        _configBuildObject = new ConfigBuildObject();
        // Appending in Awake means the serialized value must not already end in ".json".
        _configFile += ".json";
        StartCoroutine(ReadAndFetchSplashScreenManager());
    }

    /// <summary>
    /// Applies the parsed settings; it is reached only after FromJsonOverwrite succeeds.
    /// </summary>
    private void FetchConfig()
    {
        Debug.Log("fecthconfig".InRed());
        if (_configBuildObject != null)
        {
            var languageStrings = _configBuildObject.supportedLanguages.ToArray();

            var supportedLanguage = new List<SystemLanguage>();

            for (int i = 0; i < languageStrings.Length; i++)
            {
                SystemLanguage systemLanguage = ConvertStringToSystemLanguage(languageStrings[i]);
                if (systemLanguage != SystemLanguage.Unknown)
                {
                    supportedLanguage.Add(systemLanguage);
                }
            }

            // Replaces the whole list, so a config naming only unrecognised languages leaves it
            // empty.
            Config.Instance.supportedLanguages = supportedLanguage.ToArray();
            Debug.Log("removing some language");
            ScriptableObjectSingleton<Localization>.Instance.UpdateLanguageSystems(Config.Instance.supportedLanguages);
            Debug.Log("number of languages after removing some " +
                      ScriptableObjectSingleton<Localization>.Instance.supportedLanguages.Length);

            if (!string.IsNullOrEmpty(_configBuildObject.gameTitle))
            {
                // Finds the OS window by its current title, the product name, and renames it; this
                // only happens in Windows standalone builds.
                ChangeNameWindowTitle.ChangeName(Application.productName.ToString(), _configBuildObject.gameTitle);
            }

            if (!string.IsNullOrEmpty(_configBuildObject.copyrightNotice))
            {
                Config.Instance.copyrightNotice = _configBuildObject.copyrightNotice;
            }

            Config.Instance.isDisableExternalLinks = _configBuildObject.isDisableExternalLinks;
            Config.Instance.isDisableSDKs = _configBuildObject.isDisableSDKs;
            Config.Instance.isDisableSteam = _configBuildObject.isDisableSteam;
            Config.Instance.isCollectorsEdition = _configBuildObject.isCollectorsEdition;
            splashscreenManager.isDisableSDKs = Config.Instance.isDisableSDKs;
        }
    }

    /// <summary>
    /// Copies background, tap-to-skip and splash entries into SplashScreenParameters, yielding
    /// while each image loads.
    /// </summary>
    IEnumerator FetchSplashScreenParameters()
    {
        Debug.Log("Enter FetchSplashScreenParameters");
        Debug.Log("splashScreenObject ??  " + _configBuildObject);
        Debug.Log("background type" + _configBuildObject.backgroundType);
        Debug.Log("background sprite " + _configBuildObject.backgroundSprite);
        Debug.Log("background color " + _configBuildObject.backgroundColor);
        Debug.Log("can tap to skip " + _configBuildObject.isTapToSkip);
        Debug.Log("container count " + _configBuildObject.splashContainer.Count);

        if (_configBuildObject.backgroundType.Equals("color"))
        {
            AutoSingleton<SplashScreenParameters>.Instance.backgroundType =
                SplashScreenParameters.eSplashScreenBackgroundType.color;
            AutoSingleton<SplashScreenParameters>.Instance.backgroundColor = _configBuildObject.backgroundColor;
            Debug.Log("Enter FetchSplashScreenParameters background color");
        }
        else if (_configBuildObject.backgroundType.Equals("sprite"))
        {
            AutoSingleton<SplashScreenParameters>.Instance.backgroundType =
                SplashScreenParameters.eSplashScreenBackgroundType.sprite;
            // LoadSpriteFromPath leaves its result in _loadedSprite, which is read on the next
            // line before another load can overwrite it.
            yield return LoadSpriteFromPath(Path.Combine(rootPath, _configBuildObject.backgroundSprite));
            AutoSingleton<SplashScreenParameters>.Instance.backgroundSprite = _loadedSprite;
            Debug.Log("Enter FetchSplashScreenParameters background sprite");
        }

        AutoSingleton<SplashScreenParameters>.Instance.canTapToSkip = _configBuildObject.isTapToSkip;
        Debug.Log("Enter FetchSplashScreenParameters can tap to skip");

        //add splash container
        if (_configBuildObject.splashContainer != null)
        {
            Debug.Log("Enter FetchSplashScreenParameters container");
            // The existing list is cleared rather than added to, so the splashes come only from
            // this config, in file order.
            if (AutoSingleton<SplashScreenParameters>.Instance.splashs != null)
            {
                AutoSingleton<SplashScreenParameters>.Instance.splashs.Clear();
            }
            else
            {
                AutoSingleton<SplashScreenParameters>.Instance.splashs = new List<SplashScreenParameters.Splash>();
                Debug.Log("Enter FetchSplashScreenParameters creating a new splash List");
            }

            foreach (var splashContainer in _configBuildObject.splashContainer)
            {
                Debug.Log("foreach splashContainer");
                SplashScreenParameters.Splash splash = new SplashScreenParameters.Splash();
                // A missing video key turns into an empty string after JSON parsing, not null, so
                // an empty string also counts as no video.
                if (!string.IsNullOrEmpty(splashContainer.video))
                {
                    splash.video = Path.Combine(rootPath, splashContainer.video);
                    Debug.Log("splash video");
                    AutoSingleton<SplashScreenParameters>.Instance.splashs.Add(splash);
                }
                else
                {
                    // Each image is loaded in turn, so the splashes keep their order but load one
                    // at a time.
                    yield return LoadSpriteFromPath(Path.Combine(rootPath, splashContainer.image));
                    splash.sprite = _loadedSprite;
                    splash.duration = splashContainer.duration;
                    splash.zoom = splashContainer.zoom;
                    // Any imageMode other than "fullscreen" or "centered" leaves the Splash's
                    // default mode.
                    if (splashContainer.imageMode.Equals("fullscreen"))
                    {
                        splash.imageMode = SplashScreenParameters.eSplashScreenImageMode.fullscreen;
                    }
                    else if (splashContainer.imageMode.Equals("centered"))
                    {
                        splash.imageMode = SplashScreenParameters.eSplashScreenImageMode.centered;
                    }

                    Debug.Log("adding a splash image to the splashs List");
                    AutoSingleton<SplashScreenParameters>.Instance.splashs.Add(splash);
                }
            }
        }

        Debug.Log("Number of splashes " + AutoSingleton<SplashScreenParameters>.Instance.splashs.Count);
    }

    IEnumerator FetchJsonData()
    {
        // Cleared first so an earlier read can't pass for this one.
        _textData = null;
        yield return LoadTextFromPath(Path.Combine(rootPath, _configFile));
        var jsonText = _textData;
        if (_textData == null)
        {
            // A null object tells ReadAndFetchSplashScreenManager to skip splash setup and
            // display.
            _configBuildObject = null;
            Debug.Log("splash screen object null");
            yield break;
        }

        Debug.Log(jsonText);
        try
        {
            // Only keys present in the JSON are written; the rest keep the fresh object's
            // defaults, e.g. a file with only "gameTitle" leaves every flag false.
            JsonUtility.FromJsonOverwrite(jsonText, _configBuildObject);
        }
        catch (Exception e)
        {
            Debug.LogError("json error" + e);
            // The error is logged and then rethrown, so FetchConfig is never reached.
            throw;
        }

        FetchConfig();
    }


    IEnumerator LoadTextFromPath(string path)
    {
        yield return ReadTextCoroutine(path);
        if (_textData == null)
        {
            Debug.Log("Text data not load from path " + path);
            yield break;
        }
    }


    IEnumerator LoadSpriteFromPath(string path)
    {
        // Both fields are cleared first so an earlier image can't be reused if this read yields
        // nothing.
        _loadedSprite = null;
        _byteData = null;
        yield return ReadByteCoroutine(path);
        if (_byteData == null)
        {
            Debug.Log(
                "Can't load image data... : ");
        }

        // LoadImage replaces the 2x2 starting size with the decoded image's own dimensions.
        var texture = new Texture2D(2, 2);
        texture.LoadImage(_byteData);
        // The rect covers the whole texture, and pivot Vector2.zero places the sprite's origin at
        // its bottom-left corner.
        _loadedSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    IEnumerator ReadTextCoroutine(string path)
    {
        Debug.Log("Enter read text coroutine path : " + path);
        // Paths with a URL scheme go through UnityWebRequest; plain paths are read synchronously
        // from disk.
        if (path.Contains("://"))
        {
            using (UnityWebRequest www = UnityWebRequest.Get(path))
            {
                yield return www.SendWebRequest();
                _textData = www.downloadHandler.text;
                // Surrounding whitespace is trimmed only on the web path.
                _textData = _textData.Trim();
            }
        }
        else
        {
            _textData = File.ReadAllText(path);
        }
    }

    IEnumerator ReadByteCoroutine(string path)
    {
        if (path.Contains("://"))
        {
            using (UnityWebRequest www = UnityWebRequest.Get(path))
            {
                yield return www.SendWebRequest();
                _byteData = www.downloadHandler.data;
            }
        }
        else
        {
            _byteData = File.ReadAllBytes(path);
        }
    }


    /// <summary>
    /// Runs in order: parse and apply the config, fill the splash parameters, then start
    /// displaying. A null config skips the last two steps.
    /// </summary>
    IEnumerator ReadAndFetchSplashScreenManager()
    {
        yield return FetchJsonData();
        if (_configBuildObject != null)
        {
            yield return FetchSplashScreenParameters();
            splashscreenManager.StartDisplayingSplashes();
        }
        else
        {
            Debug.LogError("SplashScreen SKIPED");
        }
    }

    /// <summary>
    /// Matches exact, case-sensitive enum names, e.g. "English" gives SystemLanguage.English but
    /// "english" gives Unknown, which FetchConfig drops.
    /// </summary>
    private SystemLanguage ConvertStringToSystemLanguage(string language)
    {
        foreach (var systemLanguage in Enum.GetValues(typeof(SystemLanguage)))
        {
            if (systemLanguage.ToString().Equals(language))
            {
                return (SystemLanguage) systemLanguage;
            }
        }

        return SystemLanguage.Unknown;
    }
}
