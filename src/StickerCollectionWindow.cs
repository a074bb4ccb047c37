/*
 * Sticker collection popup. On enable it rebuilds the group tab buttons with only the first one
 * selected, shows star progress and the diamond count, and rebuilds the 3D stickers on the book
 * from saved placements. A sticker without a real saved spot gets a random one on a random side of
 * the book, and that spot is saved so later rebuilds reuse it. Mode changes go through Animator
 * triggers. The diamond label follows diamondsCountChanged until disable unregisters it.
 */
using ELRENOR;
using static ELRENOR.GameEventSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StickerCollectionWindow : PopupBaseWindow {
    public enum eMetaGameWindowMode {
        edit,
        shop
    }


    /// <summary>
    /// This stays null until StickerGroupPressed sets it, and StickerGroupContainerUI then falls
    /// back to the first group.
    /// </summary>
    public StickerGroup CurrentStickerGroup => _currentStickerGroup;

    [SerializeField] private Transform          groupButtonContainer;
    [SerializeField] private StickerGroupButtonUI groupButtonPrefab;



    [SerializeField] private GameObject stickersSection;
    [SerializeField] private GameObject colorsSection;

    [SerializeField] private Image           starsProgressImage;

    [SerializeField] private TextMeshProUGUI starsText;
    [SerializeField] private TextMeshProUGUI diamondsText;

    [SerializeField] private Material       stickerMaterial;
    [SerializeField] private GameObject     sticker3DObjectPrefab;
    [SerializeField] private GameObject     book3DObject;

    [SerializeField] private MetaGameSectionHeaderUI stickerHeader;
    [SerializeField] private MetaGameSectionHeaderUI colorsHeader;

    /// <summary>
    /// The Animator is fetched from this object on first read. Setting null makes the next read
    /// fetch it again.
    /// </summary>
    public Animator CollectionAnimator {
        get {
            if (_collectionanimator == null) {
                _collectionanimator = GetComponent<Animator>();
            }

            return _collectionanimator;
        }
        set => _collectionanimator = value;
    }
    StickerData currentEditedSticker;
    private Animator            _collectionanimator;
    private StickerGroup        _currentStickerGroup;


    eMetaGameWindowMode _currentMode;

    private void OnEnable() {
        groupButtonContainer.DestroyAllChildren();
        for (int i = 0; i < ScriptableObjectSingleton<StickerManager>.Instance.groups.Length; i++) {
            var stickerGroup    = ScriptableObjectSingleton<StickerManager>.Instance.groups[i];
            var instantiate = Instantiate(groupButtonPrefab);
            instantiate.transform.SetParent(groupButtonContainer, false);
            instantiate.InitWithStickerGroup(stickerGroup);
            instantiate.SetSelected(i == 0);
        }

        Events.diamondsCountChanged.AddListener(RefreshDiamondCount, this);

        var currentTotalStars = ScoreSystem.GetTotalStars();
        // Progress is measured against 180, so 90 stars fills half the bar and reads 90/180.
        starsProgressImage.fillAmount = currentTotalStars / 180.0f;
        starsText.text                = currentTotalStars + "/" + 180;

        RefreshDiamondCount();
        RefreshStickers();

        stickerHeader.SetSelected(true);
        colorsHeader.SetSelected(false);
    }

    private void StickerGroupPressed(StickerGroup arg0) {
        _currentStickerGroup = arg0;
    }

    void RefreshStickers(StickerData arg0) {
        RefreshStickers();
    }

    public void RefreshStickers() {
        // Each sticker in AllStickers order gets its own depth, starting at 0.59 and rising by
        // 0.001 per sticker whether or not it is placed. For example, the third sticker uses
        // 0.592.
        float zPosition = 0.59f;
        // Every call destroys the book's earlier sticker objects and rebuilds them all from saved
        // data.
        book3DObject.transform.DestroyAllChildren();
        foreach (var stickerData in StickerManager.Instance.AllStickers()) {
            if (StickerManager.IsPlaced(stickerData)) {
                AddSticker(stickerData, zPosition);
            }

            zPosition += 0.001f;
        }
    }

    private void AddSticker(StickerData someData, float z) {
        // Each sticker gets its own material copy so it can carry its own texture without changing
        // stickerMaterial.
        var material = new Material(stickerMaterial);
        material.mainTexture = someData.StickerImage.texture;
        var newSticker = Instantiate(sticker3DObjectPrefab);
        newSticker.transform.SetParent(book3DObject.transform, false);
        newSticker.GetComponent<MeshRenderer>().material = material;
        // Vector3.left marks a sticker that is saved as placed but has no real spot yet; the
        // purchase popup and StickerUI store it this way.
        if (StickerManager.IsPlaced(someData) &&
            StickerManager.GetStickerPosition(someData).Position() != Vector3.left) {
            newSticker.transform.localPosition =
                StickerManager.GetStickerPosition(someData).Position();
            // A negative z puts the sticker on the back side of the book, so its x scale is
            // negated to mirror it.
            if (newSticker.transform.localPosition.z < 0) {
                newSticker.transform.localScale = new Vector3(-newSticker.transform.localScale.x,
                    newSticker.transform.localScale.y, newSticker.transform.localScale.z);
            }
        } else {
            // The integer Random.Range excludes 100, so the values 51 to 99 (49 of 100) keep +z
            // and the rest use -z.
            float zPosition = Random.Range(0, 100) > 50 ? z : -z;
            if (zPosition < 0) {
                newSticker.transform.localScale = new Vector3(-newSticker.transform.localScale.x,
                    newSticker.transform.localScale.y, newSticker.transform.localScale.z);
            }

            // Saving this spot makes the next rebuild take the first branch and keep the same
            // position.
            newSticker.transform.localPosition = new Vector3(Random.Range(-0.36f, 0.36f),
                Random.Range(-0.4f, 0.4f), zPosition);
            StickerManager.PlaceSticker(someData,
                new StickerManager.StickerPosition(newSticker.transform.localPosition, 1));
        }
    }

    private void OnDisable() {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void GoToShopMode() {
        CollectionAnimator.SetTrigger("Shop");
    }
    public void GoToEditMode(StickerData arg0) {
        currentEditedSticker = arg0;
        CollectionAnimator.SetTrigger("Edit");
    }

    public void OnRemoveStickerPressed() {
        // This clears only the saved placement. The 3D book still shows the sticker until
        // RefreshStickers runs again.
        StickerManager.RemoveSticker(currentEditedSticker);
    }
    private void RefreshDiamondCount() {
        diamondsText.text = ScoreSystem.GetAvailableDiamonds().ToString();
    }

    public override void OnOpening() {
        base.OnOpening();
        stickersSection.SetActive(true);
        colorsSection.SetActive(false);
    }
}
