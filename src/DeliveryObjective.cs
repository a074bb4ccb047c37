/*
 * Objective won by completing a number of deliveries during a shift. At start of shift it
 * initializes the deliveries and starts Tick, which runs the MultipleAppearanceParameters schedule
 * for the shift duration read at level load. Each show spawns the next delivery man and each hide
 * cancels the current delivery. Successful deliveries raise progress until the required amount is
 * reached, and End stops the schedule. A null tickCoroutine means the schedule is not running, and
 * spawn and cancel then do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using ELRENOR.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class DeliveryObjective : BaseObjective
{
    [SerializeField, AnchorRef(iconName = "delivery_spawn")] private AnchorReference deliverySpawn;
    [SerializeField, AnchorRef(iconName = "delivery_man_parcel")] private AnchorReference deliveryPosition;
    [SerializeField, AnchorRef(iconName = "delivery_parcel")] private AnchorReference stockPositions;

    [SerializeField] private Delivery[] deliveries;
    public MultipleAppearanceParameters appearances;

    [Tooltip("The required amount of deliveries to win the event.")]
    [SerializeField] private int deliverAmountToComplete;

    public override int MaxCount => deliverAmountToComplete;

    /// <summary>
    /// Set by OnLevelLoaded from the level balancing and passed to appearances.Tick.
    /// </summary>
    private int shiftDuration;

    private int progressCount;
    private Coroutine tickCoroutine;

    public AnchorPoint DeliveryPosition => deliveryPosition;
    public AnchorPoint SpawnPoint => deliverySpawn;

    protected override void OnEnable()
    {
        using (GameEventSystem.Context(this))
        {
            var eventCollection = GameEventSystem.Events;
            eventCollection.startOfShift.AddListener(OnStartOfShift);
            eventCollection.levelLoaded.AddListener(OnLevelLoaded);
            eventCollection.deliveryCanceled.AddListener(OnDeliveryCanceled);
            eventCollection.deliverySuccess.AddListener(OnDeliverySuccess);
        }

        // The objective can be pointed at only while the delivery man waits for the click (WaitForClickState).
        pointable.enabled = false;

        base.OnEnable();
    }

    protected override void OnDisable()
    {
        GameEventSystem.UnregisterFromAllEvents(this);
    }


    /// <summary>
    /// Clicking only raises objectiveClicked and plays the click sound; the base GameButton click
    /// behaviour is not invoked.
    /// </summary>
    public override void OnClicked()
    {
        GameEventSystem.Events.objectiveClicked.Invoke(this);
        OnClickedSFX();
    }

    private void OnLevelLoaded(LevelComposition level)
    {
        shiftDuration = level.balancing.serviceDuration;
    }

    /// <summary>
    /// Only logs when the canceled delivery differs from currentDelivery; no state here changes.
    /// </summary>
    private void OnDeliveryCanceled(Delivery canceledDelivery)
    {
        if (canceledDelivery != currentDelivery)
        {
            Debug.LogError(
                "Something's fishy: canceled delivery isn't the current one");
        }
    }

    public override Vector3 MessagePosition
    {
        get
        {
            // Without a stock object the message goes to the custom anchor when one is set, else
            // to the current delivery man's balloon anchor; this needs a current delivery and, in
            // the fallback, a spawned man.
            if (!currentDelivery.stockObject)
            {
                return customMessagePosition.Count > 0 ? customMessagePosition.WorldPosition : man.Character.GetBalloonAnchorPosition();
            }

            return currentDelivery.stockObject.transform.position;
        }
    }

    public override void End(bool success, bool loadedProgress = false)
    {
        // Passes loadedProgress as false even when called with true, so the full base end path
        // runs.
        base.End(success, false);

        // Unhooking show and hide and pausing appearances stops further spawns and cancels once
        // the objective has ended.
        if (tickCoroutine != null)
        {
            appearances.show -= DeliveryManSpawn;
            appearances.hide -= CancelDelivery;

            appearances.SetPause(true);
            StopCoroutine(tickCoroutine);
            tickCoroutine = null;
        }
    }

    void OnDeliverySuccess(Delivery delivery)
    {
        if (delivery.instanciedObject) delivery.instanciedObject.SetActive(false);
        if (delivery.stockObject) delivery.stockObject.gameObject.SetActive(true);

        // E.g. with deliverAmountToComplete 3, the third success reports progress 1 and then ends
        // the objective successfully.
        progressCount++;

        int maxCount = MaxCount;

        SetProgress(progressCount / (float) maxCount);

        if (progressCount == maxCount)
        {
            End(true);
        }

        if (delivery != currentDelivery)
        {
            Debug.LogError("Something's fishy: successfull delivery isn't the current one");
        }
    }

    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        Initialize();
    }

    protected override void Initialize()
    {
        base.Initialize();

        progressCount = 0;

        for (int i = 0; i < deliveries.Length; i++)
        {
            deliveries[i].Init(this, i);
        }

        tickCoroutine = StartCoroutine(Tick());
    }

    /// <summary>
    /// deliveryIndex restarts at -1 so the first show selects delivery 0. When appearances.Tick
    /// finishes on its own, tickCoroutine becomes null and the still-subscribed handlers return
    /// early.
    /// </summary>
    private IEnumerator Tick()
    {
        deliveryIndex = -1;

        appearances.show += DeliveryManSpawn;
        appearances.hide += CancelDelivery;

        yield return appearances.Tick(shiftDuration);
        tickCoroutine = null;
    }

    // DeliveryMan events

    int deliveryIndex = -1;
    DeliveryMan man;

    /// <summary>
    /// The delivery and its stock position are both picked through Modulo with the same running
    /// index.
    /// </summary>
    void DeliveryManSpawn()
    {
        if (tickCoroutine == null)
            return;

        deliveryIndex++;

        var delivery = deliveries.Modulo(deliveryIndex);

        delivery.stockPosition = stockPositions.Modulo(deliveryIndex);

        StartCoroutine(Deliver(delivery));
    }

    Delivery currentDelivery = null;

    /// <summary>
    /// Waits frame by frame while a previous delivery man is still active, so only one is out at a
    /// time; currentDelivery changes only once the wait ends.
    /// </summary>
    IEnumerator Deliver(Delivery delivery)
    {
        while (man && man.gameObject.activeSelf)
        {
            yield return null;
        }

        currentDelivery = delivery;

        man = DeliveryMan.Spawn(delivery, transform);

        CheckForMaterialsToControl();
    }

    void CancelDelivery()
    {
        if (tickCoroutine == null)
            return;

        man.CancelDelivery();
    }


    /// <summary>
    /// WorkOnObjectiveStateParam is always included; when the hero can work here and the current
    /// delivery has a stock object, a move to its stock position and the stock state follow.
    /// </summary>
    public override BaseParam[] CreateStateParams()
    {
        List<BaseParam> parameters = new List<BaseParam>();

        parameters.Add(new WorkOnObjectiveStateParam(this));

        if (CanHeroWorkOnButton(Hero.Instance) && currentDelivery.stockObject)
        {
            parameters.Add(new MoveToParam(currentDelivery.stockPosition));
            parameters.Add(new DeliveryStates.StockDeliveryStateParams(currentDelivery));
        }

        return parameters.ToArray();
    }

    /// <summary>
    /// True when there is no current delivery or it requests no product; otherwise the hero must
    /// hold that product or a reservation for it.
    /// </summary>
    public override bool CanHeroWorkOnButton(Hero hero)
    {
        return (currentDelivery == null || currentDelivery.product == null)
               || (hero.Inventory.ContainsProduct(currentDelivery.product.product) ||
                   hero.Inventory.ContainsReservationFor(currentDelivery.product.product));
    }

    /// <summary>
    /// Uses the delivery at deliveryIndex, the latest one scheduled, which can differ from
    /// currentDelivery while Deliver is still waiting.
    /// </summary>
    public override IEnumerator Work(CharacterBehaviour hero)
    {
        var delivery = deliveries.Modulo(deliveryIndex);

        yield return delivery.heroExchangeAnimation.PlayOn(hero.Character);
    }

    /// <summary>
    /// Cheats go through the same tickCoroutine guards, so they do nothing before Initialize or
    /// after End.
    /// </summary>
    [CheatFunction(CheatCategory.InGame)]
    public static void StartDelivery()
    {
        DeliveryObjective objective = FindObjectOfType<DeliveryObjective>();

        if (objective)
        {
            objective.DeliveryManSpawn();
        }
    }

    [CheatFunction(CheatCategory.InGame)]
    public static void StopDelivery()
    {
        DeliveryObjective objective = FindObjectOfType<DeliveryObjective>();

        if (objective)
        {
            objective.CancelDelivery();
        }
    }
}
