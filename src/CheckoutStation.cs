/*
 * Runs a checkout counter as an ordered line of spots: spot 0 is the counter, and each later spot
 * points to the one before it. Customers wait in customerQueue until a spot frees up. When a
 * customer checks out, leaves or moves, MoveCustomers pulls arrived customers forward and the head
 * of the queue gets the free spot at the back. A checkout starts once the front spot is occupied,
 * from a click, from Update while a click is pending, or from auto-checkout after an arrival.
 * checkingOutSomeone blocks a second start until the customerCheckout event clears it. Init must
 * run before anything reads customerSpots or customerQueue.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;

public class CheckoutStation : Station
{
    /// <summary>
    /// One place in the line with two stages: ReserveSpot records who is coming, and
    /// CustomerHasArrived turns that reservation into the occupant. IsFree holds only while both
    /// fields are null.
    /// </summary>
    public class Spot
    {
        public AnchorPoint AnchorPoint;
        /// <summary>
        /// Points toward the counter: Init links spot i to spot i-1, so spot 0 keeps null.
        /// </summary>
        public Spot nextSpot;
        /// <summary>
        /// Assigned only when luggagePoints has an entry at this spot's index; otherwise it stays
        /// null.
        /// </summary>
        public Transform luggagePoint;
        protected Customer occupant;
        protected Customer customerReservation;

        public Spot(AnchorPoint forwardAnchor)
        {
            this.AnchorPoint = forwardAnchor;
            occupant = null;
            customerReservation = null;
            nextSpot = null;
        }

        public bool IsFree()
        {
            return !IsReserved() && !IsOccupied();
        }

        public bool IsOccupied()
        {
            return occupant != null;
        }

        public bool IsReserved()
        {
            return customerReservation != null;
        }

        public void ReserveSpot(Customer customer)
        {
            customerReservation = customer;
        }

        public Customer GetCustomerReservation()
        {
            return customerReservation;
        }

        public Customer GetOccupant()
        {
            return occupant;
        }

        /// <summary>
        /// Needs a reservation first, because the occupant is taken from it and then used at once
        /// for the luggage.
        /// </summary>
        public void CustomerHasArrived()
        {
            occupant = customerReservation;
            customerReservation = null;
            
            occupant.ChangeLuggageParent(luggagePoint, 0);
        }

        /// <summary>
        /// Clears both fields, so the spot becomes free whichever stage it was in.
        /// </summary>
        public void FreeSpot()
        {
            customerReservation = null;
            occupant = null;
        }
    }

    /// <summary>
    /// When true, OnCustomerArrives starts a checkout by itself after a customer reaches this
    /// station.
    /// </summary>
    [SerializeField] private bool _autoCheckout = true;
    /// <summary>
    /// When true, OnClicked leaves the click to the base station instead of checking out directly.
    /// </summary>
    public bool CheckoutNeedsHero = true;

    /// <summary>
    /// Checkouts since the last click or auto start reset it to 0; raised in OnCustomerCheckout.
    /// </summary>
    private int checkoutCombo;
    /// <summary>
    /// Set in CheckoutCustomer and cleared in OnCustomerCheckout; Update starts nothing while it is
    /// set.
    /// </summary>
    private bool checkingOutSomeone;
    /// <summary>
    /// Keeps Update checking out customers one after another until every spot is free again.
    /// </summary>
    private bool _clicked;
    
    [AnchorRef(iconName = "client", mustBeOnNavmesh = false, maxCount = 1)]
    public AnchorReference CheckoutCharacterPosition;

    
    /// <summary>
    /// Editor button that moves the first CheckoutCharacter found in the scene to the anchor; it
    /// does nothing if there is none.
    /// </summary>
    [Button]
    void PositionCheckoutCharacterNow()
    {
        var checkoutCharacter = FindObjectOfType<CheckoutCharacter>();

        if (checkoutCharacter == null)
            return;

        checkoutCharacter.transform.position = CheckoutCharacterPosition.WorldPosition;
    }

    /// <summary>
    /// Set in OnLevelLoaded by the first station not hidden for the level, and released in
    /// OnDisable.
    /// </summary>
    public static CheckoutStation Instance;

    public TimedAnimation
        heroCheckoutAnimation;

    public bool heroCheckoutWithRightHand = false;

    /// <summary>
    /// The AnchorRef on the next field names HasCustomBonusMessagePoint, which returns this flag.
    /// </summary>
    [SerializeField] private bool useCustomBonusMessagePoint;
    [AnchorRef("HasCustomBonusMessagePoint", maxCount = 1, iconName = "score")]
    public AnchorReference checkoutComboMessagesPoint;

    /// <summary>
    /// Matched to spots by index in Init; spots beyond its length get no luggage point, and extra
    /// entries are unused.
    /// </summary>
    [Space(6)]
    public Transform[] luggagePoints;

    [Header("SFX")]
    public SFX onCustomerCheckoutSFX;

    /// <summary>
    /// Index 0 is the front of the line, the spot that gets checked out.
    /// </summary>
    Spot[] customerSpots;
    /// <summary>
    /// Customers still waiting for a spot, served from index 0; AddCustomerToQueue skips
    /// duplicates.
    /// </summary>
    protected List<Customer> customerQueue;

    public override IEnumerator Init()
    {
        Debug.Log("#CS# Init 1; Spot Count: " + customerPoints.Length);
        customerQueue = new List<Customer>();

        // Only logs; Init goes on and builds a zero-length spot array.
        if (customerPoints.Length < 1)
        {
            Debug.LogError("CheckoutStation has no customerPoints defined!");
        }

        customerSpots = new Spot[customerPoints.Length];

        Debug.Log("#CS# Init 2");

        for (int i = 0; i < customerSpots.Length; i++)
        {
            customerSpots[i] = new Spot(customerPoints[i]);

            if (i < luggagePoints.Length)
            {
                customerSpots[i].luggagePoint = luggagePoints[i];
            }
        }

        Debug.Log("#CS# Init 3");

        // Starts at 1 because the front spot has nothing ahead of it; with three spots, 2 links to
        // 1 and 1 links to 0.
        for (int i = 1; i < customerSpots.Length; i++)
        {
            customerSpots[i].nextSpot = customerSpots[i - 1];
        }

        Debug.Log("#CS# Init 4");

        // Listeners are added in this station's context; OnDisable and OnDestroy pass the same
        // station to UnregisterFromAllEvents.
        using (GameEventSystem.Context(this))
        {
            EventHolder events = GameEventSystem.Events;
            events.levelLoaded.AddListener(OnLevelLoaded);
            // One customerCheckout event plays the sound, updates the combo and clears
            // checkingOutSomeone, and also runs the line-advance logic.
            events.customerCheckout.AddListener(OnCustomerCheckOut);
            events.customerCheckout.AddListener(OnCustomerCheckout);
            events.customerCheckout.AddListener(OnCustomerLeavesCheckout);
            events.customerLeavesCheckout.AddListener(OnCustomerLeavesCheckout);
            events.customerMovesToNextCheckoutPoint.AddListener(OnCustomerLeavesCheckout);
            events.customerArrivesAtStation.AddListener(OnCustomerArrives);
        }

        Debug.Log("#CS# Init 5");

        
        return base.Init();
    }

    /// <summary>
    /// Claims Instance only if it is empty and this object's LevelVisibility, when present, is not
    /// hidden for the level's balancing.
    /// </summary>
    private void OnLevelLoaded(LevelComposition arg0)
    {
        if (Instance == null)
        {
            LevelVisibility levelVisibility = GetComponent<LevelVisibility>();
            if (levelVisibility != null)
            {
                if (levelVisibility.isHiddenFor(arg0.balancing))
                    return;
            }

            Instance = this;
        }
    }

    /// <summary>
    /// Ignores arrivals at other stations. Readiness is checked inside the delayed callback, so a
    /// checkout starts only if the front spot is occupied at that time. It then resets the combo
    /// and sets _clicked, as a click would.
    /// </summary>
    private void OnCustomerArrives(CustomerStationData arg0)
    {
        if(!_autoCheckout)
            return;

        if (arg0.Station != this)
            return;

        this.DelayExec(0.1f, () =>
        {
            if (FirstCustomerIsReadyToCheckout())
            {
                checkoutCombo = 0;
                _clicked = true;
                CheckoutCustomer(GetFirstCustomerInQueue());
            }
        });
    }

    /// <summary>
    /// With CheckoutNeedsHero set, the base class handles the click. Otherwise the click plays its
    /// sound, raises gameButtonClicked and, if the front customer has arrived, resets the combo,
    /// sets _clicked so Update continues with the others, and checks that customer out.
    /// </summary>
    public override void OnClicked()
    {
        if (CheckoutNeedsHero)
        {
            base.OnClicked();
            return;
        }
        
        OnClickedSFX();
        GameEventSystem.Events.gameButtonClicked.Invoke(this);
        
        if (FirstCustomerIsReadyToCheckout())
        {
            checkoutCombo = 0;
            _clicked = true;
            CheckoutCustomer(GetFirstCustomerInQueue());

            return;
        }
    }

    /// <summary>
    /// Releases Instance only if this station holds it, so another station's claim is left alone.
    /// </summary>
    protected override void OnDisable()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        GameEventSystem.UnregisterFromAllEvents(this);
        base.OnDisable();
    }

    /// <summary>
    /// Works only while a click is pending and no checkout is running. It clears _clicked once
    /// every spot is free and otherwise checks out the front customer once that spot is occupied.
    /// Example: one click with three customers in line gives three checkouts as each reaches the
    /// front, with the combo counting 1, 2, 3.
    /// </summary>
    void Update()
    {
        if (checkingOutSomeone || !_clicked)
        {
            return;
        }

        if (!ACustomerIsWaitingToCheckout())
        {
            _clicked = false;
            return;
        }

        if (FirstCustomerIsReadyToCheckout())
        {
            CheckoutCustomer(GetFirstCustomerInQueue());
        }
    }

    /// <summary>
    /// The flag is set before the coroutine starts, so Update cannot start a second checkout in the
    /// same frame.
    /// </summary>
    void CheckoutCustomer(Customer customer)
    {
        checkingOutSomeone = true;
        StartCoroutine(CheckoutCoroutine(customer.mood.GetNumberOfFullHearts()));
    }

    /// <summary>
    /// Raises customerCheckoutStarted, waits one frame, then raises customerCheckoutFinished.
    /// </summary>
    IEnumerator CheckoutCoroutine(int nbHearts)
    {
        GameEventSystem.Events.customerCheckoutStarted.Invoke();
        yield return null;
        
        GameEventSystem.Events.customerCheckoutFinished.Invoke();
    }

    /// <summary>
    /// Example: if checkoutComboStartsOnClient is 3, the third and later checkouts since the last
    /// reset raise checkoutComboEvent with 3, 4 and so on. Clearing the flag lets Update start the
    /// next checkout.
    /// </summary>
    protected void OnCustomerCheckout(Customer customer)
    {
        checkoutCombo++;
        
        if (checkoutCombo >= ScriptableObjectSingleton<GameParameters>.Instance.checkoutComboStartsOnClient)
        {
            GameEventSystem.Events.checkoutComboEvent.Invoke(checkoutCombo);
        }
        
        checkingOutSomeone = false;
    }

    /// <summary>
    /// Returns 0 until Init has built the spots.
    /// </summary>
    public int SpotCount
    {
        get
        {
            if (customerSpots != null)
                return customerSpots.Length;

            return 0;
        }
    }

    void OnCustomerMoves(Customer customer)
    {
        OnCustomerLeavesCheckout(customer);
    }

    void OnDestroy()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }

    protected void OnCustomerCheckOut(Customer customer)
    {
        SFXSingletonPlayer.StaticPlay(onCustomerCheckoutSFX, audioMixerGroup);
    }

    /// <summary>
    /// Stops highlights on the spots and lets MoveCustomers pull arrived customers forward. It then
    /// gives the free spot at the back to the head of customerQueue, if there is one, and removes
    /// that customer from the queue.
    /// </summary>
    protected void OnCustomerLeavesCheckout(Customer customer)
    {
        //Turn highlight blink OFF
        for (int i = 0; i < customerSpots.Length - 1; i++)
        {
            if (customerSpots[i].IsOccupied())
            {
                customerSpots[i].GetOccupant().StopHighlightBlink();
            }
            else if (customerSpots[i].IsReserved())
            {
                customerSpots[i].GetCustomerReservation().StopAllHighlights();
            }
        }

        MoveCustomers();

        if (customerQueue == null || customerQueue.Count < 1)
        {
            return;
        }

        // Only one queued customer is placed per call; null means the back of the line is taken.
        Spot nextSpot = GetFirstFreeSpot();

        if (nextSpot != null)
        {
            nextSpot.ReserveSpot(customerQueue[0]);
            customerQueue[0].GiveCheckoutSpot(nextSpot);
            customerQueue.RemoveAt(0);
        }
    }

    /// <summary>
    /// Walks from the front. At each free spot it looks back for the nearest occupied spot and
    /// tells that customer to move up. It stops at a reserved spot whose customer has not arrived,
    /// so nobody passes them. Example: spot 0 free, 1 reserved and 2 occupied moves nobody. The
    /// outer loop ends at the first free spot with no one to move.
    /// </summary>
    protected void MoveCustomers()
    {
        for (int i = 0; i < customerSpots.Length - 1; i++)
        {
            if (customerSpots[i].IsFree())
            {
                Customer nextOccupant = null;

                //Search for a non-free spot, moving from customerPoints[i] to customerPoints[customerPoints.Length].
                for (int j = i + 1; j < customerSpots.Length; j++)
                {
                    //Found the next customer.
                    if (customerSpots[j].IsOccupied())
                    {
                        //Tell the next occupant in line to go
                        nextOccupant = customerSpots[j].GetOccupant();
                        break;
                    }
                    //Found a spot that hasn't arrived, so stop the search (don't cut people in line).
                    else if (!customerSpots[j].IsFree())
                    {
                        break;
                    }
                }

                if (nextOccupant == null)
                {
                    break;
                }

                nextOccupant.MoveToNextSpot(customerSpots[i]);
            }
            //There's already an occupant there, so make sure the blink stuff is off.
            else if (customerSpots[i].IsOccupied())
            {
                customerSpots[i].GetOccupant().StopAllHighlights();
            }
            else if (customerSpots[i].IsReserved())
            {
                customerSpots[i].GetCustomerReservation().StopAllHighlights();
            }
        }
    }

    /// <summary>
    /// Scans from the back toward the front and stops at the first spot that is taken or null. It
    /// returns the frontmost free spot behind that point, or null if the back spot is taken.
    /// Example: spot 0 occupied with 1 and 2 free gives spot 1; spot 0 free, 1 reserved and 2 free
    /// gives spot 2.
    /// </summary>
    public Spot GetFirstFreeSpot()
    {
        Spot firstSpot = null;

        for (int i = customerSpots.Length - 1; i >= 0; i--)
        {
            if (customerSpots[i] == null)
            {
                Debug.LogError("#CS# Spot " + i + " is null!");
                break;
            }

            if (customerSpots[i].IsFree() == false)
            {
                break;
            }

            firstSpot = customerSpots[i];
        }

        return firstSpot;
    }

    /// <summary>
    /// Null when no customer has arrived at the front spot.
    /// </summary>
    public Customer GetFirstCustomerInQueue()
    {
        return customerSpots[0].GetOccupant();
    }

    /// <summary>
    /// Reserved spots count too, so a customer still walking to the line keeps Update's pending
    /// click alive.
    /// </summary>
    public bool ACustomerIsWaitingToCheckout()
    {
        for (int i = 0; i < customerSpots.Length; i++)
        {
            if (!customerSpots[i].IsFree())
            {
                return true;
            }
        }

        return false;
    }

    public bool FirstCustomerIsReadyToCheckout()
    {
        return customerSpots[0].IsOccupied();
    }

    /// <summary>
    /// A customer already in the queue is ignored, so repeated calls do not place them twice.
    /// </summary>
    public void AddCustomerToQueue(Customer customer)
    {
        for (int i = customerQueue.Count - 1; i >= 0; i--)
        {
            if (customerQueue[i] == customer)
            {
                return; //Customer already in list
            }
        }

        customerQueue.Add(customer);
    }

    public void RemoveCustomerFromQueue(Customer customer)
    {
        customerQueue.Remove(customer);
    }

    /// <summary>
    /// Heroes get the base station's point. A customer gets the anchor of the spot reserved for
    /// them, and a customer with no reservation throws.
    /// </summary>
    public override AnchorPoint GetNearestCharacterPoint(CharacterBehaviour character)
    {
        if (character is Hero)
            return base.GetNearestCharacterPoint(character);

        Customer customer = character as Customer;
        for (int i = 0; i < customerSpots.Length; i++)
        {
            if (customerSpots[i].GetCustomerReservation() == customer)
            {
                return customerSpots[i].AnchorPoint;
            }
        }

        throw new System.Exception("A Customer arrived at the Checkout Station without having a Spot.");
    }

    protected override bool CanHostSimpleGames()
    {
        return false;
    }

    /// <summary>
    /// These overrides report the station itself as always free with no occupant, because
    /// per-customer state lives in the spots.
    /// </summary>
    public override Customer GetOccupant()
    {
        return null;
    }

    public override bool IsOccupied()
    {
        return false;
    }

    public override bool IsReserved()
    {
        return false;
    }

    public override bool IsFree()
    {
        return true;
    }

    /// <summary>
    /// Spots hold the reservations through Spot.ReserveSpot, so these station-level calls do
    /// nothing.
    /// </summary>
    public override void ReserveStation(Customer customer)
    {

    }

    public override void FreeStation()
    {
    }

    /// <summary>
    /// Sets the customer's station and promotes the spot reserved for them to occupied. A customer
    /// without a reservation only gets currentStation set.
    /// </summary>
    public override void CustomerHasArrived(Customer customer)
    {
        customer.currentStation = this;

        for (int i = 0; i < customerSpots.Length; i++)
        {
            if (customerSpots[i].GetCustomerReservation() == customer)
            {
                customerSpots[i].CustomerHasArrived();
                return;
            }
        }
    }

    public override bool AccessibleByHero()
    {
        return true;
    }

    /// <summary>
    /// A hero can work the button only once the front spot is occupied.
    /// </summary>
    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return FirstCustomerIsReadyToCheckout();
    }

    public override void ErrorBlink()
    {

    }

    /// <summary>
    /// The index must be a valid spot. Hover and click on an empty spot are ignored.
    /// </summary>
    public void OnPointerEnterCustomerPoint(int customerPointIndex)
    {
        if (!customerSpots[customerPointIndex].IsOccupied())
            return;
        
        customerSpots[customerPointIndex].GetOccupant().HighlightFade();
    }

    public void OnPointerExitCustomerPoint(int customerPointIndex)
    {
        if (!customerSpots[customerPointIndex].IsOccupied())
            return;

        customerSpots[customerPointIndex].GetOccupant().StopHighlightFade();
    }

    /// <summary>
    /// Clicking an occupied spot acts like clicking the station.
    /// </summary>
    public void OnPointerClickCustomerPoint(int customerPointIndex)
    {
        if (!customerSpots[customerPointIndex].IsOccupied())
            return;

        OnClicked();
    }

    public bool HasCustomBonusMessagePoint() =>
        useCustomBonusMessagePoint;

}
