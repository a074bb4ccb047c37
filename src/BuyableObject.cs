/*
 * A scene object that the shop upgrades one level at a time. Its level counts the upgrades bought,
 * and level 0 means unbought, which hides the sprite unless keepInScene is set. Applying an
 * upgrade swaps sprites, toggles named children and runs that upgrade's bonuses with this object
 * as the target. Visibility is re-evaluated on enable and on the startOfShift event.
 */
using System.Collections.Generic;
using ELRENOR;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class BuyableObject : ELRENORMono, IUpgradable
{
	[SerializeField]
	protected SpriteRenderer spriteRenderer;
	[SerializeField]
	protected SimpleInstancedMaterialControl materialControler;
	[Space(6f)]
	[SerializeField]
	protected List<ShopUpgrade> availableUpgrades;
	[SerializeField]
	protected int currentUpgradeLevel;
	[SerializeField]
	protected Sprite shopOutlineSprite;
	[AnchorRef(hideForward = true)]
	public AnchorReference shopOutlinePosition;
	[AnchorRef(iconNameFunction = "priceTagIcon")]
	public AnchorReference shopPriceTagPosition;
	[Tooltip("If you want your non-purchased buyable object to stay in the scene once the level started.")]
	public bool keepInScene;

	public List<ShopUpgrade> AvailableUpgrades
	{
		get
		{
			return availableUpgrades;
		}
		set
		{
			availableUpgrades = value;
		}
	}

	public int CurrentUpgradeLevel
	{
		get
		{
			return currentUpgradeLevel;
		}
		set
		{
			currentUpgradeLevel = value;
		}
	}

	/// <summary>
	/// Turns the anchor's world direction into a yaw in degrees; Rad2Deg converts radians. A +z
	/// direction gives 180.
	/// </summary>
	public float ShopPriceTagRotation => 180f - Mathf.Atan2(shopPriceTagPosition.WorldDirection.x, shopPriceTagPosition.WorldDirection.z) * Mathf.Rad2Deg;

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public SimpleInstancedMaterialControl GetMaterialControler()
	{
		return materialControler;
	}

	public Sprite ShopOutlineSprite
	{
		get
		{
			return shopOutlineSprite;
		}
		set
		{
			shopOutlineSprite = value;
		}
	}

	/// <summary>
	/// Reading returns the anchor's world position, but writing sets its screen offset, so a
	/// written value is not what a later read returns.
	/// </summary>
	public Vector2 ShopPriceTagPosition
	{
		get
		{
			return shopPriceTagPosition.WorldPosition;
		}
		set
		{
			shopPriceTagPosition.ScreenOffset = value;
		}
	}

	public Vector2 ShopOutlinePosition
	{
		get
		{
			return shopOutlinePosition.WorldPosition;
		}
		set
		{
			shopOutlinePosition.ScreenOffset = value;
		}
	}

	protected void Awake()
	{
		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
	}

	protected virtual void OnEnable()
	{
		DisplayUpgradable(IsAvailableForGameplay());
	}

	protected virtual void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected void OnDestroy()
	{
		GameEventSystem.Events.startOfShift.RemoveListener(OnStartOfShift);
	}

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		DisplayUpgradable(IsAvailableForGameplay());
	}

	public bool IsAvailableForGameplay()
	{
		return currentUpgradeLevel > 0;
	}

	/// <summary>
	/// With 3 upgrades, levels 0 to 2 still have one to buy, and level 3 counts as fully upgraded.
	/// </summary>
	public bool FullyUpgraded()
	{
		return CurrentUpgradeLevel >= AvailableUpgrades.Count;
	}

	/// <summary>
	/// With keepInScene set, the renderer is never toggled, so an object that was not bought stays
	/// visible.
	/// </summary>
	public void DisplayUpgradable(bool display = true)
	{
		if (!keepInScene)
		{
			spriteRenderer.enabled = display;
		}
	}

	/// <summary>
	/// Expects an index into AvailableUpgrades: negative values are ignored, and an index past the
	/// end throws.
	/// </summary>
	public virtual void ApplyUpgradeLevel(int upgrade)
	{
		if (upgrade < 0)
		{
			return;
		}
		foreach (string item in AvailableUpgrades[upgrade].childrenToActivate)
		{
			transformCached.FindRecursive(item).gameObject.SetActive(value: true);
		}
		foreach (string item2 in AvailableUpgrades[upgrade].childrenToDeactivate)
		{
			transformCached.FindRecursive(item2).gameObject.SetActive(value: false);
		}
		spriteRenderer.sprite = AvailableUpgrades[upgrade].inGameSprite;
		ShopOutlineSprite = AvailableUpgrades[upgrade].newShopOutlineSprite;
		// Bonuses run from the last to the first, and each one receives this object as its target.
		for (int num = AvailableUpgrades[upgrade].bonuses.Count - 1; num >= 0; num--)
		{
			AvailableUpgrades[upgrade].bonuses[num].ApplyToUpgradable(this);
		}
		// Deactivating and then reactivating through DelayExec runs OnDisable and OnEnable again,
		// and OnEnable re-evaluates sprite visibility from the level at that point.
		gameObject.SetActive(value: false);
		this.DelayExec(0f, () => gameObject.SetActive(value: true), false, false);
		materialControler.UpdateSprite();
	}

	public string GetIdentifier()
	{
		return name;
	}

	/// <summary>
	/// Logs an error if there are no upgrades. For each upgrade, it logs either one error for
	/// having no bonuses or one error for each null bonus.
	/// </summary>
	public override void SanityCheck()
	{
		base.SanityCheck();
		if (availableUpgrades.Count < 1)
		{
			Debug.LogError("BuyableObject (" + this + ") cannot be bought because it has no available upgrade.", this);
		}
		foreach (ShopUpgrade availableUpgrade in availableUpgrades)
		{
			if (availableUpgrade.bonuses.Count < 1)
			{
				Debug.LogError("ShopUpgrade '" + availableUpgrade.title + "' does not provide any Bonus.");
				continue;
			}
			foreach (Bonus bonuse in availableUpgrade.bonuses)
			{
				if (bonuse == null)
				{
					Debug.LogError("ShopUpgrade '" + availableUpgrade.title + "' has an undefined (null) Bonus.");
				}
			}
		}
	}

	public virtual string priceTagIcon()
	{
		return "priceTagIcon";
	}
}
