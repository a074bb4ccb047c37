/*
 * Shows the next upgrade offered by a shop button in a centred popup and lets the player buy it.
 * SetShopButton must be called first. It stores the button that OnBuyButtonPressed later calls Buy
 * on, and it fills the popup from the upgrade at that button's current level. The popup closes
 * itself after a purchase and whenever the shoppingFinished event fires while it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;
using MiveRix;

public class BuyUpgradePopup : PopupBaseWindow
{
    [Header("Buy Upgrade Popup")]
    [SerializeField] private TextMeshProUGUI title = null;
    [SerializeField] private TextMeshProUGUI description = null;
    [SerializeField] private TextMeshProUGUI price = null;
    [SerializeField] private Image upgradeImage = null;
    [SerializeField] private Button buyButton = null;
    [SerializeField] private TextMeshProUGUI buyButtonText = null;
    [Space(6)]
    [SerializeField] private Sprite ableToBuySprite = null;
    [SerializeField] private Sprite unableToBuySprite = null;
    [SerializeField] private Material ableToBuyTextMaterial = null;
    [SerializeField] private Material unableToBuyTextMaterial = null;

    ShopButton shopButton = null;

    void OnEnable()
    {
        GameEventSystem.Events.shoppingFinished.AddListener(Close, this);
    }

    void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    public void OnBuyButtonPressed()
    {
        SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
        shopButton.Buy();
        Close();
    }

    public void SetShopButton(ShopButton button)
    {
        shopButton = button;
        // The button's current upgrade level is used directly as an index into AvailableUpgrades,
        // so it must be lower than that list's count.
        InitWithBuyable(button.upgradable.AvailableUpgrades[button.upgradable.CurrentUpgradeLevel]);
    }

    private void InitWithBuyable(ShopUpgrade buyable)
    {
        RectTransform rt = GetComponent<RectTransform>();
        rt.SetPosition(Vector2.one * 0.5f, CoordinateSystem.AsChildOfCanvasNormalized, true);
        title.text = Localization.Localize(buyable.title); 
        description.text = Localization.Localize(buyable.description);
        price.text = buyable.price.ToString();
        upgradeImage.sprite = null;
        // The preview sprite is cleared first and then assigned through DelayExec with a zero
        // delay, instead of being set directly here.
        this.DelayExec(0, () => { upgradeImage.sprite = buyable.popupPreview; });
        // The upgrade is affordable when its price is at most the player's money: with 100 money,
        // a price of 100 enables the button and a price of 101 disables it.
        buyButton.interactable = buyable.price <= Shop.Instance.currentPlayerMoney;
        // The button sprite and the text material both follow the interactable state set on the
        // line above.
        buyButton.GetComponent<Image>().sprite = buyButton.interactable ? ableToBuySprite : unableToBuySprite;
        buyButtonText.fontMaterial = buyButton.interactable ? ableToBuyTextMaterial : unableToBuyTextMaterial;
    }
}
