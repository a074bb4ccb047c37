/*
 * A station that spawns and keeps one persistent customer. On level load it either spawns right
 * away, through a zero DelayExec, or waits for the intro to finish when the level's balancing is
 * listed and an intro asset exists. Spawning picks a customer source, links the customer to this
 * station and can start it at a walk-in anchor. When spawn station change is enabled, Update waits
 * for a random delay after each arrival, then moves an available customer to a random free station
 * with the same parameters. The static PreventSpawnStationChange flag blocks these moves for every
 * station.
 */
using System;
using System.Linq;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.Serialization;

public class PersistentCustomerSpawnStation : Station
{
    [Tooltip("If this station has this enabled, and there are several stations with the same parameters, when spawning a customer this station will be used first (if free)")]
    public bool prioritizeThisStation;

		#region Besoin Fulfiller

    [SerializeField, FormerlySerializedAs("overideCustomerSpawn")]
    private CustomerData overrideCustomerSpawn;

    [SerializeField]
    private LevelBalancing[] _spawnOnIntroFinishedIn;

    [SerializeField]
    private bool _presentSpecialDigFindCustomer;

    [SerializeField]
    private TimedAnimation _specialIdleAnimation;
    
    public TimedAnimation SpecialIdleAnimation
    {
        get { return _specialIdleAnimation; }
    }

    [SerializeField]
    private float _overrideCustomerSpeed = -1.0f;
    [AnchorRefAttribute(iconNameFunction = "walkin", mustBeOnNavmesh = true)]
    public AnchorReference startWalkInPoint;
    public MiveRix.RangeInt startWalkInDelay;

    #region Spawn station change related
    [Sirenix.OdinInspector.ToggleLeftAttribute, SerializeField]
    private bool _enableSpawnStationChange;

    [Sirenix.OdinInspector.EnableIf("_enableSpawnStationChange"),Sirenix.OdinInspector.SuffixLabel("s", false),SerializeField]
    private RangeFloat _changeDelay = new RangeFloat(10.0f, 20.0f);

    /// <summary>
    /// float.MaxValue means no change is scheduled, so Update does nothing until
    /// CheckScheduleChangeSpawnStation sets a time.
    /// </summary>
    private float _nextCustomerChangeSpawnStationTime = float.MaxValue;

    // Used to prevent persistent customers from changing spawn stations
    public static bool PreventSpawnStationChange = false;

    #endregion

    private bool _spawnOnIntroFinished;

    /// <summary>
    /// Named by the iconNameFunction of the anchor attribute on startWalkInPoint.
    /// </summary>
    private string walkin() { return "AnimationsManifest Icon"; }

    #region specific attributes
    [SerializeField]
    private bool _dontSpawnCustomer;
    [SerializeField] private bool _dontRotateAskForStation;
    [SerializeField] private bool _retrySpawn;
    [SerializeField]
    private bool _dontUseHearts;

    public bool DontSpawnCustomer
    {
        get { return _dontSpawnCustomer; }
    }

    public bool RetrySpawn
    {
        get { return _retrySpawn; }
    }

    public bool DontUseHearts
    {
        get { return _dontUseHearts; }
    }
    
    public bool checkoutOnLastOrder;

    #endregion
    #endregion

	#region None Besoin Fulfiller

    #region Spawn station change related

    private void Update()
    {
        // Spawn station change related
        if (LevelScheduler.floatLevelTime >= _nextCustomerChangeSpawnStationTime)
        {
            // The cast is done before the occupancy check, so the occupant must be a
            // PersistentCustomer or null.
            PersistentCustomer persistentCustomer = (PersistentCustomer) occupant;
            if (!PreventSpawnStationChange && IsOccupied() && persistentCustomer.IsAvailable())
            {
                var matchingStations = new System.Collections.Generic.List<Station>();

                PersistentCustomerSpawnStation spawnStation = persistentCustomer.SpawnStation;
                // Collects stations with the same parameters as the customer's current spawn
                // station, then drops that station itself from the list.
                Station.GetMatchingStations(spawnStation.parameters, matchingStations);
                matchingStations.Remove(spawnStation);

                // The list is shuffled and then walked from the end, so the free station that is
                // chosen is random.
                matchingStations.Shuffle();
                for (int i = matchingStations.Count; --i >= 0; )
                {
                    Station station = matchingStations[i];
                    if (station.IsFree())
                    {
                        // The old station is freed before linking, and linking the new station
                        // reserves it and restarts its own timer through CustomerHasArrived.
                        persistentCustomer.SpawnStation.FreeStation();

                        var persistentCustomerSpawnStation = (PersistentCustomerSpawnStation)station;
                        persistentCustomerSpawnStation.LinkPersistentCustomer(persistentCustomer);

                        MoveToParam param = new MoveToParam(persistentCustomerSpawnStation);
                        persistentCustomer.Machine.changeState(param);
                        return;
                    }
                }
            }

            // Reached when no move happened (blocked, unavailable or no free station), so the next
            // attempt is scheduled after a new random delay.
            CheckScheduleChangeSpawnStation();
        }
    }

    public override void CustomerHasArrived(Customer customer)
    {
        // Each arrival restarts the countdown to the next station change.
        CheckScheduleChangeSpawnStation();
        base.CustomerHasArrived(customer);
    }

    private void CheckScheduleChangeSpawnStation()
    {
        if (_enableSpawnStationChange)
        {
            // For example, a level time of 5000 and a random value of 12.5 schedule the change at
            // 17500.
            _nextCustomerChangeSpawnStationTime = LevelScheduler.floatLevelTime + _changeDelay.RandomBetween() * 1000.0f;
        }
    }

    #endregion
    protected override void OnEnable()
    {
        base.OnEnable();
        // Listeners are registered with this as the owner so that OnDisable can drop all of them
        // in one call.
        GameEventSystem.Events.levelLoaded.AddListener(OnLevelLoaded, this) ; 
        GameEventSystem.Events.introStarted.AddListener(ResetOccupantPosition, this) ; 
        GameEventSystem.Events.introFinished.AddListener(OnIntroFinished, this) ;
    }

    private void OnIntroFinished()
    {
        if (_spawnOnIntroFinished)
        {
            SpawnCustomer();
        }
    }

    private void OnLevelLoaded(LevelComposition arg0)
    {
        if (_spawnOnIntroFinishedIn != null)
        {
            // Waiting needs both the level's balancing in the list and an intro asset; otherwise
            // the spawn is deferred below.
            _spawnOnIntroFinished = _spawnOnIntroFinishedIn.Contains(arg0.balancing) && CinematicsHolder.Instance.IntroAsset != null;
        }
        if (!_spawnOnIntroFinished)
        {
            this.DelayExec(0, () => SpawnCustomer());
        }
    }

    private void SpawnCustomer()
    {
        // Spawning is also skipped on the game intro level.
        if (_dontSpawnCustomer || ELRENOR.Singleton<LevelScheduler>.Instance.CurrentLevel.isGameIntro)
        {
            return;
        }

        if (occupant == null)
        {
            PersistentCustomer customer = null;

            if (_presentSpecialDigFindCustomer)
            {
                // Source priority: the special dig-find customer first, then the override prefab,
                // then the spawner's default customer.
                customer =  ELRENOR.Singleton<CustomerSpawner>.Instance.GetPresentSpecialDigFindCustomer().SpawnCustomer<PersistentCustomer>(null,customerPoints);
            }else if (overrideCustomerSpawn.prefab != null)
            {
                customer = overrideCustomerSpawn.SpawnCustomer<PersistentCustomer>(null,customerPoints);
            }
            else
            {
                customer = ELRENOR.Singleton<CustomerSpawner>.Instance.InstantiateCustomer<PersistentCustomer>(customerPoints);
            }
            // Random.Range with ints excludes the upper bound, so the suffix is a 5-digit number
            // from 10000 to 99999.
            customer.name += UnityEngine.Random.Range(10000, 100000);

			        // Linking reserves the station, records the arrival (which schedules a change)
			        // and points the customer back at this station.
			        LinkPersistentCustomer(customer);
			        customer.PersistentPosition = customerPoints[0].WorldPosition;

            // Exactly one walk-in anchor places the customer there and marks it to walk in; any
            // other count leaves it at the customer points.
            if (startWalkInPoint.Count == 1)
            {
                customer.transform.position      = startWalkInPoint.WorldPosition;
                customer.DoesWalkIn =true;
            }
            else
            {
                CheckScheduleChangeSpawnStation();
            }

            customer.DontRotateAskForStation = _dontRotateAskForStation;
            GameEventSystem.Events.customerSpawned.Invoke(customer);
            // The default of -1 keeps the customer's own speed.
            if (_overrideCustomerSpeed > 0)
            {
                customer.OverrideSpeed(_overrideCustomerSpeed);
            }
            customer.OnSpawn();
            return;
            
        }
        // Reached when an occupant already exists, so a second spawn is refused.
        Debug.Log("Persistant station already has a customer");
    }

    public void ResetOccupantPosition()
    {
        // When the spawn waits for the intro end, there is nothing placed yet to reset.
        if (_spawnOnIntroFinished) return;
        if (occupant == null) return;
        // The anchors are re-initialised before their world positions are read.
        customerPoints.GetAnchor().InitAnchorPoints();
        if (startWalkInPoint.Count == 1)
        {
            occupant.transformCached.position = startWalkInPoint.WorldPosition;
        }
        else
        {
            occupant.transformCached.position = customerPoints[0].WorldPosition;
        }
            
        // Looking at position plus direction turns the occupant to face along the first customer
        // point's direction.
        occupant.SetLookAt(customerPoints[0].WorldPosition + customerPoints[0].WorldDirection);  
    }

    public void LinkPersistentCustomer(PersistentCustomer persistentCustomer)
    {
        customerReservation = persistentCustomer;
        CustomerHasArrived(persistentCustomer);
        persistentCustomer.SpawnStation = this;
    }

    protected override void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        base.OnDisable();
    }

    public override void OnPointerEnter()
    {
        base.OnPointerEnter();

        // Hover is forwarded to the occupant only while the station holds one.
        if (occupant)
        {
            (occupant as PersistentCustomer).OnPointerEnter();
        }
    }

    public override void OnPointerExit()
    {
        base.OnPointerExit();
        if (occupant)
        {
            (occupant as PersistentCustomer).OnPointerExit();
        }
    }

    #endregion

   
}
