/*
 * Each time the colour section is enabled, it rebuilds one swatch per entry in the sticker
 * manager's bookColors list. Its header is highlighted only while the section is enabled.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class BookColorContainerUI : ELRENORMono {
    [SerializeField] private BookColorButtonUI colorButtonPrefab;

    [SerializeField] private MetaGameSectionHeaderUI header;

    private void OnEnable() {
        Init();
        header.SetSelected(true);
    }

    private void OnDisable() {
        header.SetSelected(false);
    }

    private void Init() {
        transformCached.DestroyAllChildren();
        foreach (var color in StickerManager.Instance.bookColors) {
            var instantiate = Instantiate(colorButtonPrefab);
            instantiate.InitWithColor(color);
            instantiate.transform.SetParent(transformCached, false);
        }

        // Rebroadcasting the saved colour brings every current listener, such as the book
        // material, in line with the stored choice.
        Events.bookColorChanged.Invoke(StickerManager.GetBookColor());
    }
}
