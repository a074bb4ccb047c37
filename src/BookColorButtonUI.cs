/*
 * One swatch button for a book colour: it paints itself with its colour and shows its selection
 * marker only while that colour matches the current book colour. A press broadcasts the colour on
 * bookColorChanged, which each enabled swatch listens to so its marker updates, and then saves the
 * choice.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;
using UnityEngine.UI;

public class BookColorButtonUI : MonoBehaviour {
    private Color _color;

    [SerializeField] private GameObject selectionGameObject;

    [SerializeField] private Image image;

    private void OnEnable() {
        Events.bookColorChanged.AddListener(OnBookColorChanged, this);
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void InitWithColor(Color aColor) {
        _color = aColor;
        image.color = _color;
        if (StickerManager.GetBookColor() == _color) {
            selectionGameObject.SetActive(true);
        } else {
            selectionGameObject.SetActive(false);
        }
    }

    public void OnButtonPressed() {
        // The broadcast runs before the save, so listeners that call GetBookColor during the event
        // still read the old saved colour.
        Events.bookColorChanged.Invoke(_color);
        StickerManager.SaveBookColor(_color);
    }

    private void OnBookColorChanged(Color arg0) {
        if (arg0 == _color) {
            selectionGameObject.SetActive(true);
        } else {
            selectionGameObject.SetActive(false);
        }
    }
}
