/*
 * Sticker grid section. When enabled it lists one StickerUI per sticker of the window's current
 * group, falling back to the first group, highlights its header and shows the group list.
 * Disabling clears the grid and hides or deselects both again.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using UnityEngine;

public class StickerGroupContainerUI : ELRENORMono {
    [SerializeField] private StickerUI stickerPrefab;

    [SerializeField] private MetaGameSectionHeaderUI header;

    [SerializeField] GameObject stickersGroupList;
    public void OnEnable() {
        // This expects an active StickerCollectionWindow in the scene; without one, reading
        // CurrentStickerGroup hits a null reference.
        var stickerGroup = FindObjectOfType<StickerCollectionWindow>()
            .CurrentStickerGroup;
        if (stickerGroup == null) {
            stickerGroup = StickerManager.Instance.groups[0];
        }
        InitWithGroup(stickerGroup);
        header.SetSelected(true);
        stickersGroupList.SetActive(true);
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
        transformCached.DestroyAllChildren();
        header.SetSelected(false);
        stickersGroupList.SetActive(false);
    }

    private void OnStickerGroupClicked(StickerGroup arg0) {
        InitWithGroup(arg0);
    }

    private void InitWithGroup(StickerGroup group) {
        // Old entries are destroyed first so that switching groups replaces the grid instead of
        // adding to it.
        transformCached.DestroyAllChildren();
        foreach (var stickerData in group.stickers) {
            var instantiate = Instantiate(stickerPrefab);
            instantiate.InitWithData(stickerData);
            instantiate.transform
                .SetParent(transformCached, false);
        }
    }
}
