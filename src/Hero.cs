/*
 * Turns player clicks into queued work for the controlled character. Listeners registered in
 * OnEnable receive clicks on items, stations, generators, objectives and service balloons, and
 * push destinations and state params onto _stateQueue. Tick runs the state machine built in Init
 * and moves to the queue head while the current state is interruptible; OnActionFinished drops the
 * finished step and starts the next one or goes idle. A static instance is set in Awake and
 * cleared in OnDisable, and an Inventory is created on levelLoaded and released on clear. Several
 * handlers compare new params with the queue so repeated clicks do not queue the same work twice.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using JetBrains.Annotations;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;
using TMPro;
using Debug = UnityEngine.Debug;
using MiveRix;
using Sirenix.OdinInspector;

[CharacterWizard("Character_", "Hero")]
public class Hero : CharacterBehaviour
{
	/// <summary>
	/// Null before Awake runs and again after OnDisable.
	/// </summary>
	public static Hero Instance => _Instance;

	private static Hero _Instance;
	private Inventory _inventory;

	public Inventory Inventory => _inventory;
	
	public static float speedBonus = 1f;
	/// <summary>
	/// A value of -1 means unset. Only CinematicMoveTo writes it, and only with a positive speed,
	/// so the last such speed carries over to later cinematics.
	/// </summary>
	private float cineSpeed = -1f;
	public bool aCustomerIsSelected = false;
	public Customer SelectedCustomer = null;
	/// <summary>
	/// Example: during a cinematic with cineSpeed 2, Speed is 2 and speedBonus is ignored;
	/// otherwise a base speed of 3 with speedBonus 1.5 gives 4.5.
	/// </summary>
	public override float Speed => LevelScheduler.Instance != null && LevelScheduler.Instance.IsPlayingCinematic() && cineSpeed > 0? cineSpeed : base.Speed * speedBonus ; 

	public override IEnumerator Init()
	{
		// Idle is the starting state; the changeState calls in this class choose among the states
		// registered here.
		this._machine = new Prime31.StateKit.SKStateMachine<CharacterBehaviour>(this, new IdleState());
		_machine.addState(new HeroMoveToState());
		_machine.addState(new CineMoveToState());
		_machine.addState(new MistakeState());
		_machine.addState(new HeroProductButtonState());
		_machine.addState(new WorkState<Generator>());
		_machine.addState(new WorkState<IngredientButton>());
		_machine.addState(new WorkState<Station>());
		_machine.addState(new HeroRestockState());
		_machine.addState(new WorkState<CookerButton>());
		_machine.addState(new WorkState<SelfCookingItemButton>());
		_machine.addState(new HeroSimpleGameState());
		_machine.addState(new WorkOnObjectiveState());
		_machine.addState(new WorkState<DeliveryObjective>());
		_machine.addState(new WorkState<RequestAttentionObjective>());
		_machine.addState(new DeliveryStates.StockDeliveryState());
		// Tick and the click handlers all use this queue, so Init must run before any of them.
		_stateQueue = new Queue<BaseParam>();
		yield return null;
	}
	
	/// <summary>
	/// Forwards the click only when the customer has a station, its pointable is enabled, and it is
	/// not the case of overridePriority with a negative priority. Example: overridePriority true
	/// with priority -1 is dropped, while overridePriority false with priority -1 is forwarded.
	/// </summary>
	private void OnServiceBalloonClicked(Customer theCustomer)
	{
		if (theCustomer.currentStation != null)
		{
			if (theCustomer.currentStation.pointable.enabled)
			{
				if (!theCustomer.currentStation.pointable.overridePriority || theCustomer.currentStation.pointable.priority >= 0)
				{
					Debug.Log("#input# Service Balloon Click forwarded " + theCustomer + " - " + theCustomer.currentStation);
					this.OnStationClickReceived(theCustomer.currentStation);
				}
				else
				{
					Debug.Log("#input# Service Balloon Click not forwarded to station! overidePriority + negative priority " + theCustomer + " - " + theCustomer.currentStation);
				}
			}
			else
			{
				Debug.Log("#input# Service Balloon Click not forwarded to station! pointable DISABLED " + theCustomer + " - " + theCustomer.currentStation);
			}
		}
		else
		{
			Debug.Log("#input# Service Balloon Click not forwarded to station! currentstation NULL " + theCustomer + " - " + theCustomer.currentStation);
		}
	}

	protected void Awake()
	{
		// A second Hero logs an error but still takes over the static reference.
		if (Instance != null)
			Debug.LogError("Multiple Instances of Hero!");

		_Instance = this;
		
		aCustomerIsSelected = false;
		
		AddParticleEventForwarder();
		AddSFXEventForwarder();
	}

	protected override void OnEnable()
	{
		// Registering inside Context(this) pairs with
		// GameEventSystem.UnregisterFromAllEvents(this) in OnDisable.
		using (GameEventSystem.Context(this))
		{
			var e = GameEventSystem.Events;
			e.heroMistake.AddListener(this.OnHeroMistake);

			e.heroStartsMoving.AddListener(this.OnHeroStartsMoving);
			e.heroArrivedAtDestination.AddListener(this.OnHeroArrivedAtDestination);

			e.workStarting.AddListener(this.OnWorkStarting);
			e.workFinished.AddListener(this.OnWorkFinished);

			e.ingredientClicked.AddListener(this.OnItemClickReceived);
			e.productClicked.AddListener(this.OnItemClickReceived);
			e.restockClicked.AddListener(this.OnItemClickReceived);
			e.cookerClicked.AddListener(this.OnItemClickReceived);
			e.selfCookingItemButtonPressed.AddListener(this.OnItemClickReceived);

			e.stationClicked.AddListener(this.OnStationClickReceived);
			e.serviceBalloonClicked.AddListener(this.OnServiceBalloonClicked);
			e.objectiveClicked.AddListener(this.OnObjectiveClicked);
			e.generatorClicked.AddListener(this.OnGeneratorClickReceived);
			
			// A generator balloon click goes through the same path as a click on the generator
			// itself.
			e.generatorBalloonClicked.AddListener(this.OnGeneratorClickReceived);
			
			e.levelReady.AddListener(this.ReplaceOnNavMesh);
			e.cinematicSkipped.AddListener(OnCineSkip);

			e.levelLoaded.AddListener(OnLevelLoaded);
			e.onClearLevel.AddListener(OnClearLevel);
			
			e.startOfShift.AddListener(OnStartOfShift);
			e.endOfShift.AddListener(OnEndOfShift);
		}

		base.OnEnable();
	}

	private void OnCineSkip()
	{
		// Waits 0.1 s, then waits until the cinematic director stops playing, and only then puts
		// the hero back on the navmesh.
		this.DelayExec(0.1f, () =>
		{
			this.DelayUntil((() => CineDirectorController.Instance.Director.state != PlayState.Playing), ReplaceHeroOnNavMesh);
		});
	}

	private void OnLevelLoaded(LevelComposition composition)
	{
		_inventory = new Inventory(composition.balancing.traySize);
		_inventory.RegisterEvents();
	}

	private void OnClearLevel()
	{
		if(_inventory != null)
		{
			_inventory.UnregisterEvents();
			_inventory = null;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
		// Also releases the inventory, so its events do not stay registered while the hero is
		// disabled.
		OnClearLevel();
		_Instance = null;
		
	}

	protected override void Tick()
	{
		_machine.update(LevelScheduler.floatLevelDeltaTime);
		
		// Peek, not Dequeue: the param stays at the head until OnActionFinished removes it.
		if(_stateQueue.Count > 0 && _machine.currentState.IsInteruptible())
		{
			BaseParam state = _stateQueue.Peek();
			_machine.changeState(state);
		}
	}

	public BaseParam FirstParamInQueue()
	{
		try
		{
			// First() throws on an empty queue, and the catch turns that case into null.
			return _stateQueue.First();
		}
		catch
		{
			return null;
		}
	}
	
	/// <summary>
	/// Inventory is only set after levelLoaded; before that this dereferences null.
	/// </summary>
	public bool WillConsumeAnyProductFromInventory()
	{
		for (int i = 0; i < Inventory.GetSize(); i++)
		{
			var iSlot = Inventory.GetSlotAt(i);
			if (iSlot.product == null)
				continue;

			if (WillConsumeProduct(iSlot.product))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Looks only at station work params, and matches the product by equality against the
	/// ProductRequest of the customer's current order.
	/// </summary>
	private bool WillConsumeProduct(Product product)
	{
		foreach (BaseParam baseParam in _stateQueue)
		{
			StationWorkStateParam stationWorkStateParam = baseParam as StationWorkStateParam;
			if (stationWorkStateParam == null) continue;
			ProductRequest request = stationWorkStateParam.customer.currentOrder.service as ProductRequest;
			if (request != null && request.product == product)
				return true;
		}
		return false;
	}

	protected void OnHeroMistake(GameButton button)
	{
		// Drops the head step, if there is one, before switching to MistakeState.
		if(StateQueueCount() > 0)
			_stateQueue.Dequeue();

		this._machine.changeState<MistakeState>();

		SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.heroMistakeSFX, ScriptableObjectSingleton<GameParameters>.Instance.heroAMG);
	}

	public void StopCurrentState()
	{
		if(_stateQueue.Any())
		{
			_stateQueue.Dequeue();
		}

		// Goes idle even when more steps are queued; starting the next head is then left to Tick.
		this._machine.changeState<IdleState>();
	}

	protected void OnWorkStarting(GameButton button)
	{
		this.Character.work = true;
	}

	protected void OnWorkFinished(GameButton button)
	{
		this.Character.work = false;
	}

	private void OnStartOfShift(LevelComposition arg0)
	{
		this.Character.autoEyeBlinkEnabled = true;
	}

	private void OnEndOfShift()
	{
		this.Character.autoEyeBlinkEnabled = false;
	}

	protected void OnHeroStartsMoving(ICharacterDestination destination)
	{
		currentStation = null;
		
		// Moving to a plain navmesh point or an ingredient button keeps compounds; any other
		// destination cancels all of them.
		if(destination is NavmeshPoint || destination is IngredientButton)
		{
			return;
		}

		GameEventSystem.Events.allCompoundsCancelled.Invoke();
	}

	protected void OnHeroArrivedAtDestination(ICharacterDestination destination)
	{
		GameButton gameButton = destination as GameButton;
		
		if (gameButton)
		{
			gameButton.StopHighlight();
		}

		// Becomes null when the destination is not a Station.
		currentStation = destination as Station;
	}

	private void OnItemClickReceived(ItemButton theItemButton)
	{
		if (theItemButton.heroPoints == null || theItemButton.heroPoints.Length == 0)
		{
			Debug.LogError("You are trying to move to " + theItemButton.name + " but it has no hero forwardAnchor");
			return;
		} 

		// This check runs only when nothing is queued; with pending steps the click is queued
		// without it.
		if (_stateQueue.Count == 0 && !theItemButton.CanHeroWorkOnButton(this))
		{
			GameEventSystem.Events.heroMistake.Invoke(theItemButton);
			return;
		}

		// The destination goes in before the work params, so the hero walks there before working.
		EnqueueCharacterDestination(theItemButton);
		theItemButton.Highlight();

		BaseParam[] theParams = theItemButton.CreateStateParams();
		if (theParams != null)
			EnqueueStateParams(theParams);
	}

	private void OnObjectiveClicked(BaseObjective objective)
	{
		this.EnqueueCharacterDestination(objective);
		BaseParam[] theParams = objective.CreateStateParams();
		if (theParams != null)
			EnqueueStateParams(theParams);
	}

	private void OnStationClickReceived(Station theStation)
	{
		// A station click while a customer is selected ends the selection, and the click is
		// consumed if that customer's order targets this station's parameters. SelectedCustomer
		// must be set whenever the flag is true.
		if (aCustomerIsSelected == true)
		{
			Debug.Log("#input# StationClickExit: customer is selected " + theStation);;
			aCustomerIsSelected = false;
			if(SelectedCustomer.currentOrder.station == theStation.parameters)
				return;
		}
		// Checkout stations are not worked on from a click.
		if (theStation is CheckoutStation)
			return;

		if (theStation.heroPoints == null || theStation.heroPoints.Length == 0)
		{
			return;
		}

		if (!theStation.AccessibleByHero())
		{
			Debug.Log("#input# StationClickExit: station not accessible by hero " + theStation);;
			return;
		}

		if (theStation.IsOccupied() && !theStation.GetOccupant().RequiresHero())
		{
			Debug.Log("#input# StationClickExit: occupant does not  require hero " + theStation + " - " + theStation.GetOccupant());;
			return;
		}

		if (_stateQueue.Count == 0 && !theStation.CanHeroWorkOnButton(this))
		{
			Debug.Log("#input# StationClickExit: hero not able to work " + theStation);;
			GameEventSystem.Events.heroMistake.Invoke(theStation);

			return;
		}

		// The occupant takes precedence over a customer who only holds a reservation.
		Customer customer = null;
		if (theStation.IsOccupied())
			customer = theStation.GetOccupant();
		else if (theStation.IsReserved())
			customer = theStation.GetCustomerReservation();

		// The highlight is shown even when no customer is found below.
		theStation.Highlight();

		if (customer == null)
		{
			Debug.Log("#input# StationClickExit: no costumer " + theStation);;
			//NOTHING TO GET HERE
			return;
		}

		BaseParam param = theStation.CreateStateParam(customer);
		if (param != null)
		{
			// With two or more params queued, the second comparison replaces the first. Example:
			// for a queue [A, B, P], the last entry P matches, but the result is then taken from B
			// and ends up false.
			int test = _stateQueue.Count;
			bool alreadyAssigned = false;
			if(test > 0)
				alreadyAssigned = _stateQueue.ElementAt(test-1).Equals(param);
			if(test > 1)
				alreadyAssigned = _stateQueue.ElementAt(test-2).Equals(param);

			// For station work params, the earlier result is replaced: the click is a duplicate
			// only if the param is anywhere in the queue and the order is a ProductRequest or a
			// HeroService with a game prefab.
			var workParam = param as StationWorkStateParam;
			if (workParam != null)
				alreadyAssigned = _stateQueue.Contains(param)
					&& (workParam.customer.currentOrder.service is ProductRequest
					    || (workParam.customer.currentOrder.service as HeroService)?.resultGame.gamePrefab != null);

			if (alreadyAssigned == false )
			{
				// Loot is checked before enqueueing, so an inventory slot is reserved for the
				// product this work will yield.
				CheckForLoot(theStation);
				EnqueueCharacterDestination(theStation);
				EnqueueStateParam(param);
			}
			else
			{
				Debug.Log("#input# StationClickExit: work already assigned " + theStation);;
			}
		} 
	}

	private void CheckForLoot(Station theStation)
	{
		// Reads the occupant, or the reserving customer when the station is only reserved; a station
		// that is only reserved reaches here with a customer.
		var stationCustomer = theStation.IsOccupied() ? theStation.GetOccupant() : theStation.GetCustomerReservation();
		// Finds the service by name in the station parameters, then matches loot entries against
		// that service object.
		var serviceAsked = theStation.parameters.GetServiceByName((stationCustomer.currentOrder.service).name);
		var loot = theStation.LootByService.FirstOrDefault(o => o.Service == serviceAsked);
		if (loot != null)
		{
			Inventory.ReserveSlot(new Inventory.ProductReservation(loot.LootObject.product));
		}
	}

	private void OnGeneratorClickReceived(Generator generator)
	{
		if (generator.heroPoints == null || generator.heroPoints.Length == 0)
		{
			return;
		}

		if (_stateQueue.Count == 0 && !generator.CanHeroWorkOnButton(this))
		{
			GameEventSystem.Events.heroMistake.Invoke(generator);

			return;
		}

		EnqueueCharacterDestination(generator);
		generator.Highlight();

		// Only the first param is used. The destination and the highlight are already queued even
		// when this param turns out to be assigned already.
		BaseParam param = generator.CreateStateParams()[0];
		int test = _stateQueue.Count;

		bool alreadyAssigned = false;
		if(test > 0)
			alreadyAssigned = _stateQueue.ElementAt(test-1).Equals(param);
		if(test > 1)
			alreadyAssigned = _stateQueue.ElementAt(test-2).Equals(param);
		
		if (alreadyAssigned == false )
		{
			EnqueueStateParam(param);
		}
	}

	public override void CinematicMoveTo(Vector3 position, float speed=-1)
	{
		// A speed of zero or less keeps the previous cineSpeed.
		if(speed > 0)
			cineSpeed = speed;
		
		CineMoveToParam p = new CineMoveToParam(position, NavmeshPoint.SpaceParam.WorldSpace);
		EnqueueStateParam(p);
	}

	/// <summary>
	/// Calls to this method are compiled out outside the editor.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void CheckMouseClic()
	{
		if (Input.GetMouseButtonDown(1))
		{
			// A right click queues a walk to the clicked point.
			NavmeshPoint pickedNavmeshPoint = new NavmeshPoint(PlaneProj.GetMainCamera().ScreenToWorldPoint(Input.mousePosition), NavmeshPoint.SpaceParam.ScreenSpace);
			EnqueueCharacterDestination(pickedNavmeshPoint);
		}
	}

	public bool HasProductOrIngredientWorkStep()
	{
		return _stateQueue.Count > 0 && _stateQueue.Any(param => param is HeroProductButtonParam || param is WorkStateParam<IngredientButton>);
	}

	public void DoDelivery(Delivery delivery)
	{
		StartCoroutine(AnimatedTakeDelivery(delivery));
	}

	/// <summary>
	/// Waits giveTime in level time. It then reports the product as consumed if there is one,
	/// raises deliverySuccess unless the delivery has a stock object, and finally parents the
	/// spawned object to the right hand, or to the hero's transform when no hand is set, keeping
	/// its local pose.
	/// </summary>
	IEnumerator AnimatedTakeDelivery(Delivery delivery)
	{
		yield return new WaitForDurationInLevel(delivery.giveTime);
		if (delivery.product)
		{
			GameEventSystem.Events.inventoryProductConsumed.Invoke(delivery.product.product);
		}

		if (!delivery.stockObject)
		{
			GameEventSystem.Events.deliverySuccess.Invoke(delivery);
		}


		if (delivery.instanciedObject)
		{
			delivery.instanciedObject.transform.SetParent(Character.rightHand ?? transform, false);
		}
	}

	public override void OnActionFinished()
	{
		//Remove past state.
		_stateQueue.Dequeue();

		if (_stateQueue.Any())
		{
			BaseParam newState = _stateQueue.Peek();
			_machine.changeState(newState);
		}
		else
		{
			_machine.changeState<IdleState>();
		}
	}

	public void ReplaceOnNavMesh(LevelComposition level)
	{
		Debug.Log("XXX ReplaceOnNavMesh");

		CheckoutStation checkoutStation = FindObjectOfType<CheckoutStation>();
		if (checkoutStation)
		{
			// Uses the checkout's first hero point, so that station needs at least one.
			transformCached.position = checkoutStation.heroPoints[0].WorldPosition;
		}
		else
		{
			// Snaps only when a navmesh point lies within 0.1 of the converted position; otherwise
			// the position stays unchanged.
			if(NavMesh.SamplePosition(PlaneProj.Instance.WorldToNavmesh(transformCached.position), out NavMeshHit hit, 0.1f, NavMesh.AllAreas))
			{
				this.transformCached.position = PlaneProj.Instance.NavmeshToWorld(hit.position);
			}
		}

		// force heo to look down as accessory may have adapted height and makes the hero look at the sky
		SetLookAt(transformCached.position + Vector3.down);
	}

	[CheatFunction(CheatCategory.InGame)]
	private static void ReplaceHeroOnNavMesh()
	{
		Hero hero = FindObjectOfType<Hero>();
		if (hero == null)
			return;
		
		// ReplaceOnNavMesh does not read its level argument, so passing null is enough.
		hero.ReplaceOnNavMesh(null);
	}
	
	[CheatFunction(CheatCategory.Data, true)]
	private static void DeleteAllPlayerData()
	{
		TMPPopupDialog dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
		// Button index 1 ("Sure") clears and saves PlayerPrefs, then quits, and does so only after
		// the dialog has closed.
		dialog.Init(delegate (int clicked) {dialog.Close(delegate() { if (clicked == 1) { PlayerPrefs.DeleteAll(); PlayerPrefs.Save(); Application.Quit();} }); },
			"Clear player prefs", "This will reset everything, are you sure?",
			new string[] { "No", "Sure" });
	}

	/// <summary>
	/// Returns true as soon as any of the given params is found in the queue by equality.
	/// </summary>
	public bool QueueHasParams(BaseParam[] slotReservationBaseParams)
	{
		foreach (var stateParam in slotReservationBaseParams)
		{
			if(_stateQueue.Contains(stateParam))
				return true;
		}

		return false;
	}
}
