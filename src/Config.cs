/*
 * Holds game-wide settings as a persistent singleton whose fields the JSON loader overwrites at
 * startup, and formats them, including the language list, into one string for logging.
 */
using ELRENOR;
using UnityEngine;

public class Config : PersistentSingleton<Config>
{
    public SystemLanguage[] supportedLanguages;
    public bool isDisableExternalLinks;
    public bool isDisableSDKs;
    public bool isDisableSteam;
    public bool isCollectorsEdition;
    public string copyrightNotice;
    public string gameTitle;

    public override string ToString()
    {
        return string.Format(
            "{0}, SupportedLanguages: {1}, UseExternalLinks: {2}, UseSdKs: {3}, UseSteam: {4}, CopyrightNotice: {5}, GameTitle: {6}",
            base.ToString(), SupportedLanguagesStr(), isDisableExternalLinks, isDisableSDKs, isDisableSteam, copyrightNotice,
            gameTitle);
    }
    
    public SystemLanguage[] getSystemLanguages()
    {
        return supportedLanguages;
    }

    public string SupportedLanguagesStr()
    {
        // Separators go only between entries, e.g. English and French give "English : French"; an
        // empty array gives "".
        string s = "";
        for (int i = 0; i < supportedLanguages.Length; i++)
        {
            if (i > 0 && i < supportedLanguages.Length)
            {
                s += " : ";
            }

            s += supportedLanguages[i];
        }

        return s;
    }
}
