/*
 * Switches the current language to a randomly chosen supported language each time the button is
 * pressed.
 */
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;

public class LocalizationOptions : MonoBehaviour
{
    public void OnButtonPressed()
    {
        var localizationInstance = Localization.Instance;
        localizationInstance.CurrentLanguage = localizationInstance.supportedLanguages.GetElementAtRandomIndex();
    }
}
