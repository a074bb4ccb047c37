/*
 * Runs the upgrade shop and keeps purchases saved per location. The openShop event calls InitShop,
 * which loads the money and gathers the active, visible upgradables that are not fully upgraded.
 * If there are none, shopping finishes at once; otherwise one price-tag button is built per
 * upgradable. A purchase applies the next upgrade, saves each upgradable's level as
 * "identifier;level" entries joined by commas, and then charges the money.
 * LoadAndApplyLocationPurchases replays saved levels onto scene objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ELRENOR;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class Shop : ELRENORMono
{
	/// <summary>
	/// One saved entry holding an upgradable's identifier and level count; identifiers must not
	/// contain ';' or ',' because both act as separators.
	/// </summary>
	protected struct Purchase
	{
		public string upgradable_Identifier;

		public int upgradable_CurrentUpgradeLevel;

		public const char upgradableSeparator = ';';

		public const char PurchaseSeparator = ',';

		public Purchase(IUpgradable upgradable)
		{
			upgradable_Identifier = upgradable.GetIdentifier();
			upgradable_CurrentUpgradeLevel = upgradable.CurrentUpgradeLevel;
		}

		/// <summary>
		/// Expects "identifier;level"; an entry without ';' or with a non-numeric level throws.
		/// </summary>
		public Purchase(string serializedPurchase)
		{
			string[] array = serializedPurchase.Split(upgradableSeparator);
			upgradable_Identifier = array[0];
			upgradable_CurrentUpgradeLevel = int.Parse(array[1]);
		}

		public string Serialize()
		{
			return upgradable_Identifier + upgradableSeparator + upgradable_CurrentUpgradeLevel;
		}
	}

	protected internal List<ShopButton> shopButtons = new List<ShopButton>();

	protected List<IUpgradable> upgradables = new List<IUpgradable>();

	/// <summary>
	/// The list last loaded for a location; it is static, so GeneratePurchaseList can carry over
	/// entries for objects absent from the scene.
	/// </summary>
	private static List<Purchase> _loadedPurchases = new List<Purchase>();

	public static Shop Instance;

	public ShopButton upgradePriceTagPrefab;

	[Space(6f)]
	[SerializeField]
	private Canvas shopCanvas;
	[SerializeField]
	private Transform upgradablesParent;
	[SerializeField]
	private TextMeshProUGUI textMoneyNumber;

	[Header("SFX")]
	[SerializeField]
	protected AudioMixerGroup audioMixerGroup;
	[SerializeField]
	protected SFX buttonClickSFX;

	private int _currentPlayerMoney;

	/// <summary>
	/// The level before the purchase indexes the upgrade being bought: at level 1 the price and
	/// effects of AvailableUpgrades[1] apply, and the level then becomes 2. A price above the money
	/// or below zero changes nothing.
	/// </summary>
	public void BuyUpgradeFromShopButton(ShopButton shopButton)
	{
		IUpgradable upgradable = shopButton.upgradable;
		int price = upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price;
		if (price > currentPlayerMoney || price < 0)
		{
			return;
		}
		upgradable.ApplyUpgradeLevel(upgradable.CurrentUpgradeLevel);
		upgradable.CurrentUpgradeLevel++;
		if (upgradable.GetMaterialControler() != null)
		{
			upgradable.GetMaterialControler().BlinkEmission(0.5f, 4, 200);
		}
		if (upgradable.FullyUpgraded())
		{
			RemoveShopButton(shopButton);
		}
		// Past levels save under their location's name; all other levels share the
		// "shop_present_global" key.
		string text = LevelScheduler.Instance.CurrentLevel.location.name;
		if (!LevelScheduler.Instance.CurrentLevel.IsPastLevel())
		{
			text = "shop_present_global";
		}
		SaveLocationPurchases(text, GeneratePurchaseList());
		currentPlayerMoney -= price;
		GameEventSystem.Events.upgradeBought.Invoke(upgradable);
	}

	public int currentPlayerMoney
	{
		get
		{
			return _currentPlayerMoney;
		}
		// Each assignment updates the label, saves PlayerMoney and refreshes every button.
		protected set
		{
			_currentPlayerMoney = value;
			textMoneyNumber.text = _currentPlayerMoney.ToString();
			PlayerData.SaveInt("PlayerMoney", _currentPlayerMoney);
			RefreshShopButtons();
		}
	}

	protected void Awake()
	{
		Instance = this;
		GameEventSystem.Events.openShop.AddListener(InitShop, this);
		shopCanvas.enabled = false;
	}

	private void OnDisable()
	{
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public void InitShop()
	{
		PointerManager.Instance.SetBlockTo((int)TakeOffPointerManager.eTakeOffBlockedBy.Shop, value: true);
		MusicManager.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.enteringShopMusic);
		// Writes the backing field directly, so loading neither saves again nor refreshes buttons.
		_currentPlayerMoney = PlayerData.LoadInt("PlayerMoney", 0);
		FindPurchasableUpgradables();
		if (upgradables.Any())
		{
			GameEventSystem.Events.startOfShop.Invoke();
			GenerateShopUI();
		}
		else
		{
			ShoppingFinished();
		}
	}

	protected void FindPurchasableUpgradables()
	{
		List<IUpgradable> list = FindValidUpgradables();
		upgradables.Clear();
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (!list[num].FullyUpgraded())
			{
				upgradables.Add(list[num]);
			}
		}
	}

	/// <summary>
	/// Sorts by world z in ascending order with a selection sort, so z values 3, 1, 2 end up as 1,
	/// 2, 3; entries with equal z keep their original order.
	/// </summary>
	protected void SortUpgradablesByDepth()
	{
		if (upgradables == null || upgradables.Count < 2)
		{
			return;
		}
		List<IUpgradable> list = new List<IUpgradable>(upgradables.Count);
		for (int num = upgradables.Count - 1; num >= 0; num--)
		{
			list.Add(upgradables[num]);
		}
		upgradables.Clear();
		while (list.Count > 0)
		{
			float nearestZ = float.MaxValue;
			int nearestIndex = 0;
			for (int i = list.Count - 1; i >= 0; i--)
			{
				float z = list[i].GetGameObject().transform.position.z;
				if (z < nearestZ)
				{
					nearestZ = z;
					nearestIndex = i;
				}
			}
			upgradables.Add(list[nearestIndex]);
			list.RemoveAt(nearestIndex);
		}
	}

	protected void GenerateShopUI()
	{
		shopCanvas.enabled = true;
		textMoneyNumber.text = currentPlayerMoney.ToString();
		SortUpgradablesByDepth();
		shopButtons.Clear();
		// Walking from the end creates buttons from the largest z to the smallest, so the
		// smallest-z object's tag is the last sibling and draws on top on the canvas.
		for (int num = upgradables.Count - 1; num >= 0; num--)
		{
			// Shows even unbought objects while shopping; ShoppingFinished hides the ones still at
			// level 0.
			upgradables[num].DisplayUpgradable();
			ShopButton shopButton = Instantiate(upgradePriceTagPrefab, upgradablesParent);
			shopButton.upgradable = upgradables[num];
			shopButtons.Add(shopButton);
		}
		RefreshShopButtons();
	}

	protected void RefreshShopButtons()
	{
		for (int num = shopButtons.Count - 1; num >= 0; num--)
		{
			shopButtons[num].RefreshButton();
		}
	}

	public void RemoveShopButton(ShopButton button)
	{
		Destroy(button.gameObject);
		shopButtons.Remove(button);
	}

	public void OnShopPlayButtonPressed()
	{
		SFXSingletonPlayer.StaticPlay(buttonClickSFX, audioMixerGroup);
		ShoppingFinished();
		GC.Collect();
	}

	protected void ShoppingFinished()
	{
		for (int num = upgradables.Count - 1; num >= 0; num--)
		{
			if (!upgradables[num].IsAvailableForGameplay())
			{
				upgradables[num].DisplayUpgradable(display: false);
			}
		}
		shopCanvas.enabled = false;
		for (int num2 = shopButtons.Count - 1; num2 >= 0; num2--)
		{
			Destroy(shopButtons[num2].gameObject);
		}
		shopButtons.Clear();
		PointerManager.Instance.SetBlockTo((int)TakeOffPointerManager.eTakeOffBlockedBy.Shop, value: false);
		GameEventSystem.Events.shoppingFinished.Invoke();
	}

	/// <summary>
	/// FindObjectsOfType returns only active objects, so inactive ones are added by searching under
	/// "_____LD" with includeInactive, and Distinct removes objects that both searches found. Only
	/// upgradables with at least one upgrade are kept.
	/// </summary>
	public static List<IUpgradable> FindAllUpgradables()
	{
		List<IUpgradable> list = new List<IUpgradable>();
		list.AddRange(FindObjectsOfType<GameButton>());
		list.AddRange(FindObjectsOfType<BuyableObject>());
		GameObject levelRoot = GameObject.Find("_____LD");
		if ((bool)levelRoot)
		{
			list.AddRange(levelRoot.GetComponentsInChildren<GameButton>(includeInactive: true));
			list.AddRange(levelRoot.GetComponentsInChildren<BuyableObject>(includeInactive: true));
		}
		List<IUpgradable> withUpgrades = new List<IUpgradable>();
		for (int num = list.Count - 1; num >= 0; num--)
		{
			if (list[num].AvailableUpgrades != null && list[num].AvailableUpgrades.Count >= 1)
			{
				withUpgrades.Add(list[num]);
			}
		}
		return withUpgrades.Distinct().ToList();
	}

	protected static List<IUpgradable> FindValidUpgradables()
	{
		List<IUpgradable> list = FindAllUpgradables();
		List<IUpgradable> valid = new List<IUpgradable>();
		for (int num = list.Count - 1; num >= 0; num--)
		{
			// Skips inactive objects and any object whose LevelVisibility hides it in the current
			// level.
			if (!list[num].GetGameObject().activeInHierarchy || list[num].AvailableUpgrades == null || list[num].AvailableUpgrades.Count < 1)
			{
				continue;
			}
			LevelVisibility component = list[num].GetGameObject().GetComponent<LevelVisibility>();
			if (!component || !component.ShouldHide(LevelScheduler.Instance.CurrentLevel))
			{
				valid.Add(list[num]);
			}
		}
		return valid;
	}

	/// <summary>
	/// Lists the scene upgradables first, then each loaded entry whose identifier matches no scene
	/// object, so saved purchases for objects outside this scene are kept.
	/// </summary>
	protected List<Purchase> GeneratePurchaseList()
	{
		List<IUpgradable> list = FindAllUpgradables();
		List<Purchase> purchases = new List<Purchase>();
		for (int num = list.Count - 1; num >= 0; num--)
		{
			purchases.Add(new Purchase(list[num]));
		}
		foreach (Purchase loadedPurchase in _loadedPurchases)
		{
			if (purchases.All((Purchase p) => p.upgradable_Identifier != loadedPurchase.upgradable_Identifier))
			{
				purchases.Add(loadedPurchase);
			}
		}
		return purchases;
	}

	public static void LoadAndApplyLocationPurchases(string locationName)
	{
		_loadedPurchases = LoadLocationPurchases(locationName);
		List<IUpgradable> list = FindAllUpgradables();
		for (int num = list.Count - 1; num >= 0; num--)
		{
			IUpgradable upgradable = list[num];
			string identifier = upgradable.GetIdentifier();
			if (upgradable.CurrentUpgradeLevel > 0 && upgradable.GetGameObject().activeInHierarchy)
			{
				// The level already set on the object is replayed first: at level 2, upgrades 0
				// and 1 are applied; only active objects get this replay.
				for (int i = 0; i < upgradable.CurrentUpgradeLevel; i++)
				{
					upgradable.ApplyUpgradeLevel(i);
				}
			}
			for (int num2 = _loadedPurchases.Count - 1; num2 >= 0; num2--)
			{
				if (identifier == _loadedPurchases[num2].upgradable_Identifier)
				{
					// Continues from the current level to the saved one, so a current level of 1
					// and a saved level of 3 apply upgrades 1 and 2 and set the level to 3. A
					// saved level that is not higher applies nothing, but it still overwrites the
					// level.
					for (int j = ((upgradable.CurrentUpgradeLevel > 0) ? upgradable.CurrentUpgradeLevel : 0); j < _loadedPurchases[num2].upgradable_CurrentUpgradeLevel; j++)
					{
						upgradable.ApplyUpgradeLevel(j);
					}
					upgradable.CurrentUpgradeLevel = _loadedPurchases[num2].upgradable_CurrentUpgradeLevel;
					break;
				}
			}
			upgradable.DisplayUpgradable(upgradable.IsAvailableForGameplay());
		}
	}

	/// <summary>
	/// Writes the entries from last to first, joined by ',' with no separator after the final one;
	/// an empty list saves an empty string.
	/// </summary>
	protected static void SaveLocationPurchases(string locationName, List<Purchase> purchases)
	{
		string text = ','.ToString();
		StringBuilder stringBuilder = new StringBuilder();
		for (int num = purchases.Count - 1; num >= 0; num--)
		{
			stringBuilder.Append(purchases[num].Serialize());
			stringBuilder.Append((num != 0) ? text : "");
		}
		PlayerData.SaveString(locationName + "_Purchases", stringBuilder.ToString());
	}

	protected static List<Purchase> LoadLocationPurchases(string locationName)
	{
		List<Purchase> list = new List<Purchase>();
		string text = PlayerData.LoadString(locationName + "_Purchases", "");
		// A missing or empty save yields an empty list.
		if (string.IsNullOrEmpty(text))
		{
			return list;
		}
		string[] array = text.Split(','.ToString()[0]);
		for (int i = 0; i < array.Length; i++)
		{
			list.Add(new Purchase(array[i]));
		}
		return list;
	}

	[CheatFunction(CheatCategory.Data, false)]
	public static void GiveMoney()
	{
		if ((bool)Instance)
		{
			Instance.currentPlayerMoney += 1000;
		}
	}

	[CheatFunction(CheatCategory.Data, true)]
	public static void SetMoneyTo(int money)
	{
		if ((bool)Instance)
		{
			Instance.currentPlayerMoney = money;
		}
	}

	[CheatFunction(CheatCategory.Data, true)]
	public static void ShopBuyEverything()
	{
		if (!Instance)
		{
			return;
		}
		// Iterating backwards handles BuyUpgradeFromShopButton removing the current button once
		// its object is fully upgraded. Each purchase first adds its price to the money, so the
		// money ends where it started.
		for (int num = Instance.shopButtons.Count - 1; num >= 0; num--)
		{
			IUpgradable upgradable = Instance.shopButtons[num].upgradable;
			while (!upgradable.FullyUpgraded())
			{
				SetMoneyTo(Instance.currentPlayerMoney + upgradable.AvailableUpgrades[upgradable.CurrentUpgradeLevel].price);
				Instance.BuyUpgradeFromShopButton(Instance.shopButtons[num]);
			}
		}
	}
}
