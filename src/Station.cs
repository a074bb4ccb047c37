/*
 * Represents a place where heroes serve customers, and keeps a static registry used to find one. A
 * customer is first reserved through ReserveStation, becomes the occupant when CustomerHasArrived
 * is called with that same customer, and is cleared by FreeStation. IsFree, IsReserved and
 * IsOccupied read those two fields. A reservation can lower the pointer priority of this station
 * or of linked stations to -1, saving earlier values that FreeStation writes back.
 * CanHeroWorkOnButton decides whether a hero may act, and CreateStateParam builds the hero's work
 * state from the customer's current order.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using SylaZo.Scripts.Gameplay;
using Debug = UnityEngine.Debug;

public class Station : GameButton
{
    public List<ServiceRestockHolder> RestockByService = new List<ServiceRestockHolder>();
    /// <summary>
    /// Searched by service in CanHeroWorkOnButton to check whether the hero can carry the loot.
    /// </summary>
    public List<ServiceLootHolder> LootByService = new List<ServiceLootHolder>();

    [Serializable]
    public class ServiceRestockHolder
    {
        public Service Service;
        public Restock Restock;
    }

    [Serializable]
    public class ServiceLootHolder
    {
        public Service Service;
        public LootObject LootObject;
    }
    
    public bool IsOutOfOrder { get; set; }

    /// <summary>
    /// Changes the out-of-order state only when this station offers at least one of
    /// unavailableServices. A null or unrelated list leaves the flag as it was.
    /// </summary>
    public void SetIsOutOfOrder(bool isBroken, List<Service> unavailableServices)
    {
        if (!parameters.ContainsAny(unavailableServices))
            return;
        IsOutOfOrder = isBroken;
    }
    
    /// <summary>
    /// Returns the first service in parameters.services whose name matches, or null if none
    /// matches.
    /// </summary>
    public Service GetServiceByName (string serviceName)
    {
        foreach (var service in parameters.services)
        {
            if (service.name == serviceName)
            {
                return service;
            }
        }

        return null;
    }

    /// <summary>
    /// Pointer priority state saved by ReserveStation and written back by FreeStation. While
    /// _prioritySaved is true, the saved values are not overwritten.
    /// </summary>
    private bool _oldOverride;
    private int _oldPriority;
    private bool _prioritySaved;
    
    /// <summary>
    /// The ShowIf and AnchorRef attributes refer to members by string. Renaming IsOrderByPriority,
    /// CanHostSimpleGames, clientIcon or simpleGameIcon needs the strings changed too.
    /// </summary>
    [ShowIf("IsOrderByPriority", true)][PropertyOrder(100)]
    public int customerPriority;
    
    [Space(5, order = 11)]
    [Header("Station", order = 12)]
    [AnchorRef(iconNameFunction = "clientIcon", mustBeOnNavmesh = true)]
    public AnchorReference customerPoints;
    
    [AnchorRef("CanHostSimpleGames", iconNameFunction = "simpleGameIcon")]
    public AnchorReference simpleGamePoint;

    public Transform luggagePoint;

    [SerializeField, AnimationTrigger("customerWaitAnimationTriggers")]
    public string customerWaitingAnimation;

    public StationParameters parameters;
    public bool OnlyActiveWithCustomer;
    public bool DeactivateWithCustomer;
    public List<Station> DeactivateOtherStationsWithCustomer;

    /// <summary>
    /// Each enabled station registers here in OnEnable and leaves in OnDisable. The static lookups
    /// only see stations in this list.
    /// </summary>
    protected static List<Station> allStations = new List<Station>();

    [HideInInspector] protected Customer occupant;
    protected Customer customerReservation;
    protected bool accessibleByHero;

    private bool IsOrderByPriority()
    {
        return parameters != null && parameters.orderByPriority;
    }

    protected override AudioMixerGroup audioMixerGroup => GameParameters.Instance.stationAMG;
    public override ELRENOR.SFX onClickedSFX => GameParameters.Instance.stationClickSFX;

    protected override void OnEnable()
    {
        base.OnEnable();
        accessibleByHero = true;
        if (parameters)
        {
            // A station that offers any SelfTreatment but has no hero points is marked unreachable
            // for heroes.
            for (int i = parameters.services.Length - 1; i >= 0; i--)
            {
                if (parameters.services[i] is SelfTreatment && heroPoints.Length == 0)
                {
                    accessibleByHero = false;
                }
            }
        }

        allStations.Add(this);

        // Stations that only act with a customer start at priority -1. CustomerHasArrived raises
        // them to 1000.
        if (OnlyActiveWithCustomer)
        {
            pointable.overridePriority = true;
            pointable.priority = -1;
        }
    }
        
    public virtual void ReserveStation (Customer customer)
    {
        Debug.Log($"#Station# Reserve station {name}; customer: {customer}", this);
        customerReservation = customer;
        // Read once before the loops. While it is true, as after an earlier reservation not yet
        // freed, the loops lower priorities without saving anything.
        bool keepSaved = _prioritySaved;
        
        foreach (var deactivateOtherStation in DeactivateOtherStationsWithCustomer)
        {
            if (!keepSaved)
            {
                _oldPriority = deactivateOtherStation.pointable.priority;
                _oldOverride = deactivateOtherStation.pointable.overridePriority;
                _prioritySaved = true;
            }
            deactivateOtherStation.pointable.overridePriority = true;
            deactivateOtherStation.pointable.priority = -1;    
        }
        
        if (DeactivateWithCustomer)
        {
            if (!keepSaved)
            {
                _oldPriority = this.pointable.priority;
                _oldOverride = this.pointable.overridePriority;
                _prioritySaved = true;
            }
            this.pointable.overridePriority = true;
            this.pointable.priority = -1;
        }
        
    }

    public virtual void FreeStation ()
    {
        // The leave event fires only for a customer that actually arrived, not for a reservation
        // that is cancelled.
        if (occupant != null) {
            GameEventSystem.Events.customerLeavesStation.Invoke(new CustomerStationData(occupant, this));
        }
        Debug.Log($"#Station# Free station {name}; customer: {occupant}", occupant);
        customerReservation = null;
        occupant = null;
        _prioritySaved = false;
        if ( OnlyActiveWithCustomer )
        {
            // Returns the priority to -1 after CustomerHasArrived raised it to 1000.
            pointable.priority = -1;
        }
        
        // Writes back the values saved by ReserveStation. The same single pair is applied to each
        // linked station and to this one.
        foreach (var deactivateOtherStation in DeactivateOtherStationsWithCustomer)
        {
            deactivateOtherStation.pointable.priority = _oldPriority;
            deactivateOtherStation.pointable.overridePriority = _oldOverride;
        }
        
        if (DeactivateWithCustomer)
        {
            this.pointable.priority = _oldPriority;
            this.pointable.overridePriority = _oldOverride;
        }
    }

    public virtual void CustomerHasArrived (Customer customer)
    {
        // Only the reserved customer can occupy the station. Any other arrival is ignored and the
        // reservation stays.
        if (customer != customerReservation)
            return;

        Debug.Log($"#Station# Occupy station {name}; customer: {customer}", this);
        occupant = customerReservation;
        customerReservation = null;

        customer.currentStation = this;
        if (OnlyActiveWithCustomer)
        {
            pointable.priority = 1000;
        }
    }

    public static bool IsStationActiveInScene (StationParameters parameters)
    {
        // Matches use StationParameters ==, which compares asset names, so upgraded copies still
        // count.
        return allStations.Any (s => s.parameters == parameters);
    }

    protected virtual bool CanHostSimpleGames()
    {
        return true;
    }

    protected override void OnDisable()
    {
        allStations.Remove(this);
    }
    
    public override void ApplyUpgradeLevel(int upgrade)
    {
        base.ApplyUpgradeLevel(upgrade);
        if(upgrade < 0) return;
        
        var tempName = parameters.name;
        // Works on a copy so the upgrade's balloon data does not change the shared asset.
        // Instantiate gives the copy a "(Clone)" name, so the original name is restored;
        // StationParameters equality compares names, and this keeps the station findable by its
        // original parameters.
        parameters = Instantiate(parameters);
        parameters.name = tempName;
        
        parameters.balloonSprite = AvailableUpgrades[upgrade].balloonSprite;
        parameters.PositionSizeOverwrite = AvailableUpgrades[upgrade].BalloonPositionSizeOverwrite;
    }

    public virtual Customer GetOccupant()
    {
        return occupant;
    }

    public virtual Customer GetCustomerReservation()
    {
        return customerReservation;
    }
    
    public virtual bool IsOccupied ()
    {
        return occupant != null;
    }

    public virtual bool IsReserved ()
    {
        return customerReservation != null;
    }

    public virtual bool IsFree ()
    {
        return !IsReserved () && !IsOccupied ();
    }

    public virtual bool AccessibleByHero()
    {
        return accessibleByHero;
    }

    public override bool CanHeroWorkOnButton (Hero hero)
    {
        if (IsOutOfOrder)
        {
            return false;
        }
        else if (IsOccupied () && !GetOccupant ().Character.work && GetOccupant ().currentOrder != null
                 || IsReserved () && !GetCustomerReservation ().Character.work)
        {
            // Reached only when an occupant with a current order, or a reserved customer, is not
            // already working. The service is the occupant's current order, or else the reserved
            // customer's next service that is not a self-treatment.
            var serv = GetOccupant()?.currentOrder?.service ?? GetCustomerReservation()?.GetNextNotSelfTreatment();
            // A product request fails when the hero lacks the product. The missing-product event
            // fires and the occupant shows a mistake.
            if (serv is ProductRequest request && !hero.Inventory.ContainsProduct(request.product))
            {
                GameEventSystem.Events.productMissing.Invoke(request.product);
                occupant?.DisplayMistake();
                return false;
            }

            var serviceAsked = GetOccupant()?.currentOrder?.service ?? GetCustomerReservation().GetNextNotSelfTreatment();
            var holder = LootByService.FirstOrDefault(o => o.Service == serviceAsked);
            
            // When the inventory is full and holds no reservation for the loot, the hero may still
            // go ahead only if the requested service is a product request whose product the hero
            // carries. Otherwise the occupant shows a mistake and the inventory-full event fires.
            if (holder != null && hero.Inventory.IsFull() && !hero.Inventory.ContainsReservationFor(holder.LootObject.product))
            {
                // That means, not enough space for a loot
                if (!(serviceAsked is ProductRequest askedRequest && hero.Inventory.ContainsProduct(askedRequest.product)))
                {
                    // That mean, a customer ask for a service with a product but the inventory is not enough to get we get the loot ?
                    // Simple case, Customer ask to buy a taffy, but he have no space in his inventory because he have another taffy to deliver. 
                    occupant?.DisplayMistake();
                    GameEventSystem.Events.inventoryFull.Invoke(holder.LootObject.product);
                    return false;
                }
            }

            return true;
        }
        return false;
    }

    public AnchorPoint GetSimpleGamePoint ()
    {
        return simpleGamePoint;
    }

    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        // Heroes use heroPoints and all other characters use customerPoints. An empty set throws
        // instead of returning null.
        if (character is Hero)
        {
            if (heroPoints != null && heroPoints.Length > 0) {
                return heroPoints.NearestNavmeshPoint(character);
            }
            else
                throw new NullReferenceException("No heroPoints defined at Station '" + name + "'");
        }
        else
        {
            if (customerPoints != null && customerPoints.Length > 0) {
                return customerPoints.NearestNavmeshPoint(character);
            }
            else
                throw new NullReferenceException("No customerPoints defined at Station '" + name + "'");
        }
    }

    public Sprite GetBallonSprite ()
    {
        return parameters.balloonSprite;
    }

    public override void OnPointerEnter ()
    {
        // While the occupant is asking for this station, hover goes to the customer instead of the
        // station.
        if (IsOccupied() && occupant.IsAskingForStation())
        {
            occupant.OnPointerEnter();
        } else {
            base.OnPointerEnter ();
        }
    }
    
    public override void OnClicked()
    {
        base.OnClicked();
        GameEventSystem.Events.stationClicked.Invoke(this);
    }

    public override void OnPointerExit()
    {
        if (IsOccupied() && occupant.IsAskingForStation())
        {
            occupant.OnPointerExit();
        } else {
            base.OnPointerExit ();
        }
    }

    public override BaseParam[] CreateStateParams()
    {
        // A station offers several services, so callers must use CreateStateParam with the
        // customer whose order picks the service.
        throw new Exception("Unable to create a BaseParam for a Station without specifying the Service.");
    }

    public BaseParam CreateStateParam(Customer customer)
    {
        // Returns null unless the current order is a HeroService that this station's parameters
        // also hold under the same name. The copy from the parameters is the one used.
        if (!(customer.currentOrder.service is HeroService)) return null;
        if (parameters.GetServiceByName(customer.currentOrder.service.name) is not HeroService heroService) return null;

        // Found treatments prepare their result on first use. A currency treatment whose
        // preparation returns false switches to the plain work state, even if its result would
        // start a simple game.
        if (heroService is OptionalFoundTreatment foundTreatment && !foundTreatment.IsInitialized)
        {
            foundTreatment.InitResultGame(customer);
        }

        bool forceNoMinigame = false;
        if (heroService is CurrencyFoundTreatment currencyFoundTreatment && !currencyFoundTreatment.IsInitialized)
        {
            if(!currencyFoundTreatment.InitResultGame(customer))
                forceNoMinigame = true;
        }

        // A StartGame result with a SimpleGame prefab gives the simple-game state. Any other
        // result gives the ordinary station work state.
        if (heroService.result is StartGame {gamePrefab: SimpleGame} && !forceNoMinigame)
        {
            return new HeroSimpleGameStateParam(this)
            {
                timedAnimation = heroService.heroTimedAnimation,
                customer = customer
            };
        }
        else
        {
            return new StationWorkStateParam(this)
            {
                timedAnimation = heroService.heroTimedAnimation,
                customer = customer
            };
        }
    }

    public override void ErrorBlink()
    {
        base.ErrorBlink();
        SFXSingletonPlayer.StaticPlay(GameParameters.Instance.sendStationErrorSFX, GameParameters.Instance.stationAMG);
    }

    /// <summary>
    /// Scratch list shared by all calls of GetBestAvailableStationWithParameters. Each call clears
    /// it first.
    /// </summary>
    protected static List<Station> matchingStations = new List<Station>();

    /// <summary>
    /// Appends matches to result in reverse registration order, without clearing result first.
    /// </summary>
    public static void GetMatchingStations(StationParameters parameters, List<Station> result)
    {
        int i = allStations.Count;
        while (--i >= 0)
        {
            if (allStations[i].parameters == parameters)
                result.Add(allStations[i]);
        }
    }

    public static Station GetBestAvailableStationWithParameters (StationParameters parameters)
    {
        matchingStations.Clear();
        GetMatchingStations (parameters, matchingStations);
        // Having no station for these parameters counts as a setup error and throws.
        if (matchingStations.Count < 1)
        {
            throw new Exception("No Station in the current location matches the StationParameters '" +
                                      parameters + "'.");
        }

        // Picks the highest upgrade level. On ties, element 0 wins if it has that level; otherwise
        // the highest-indexed station at that level wins.
        Station bestStation = matchingStations[0];
        int i = matchingStations.Count;
        while (--i >= 0)
        {
            if (matchingStations[i].CurrentUpgradeLevel > bestStation.CurrentUpgradeLevel)
            {
                bestStation = matchingStations[i];
            }
        }

        if (bestStation.IsFree())
        {
            return bestStation;
        }
        else
        {
            // If that station is busy, searches each level from its level down to 0 for a free
            // station, highest index first. Example: levels 2 (busy), 1 (free), 2 (busy) give the
            // level-1 station. If none is free, the busy best station is returned.
            for (int currentLevel = bestStation.CurrentUpgradeLevel; currentLevel >= 0; currentLevel--)
            {
                i = matchingStations.Count;
                while (--i >= 0)
                {
                    if (matchingStations[i].CurrentUpgradeLevel == currentLevel && matchingStations[i].IsFree())
                    {
                        return matchingStations[i];
                    }
                }
            }
        }
            
        return bestStation;
    }

    public override void SanityCheck()
    {
        base.SanityCheck();

        // Waiting stations need no parameters or hero points. Every station needs customer points,
        // and every child Image with a sprite must use the material named MAT_SpriteEnvironment.
        if (!(this is WaitingStation))
        {
            if (!parameters)
                Debug.LogError("Station " + name + " has no services set!");
            if (heroPoints == null || heroPoints.Length == 0)
                Debug.LogError("Station " + name + " has no hero points");
        }

        if (customerPoints == null || customerPoints.Length == 0)
            Debug.LogError("Station " + name + " has no customer point set!");
        
        // Error if the station has an image that doesn't use MAT_SpriteEnvironment
        List<Image> images = new List<Image>();
        images.AddRange(GetComponentsInChildren<Image>());
        foreach (Image image in images)
        {
            if (image.sprite != null && image.material.name != "MAT_SpriteEnvironment")
            {
                Debug.LogError("Station " + name + " has an image (" + image.sprite.name + ") that doesn't use MAT_SpriteEnvironment");
            }
        }
    }

    /// <summary>
    /// clientIcon and simpleGameIcon are named as icon functions in the AnchorRef attributes above.
    /// WaitingStation overrides treatmentIcon.
    /// </summary>
    public virtual string clientIcon ()
    {
        return "client";
    }

    public virtual string treatmentIcon ()
    {
        return "treatment";
    }

    public virtual string simpleGameIcon()
    {
        return "simpleGame";
    }
}
