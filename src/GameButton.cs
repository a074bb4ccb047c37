/*
 * Base class for the clickable stations the hero walks to. It keeps a one-time new-item tip, whose
 * shown flag is a ProfileBool keyed by scene and object name. It holds an upgrade level, where
 * negative means unavailable and higher values index AvailableUpgrades. It also wraps the
 * SimpleInstancedMaterialControl for highlighting and visibility. Clicks play a sound, raise
 * gameButtonClicked, and later free inventory slots reserved for work the hero no longer has
 * queued. Subclasses supply the audio, state params and work checks.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.PlayerData;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;
using static ELRENOR.GameEventSystem;


public abstract class GameButton : ELRENORMono, ICharacterDestination, IUpgradable
{
    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", break_if_equal: true)]
    [SerializeField, Header("GameButton")]
    protected SimpleInstancedMaterialControl materialControler;

    [ConditionalHideFunction("ConditionnalHideCompleteEditorMode", break_if_equal: true)]
    public Pointable pointable;

    [SerializeField]
    protected Tips.Tip newItemTip;

    [SerializeField, LocalizedText(), ConditionalHideFunction("HasNewItemTip", break_if_equal: true)]
    protected string newItemText = "GUI_Global_New";

    [AnchorRef("HasNewItemTip", maxCount = 1)]
    public AnchorReference newItemPosition;

    [Header("Shop and upgrades", order = 3),
     Space(5, order = 2)]
    [ConditionalHideFunction("ConditionnalHideShopParameters", break_if_equal: true)]
    [SerializeField]
    protected int currentUpgradeLevel;

    [SerializeField]
    protected List<ShopUpgrade> availableUpgrades;

    [ConditionalHideFunction("ConditionnalHideShopParameters", break_if_equal: true)]
    [SerializeField]
    protected Sprite shopOutlineSprite;

    [AnchorRef("ConditionnalHideShopParameters")]
    public AnchorReference shopOutlinePosition;

    [AnchorRef("ConditionnalHideShopParameters",
               iconNameFunction = "priceTagIcon")]
    public AnchorReference shopPriceTagPosition;

    [AnchorRef("ConditionnalHideHintPoint", iconNameFunction = "hintIcon", maxCount = 1),
     Tooltip("Position and orientation of the Hint when pointing this Gamebutton.")]
    public AnchorReference hintPoint;

    [AnchorRef("ConditionnalHideHeroPoint", iconNameFunction = "heroIcon", mustBeOnNavmesh = true),
     Space(5, order = 5),
     Header("Hero points", order = 6),
     Tooltip("Positions the hero goes to when the player clics on the station.")]
    public AnchorReference heroPoints;

    [AnchorRef(iconName = "Target", mustBeOnNavmesh = false, maxCount = 1)]
    public AnchorReference FxParticlePoint;

    abstract protected AudioMixerGroup audioMixerGroup { get; }
    abstract public SFX onClickedSFX { get; }

    /// <summary>
    /// Created lazily by LoadTipStatus; every method that reads it calls LoadTipStatus first.
    /// </summary>
    private ProfileBool tipShown;
    /// <summary>
    /// Records whether OnEnable subscribed SendNewItemEvent, so OnDisable removes only a listener
    /// it actually added.
    /// </summary>
    private bool tipEventAdded;
    public bool HasNewItemTip() => newItemTip;

    public string GetTipStatus()
    {
        if (HasNewItemTip())
        {
            LoadTipStatus();
            return tipShown.ToString();
        }

        return string.Empty;
    }

    public void ResetTipStatus()
    {
        if (HasNewItemTip())
        {
            LoadTipStatus();
            tipShown.Value = false;
        }
    }

    public void UnlockTipStatus()
    {
        if (HasNewItemTip())
        {
            LoadTipStatus();
            tipShown.Value = true;
        }
    }

    override public IEnumerator Init()
    {
        // Buttons turned off from the start can't get their world camera set by Unity (so far I've foud)
        Canvas c = GetComponentInParent<Canvas>();
        // Only world-space canvases with no camera get the main camera; any other canvas is left
        // alone.
        if (c != null && c.renderMode == RenderMode.WorldSpace && c.worldCamera == null)
            c.worldCamera = PlaneProj.GetMainCamera();

        return base.Init();
    }

    protected virtual void OnEnable()
    {
        // A negative upgrade level hides the sprite; see IsAvailableForGameplay.
        DisplayUpgradable(IsAvailableForGameplay());

        tipEventAdded = false;
        if (newItemTip)
        {
            LoadTipStatus();
            if (!tipShown.Value)
            {
                using var c = Context(this);
                EventHolder e = c;
                tipEventAdded = true;
                e.startOfShift.AddListener(SendNewItemEvent);
            }
        }
    }

    private void LoadTipStatus()
    {
        // For a button named Oven in scene Kitchen the key is Kitchen.Oven, so two buttons with
        // the same name in one scene share one flag.
        tipShown ??= new(gameObject.scene.name + "." + name, false);
    }

    private void SendNewItemEvent(LevelComposition level)
    {
        // Without a TipsTracker the shift passes with no tip and the flag stays false, so the
        // still-subscribed listener tries again at the next shift.
        if (!Tips.TipsTracker.Instance)
            return;

        Tips.TipsTracker.Instance.RequestOpen(() =>
        {
            // The flag is set only when the tracker actually opens the tip. The tip is placed at
            // newItemPosition when that anchor has a point, and at the object's own position
            // otherwise.
            tipShown.Value = true;
            PopupManager.PopWindow<Tips.Tip>(newItemTip)
                .Init(newItemText,
                      newItemPosition.Count != 0 ? newItemPosition.WorldPosition : transform.position);
        });
    }

    protected virtual void OnDisable()
    {
        if (tipEventAdded)
        {
            tipEventAdded = false;
            Events.startOfShift.RemoveListener(SendNewItemEvent);
        }
    }

    public List<ShopUpgrade> AvailableUpgrades
    {
        get => availableUpgrades;
        set => availableUpgrades = value;
    }

    public int CurrentUpgradeLevel
    {
        get => currentUpgradeLevel;
        set => currentUpgradeLevel = value;
    }
    /// <summary>
    /// Yaw of the price-tag anchor's direction on the XZ plane. A direction along +Z gives 180 - 0
    /// = 180 degrees; one along +X gives 180 - 90 = 90.
    /// </summary>
    public float ShopPriceTagRotation =>
        180 - Mathf.Atan2(shopPriceTagPosition.WorldDirection.x,
                          shopPriceTagPosition.WorldDirection.z) * Mathf.Rad2Deg;

    public GameObject GetGameObject() => gameObject;

    public SimpleInstancedMaterialControl GetMaterialControler() => materialControler;

    public Sprite ShopOutlineSprite
    {
        get => shopOutlineSprite;
        set => shopOutlineSprite = value;
    }

    public Vector2 ShopPriceTagPosition
    {
        get => shopPriceTagPosition.WorldPosition;
        set => shopPriceTagPosition.ScreenOffset = value;
    }

    public Vector2 ShopOutlinePosition
    {
        get => shopOutlinePosition.WorldPosition;
        set => shopOutlinePosition.ScreenOffset = value;
    }

    public void DisplayUpgradable(bool display = true)
    {
        var sr = GetSpriteRenderer();
        if (sr) sr.enabled = display;
    }

    /// <summary>
    /// Levels: negative means unavailable, 0 means available but not upgraded (IsUpgraded is
    /// false), and 1 and up means upgraded.
    /// </summary>
    public bool IsAvailableForGameplay() => currentUpgradeLevel >= 0;

    public virtual void ApplyUpgradeLevel(int upgrade)
    {
        // upgrade indexes AvailableUpgrades directly. Values below 0 do nothing, and a value at or
        // past Count throws.
        if (upgrade < 0) return;
        GetSpriteRenderer().sprite = AvailableUpgrades[upgrade].inGameSprite;

        ShopOutlineSprite = AvailableUpgrades[upgrade].newShopOutlineSprite;

        foreach (string childToActivate in AvailableUpgrades[upgrade].childrenToActivate)
            transformCached.FindRecursive(childToActivate).gameObject.SetActive(true);

        foreach (string childToDeactivate in AvailableUpgrades[upgrade].childrenToDeactivate)
            transformCached.FindRecursive(childToDeactivate).gameObject.SetActive(false);

        // Bonuses are applied from the last one to the first.
        for (int i = AvailableUpgrades[upgrade].bonuses.Count; --i >= 0;)
            AvailableUpgrades[upgrade].bonuses[i].ApplyToUpgradable(this);

        // Make the game object blink to show player there's a change.
        gameObject.SetActive(false);
        // Toggling the object off and back on runs OnDisable and OnEnable again, so subclass event
        // registrations and the tip listener are set up anew. The re-enable is deferred through a
        // zero-delay DelayExec.
        MiveRix.MonoBehaviourExtensions.DelayExec(this, 0,
                                                  () =>
                                                  {
                                                      gameObject.SetActive(true);
                                                  });
        // Update the object's sprite in case it has a particular shader.
        materialControler.UpdateSprite();
    }

    /// <summary>
    /// With two upgrades in the list, levels 2 and above count as fully upgraded.
    /// </summary>
    public bool FullyUpgraded() => CurrentUpgradeLevel >= AvailableUpgrades.Count;

    public string GetIdentifier() => name;

    public bool IsUpgraded() => currentUpgradeLevel > 0;

    public virtual AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
        => heroPoints.NearestNavmeshPoint(character);

    public void CheckForMaterialsToControl()
    {
        if (materialControler)
            materialControler.CheckForMaterialsToControl();
    }

    public void MaterialControllerSetDefaultTintAndApply(Color color)
    {
        materialControler.SetDefaultTintAndApply(color);
    }

    public void MaterialControlerShowObject()
    {
        materialControler.ShowObject();
    }

    public void MaterialControlerSetObjectVisibility(bool show)
    {
        materialControler.SetObjectVisibility(show);
    }

    public virtual void ErrorBlink()
    {
        materialControler.ErrorBlink();
    }

    protected static void FadeIn(SimpleInstancedMaterialControl controller)
    {
        if (controller)
            controller.FadeInEmission();
    }

    protected static void FadeOut(SimpleInstancedMaterialControl controller)
    {
        if (controller)
            controller.FadeOutEmission();
    }

    public virtual void Highlight()
    {
        if (materialControler)
            materialControler.HighlightBlink();
    }

    public virtual void StopHighlight()
    {
        if (materialControler)
            materialControler.StopHighlightBlink();
    }

    public virtual Sprite GetSprite()
    {
        if (!materialControler) return null;

        return materialControler.GetSprite();
    }

    public SpriteRenderer GetSpriteRenderer()
    {
        if (!materialControler) return null;

        return materialControler.GetSpriteRenderer();
    }

    public virtual void OnPointerEnter()
    {
        FadeIn(materialControler);
    }

    public virtual void OnPointerExit()
    {
        FadeOut(materialControler);
    }

    public virtual void OnClicked()
    {
        OnClickedSFX();
        Events.gameButtonClicked.Invoke(this);
        // The cleanup is deferred twice through DelayExec. It therefore runs after the
        // gameButtonClicked handlers have returned and sees the hero's queue as they left it.
        MiveRix.MonoBehaviourExtensions.DelayExec(this, 0, () => MiveRix.MonoBehaviourExtensions.DelayExec(this, 0, () =>
        {
            Inventory inventory = Hero.Instance.Inventory;
            if (inventory.NumberOfReservations() <= 0)
                return;

            // Works on a ToArray copy of the slots. A reserved slot is emptied when none of the
            // hero's queued work carries its reservation's params; slots without a reservation are
            // untouched.
            foreach (Inventory.Slot slot in inventory.GetAllSlots().ToArray())
            {
                if (slot.IsReserved() && !Hero.Instance.QueueHasParams(slot.SlotReservation.BaseParams))
                    slot.Empty(false);
            }
        }));
    }

    [UsedImplicitly]
    public virtual void OnPointerPressed() {}
    [UsedImplicitly]
    public virtual void OnPointerReleased() {}

    protected virtual void OnClickedSFX()
    {
        SFXSingletonPlayer.StaticPlay(onClickedSFX, audioMixerGroup);
    }

    protected virtual void EnableHitbox(bool enabled)
    {
        if (pointable) pointable.enabled = enabled;
    }

    /// <summary>
    /// Buttons the hero can work on override this. The base version logs an error and returns null.
    /// </summary>
    public virtual BaseParam[] CreateStateParams()
    {
        Debug.LogError("State Param wasn't implemented for this type of button");
        return null;
    }

    public virtual bool CanHeroWorkOnButton(Hero hero)
    {
        return true;
    }

    string ICharacterDestination.name => name;

    public void SetPointable(Pointable _pointable)
    {
        pointable = _pointable;
    }
}
