/*
 * A language picker popup. It hides every button, then shows only those whose language is
 * supported and links them to this window, and marks the current language. Marking shows the check
 * mark on matching buttons and hides it on the others.
 */
using ELRENOR;
using UnityEngine;

public class LanguageWindow : PopupBaseWindow
{
    [SerializeField] private LanguageSelectorButton[] languageButtons;

    public void InitWithLanguages(SystemLanguage[] supportedLanguages, SystemLanguage currentLanguage)
    {
        foreach (LanguageSelectorButton languageButton in languageButtons)
        {
            languageButton.gameObject.SetActive(false);
        }

        SetButtonList(supportedLanguages);
        SelectCurrentLanguage(currentLanguage);
    }

    /// <summary>
    /// Each supported language turns on every button that has it; a supported language with no
    /// button is skipped.
    /// </summary>
    void SetButtonList(SystemLanguage[] supportedLanguages)
    { 
        foreach (SystemLanguage language in supportedLanguages)
        {
            foreach (LanguageSelectorButton languageButton in languageButtons)
            {
                if (languageButton.language == language)
                {
                    languageButton.gameObject.SetActive(true);
                    languageButton.languageWindow = this;
                }
            }
        }
    }

    public void SelectCurrentLanguage(SystemLanguage currentLanguage)
    {
        for (int i = 0; i < languageButtons.Length; i++)
        {
            if (languageButtons[i].language == currentLanguage)
            {
                languageButtons[i].checkMark.SetActive(true);
                // The saved value is an index into languageButtons, so reordering the array
                // changes what stored values refer to; if two buttons share a language, the later
                // index is saved.
                PlayerPrefs.SetInt("chosenLanguage", i);
            }
            else
            {
                languageButtons[i].checkMark.SetActive(false);
            }
        }
    }
}
