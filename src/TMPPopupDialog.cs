/*
 * Fills popup text with the localized string, writing into the first TextMeshPro UI child found,
 * including inactive ones.
 */
using TMPro;
using UnityEngine;
using ELRENOR;
using UnityEngine.UI;

public class TMPPopupDialog : BasePopupDialog {
    protected override void SetText(GameObject o, string text) {
        o.GetComponentInChildren<TextMeshProUGUI>(true).SetText(Localization.Localize(text));
    }
}
