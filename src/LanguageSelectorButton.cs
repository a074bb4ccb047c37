/*
 * One entry in the language picker. A click sets the localization's current language and has the
 * owning window update its check marks. LanguageWindow.SetButtonList assigns languageWindow.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LanguageSelectorButton : MonoBehaviour
{
    [HideInInspector] public LanguageWindow languageWindow;
    public SystemLanguage language;
    public GameObject checkMark;

    public void OnButtonClicked()
    {
        ELRENOR.ScriptableObjectSingleton<ELRENOR.Localization>.Instance.CurrentLanguage = language;
        languageWindow.SelectCurrentLanguage(language);
    }
}
