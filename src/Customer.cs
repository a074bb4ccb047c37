/*
 * Runs one customer character from its spawn to its exit. OnEnable builds a fresh state machine
 * and an empty queue of state parameters, resets the order index, and registers the customer in a
 * static list that all instances share. SetParameters then supplies the order list and the mood.
 * OnSpawn sends the customer to a waiting-room seat or into the room's queue. Each finished state
 * calls OnActionFinished, which starts the next queued step. ValidateCurrentOrder moves on to the
 * next order, or to checkout once the last order is done. The customer leaves through ExitState
 * when the queue runs dry.
 */
using System.Collections;
using System.Collections.Generic;
using Prime31.StateKit;
using ELRENOR;
using ELRENOR.Core;
using static ELRENOR.GameEventSystem;
using UnityEngine;

[CharacterWizard("", "Customer")]
public class Customer : CharacterBehaviour
{
    [Header("Customer")]
    public CustomerMood mood;
    public CustomerMoodUI moodUI;
    /// <summary>
    /// Pushed to the animator's "handUp" bool by UpdateAnimatorParameters. OnSelected sets it,
    /// OnDeselected clears it, and OnEnable resets it.
    /// </summary>
    public bool handUp;
    /// <summary>
    /// Remembers which animator bool is switched on, so that a later empty call can switch it off
    /// again.
    /// </summary>
    protected string currentWaitingAnimation;
    protected CustomerParameters parameters;
    /// <summary>
    /// Index into parameters.orderList. OnEnable resets it to 0, and only GetNextOrder moves it
    /// forward.
    /// </summary>
    protected int currentOrderIndex;
    public SimpleInstancedMaterialControl[] materialControlers;

    [Space(6), SerializeField]
    protected Renderer headRenderer;
    [SerializeField]
    protected Renderer bodyRenderer;

    /// <summary>
    /// True only while the state machine is in ExitState. AllCustomersCheckedOut relies on this.
    /// </summary>
    public virtual bool IsCheckedOut => _machine.currentState is ExitState;

    public int CurrentOrderIndex => currentOrderIndex;

    /// <summary>
    /// Moves to the next order if one exists and fires customerStartNextOrder with the new index.
    /// With three orders and index 1, it fires 2 and returns orderList[2]. At index 2 it fires -1,
    /// returns null and leaves the index unchanged.
    /// </summary>
    protected CustomerParameters.Order GetNextOrder()
    {
        if (currentOrderIndex + 1 < parameters.orderList.Count)
        {
            Events.customerStartNextOrder.Invoke(new CustomerNextOrderData(this, currentOrderIndex+1));
            // The pre-increment makes the stored index and the returned order point at the same
            // new entry.
            return parameters.orderList[++currentOrderIndex];
        }

        Events.customerStartNextOrder.Invoke(new CustomerNextOrderData(this, -1));
        return null;
    }

    void Awake()
    {
        AddParticleEventForwarder();
        AddSFXEventForwarder();
    }

    /// <summary>
    /// Chooses the balloon prefab by checking the service name for the treatment names in
    /// GameParameters. The artifact check runs first, so a name that matches several gets the
    /// artifact prefab. Optional, currency and mouse finds share the optional prefab, and any other
    /// service uses the default balloon.
    /// </summary>
    public void CreateServiceBalloon(Service theService)
    {
        bool hideBalloonWhileDig = false;
        ServiceBalloon balloon;
        if (theService.name.Contains(ScriptableObjectSingleton<GameParameters>.Instance.TreatmentArtifactFound))
        {
            balloon = BalloonManager.Instance.CreateServiceBalloon(Character.GetBalloonAnchorPosition(), theService, Singleton<BalloonManager>.Instance.Parameters.artifactBalloonPrefab);
            hideBalloonWhileDig = true;
        }
        else if (theService.name.Contains(ScriptableObjectSingleton<GameParameters>.Instance.TreatmentOptionalFound) ||
            theService.name.Contains(ScriptableObjectSingleton<GameParameters>.Instance.TreatmentCurrencyFound) ||
            theService.name.Contains(ScriptableObjectSingleton<GameParameters>.Instance.TreatmentMouseFound))
        {
            balloon = BalloonManager.Instance.CreateServiceBalloon(Character.GetBalloonAnchorPosition(), theService, Singleton<BalloonManager>.Instance.Parameters.optionalBalloonPrefab);
            hideBalloonWhileDig = true;
        }
        else
            balloon = BalloonManager.Instance.CreateServiceBalloon(Character.GetBalloonAnchorPosition(), theService);
        // Links the balloon and the character both ways, so the balloon can reach this customer
        // and the character can close it later.
        balloon.Customer = this;
        Character.Balloon = balloon;

        // Dig-find balloons are faded out while the tell-story option for them is active.
        if (hideBalloonWhileDig && TellStoryEvent.ShowDigFindBalloons)
            Character.BalloonTellStoryFaderEnable(false);
    }

    /// <summary>
    /// Scans from the current order onward, current order included, and returns the first service
    /// that is not a SelfTreatment. Returns null if only self-treatments remain.
    /// </summary>
    public Service GetNextNotSelfTreatment()
    {
        for (int i = currentOrderIndex; i < parameters.orderList.Count; i++)
        {
            if (!(parameters.orderList[i].service is SelfTreatment))
            {
                return parameters.orderList[i].service;
            }
        }

        return null;
    }

    public CustomerParameters Parameters => parameters;

    /// <summary>
    /// Returns null instead of throwing when no parameters are set or the index is past the end of
    /// the list.
    /// </summary>
    public CustomerParameters.Order currentOrder
    {
        get
        {
            return (parameters != null && parameters.orderList != null && currentOrderIndex < parameters.orderList.Count)
                ? parameters.orderList[currentOrderIndex]
                : null;
        }
    }

    /// <summary>
    /// Static, so a single value scales the speed of every customer.
    /// </summary>
    public static float speedBonus = 1f;

    public override float Speed => base.Speed * speedBonus;

    /// <summary>
    /// Holds only enabled customers: OnEnable adds each one and OnDisable removes it.
    /// </summary>
    protected static List<Customer> customers = new List<Customer>();

    /// <summary>
    /// TrueForAll returns true on an empty list, so this is true when no customers are active.
    /// </summary>
    public static bool AllCustomersCheckedOut => customers.TrueForAll(c => c.IsCheckedOut);

    public bool LuggageHasBeenSet => _luggageSet;

    private Luggage _luggage = null;
    /// <summary>
    /// The setter works once only. A second assignment throws, even if the first value was null. A
    /// null value marks the luggage as set but spawns no model.
    /// </summary>
    public Luggage Luggage
    {
        get => _luggage;
        set
        {
            if (_luggageSet) throw new System.Exception(name + " has already been given a luggage");

            _luggageSet = true;
            _luggage = value;
            if (!value) return;

            // The spawned model's transform is what the animator parameter, the deposit, pickup
            // and reparent methods all act on.
            luggageTransform = value.InstantiateForGameIn3D(Character.rightHand).transform;
        }
    }
    private bool _luggageSet = false;

    Transform luggageTransform = null;

    /// <summary>
    /// When false, Tick skips both the state machine and the mood update. SetUpdatable toggles it.
    /// </summary>
    private bool notInSimpleGame = true;

    public static void DisableAllCustomers()
    {
        for (int i = 0; i < customers.Count; ++i)
        {
            customers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Parameters must be stored before FulfillRequirement runs, because that method reads the
    /// order list.
    /// </summary>
    public void SetParameters(CustomerParameters param)
    {
        parameters = param;

        mood.InitWithHeartsAndCustomer(param.initialMood, param.maxMood, this);

        FulfillRequirement();
    }

    /// <summary>
    /// Collects constraints from the spawner location, the level balancing and each order's
    /// service. It sorts them by descending priority and fulfils every constraint tied at the top.
    /// For example, priorities 2, 5, 5, 1 sort to 5, 5, 2, 1, so the two constraints with priority
    /// 5 are fulfilled.
    /// </summary>
    protected virtual void FulfillRequirement()
    {
        var level = Singleton<LevelScheduler>.Instance.CurrentLevel;
        List<CustomerConstraint> constraints = new List<CustomerConstraint>();

        var spawnerConstraint = CustomerSpawner.Instance.GetLocationConstraints();
        if (spawnerConstraint)
        {
            constraints.Add(spawnerConstraint);
        }

        var levelConstraint = level.GetBalancingConstraints();
        if (levelConstraint)
        {
            constraints.Add(levelConstraint);
        }

        foreach (var order in parameters.orderList)
        {
            var requiredConstraint = order.service.requiredConstraint;
            if (requiredConstraint)
            {
                constraints.Add(requiredConstraint);
            }
        }

        if (constraints.Count <= 0) return;

        // We sort the elements so the one with the highest priority is at the start of the list
        if (constraints.Count > 1)
        {
            // The comparer r2 - r1 gives descending order.
            constraints.Sort((r1, r2) => r2.priority - r1.priority);
        }

        // every constraint sharing the highest priority is fulfilled
        int maxPriority = constraints[0].priority;
        constraints[0].FulFill(this);
        for (int i = 1; i < constraints.Count; i++)
        {
            if (constraints[i].priority != maxPriority)
            {
                break;
            }
            constraints[i].FulFill(this);
        }
    }

    /// <summary>
    /// Swaps shared materials rather than instancing new ones. A renderer that is missing is
    /// skipped.
    /// </summary>
    public void ChangeOutfit(CustomerOutfit outfit)
    {
        if (headRenderer) headRenderer.sharedMaterial = outfit.headMaterial;
        if (bodyRenderer) bodyRenderer.sharedMaterial = outfit.bodyMaterial;
    }

    /// <summary>
    /// True only in AskForServiceState, when the current order is a ProductRequest for exactly this
    /// product.
    /// </summary>
    public bool IsAskingFor(Product product)
    {
        if (GetCurrentStateType() != typeof(AskForServiceState)) return false;
        if (currentOrder == null) return false;
        ProductRequest theProductRequest = currentOrder.service as ProductRequest;
        if(theProductRequest == null) return false;
        return theProductRequest.product == product;
    }

    /// <summary>
    /// Without a WaitingRoom this returns before setting any state. With a free seat, the customer
    /// reserves it and walks there, and the current order's step is queued for arrival. Otherwise
    /// the customer joins the room's queue and walks to the extra customer point, or to the room's
    /// position if that point is missing. There it waits for extraClientWaitTime and then heads for
    /// the farthest exit.
    /// </summary>
    public void OnSpawn()
    {
        var waitingRoom = Singleton<WaitingRoom>.Instance;
        if (!waitingRoom) return;

        var emptySeat = waitingRoom.GetFirstEmptyStation();
        Station firstStationToTry;
        if (emptySeat)
        {
            emptySeat.ReserveStation(this);
            firstStationToTry = emptySeat;
            // Set before GetCurrentOrderParam, which compares the order's station with the seat to
            // pick the follow-up state.
            currentStation = emptySeat;
            MoveToParam param = new MoveToParam(emptySeat);
            // Queued before the state changes, so the move state's completion dequeues it through
            // OnActionFinished.
            EnqueueStateParam(GetCurrentOrderParam());
            _machine.changeState(param);
        }
        else
        {
            waitingRoom.AddCustomerToQueue(this);
            firstStationToTry = null;
            MoveToParam paramMoveTo = new MoveToParam(new NavmeshPoint(
                CustomerSpawner.GetFarthestExitPoint(this, false),
                NavmeshPoint.SpaceParam.WorldSpace));
            var paramWaitForWaitingRoom = new WaitForWaitingRoomParams(Singleton<WaitingRoom>.Instance.extraClientWaitTime);

            // The queue runs in order: the waiting state first, then the walk to the exit. Both
            // start after the customer reaches the point chosen below.
            EnqueueStateParams(paramWaitForWaitingRoom, paramMoveTo);

            var anchorPoint = (AnchorPoint)waitingRoom.extraCustomerPoint;
            MoveToParam paramMoveToPoint = anchorPoint != null ?  new MoveToParam(anchorPoint) :
                new MoveToParam(new NavmeshPoint(waitingRoom.transform.position, NavmeshPoint.SpaceParam.WorldSpace));

            _machine.changeState(paramMoveToPoint);
        }

        // The integer Random.Range excludes its maximum, so idleIndex becomes 0, 1 or 2.
        Character.characterAnimator.SetFloat("idleIndex", Random.Range(0, 3));
        // Repeats the seat assignment in the first branch and clears the station in the queue
        // branch.
        currentStation = firstStationToTry;
    }

    public override IEnumerator Init()
    {
        if (!moodUI) moodUI = GetComponent<CustomerMoodUI>();
        yield return null;
    }

    /// <summary>
    /// Everything is rebuilt on each enable, so a re-enabled customer starts again from its first
    /// order with no station and an empty queue.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        Character.onUpdateAnimationParameters += UpdateAnimatorParameters;
        Character.audioMixerGroup = ScriptableObjectSingleton<GameParameters>.Instance.customerAMG;

        _machine = new SKStateMachine<CharacterBehaviour>(this);

        _machine.addState(new CustomerMoveToState());
        _machine.addState(new AskForStationState());
        _machine.addState(new AskForServiceState());
        _machine.addState(new AskForCheckoutState());
        _machine.addState(new SelfTreatmentState());
        _machine.addState(new CustomerCheckoutState());
        _machine.addState(new ExitState());

        _machine.addState(new AutomaticAssignStationState());

        _machine.addState(new WaitForWaitingRoom());


        _stateQueue = new Queue<BaseParam>();

        currentOrderIndex = 0;
        currentStation = null;

        handUp = false;

        Events.customerBecomesGolden.AddListener(OnBecomesGolden, this);
        Events.moodIncreased.AddListener(OnMoodIncreased, this);
        Events.moodDecreased.AddListener(OnMoodDecreased, this);
        Events.customerLuggageWeighted.AddListener(OnCustomerLuggageWeighted, this);

        customers.Add(this);
    }

    /// <summary>
    /// Undoes OnEnable: it removes the animation hook, leaves the static list and drops every event
    /// listener registered for this object.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        Character.onUpdateAnimationParameters -= UpdateAnimatorParameters;

        customers.Remove(this);
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    /// <summary>
    /// Finds skinned renderers named exactly "Head" and "Body", inactive ones included; a later
    /// match overwrites an earlier one. The material controllers are gathered without inactive
    /// children.
    /// </summary>
    public void LinkParameters()
    {
        var characterRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        foreach (SkinnedMeshRenderer characterRenderer in characterRenderers)
        {
            switch (characterRenderer.name)
            {
                case "Head":
                    headRenderer = characterRenderer;
                    break;
                case "Body":
                    bodyRenderer = characterRenderer;
                    break;
            }
        }

        materialControlers = gameObject.GetComponentsInChildren<SimpleInstancedMaterialControl>();

        mood = GetComponent<CustomerMood>();
        moodUI = GetComponent<CustomerMoodUI>();
    }

    /// <summary>
    /// The state machine advances on the level's delta time, but mood uses Time.deltaTime and stays
    /// paused during cinematics.
    /// </summary>
    protected override void Tick()
    {
        if (notInSimpleGame)
        {
            var deltaTime = Time.deltaTime;
            var isPlayingCinematic = Singleton<LevelScheduler>.Instance.IsPlayingCinematic();

            _machine.update(LevelScheduler.floatLevelDeltaTime);

            if (!isPlayingCinematic)
            {
                mood.UpdateMood(deltaTime);
            }
        }
    }

    protected void UpdateAnimatorParameters()
    {
        Character.characterAnimator.SetBool("handUp",handUp);

        // 1 while a luggage transform is held, 0 otherwise.
        Character.characterAnimator.SetFloat("luggage", luggageTransform?1f:0f);
    }

    /// <summary>
    /// An empty or null name switches off the remembered bool and forgets it. Switching straight
    /// from one name to another leaves the earlier bool unchanged, so pass null first to clear it.
    /// </summary>
    public void SetCurrentWaitingAnimation(string waitingAnimation, bool value = true)
    {
        if (string.IsNullOrEmpty(waitingAnimation))
        {
            if (!string.IsNullOrEmpty(currentWaitingAnimation))
            {
                Character.AnimatorSetBool(currentWaitingAnimation, false);
            }

            currentWaitingAnimation = null;
        } else {
            Character.AnimatorSetBool(waitingAnimation, value);
            currentWaitingAnimation = waitingAnimation;
        }
    }

    /// <summary>
    /// Does nothing if either transform is missing or the luggage already has this parent.
    /// SetParent with false keeps the luggage's local pose instead of its world pose.
    /// </summary>
    public void ChangeLuggageParent(Transform luggageParent, int frameDelay = 0)
    {
        if (!luggageParent || !luggageTransform) return;
        if (luggageTransform.parent == luggageParent) return;

        if (frameDelay <= 0)
            luggageTransform.SetParent(luggageParent, false);
        else
            StartCoroutine(CoroutineSetLuggageParentDelay(luggageParent, frameDelay));
    }

    /// <summary>
    /// Waits frameDelay end-of-frame yields; a delay of 2 yields twice. The field is checked again
    /// afterwards, because the luggage may have been deposited or destroyed in the meantime.
    /// </summary>
    IEnumerator CoroutineSetLuggageParentDelay(Transform luggageParent, int frameDelay = 1)
    {
        while(frameDelay-->0)
            yield return new WaitForEndOfFrame();

        if (luggageTransform) luggageTransform.SetParent(luggageParent, false);
    }

    /// <summary>
    /// The hover highlight applies only while the customer is asking for a station.
    /// </summary>
    public void OnPointerEnter()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        if (_machine.currentState is AskForStationState)
        {
            for (int i = materialControlers.Length - 1; i >= 0; i--)
            {
                materialControlers[i].FadeInEmission(gp.materialHighlightEmission, gp.materialHighlightFadeSpeed);
            }
        }
    }

    public void OnPointerExit()
    {
        GameParameters gp = ScriptableObjectSingleton<GameParameters>.Instance;
        if (_machine.currentState is AskForStationState)
        {
            for (int i = materialControlers.Length - 1; i >= 0; i--)
            {
                materialControlers[i].FadeOutEmission(gp.materialHighlightEmission, gp.materialHighlightFadeSpeed);
            }
        }
    }

    /// <summary>
    /// These highlight helpers forward the same call to every material controller found by
    /// LinkParameters. They throw if that array was never filled.
    /// </summary>
    public void HighlightBlink()
    {
        for (int i = materialControlers.Length - 1; i >= 0; i--)
        {
            materialControlers[i].HighlightBlink();
        }
    }

    public virtual void StopHighlightBlink()
    {
        for (int i = materialControlers.Length - 1; i >= 0; i--)
        {
            materialControlers[i].StopHighlightBlink();
        }
    }

    public void HighlightFade()
    {
        for (int i = materialControlers.Length - 1; i >= 0; i--)
        {
            materialControlers[i].FadeInEmission();
        }
    }

    public void StopHighlightFade()
    {
        for (int i = materialControlers.Length - 1; i >= 0; i--)
        {
            materialControlers[i].FadeOutEmission();
        }
    }

    public void StopAllHighlights()
    {
        for (int i = materialControlers.Length - 1; i >= 0; i--)
        {
            materialControlers[i].StopHighlight();
        }
    }

    #region BHV

    /// <summary>
    /// Automatic services get a station assigned without the player; other services ask the player
    /// to choose one.
    /// </summary>
    private BaseParam GetStationParam(CustomerParameters.Order order)
    {
        return order.service.IsAutomatic
            ? new AutomaticAssignStationParam(order)
            : new AskForStationParam(order);
    }

    /// <summary>
    /// With no station, or a station whose parameters differ from the order's station, the customer
    /// must first get a station. Otherwise the order runs as self-treatment or as a service
    /// request. A station being set assumes currentOrder is not null.
    /// </summary>
    public BaseParam GetCurrentOrderParam()
    {
        if (!currentStation)
        {
            return GetStationParam(currentOrder);
        }

        if (currentOrder.station != currentStation.parameters)
        {
            return GetStationParam(currentOrder);
        }

        if (currentOrder.service is SelfTreatment)
            return new SelfTreatmentParam(currentOrder);

        return new AskForServiceParam(currentOrder);
    }

    /// <summary>
    /// Each finished state pulls the next queued step. Only an empty queue ends the visit.
    /// </summary>
    public override void OnActionFinished()
    {
        if (_stateQueue.Count > 0)
        {
            var param = _stateQueue.Dequeue();
            _machine.changeState(param);
            return;
        }

        OnEmptyQueueAfterActionFinished();
    }

    /// <summary>
    /// Subclasses can override this to do something other than exit.
    /// </summary>
    protected virtual void OnEmptyQueueAfterActionFinished()
    {
        _machine.changeState<ExitState>();
    }

    /// <summary>
    /// Needs a current station to free. The queue is cleared so the pending steps cannot run after
    /// the customer leaves.
    /// </summary>
    public virtual void OnMoodDeadWhileAsking()
    {
        currentStation.FreeStation();
        currentStation = null;

        ClearStateQueue();
        MoveToParam paramMoveTo = new MoveToParam(new NavmeshPoint(
            CustomerSpawner.GetFarthestExitPoint(this, true),
            NavmeshPoint.SpaceParam.WorldSpace));
        _machine.changeState(paramMoveTo);
    }
    #endregion BHV

    #region EVENT

    protected void OnMoodIncreased(Customer customer)
    {
        if (customer != this) return;
    }

    /// <summary>
    /// Mood events are broadcast to all customers, so each handler ignores events about other
    /// customers.
    /// </summary>
    protected void OnMoodDecreased(Customer customer)
    {
        if (customer != this)
            return;

        Character.PlaySFX(ScriptableObjectSingleton<GameParameters>.Instance.customerMoodDecreasedSFX);
    }

    protected void OnBecomesGolden(Customer customer)
    {
        if (customer != this)
            return;

        Character.PlaySFX(ScriptableObjectSingleton<GameParameters>.Instance.customerBecomesGoldenSFX);
    }

    /// <summary>
    /// Hands the luggage to newParent and retracts its handle. It returns the transform, or null if
    /// none is held, so that PickupLuggage can give it back later.
    /// </summary>
    public Transform DepositLuggage(Transform newParent)
    {
        var luggage = luggageTransform;
        luggageTransform = null;
        if (luggage != null)
        {
            luggage.SetParent(newParent, false);

            var handle = luggage.GetComponent<RetractableHandle>();
            if (handle)
            {
                handle.Retracted = true;
            }
        }
        return luggage;
    }

    /// <summary>
    /// Always overwrites the held transform, so passing null simply clears it.
    /// </summary>
    public void PickupLuggage(Transform luggage)
    {
        luggageTransform = luggage;
        if (!luggage) return;

        luggage.SetParent(Character.rightHand, false);

        var handle = luggage.GetComponent<RetractableHandle>();
        if (handle)
        {
            handle.Retracted = false;
        }
    }

    /// <summary>
    /// Destroys only the model; the one-shot Luggage setter stays locked.
    /// </summary>
    protected void OnCustomerLuggageWeighted(Customer customer)
    {
        if (customer != this)
            return;

        if (luggageTransform)
            Destroy(luggageTransform.gameObject);
        luggageTransform = null;
    }

    /// <summary>
    /// Closes the balloon and moves to the next order. If one exists, it goes straight to that
    /// order's station or service step. After the last order, the customer goes to checkout: to a
    /// free spot if there is one, otherwise into the checkout queue.
    /// </summary>
    public virtual void ValidateCurrentOrder()
    {
        this.Character.CloseBalloon();

        var nextOrder = GetNextOrder();

        if (nextOrder != null)
        {
            var param = GetCurrentOrderParam();
            _machine.changeState(param);
            return;
        }

        var spot = CheckoutStation.Instance.GetFirstFreeSpot();

        // On first free spot
        if (spot != null)
        {
            // Needs a current station. The new reservation replaces it, and currentStation then
            // points at the checkout station.
            currentStation.FreeStation();
            spot.ReserveSpot(this);
            var paramCheckout = new CustomerCheckoutParam(spot);
            EnqueueStateParam(paramCheckout);

            currentStation = CheckoutStation.Instance;
            var paramMoveTo = new MoveToParam(CheckoutStation.Instance);
            _machine.changeState(paramMoveTo);
        }
        else // Go in queue
        {
            CheckoutStation.Instance.AddCustomerToQueue(this);
            var param = new AskForCheckoutParam();
            _machine.changeState(param);
        }
    }

    /// <summary>
    /// Only service balloons can show a mistake; any other balloon is ignored.
    /// </summary>
    public void DisplayMistake()
    {
        ServiceBalloon balloon = this.Character.GetBalloon() as ServiceBalloon;
        if (balloon)
            balloon.DisplayMistake();
    }


    public void OnSelected()
    {
        handUp = true;
        HighlightBlink();
        Character.PlaySFX(Character.voicePack.customerSelected);
        Events.customerSelected.Invoke(this);
    }

    public void OnDeselected()
    {
        handUp = false;
        StopHighlightBlink();
        Events.customerDeselected.Invoke(this);
    }

    #endregion EVENT

    /// <summary>
    /// A drone is recognised by its animator controller matching the one set in GameParameters.
    /// </summary>
    public bool IsDrone()
    {
        return Character.characterAnimator.runtimeAnimatorController.Equals(ScriptableObjectSingleton<GameParameters>.Instance.DroneAnimatorController);
    }

    public bool RequiresHero()
    {
        return _machine.currentState is AskForServiceState;
    }

    public bool IsAskingForStation()
    {
        return _machine.currentState is AskForStationState;
    }

    /// <summary>
    /// Returns the current order's station only while in AskForStationState, otherwise null.
    /// </summary>
    public StationParameters IsAskingForWhichStation()
    {
        if (_machine.currentState is AskForStationState)
            return currentOrder.station;
        return null;
    }

    /// <summary>
    /// Sets the station before building the order step, so GetCurrentOrderParam sees the new
    /// station. Earlier queued steps are discarded.
    /// </summary>
    public void GiveWaitingStation(WaitingStation waitingStation)
    {
        if (!waitingStation)
        {
            return;
        }

        ClearStateQueue();

        currentStation = waitingStation;

        EnqueueStateParam(GetCurrentOrderParam());

        MoveToParam param = new MoveToParam(waitingStation);
        _machine.changeState(param);
    }

    /// <summary>
    /// Refills the current heart and freezes mood before the walk to checkout. Then it frees the
    /// current station, which must be set.
    /// </summary>
    public void GiveCheckoutSpot(CheckoutStation.Spot spot)
    {
        if (spot == null)
        {
            return;
        }

        mood.RefillCurrentHeart();
        mood.FreezeMood();

        ClearStateQueue();

        currentStation.FreeStation();

        var paramCheckout = new CustomerCheckoutParam(spot);
        EnqueueStateParam(paramCheckout);

        var paramMoveTo = new MoveToParam(CheckoutStation.Instance);
        _machine.changeState(paramMoveTo);
    }

    /// <summary>
    /// Does nothing unless the customer is already in CustomerCheckoutState.
    /// </summary>
    public void MoveToNextSpot(CheckoutStation.Spot spot)
    {
        var theState = _machine.currentState as CustomerCheckoutState;
        theState?.MoveToNextSpot(spot);
    }

    public void CreateStationBalloon(StationParameters theStation)
    {
        var balloon = BalloonManager.Instance.CreateStationBalloon(Character.GetBalloonAnchorPosition(), theStation);
        balloon.Customer = this;
        Character.Balloon = balloon;
    }

    /// <summary>
    /// Succeeds only when both customers are asking for a station and each stands at the station
    /// the other wants. For example, A sits at X and wants Y while B sits at Y and wants X; both
    /// are sent onward and the reservations are swapped.
    /// </summary>
    public static bool TryToSwapCustomersStations(Customer customer1, Customer customer2)
    {
        var station1Requested = customer1.IsAskingForWhichStation();
        var station2Requested = customer2.IsAskingForWhichStation();
        if (!station1Requested || !station2Requested) return false;

        var currentStationCustomer2 = customer2.currentStation;
        if (station1Requested != currentStationCustomer2.parameters)
        {
            return false;
        }

        var currentStationCustomer1 = customer1.currentStation;
        if (station2Requested != currentStationCustomer1.parameters)
        {
            return false;
        }

        var state1 = customer1._machine.currentState as AskForStationState;
        var state2 = customer2._machine.currentState as AskForStationState;

        state1.GoToStation(currentStationCustomer2);
        state2.GoToStation(currentStationCustomer1);
        currentStationCustomer2.ReserveStation(customer1);
        currentStationCustomer1.ReserveStation(customer2);

        Events.customerSwap.Invoke(customer1);

        return true;
    }

    /// <summary>
    /// Passing true resumes ticking; passing false freezes the state machine and the mood.
    /// </summary>
    public void SetUpdatable(bool value)
    {
        notInSimpleGame = value;
    }

    /// <summary>
    /// For each customer, a pending service is completed with the full mood gain, and dig-find
    /// events fire when the service name matches. A customer asking for a station is sent to the
    /// first free matching one. A self-treatment is completed with one mood point.
    /// </summary>
    [CheatFunction]
    static void ServeEveryone()
    {
        Debug.Log("[Cheat] Serve Everyone".InColor(Color.red));
        foreach (var customer in customers)
        {
            if (customer._machine.currentState is AskForServiceState)
            {
                if (customer.currentOrder.service.name.Contains("Artefact"))
                {
                    Events.digObjectFound.Invoke(new DigFindEventData(LevelBalancing.DigFindType.Artifact, 0));
                }
                if (customer.currentOrder.service.name.Contains("Optional"))
                {
                    Events.digObjectFound.Invoke(new DigFindEventData(LevelBalancing.DigFindType.Optional, 0));
                }

                customer.mood.IncreaseMood(CustomerMood.MoodSource.Cheat, customer.currentOrder.service.GetMaxMoodGain());

                Events.customerFinishedWork.Invoke(customer);

                customer.ValidateCurrentOrder();
            }
            else if (customer._machine.currentState is AskForStationState)
            {
                Station[] stations = Object.FindObjectsOfType<Station>();
                foreach (var station in stations)
                {
                    if (station.parameters == customer.IsAskingForWhichStation() && station.IsFree())
                    {
                        (customer._machine.currentState as AskForStationState).GoToStation(station);
                        break;
                    }
                }
            }
            else if (customer._machine.currentState is SelfTreatmentState)
            {
                Events.customerFinishedWork.Invoke(customer);

                customer.mood.IncreaseMood(CustomerMood.MoodSource.Cheat, 1);

                customer.ValidateCurrentOrder();
            }
        }
    }
}
