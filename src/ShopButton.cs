/*
 * Shows a world-space price tag and outline for an upgradable object and opens the purchase popup
 * when clicked. RefreshButton reads the upgrade at upgradable's current level to set the price
 * text, a can-buy or can't-buy sprite against the player's money, the position and the canvas sort
 * order. Buy shows the effect and hands the purchase to Shop. RefreshButton does nothing until
 * upgradable is assigned.
 */
using MiveRix;
using ELRENOR;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ShopButton : ELRENORMono
{
    [Header("Button")]
    [NotNull]
    [SerializeField] protected Canvas myCanvas;
    [NotNull]
    [SerializeField] protected RectTransform rectTransform;
    [SerializeField] protected Image objectOutline;

    [Header("Price Tag")]
    [SerializeField] protected TextMeshProUGUI textPrice;
    [SerializeField] protected Image priceTagImage;
    [Space(6)]
    [SerializeField] protected Sprite ableToBuySprite;
    [SerializeField] protected Sprite unableToBuySprite;

    [Header("SFX")] 
    [SerializeField] protected UnityEngine.Audio.AudioMixerGroup audioMixerGroup;
    [SerializeField] protected SFX onClickSFX;

    [Header("VFX")] 
    [SerializeField] protected GameObject boughtVFX;
    
    public IUpgradable upgradable;

    [ShowInInspector]
    public MonoBehaviour DebugUpgradeable => upgradable as MonoBehaviour;

    public void RefreshButton()
    {
        if (upgradable == null) return;
        
        // Stops if the upgrade at the current level is missing.
        if(!upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel])
        {
            Debug.LogError("IUpgradable has a null ShopUgrade!", upgradable.GetGameObject());
            return;
        }

        Vector3 position = upgradable.ShopOutlinePosition;

        var planeAnchor = upgradable.GetGameObject().GetComponent<PlaneAnchor>();

        // A PlaneAnchor's offset depth replaces the outline's z.
        if (planeAnchor)
        {
            position.z = planeAnchor.OffsetAnchor.WorldPosition.z;
        }
        
        myCanvas.worldCamera = Camera.main;
        // z is truncated to int before the multiply, so a z of 2.7 gives order -20 and a z of -1.5
        // gives 10.
        myCanvas.sortingOrder = (int)position.z * -10;

        int price = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;
        textPrice.text = price.ToString();

        // A price equal to the current money counts as affordable.
        priceTagImage.sprite = price > Shop.Instance.currentPlayerMoney ? unableToBuySprite : ableToBuySprite;

        if (upgradable.ShopOutlineSprite)
        {
            objectOutline.sprite = upgradable.ShopOutlineSprite;
            objectOutline.SetNativeSize();
        }

        transform.position = position;
        priceTagImage.transform.position = upgradable.ShopPriceTagPosition;
        priceTagImage.transform.eulerAngles = new Vector3(0,0, upgradable.ShopPriceTagRotation);
    }

    public void OnButtonClicked()
    {
        SFXSingletonPlayer.StaticPlay(onClickSFX, audioMixerGroup);
        
        ShowBuyPopUp();
    }

    private void ShowBuyPopUp()
    {
        // BlockInput drops repeat clicks until 0.2 after the popup reports it has opened.
        if (PopupBaseWindow.BlockInput) return;
        
        PopupBaseWindow.BlockInput = true;

        var popup = PopupManager.PopWindow<BuyUpgradePopup>(
            PopupManager.popupList.buyUpgradePopup);
        
        popup.OnWindowOpenend += () =>
            popup.DelayExec(0.2f, () => PopupBaseWindow.BlockInput = false);
        popup.SetShopButton(this);
    }

    public void Buy()
    {
        boughtVFX.transform.SetParent(transform.parent);
        boughtVFX.gameObject.SetActive(true);
        
        Shop.Instance.BuyUpgradeFromShopButton(this);
        
        SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.shopPurchaseSFX, 
            ScriptableObjectSingleton<GameParameters>.Instance.scoreAMG);
    }
}
