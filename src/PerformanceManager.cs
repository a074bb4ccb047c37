/*
 * Chooses a graphics quality level and frame cap, and keeps the level and a probing flag as saved
 * player data. While probing, the cap is held at 1000. A coroutine samples the real frame rate
 * over probeDuration seconds, lowering quality below minFPS and raising it above maxFPS. Once the
 * level settles or swings back, probing turns off and the configured target applies. Quality
 * changes are announced through OnQualitySet, and user settings stop any probe before setting a
 * level. Static cheat functions change anti-aliasing, resolution, frame caps and probe thresholds
 * at run time.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.PostProcessing;
using ELRENOR.Attributes.THUDev.Types;

public class PerformanceManager : PersistentSingleton<PerformanceManager>
{
  
    [SerializeField] private int targetFrameRate = 60;
    [SerializeField] private int handheldFrameRate = 30;
    [SerializeField] private int vSyncCount = 2;
    /// <summary>
    /// Length in real seconds of each frame rate sample.
    /// </summary>
    [SerializeField] private float probeDuration = 10f;


    /// <summary>
    /// Measured rates inside this band keep the current quality. Below minFPS it steps down, above
    /// maxFPS it steps up.
    /// </summary>
    [SerializeField] private int minFPS = 27, maxFPS = 45;
    /// <summary>
    /// After a spawn, probing unpauses only once at least this many customers are active.
    /// </summary>
    [SerializeField] private int minimumCustomerToStartProbing = 3;

    public enum Quality
    {
        Low,
        Medium,
        High,
    }

    /// <summary>
    /// Stored under key Quality as the enum name, defaulting to High. Empty or unparsable text
    /// falls back to the default. Enum.Parse also accepts numeric text, so a stored 1 reads as
    /// Medium.
    /// </summary>
    private class SavedQuality : SavedPlayerData<Quality>
    {
        public SavedQuality() : base("Quality", Quality.High, SaveQuality, LoadQuality)
        {
        }

        private static Quality LoadQuality(string key, Quality defaultvalue)
        {
            string val = PlayerPrefs.GetString(key, "");
            if (string.IsNullOrEmpty(val))
            {
                return defaultvalue;
            }

            try
            {
                return (Quality) System.Enum.Parse(typeof(Quality), val);
            }
            catch
            {
                return defaultvalue;
            }
        }

        private static void SaveQuality(string key, Quality quality)
        {
            PlayerPrefs.SetString(key, quality.ToString());
        }
    }

    [System.Serializable]
    public struct MinFramerateForQuality
    {
        public Quality quality;
        public int minFPS;
    }

    private static readonly SavedQuality currentQuality = new SavedQuality();
    private static readonly SavedBool _isProbing = new SavedBool("QualityProbing", true);

    /// <summary>
    /// Resolution seen by the first SetResolution call. Its aspect ratio is reused for every later
    /// change.
    /// </summary>
    private static Resolution? originalResolution;
    private static float originalRatio;

    public const Quality MaxQuality = Quality.High;

    [SerializeField] private float maxSizeInInchFor720P = 7.8f;

    // quality after user override
    public static Quality CurrentQuality
    {
        // Relies on SavedQuality converting implicitly to Quality.
        get => currentQuality;
        // Saves first and announces only when the singleton exists, so a set before Awake just
        // stores the value.
        set
        {
            currentQuality.Value = value;

            if (PersistentSingleton<PerformanceManager>.Instance)
            {
                PersistentSingleton<PerformanceManager>.Instance.ApplyQuality();
            }
        }
    }

    public static bool IsProbing
    {
        get => _isProbing;
        // The flag is stored before ApplyTargetFrameRate, so SetTargetFrameRate no longer forces
        // 1000 and the configured target takes effect. Turning probing on starts nothing by
        // itself.
        set
        {
            _isProbing.Value = value;
            if (!value)
            {
                if (PersistentSingleton<PerformanceManager>.Instance)
                {
                    PersistentSingleton<PerformanceManager>.Instance.ApplyTargetFrameRate();
                }
            }
        }
    }

    /// <summary>
    /// Records the height used by SetOriginalResolution. It then either prepares a paused probe or,
    /// with probing already done, applies the target rate. Last, it announces the stored quality.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        defaultHeigth = Screen.height;

        QualitySettings.vSyncCount = vSyncCount;

        if (IsProbing)
        {
            SetUpProbing(false);
        }
        else
        {
            ApplyTargetFrameRate();
        }

        ApplyQuality();
    }

    /// <summary>
    /// A customer spawn unpauses probing once enough customers are active, and clearing a level
    /// pauses it again. With startImmediately false, the coroutine starts paused.
    /// </summary>
    private void SetUpProbing(bool startImmediately)
    {
        SetTargetFrameRate(1000);
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.customerSpawned.AddListener(_ => {

                if (CustomerSpawner.Instance.activeCustomers.Count >= minimumCustomerToStartProbing)
                {
                    pauseQualityProbing = false;
                }
            });
            
            events.onClearLevel.AddListener(() =>
            {
                pauseQualityProbing = true;
            });
        }

        pauseQualityProbing = !startImmediately;
        probeCoroutine = StartCoroutine(ProbeQuality());
    }

    /// <summary>
    /// While probing, any lower rate is raised to 1000, so a request for 30 becomes 1000.
    /// vSyncCount is zeroed because Unity ignores targetFrameRate while vertical sync is on.
    /// </summary>
    public static void SetTargetFrameRate(int rate)
    {
        if (IsProbing && rate < 1000)
        {
            rate = 1000;
        }
        
        Application.targetFrameRate = rate;
        QualitySettings.vSyncCount = 0;
    }
    
    private void ApplyTargetFrameRate()
    {
        SetTargetFrameRate(targetFrameRate);
    }


    /// <summary>
    /// Calls are compiled away unless the LOGQUALITY symbol is defined.
    /// </summary>
    [System.Diagnostics.Conditional("LOGQUALITY")]
    public static void LogQuality(string txt)
    {
        CheatMessages.Display(txt, 15f);
    }

    bool pauseQualityProbing = false;

    private Coroutine probeCoroutine;

    /// <summary>
    /// Stops the singleton's running probe, so it can't overwrite a quality chosen afterwards.
    /// </summary>
    private static void StopProbeCoroutine()
    {
        var instance = PersistentSingleton<PerformanceManager>.Instance;
        if (instance && instance.probeCoroutine != null)
        {
            instance.StopCoroutine(instance.probeCoroutine);
            instance.probeCoroutine = null;
        }
    }

    private void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Starts from High. A round paused during its wait is discarded. A result equal to the current
    /// level ends probing. A result equal to the level held before the previous change keeps the
    /// lower of the two. Example with minFPS 27 and maxFPS 45: High at 20 fps moves to Medium. Then
    /// Medium at 50 fps would return to High, the last level, so Medium stays and probing stops.
    /// </summary>
    IEnumerator ProbeQuality()
    {
        Quality? lastQuality = null;
        CurrentQuality = Quality.High;
        while (true)
        {
            if (pauseQualityProbing)
            {
                yield return null;
                continue;
            }

            PerformanceManager.SetTargetFrameRate(1000);

            int initialRenderedFrameCount = Time.renderedFrameCount;
            int initialFrameCount = Time.frameCount;
            float initialTime = Time.realtimeSinceStartup;

            yield return new WaitForSecondsRealtime(probeDuration);

            if (pauseQualityProbing)
            {
                continue;
            }

            float duration = Time.realtimeSinceStartup - initialTime;

            float renderedFrameCountPerSecond = (Time.renderedFrameCount - initialRenderedFrameCount) / duration;
            // Truncated, so 269 frames over 10 s gives 26, below a minFPS of 27.
            int frameRatePerSecond = (int) ((Time.frameCount - initialFrameCount) / duration);
            Quality nextQuality = CurrentQuality;

            if (frameRatePerSecond < minFPS)
            {
                if (nextQuality > 0)
                {
                    nextQuality --;
                }
            }
            else if ((frameRatePerSecond > maxFPS))
            {
                if (nextQuality < Quality.High)
                {
                    nextQuality++;
                }
            }

            if (nextQuality == CurrentQuality)
            {
                break;
            }
            if (lastQuality.HasValue && lastQuality.Value == nextQuality)
            {
                CurrentQuality = (Quality)Mathf.Min((int)CurrentQuality, (int)nextQuality);
                IsProbing = false;
                yield break;
            }
            else
            {
                lastQuality = CurrentQuality;
                CurrentQuality = nextQuality;
            }
        }

        IsProbing = false;
    }

    private void ApplyQuality()
    {
        GameEventSystem.Events.OnQualitySet.Invoke(CurrentQuality);
    }

    /// <summary>
    /// Sets full screen at the given height with the first-seen aspect ratio. For example, an
    /// original 1920x1080 asked for 720 gives 1280x720.
    /// </summary>
    public static void SetResolution(int height)
    {
        var current = Screen.currentResolution;

        if (!originalResolution.HasValue)
        {
            originalResolution = current;
        }

        originalRatio = (float) originalResolution.Value.width / (float) originalResolution.Value.height;

        Screen.SetResolution((int) (originalRatio * height), height, true, originalResolution.Value.refreshRate);
    }

    [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(DisplayAAValue))]
    private static void CurrentAntialiasing()
    {
    }

    /// <summary>
    /// Shows the MSAA sample count and whether the main camera's post-processing anti-aliasing is
    /// on.
    /// </summary>
    public static string DisplayAAValue() { return "Antialiasing = x" + QualitySettings.antiAliasing + " / " + ( Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled ? "true" : "false"); }


    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_AntiAliasing_x0()
    {
        // x0 turns off both MSAA and the post-processing pass. The other levels enable the pass
        // alongside MSAA.
        QualitySettings.antiAliasing = 0;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = false;
    }

    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_AntiAliasing_x2()
    {
        QualitySettings.antiAliasing = 2;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }

    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_AntiAliasing_x4()
    {
        QualitySettings.antiAliasing = 4;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }

    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_AntiAliasing_x8()
    {
        QualitySettings.antiAliasing = 8;
        Camera.main.GetComponent<PostProcessingBehaviour>().profile.antialiasing.enabled = true;
    }



    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_720p()
    {
        SetResolution(720);
    }


    [CheatFunction(CheatCategory.Perf, false)]
    public static void Set_1080p()
    {
        SetResolution(1080);
    }


    /// <summary>
    /// Awake overwrites this with the real screen height, so 1080 applies only before Awake.
    /// </summary>
    private static int defaultHeigth = 1080;

    [CheatFunction(CheatCategory.Perf, false)]
    public static void SetOriginalResolution() => SetResolution(defaultHeigth);


    [CheatFunction(CheatCategory.Perf, false)]
    public static void FPS_30()
    {
        SetTargetFrameRate(30);
        // Set after SetTargetFrameRate, which zeroes it, so frames wait for every second vertical
        // blank.
        QualitySettings.vSyncCount = 2;
    }


    [CheatFunction(CheatCategory.Perf, false)]
    public static void FPS_60()
    {
        SetTargetFrameRate(60);
        QualitySettings.vSyncCount = 0;
    }
    
    [CheatFunction(CheatCategory.Perf, false)]
    public static void ToggleFPSCounter()
    {
        if (Singleton<FPSCounter>.Instance)
        {
            Singleton<FPSCounter>.Instance.enabled = !Singleton<FPSCounter>.Instance.enabled;
        }
    }

    public static string ShowQuality() => "Quality = " + PerformanceManager.CurrentQuality + (PerformanceManager.IsProbing ? " (Probing)" : "");

    public static string MinFPS() => "MinFPS : " + (PersistentSingleton<PerformanceManager>.Instance ? PersistentSingleton<PerformanceManager>.Instance.minFPS.ToString() : "?");

    [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(MinFPS))]
    public static void SetMinFPS(int fps)
    {
        if (PersistentSingleton<PerformanceManager>.Instance)
        {
            PersistentSingleton<PerformanceManager>.Instance.minFPS = fps;
        }
    }

    [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(MaxFPS))]
    public static void SetMaxFPS(int fps)
    {
        if (PersistentSingleton<PerformanceManager>.Instance)
        {
            PersistentSingleton<PerformanceManager>.Instance.maxFPS = fps;
        }
    }

    public static string MaxFPS() => "MaxFPS : " + (PersistentSingleton<PerformanceManager>.Instance ? PersistentSingleton<PerformanceManager>.Instance.maxFPS.ToString() : "?");

    [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(ShowQuality))]
    public static void RetryAutoQuality()
    {
        if (PerformanceManager.IsProbing)
        {
            CheatMessages.Display(StringExtensions.InRed("Already probing quality"));
            return;
        }
        PerformanceManager.IsProbing = true;

        if (PersistentSingleton<PerformanceManager>.Instance)
        {
            PersistentSingleton<PerformanceManager>.Instance.SetUpProbing(true);
        }
    }

    public static string Framerate() => "Target Framerate " + Application.targetFrameRate.ToString("0.0").InColor(Color.blue);
        [CheatFunction(CheatCategory.Perf, true, CustomMenuDisplay = nameof(Framerate))]
    private static void TargetFramerate(int rate)
    {
        SetTargetFrameRate(rate);
    }

    
    /// <summary>
    /// for settings toggle
    /// </summary>
    public static void UserSetQuality(bool value)
    {
        // The probe is stopped before the flag clears, so it can't override the user's choice.
        // true selects High, false selects Low.
        StopProbeCoroutine();
        PerformanceManager.IsProbing = false;
        PerformanceManager.CurrentQuality = value ? Quality.High : Quality.Low;
    }

    /// <summary>
    /// for settings steps
    /// </summary>
    public static void UserSetQuality(float value)
    {
        StopProbeCoroutine();
        PerformanceManager.IsProbing = false;
        // The step value is truncated, so 1.7 gives Medium.
        PerformanceManager.CurrentQuality = (Quality) ((int) value);
    }

    
    public static bool IsHD()
    {
        return CurrentQuality == Quality.High;
    }
}
