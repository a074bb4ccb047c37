/*
 * A button that shows the current language and opens the language picker. Its label is refreshed
 * on the localization loaded and changed events. A press saves the current language and opens
 * LanguageWindow with the supported languages. When that window closes, languageChanged is raised
 * with the old and new codes, but only if the language differs. Get2LetterISOCodeFromLanguage
 * turns a SystemLanguage into a lowercase two-letter code.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;

public class LanguageButton : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI languageText;

    private Button myButton;
    /// <summary>
    /// The language saved at the moment of the press, compared after the picker closes.
    /// </summary>
    private SystemLanguage _lastLanguage;

    void Awake()
    {
        using (GameEventSystem.Context(this))
        {
            var gameEventSystem = GameEventSystem.Events;
            gameEventSystem.localizationLoaded.AddListener(UpdateText);
            gameEventSystem.localizationChanged.AddListener(UpdateText);
        }

        // Needs a Button on the same GameObject.
        myButton = GetComponent<Button>();
        myButton.onClick.AddListener(OnButtonPressed);

        // Sets the label at once instead of waiting for the first localization event.
        UpdateText();
    }

    private void OnDestroy()
    {
        // Drops the listeners added in Awake so the events stop calling a destroyed component.
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    void UpdateText()
    {
        // The label is the localized text for this key, so it already reads in the current
        // language.
        languageText.text = Localization.Localize("GUI_Global_CurrentLanguage");
    }

    void OnButtonPressed()
    {
        _lastLanguage = ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage;
        // PopWindow returns the opened window so it can be filled with languages and watched for
        // closing.
        var popup = PopupManager.PopWindow<LanguageWindow>(PopupManager.popupList.languageWindow);
        popup.InitWithLanguages(ScriptableObjectSingleton<Localization>.Instance.supportedLanguages,
            ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage);
        // The window's closed event starts the comparison in PopupOnOnWindowClosed.
        popup.OnWindowClosed += PopupOnOnWindowClosed;
    }

    private void PopupOnOnWindowClosed()
    {
        // Closing the picker without picking a different language raises nothing.
        if (_lastLanguage != ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage)
        {
            GameEventSystem.Events.languageChanged.Invoke(new LanguageChangedData(
                Get2LetterISOCodeFromLanguage(_lastLanguage),
                Get2LetterISOCodeFromLanguage(ScriptableObjectSingleton<Localization>.Instance.CurrentLanguage)));
        }
    }

    /// <summary>
    /// Languages with no case, and Unknown, keep the "EN" default. The table is uppercase and
    /// lowered on return, so German gives "de".
    /// </summary>
    public static string Get2LetterISOCodeFromLanguage(SystemLanguage language)
    {
        string code = "EN";
        switch (language)
        {
            case SystemLanguage.Afrikaans:
                code = "AF";
                break;
            case SystemLanguage.Arabic:
                code = "AR";
                break;
            case SystemLanguage.Basque:
                code = "EU";
                break;
            case SystemLanguage.Belarusian:
                code = "BY";
                break;
            case SystemLanguage.Bulgarian:
                code = "BG";
                break;
            case SystemLanguage.Catalan:
                code = "CA";
                break;
            case SystemLanguage.Chinese:
                code = "ZH";
                break;
            case SystemLanguage.Czech:
                code = "CS";
                break;
            case SystemLanguage.Danish:
                code = "DA";
                break;
            case SystemLanguage.Dutch:
                code = "NL";
                break;
            case SystemLanguage.English:
                code = "EN";
                break;
            case SystemLanguage.Estonian:
                code = "ET";
                break;
            case SystemLanguage.Faroese:
                code = "FO";
                break;
            case SystemLanguage.Finnish:
                code = "FI";
                break;
            case SystemLanguage.French:
                code = "FR";
                break;
            case SystemLanguage.German:
                code = "DE";
                break;
            case SystemLanguage.Greek:
                code = "EL";
                break;
            case SystemLanguage.Hebrew:
                code = "IW";
                break;
            case SystemLanguage.Hungarian:
                code = "HU";
                break;
            case SystemLanguage.Icelandic:
                code = "IS";
                break;
            case SystemLanguage.Indonesian:
                code = "IN";
                break;
            case SystemLanguage.Italian:
                code = "IT";
                break;
            case SystemLanguage.Japanese:
                code = "JA";
                break;
            case SystemLanguage.Korean:
                code = "KO";
                break;
            case SystemLanguage.Latvian:
                code = "LV";
                break;
            case SystemLanguage.Lithuanian:
                code = "LT";
                break;
            case SystemLanguage.Norwegian:
                code = "NO";
                break;
            case SystemLanguage.Polish:
                code = "PL";
                break;
            case SystemLanguage.Portuguese:
                code = "PT";
                break;
            case SystemLanguage.Romanian:
                code = "RO";
                break;
            case SystemLanguage.Russian:
                code = "RU";
                break;
            case SystemLanguage.SerboCroatian:
                code = "SH";
                break;
            case SystemLanguage.Slovak:
                code = "SK";
                break;
            case SystemLanguage.Slovenian:
                code = "SL";
                break;
            case SystemLanguage.Spanish:
                code = "ES";
                break;
            case SystemLanguage.Swedish:
                code = "SV";
                break;
            case SystemLanguage.Thai:
                code = "TH";
                break;
            case SystemLanguage.Turkish:
                code = "TR";
                break;
            case SystemLanguage.Ukrainian:
                code = "UK";
                break;
            case SystemLanguage.Unknown:
                code = "EN";
                break;
            case SystemLanguage.Vietnamese:
                code = "VI";
                break;
        }

        return code.ToLower();
    }
}
