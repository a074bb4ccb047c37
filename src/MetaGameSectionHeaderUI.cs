/*
 * Switches a section header between its selected and default look. It recolours the background and
 * gives the title image and the title text one shared colour. The colour and sticker sections
 * select their header when enabled and deselect it when disabled, and the collection window sets
 * both headers when it opens.
 */
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MetaGameSectionHeaderUI : ELRENORMono {
    [SerializeField] private Image backgroundImage;
    [SerializeField] private TextMeshProUGUI titleText;
    [SerializeField] private Image titleImage;

    [SerializeField] private Color selectedBackgroundColor;
    [SerializeField] private Color defaultBackgroundColor;

    [SerializeField] private Color selectedTitleColor;
    [SerializeField] private Color defaultTitleColor;

    public void SetSelected(bool selected) {
        if (selected) {
            backgroundImage.color = selectedBackgroundColor;
            titleImage.color =  selectedTitleColor;
            titleText.color =  selectedTitleColor;
        } else {
            backgroundImage.color = defaultBackgroundColor;
            titleImage.color =  defaultTitleColor;
            titleText.color =  defaultTitleColor;
        }
    }
}
