/*
 * A gate on the map. Its index is passed to MapUnlockManager. The gate is completed when it is
 * unlocked, by treasures or purchase, and its predecessor is completed. It is always interactable,
 * so the base Start never returns early for it. Clicking a locked gate opens UnlockGatePopup,
 * passing the index and this button through static fields. GateUnlocked shows the unlocked
 * graphics, and with endsPage it hands _nextButton to PageDone.
 */
using PellaNo;
using ELRENOR;
using MiveRix;
using UnityEngine;

public class THWorldMapGateButton : THWorldMapButton {
    [SerializeField]
    private GameObject _graphicsUnlocked;

    [SerializeField]
    private int _gateIndex;

    [SerializeField] 
    private THWorldMapButton _nextButton;
    
    /// <summary>
    /// _unlocksAfter must be assigned, since it is read without a null check.
    /// </summary>
    public override bool IsCompleted =>
        MiveRix.Singleton<MapUnlockManager>.Instance.IsGateUnlocked(_gateIndex) &&
        _unlocksAfter.IsCompleted;

    public override bool IsInteractable => true;

    protected override string UniqueButtonString => $"Gate_{_gateIndex}";

    public int GateIndex => _gateIndex;

    public override void OnButtonClicked() {
        if (PopupBaseWindow.BlockInput) {
            return;
        }
        
        if (MiveRix.Singleton<MapUnlockManager>.Instance.IsGateUnlocked(_gateIndex)) {
            // An unlocked gate ignores clicks.
            return;
        }

        PopupBaseWindow.BlockInput = true;
        // These static fields are set before the popup is created.
        UnlockGatePopup.GateIndex = _gateIndex;
        UnlockGatePopup.GateButton = this;
        var popup = PopupManager.PopWindow<UnlockGatePopup>(PopupManager.popupList.UnlockGatePopup);
        popup.OnWindowOpenend += () => {
            popup.DelayExec(0.1f, () => {
                PopupBaseWindow.BlockInput = false;
            });
        };
    }

    protected override void Start() {
        base.Start();
        
        bool unlocked = MiveRix.Singleton<MapUnlockManager>.Instance.IsGateUnlocked(_gateIndex);
        Debug.Log($"Gate Start - unlocked: {unlocked}; Index: {_gateIndex}");
        if (unlocked) {
            GateUnlocked(false);
        }
    }

    public void GateUnlocked(bool endsPage) {
        Debug.Log($"Gate Unlocked! EndsPage: {endsPage}; Index: {_gateIndex}");
        _graphicsUnlocked.SetActive(true);
        _graphicsInteractable.SetActive(false);
        _graphicsLocked.SetActive(false);
        if (endsPage) {
            ELRENOR.Singleton<WorldMapScreen>.Instance.PageDone(_nextButton);
        } 
    }
}
