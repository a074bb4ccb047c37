/*
 * Builds and maintains the on-screen inventory tray: the background slots, one TrayItemUI per
 * inventory slot, and the flying-product animations that fill them. When an inventory is created,
 * it picks the tray axis and direction from the first-slot alignment and lays out the backgrounds.
 * A few frames later it creates the items, places the visible ones on backgrounds, and measures
 * the slot spacing into static fields that TrayItemUI reads. A removal rotates the affected item
 * to the end of the list and slides the later items one step toward the first slot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class TrayUI : ELRENORMono
{
	/// <summary>
	/// Set by the first tray to be enabled and cleared only by that same tray when it is disabled;
	/// a second tray logs an error and does not replace it.
	/// </summary>
	public static TrayUI Instance;
	
	private enum FirstSlotAlignment
	{
		Top,
		Bottom,
		Left,
		Right
	}

	[SerializeField] private ProductToInventory productToInventoryPrefab;
	[SerializeField] private TrayItemUI trayItemPrefab;
	[SerializeField] private GameObject trayItemBGPrefab;
	[SerializeField] private RectTransform trayItemBGParent;
	[SerializeField] private FirstSlotAlignment _firstSlotAlignment;
	[SerializeField] private RectTransform _topOfTray;
	[Range(0, 1)]public float defaultItemPreviewAlpha = 0.5f;
	[HideInInspector] public Animator myAnimator;

	private List<TrayItemUI> trayItems = new List<TrayItemUI>();

	/// <summary>
	/// These static step sizes start at 138 and are overwritten with the measured spacing between
	/// the first two items, so a later tray build starts from the last measured values.
	/// </summary>
	public static float trayItemUIactualHeight = 138;
	public static float trayItemUIactualWidth = 138;
	public static Vector2 firstSlotLocalPosition;
	private Vector2 _trayMovementDirection;
	private bool _isVerticalTray = true;
	private Canvas GUICanvas;

	public Vector2 BottomRightScreenPoint
	{
		get
		{
			// GetWorldCorners fills the array bottom-left, top-left, top-right, bottom-right, so
			// index 3 is the bottom-right corner.
			Vector3[] worldCorners = new Vector3[4];
			GetComponent<RectTransform>().GetWorldCorners(worldCorners);
			return Camera.main.WorldToScreenPoint(
				worldCorners[3]);
		}
	}

	public bool IsVerticalTray
	{
		get { return _isVerticalTray; }
	}

	public Vector3 TrayMovementDirection
	{
		get { return _trayMovementDirection; }
	}

	private void OnEnable()
	{
		if (Instance == null)
		{
			Instance = this;
		}
		else
		{
			Debug.LogError("More than one Tray!!!!");
		}

		using (GameEventSystem.Context(this))
		{
			EventHolder events = GameEventSystem.Events;
			events.lootToInventory.AddListener(OnLootToInventory);
			events.productRemovedFromInventoryWithAnimation.AddListener(OnProductDeletedWithAnimation);
			events.productRemovedFromInventory.AddListener(OnProductDeleted);
			events.inventoryFull.AddListener(OnInventoryIsFull);
			events.levelReady.AddListener(OnLevelReady);
			events.inventoryCreated.AddListener(InitWithInventory);
		}

		GUICanvas = GameObject.FindGameObjectWithTag("MainCanvas").GetComponent<Canvas>();
		myAnimator = GetComponent<Animator>();
	}

	private void OnDisable()
	{
		if (Instance == this)
		{
			Instance = null;
		}
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	public void InitWithInventory(Inventory inventory)
	{
		if (inventory == null)
		{
			Debug.LogError("Trying to initialize TrayUI with null Inventory!");
			return;
		}
		
		trayItems.Clear();
		
		// Top and Bottom give a vertical tray and Left and Right a horizontal one; the direction
		// points from the first slot toward the later slots.
		switch (_firstSlotAlignment)	
		{
			case FirstSlotAlignment.Top:	
				_isVerticalTray = true;	
				_trayMovementDirection = Vector2.down;	
				break;	
			case FirstSlotAlignment.Bottom:	
				_isVerticalTray = true;	
				_trayMovementDirection = Vector2.up;	
				break;	
			case FirstSlotAlignment.Left:	
				_isVerticalTray = false;	
				_trayMovementDirection = Vector2.right;	
				break;	
			case FirstSlotAlignment.Right:	
				_isVerticalTray = false;	
				_trayMovementDirection = Vector2.left;	
				break;	
			default:	
				throw new ArgumentOutOfRangeException();
		}
		
		_topOfTray.anchorMax = Vector2.zero;
		_topOfTray.anchorMin = Vector2.zero;
		_topOfTray.pivot = Vector2.zero;

		Vector3 trayItemUIOffset;

		if (_isVerticalTray)
		{
			// The offset is half the gap between the prefab's rect and the slot step, taken along
			// the direction: a 158-high prefab with a step of 138 gives 10 units.
			trayItemUIOffset = _trayMovementDirection * ((trayItemPrefab.GetComponent<RectTransform>().rect.height-trayItemUIactualHeight)/2);
			InstantiateInventoryItemBackgrounds(inventory, trayItemUIactualHeight, trayItemUIOffset);
			// The top marker sits one step past the last slot, pulled back by the offset and by
			// half its own height.
			_topOfTray.transform.localPosition =
				new Vector2(0,
					_trayMovementDirection.y * (inventory.GetSize() * trayItemUIactualHeight) - trayItemUIOffset.y - _topOfTray.rect.height/2);
		}
		else
		{
			trayItemUIOffset = _trayMovementDirection * ((trayItemPrefab.GetComponent<RectTransform>().rect.width-trayItemUIactualWidth)/2);
			InstantiateInventoryItemBackgrounds(inventory, trayItemUIactualWidth, trayItemUIOffset);
			_topOfTray.transform.localPosition =
				new Vector2(_trayMovementDirection.x *
				            	(inventory.GetSize() * trayItemUIactualWidth) - trayItemUIOffset.x - _topOfTray.rect.width/2, 0);
		}
			
		
		StartCoroutine(CreateItemsContainer(inventory));
	}

	public override IEnumerator Init()
	{
		yield return base.Init();
		yield return new WaitForEndOfFrame();
	}

	private void InstantiateInventoryItemBackgrounds(Inventory inventory, float backgroundSize, Vector2 trayItemUIOffset)
	{
		for (int i = 0; i < inventory.GetSize(); ++i)
		{
			RectTransform rt = Instantiate(trayItemBGPrefab, trayItemBGParent).GetComponent<RectTransform>();
			// Background i sits i steps along the direction from the origin, minus the prefab
			// offset.
			rt.localPosition = _trayMovementDirection * (i * backgroundSize)-trayItemUIOffset;
		}
	}
	
	private IEnumerator CreateItemsContainer(Inventory inventory)
	{
		// Waits four end-of-frames after the backgrounds are instantiated before reading their
		// rects.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();

		GameObject itemsContainerGO = new GameObject();
		RectTransform itemsContainer = itemsContainerGO.AddComponent<RectTransform>();
		itemsContainerGO.transform.SetParent(trayItemBGParent.parent, false);
		itemsContainerGO.name = "itemsContainer";
		// The container copies the background parent's anchors and offsets, so items and
		// backgrounds share one coordinate frame.
		itemsContainer.anchoredPosition = trayItemBGParent.anchoredPosition;
		itemsContainer.anchorMax = trayItemBGParent.anchorMax;
		itemsContainer.anchorMin = trayItemBGParent.anchorMin;
		itemsContainer.offsetMin = trayItemBGParent.offsetMin;
		itemsContainer.offsetMax = trayItemBGParent.offsetMax;

		for (int i = 0; i < inventory.GetCapacity(); i++)
		{
			TrayItemUI item = Instantiate(trayItemPrefab, itemsContainerGO.transform);
			item.InitTrayItem(inventory.GetSlotAt(i));
			trayItems.Add(item);
		}

		int backgrondItemsCount = trayItemBGParent.childCount;
		for (int i = 0; i < inventory.GetSize(); i++)
		{
			trayItems[i].SetIsInVisibleTray();
			Transform backgroundItem;
			// Bottom and Right count backgrounds back from the last child; Top and Left start at
			// child index 2, skipping the parent's first two children.
			if (_firstSlotAlignment == FirstSlotAlignment.Bottom || _firstSlotAlignment == FirstSlotAlignment.Right)
			{
				backgroundItem = trayItemBGParent.GetChild(backgrondItemsCount - (i+1));
			}
			else
			{
				backgroundItem = trayItemBGParent.GetChild(i+2);
			}
			
			if(backgroundItem)
			{
				trayItems[i].GetComponent<RectTransform>()
					.SetPosition(
						backgroundItem.GetComponent<RectTransform>()
							.GetPosition(CoordinateSystem.IgnoreAnchorsAndPivot));
				trayItems[i].GetComponent<RectTransform>().SetSize(backgroundItem.GetComponent<RectTransform>()
					.GetSize(CoordinateSystem.IgnoreAnchorsAndPivot));
			}
		}
		
		// The slot step is read from the spacing of the first two items, so the capacity must be
		// at least two for index 1 to exist.
		firstSlotLocalPosition = trayItems[0].transformCached.localPosition;
		trayItemUIactualHeight = Math.Abs(trayItems[1].transformCached.localPosition.y - trayItems[0].transformCached.localPosition.y);
		trayItemUIactualWidth = Math.Abs(trayItems[1].transformCached.localPosition.x - trayItems[0].transformCached.localPosition.x);
		
		// Items beyond the inventory size are parked one step past the last visible slot.
		for (int i = inventory.GetSize(); i < inventory.GetCapacity(); ++i)
		{
			trayItems[i].MoveToTopOfTray(_trayMovementDirection, _isVerticalTray);
		}
	}

	private void MoveTrayItemsDown(int fromIndex, bool withAnimation)
	{
		for (int i = fromIndex; i < trayItems.Count; i++)
		{
			trayItems[i].MoveDown(_isVerticalTray, withAnimation);
		}
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "UNT0016:Incorrect event handler signature", Justification = "Generated Code")]
	private void OnLevelReady(LevelComposition composition)
	{
		LevelBalancing balancing = composition.balancing;
		// Deactivating the tray runs OnDisable, which clears Instance and unregisters this tray's
		// listeners.
		gameObject.SetActive(!balancing.hideTray);
	}

	private void OnProductDeletedWithAnimation(Inventory.Slot slot)
	{
		DeleteProduct(slot, true);
	}
	
	private void OnProductDeleted(Inventory.Slot slot)
	{
		DeleteProduct(slot, false);
	}

	private void DeleteProduct(Inventory.Slot slot, bool withAnimation)
	{
		// If the slot is not found, firstIndex stays 0 and every item is asked to slide.
		int firstIndex = 0;
		for (int i = 0; i < trayItems.Count; ++i)
		{
			if (trayItems[i].GetSlot() == slot)
			{
				TrayItemUI item = trayItems[i];
				// Example: size 3, items [a,b,c,d,e] and b removed gives [a,c,d,e,b]. Then a, c
				// and d are marked visible, and c and d slide one step, with d coming in from its
				// parked spot past the end.
				trayItems.RemoveAt(i);
				trayItems.Add(item);
				item.SetIsNotInVisibleTray();
				firstIndex = i;
				break;
			}
		}
		for (int i = 0; i < Hero.Instance.Inventory.GetSize(); i++)
		{
			trayItems[i].SetIsInVisibleTray();
		}

		// Items outside the visible tray return early from MoveDown, so only the visible items
		// from firstIndex on actually move.
		MoveTrayItemsDown(firstIndex, withAnimation);
	}
	
	private void OnLootToInventory(LootAndInventorySlot lootAndInventory)
	{
		AnimateProductToTray(lootAndInventory.loot.product, lootAndInventory.loot.parentButton.transformCached.position, GetTrayItemUIFromSlot(lootAndInventory.slot));
	}

	private TrayItemUI GetTrayItemUIFromSlot(Inventory.Slot slot)
	{
		for (int i = 0; i < trayItems.Count; ++i)
		{
			if (trayItems[i].GetSlot() == slot)
			{
				return trayItems[i];
			}
		}

		return null;
	}

	[System.Diagnostics.CodeAnalysis.SuppressMessage("CodeQuality", "UNT0016:Incorrect event handler signature", Justification = "Generated Code")]
	private void OnInventoryIsFull(Product product)
	{
		ErrorBlink();
	}

	private void ErrorBlink()
	{
		myAnimator.SetTrigger("InventoryFull");
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.trayFullSFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
	}
	
	private void AnimateProductToTray(Product aProduct,Vector3 worldPosition, TrayItemUI trayItem)
	{
		// A slot with no tray item, where GetTrayItemUIFromSlot returned null, gets no flying
		// icon.
		if (!trayItem)
			return;

		ProductToInventory productToTray = Instantiate(productToInventoryPrefab);
		Vector2 viewportCoords = PlaneProj.GetMainCamera().WorldToViewportPoint(worldPosition);

		UnityEngine.UI.CanvasScaler scaler = PopupManager.FindMainCanvas().GetComponent<UnityEngine.UI.CanvasScaler>();
		// Viewport coordinates (0..1) are scaled to canvas units: screen pixels for constant pixel
		// size, or the reference resolution when scaling with screen size; other modes keep the
		// raw values. Example: (0.5, 0.25) with a 1080x1920 reference gives (540, 480).
		switch (scaler.uiScaleMode)
		{
			case UnityEngine.UI.CanvasScaler.ScaleMode.ConstantPixelSize:
				viewportCoords.x = viewportCoords.x * Screen.width;
				viewportCoords.y = viewportCoords.y * Screen.height;
				break;
			case UnityEngine.UI.CanvasScaler.ScaleMode.ScaleWithScreenSize:
				viewportCoords.x = viewportCoords.x * scaler.referenceResolution.x;
				viewportCoords.y = viewportCoords.y * scaler.referenceResolution.y;
				break;
		}

		productToTray.transform.position = viewportCoords;
		// The position is set before parenting, and SetParent with worldPositionStays false keeps
		// local values, so the computed point becomes the icon's position local to the GUI canvas.
		productToTray.transform.SetParent(GUICanvas.transform, false);
		productToTray.InitWithSprite(aProduct.sprite, trayItem);
		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.flyingProductSFX, ScriptableObjectSingleton<GameParameters>.Instance.trayAMG);
	}
}
