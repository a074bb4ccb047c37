/*
 * Shows a localized tutorial message; for mouse-and-fingers text on a device without touch
 * support, a key K is looked up as K_PC instead.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MinigameTutorial : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI message;

    public void Init(string text, bool mouseAndFingersControls)
    {
        var localizeString = mouseAndFingersControls && !Input.touchSupported
            ? text + "_PC"
            : text;

        message.text = Localization.Localize(localizeString);
    }
}
