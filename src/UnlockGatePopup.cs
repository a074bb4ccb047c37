/*
 * Popup that opens a world-map gate either with collected treasures or by buying that gate or the
 * full game. The caller sets the static GateIndex and GateButton before opening. OnOpening then
 * subscribes to purchase results, prices the buttons and draws the treasure progress bar and text,
 * and OnClosing removes the subscription. A successful purchase or a treasure unlock closes the
 * popup and, after a delay, tells GateButton to refresh its unlocked state. Both purchase buttons
 * first check reachability and show a localized notice instead when offline.
 */
using System;
using UnityEngine;
using PellaNo;
using ghsdk;
using ELRENOR;
using MiveRix;
using TMPro;
using UnityEngine.UI;
// ReSharper disable PossibleLossOfFraction

public class UnlockGatePopup : PopupBaseWindow {
    /// <summary>
    /// Static and shared by every instance, so the values from the last caller apply to whichever
    /// popup opens.
    /// </summary>
    public static int GateIndex;
    public static THWorldMapGateButton GateButton;

    [SerializeField] private TextMeshProUGUI _mainText;
    [SerializeField] private Button _unlockWithStarsButton;
    [SerializeField] private Button _unlockOneGateButton;
    [SerializeField] private TextMeshProUGUI _oneGateText;
    [SerializeField] private Button _unlockFullGameButton;
    [SerializeField] private TextMeshProUGUI _fullGameText;
    [SerializeField] private Image _starBarFillImage;
    [SerializeField] private TextMeshProUGUI _starCountText;
    /// <summary>
    /// A value below zero means the bar's full width has not been captured yet.
    /// </summary>
    private float _starBarFullWidth = -1f;
    private string _mainTextTemplate;

    protected override void Awake()
    {
        base.Awake();
        _unlockWithStarsButton.onClick.AddListener(UnlockWithStarsClick);
        _unlockOneGateButton.onClick.AddListener(UnlockOneGateClick);
        _unlockFullGameButton.onClick.AddListener(UnlockFullGameClick);
    }

    void IapManagerOnOnPurchaseResult(InAppPurchaseEvent obj)
    {
        Debug.Log("PurchaseResult: " + obj.type);

        // Other result types are only logged, and the popup stays open.
        if (obj.type == InAppPurchaseEvent.EventType.SUCCEDED)
        {
            Debug.Log("Purchase UnlockGate GateButtonIndex: " + GateButton.GateIndex);
            Close();

            // Runs after the popup closes, so GateButton must still refer to a live button at that
            // point.
            this.DelayExec(1, () =>
            { GateButton.GateUnlocked(GateButton.IsUnlocked); });
        }

        Debug.Log("Purchase GatePopupDone");
    }

    void UnlockFullGameClick()
    {
        // When offline, a dialog explains the paywall and no purchase starts.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            var popupDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            popupDialog.Init(
                (_) => { popupDialog.Close(); },
                "GUI_Global_InternetPaywall_Title",
                "GUI_Global_InternetPaywall_Content",
                "GUI_Global_Ok"
            );
            return;
        }

        IAPManager.StartBuyFullGame();
    }

    void UnlockOneGateClick()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            var popupDialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
            popupDialog.Init(
                (_) => { popupDialog.Close(); },
                "GUI_Global_InternetPaywall_Title",
                "GUI_Global_InternetPaywall_Content",
                "GUI_Global_Ok"
            );
            return;
        }

        IAPManager.StartBuyGate(GateIndex);
    }

    void UnlockWithStarsClick()
    {
        // The event receives a one-based gate number, while the unlock call uses the zero-based
        // index.
        GameEventSystem.Events.gateUnlocked.Invoke(GateIndex+1);
        MiveRix.Singleton<MapUnlockManager>.Instance.UnlockGateWithTreasures(GateIndex);
        Close();

        this.DelayExec(1, () =>
        { GateButton.GateUnlocked(GateButton.IsUnlocked); });
    }

    public override void OnClosing()
    {
        base.OnClosing();
        // Pairs with the subscription in OnOpening so that a closed popup does not react to later
        // purchases.
        IAPManager.OnPurchaseResult -= IapManagerOnOnPurchaseResult;
    }

    public override void OnOpening()
    {
        base.OnOpening();
        IAPManager.OnPurchaseResult += IapManagerOnOnPurchaseResult;

        // The treasure button is clickable only when enough treasures are held; the purchase
        // buttons stay enabled.
        _unlockWithStarsButton.interactable = MiveRix.Singleton<MapUnlockManager>.Instance.HasEnoughTreasuresForGate(GateIndex);
        _oneGateText.text = IAPManager.GetGatePrice(GateIndex);
        _fullGameText.text = IAPManager.GetFullGamePrice();

        var (current, needed) =
            MiveRix.Singleton<MapUnlockManager>.Instance.GetTreasuresCurrentAndNeededForGate(GateIndex);

        var starBarFillRect = _starBarFillImage.GetComponent<RectTransform>();
        var starBarSize = starBarFillRect.sizeDelta;
        if (_starBarFullWidth < 0f) _starBarFullWidth = starBarSize.x;
        // Scales the bar's full width by the clamped ratio, e.g. 3 of 12 treasures gives a
        // quarter. The full width is kept from the first opening, so reopening does not
        // shrink the bar further.
        starBarSize.x = _starBarFullWidth * Mathf.Clamp01((float)current / (float)needed);
        starBarFillRect.sizeDelta = starBarSize;

        _starCountText.text = $"{current}/{needed}";
        // The "%T%" token is replaced in a copy of the last text that held it (the original, or
        // the text localized again), so every opening shows its own count.
        if (_mainTextTemplate == null || _mainText.text.Contains("%T%")) _mainTextTemplate = _mainText.text;
        _mainText.text = _mainTextTemplate.Replace("%T%",needed.ToString());

        Debug.Log($"Gate popup Opening, GateIndex: {GateIndex}");
    }
}
