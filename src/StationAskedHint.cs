/*
 * Points to a free station for the selected customer when that customer is asking for a station.
 * Selecting such a customer starts the timer, which uses a separate delay in level 1. Deselecting
 * clears the customer and hides the hint. The hint is offered only while the best available
 * station for the request exists and is free.
 */
using ELRENOR;

/// <summary>
/// A hint that appears when a <see cref="Customer"/> has chosen a <see cref="Service"/> and its <see cref="Station"/> is available.
/// </summary>
public class StationAskedHint : GameHint
{
    public const int defaultPriority = 90;
    protected Customer selectedCustomer;
    protected int customerSelectedAtLevelTime;
    private bool isInTuto = false;

    public override int Priority => defaultPriority;
    protected override int showHintAtLevelTime
    {
        get
        {
            return isInTuto ? customerSelectedAtLevelTime + GameParameters.Instance.firstLevelStationAskedHintAppearanceDelay :
                customerSelectedAtLevelTime + GameParameters.Instance.stationAskedHintAppearanceDelay;
        }
    }


    public override void OnEnable()
    {
        base.OnEnable();
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;
            events.startOfShift.AddListener(OnStartOfShift);
            events.customerSelected.AddListener(OnCustomerSelected);
            events.customerDeselected.AddListener(OnCustomerDeselected);
        }
        // Clears any customer kept from an earlier enable.
        selectedCustomer = null;
    }

    protected void OnStartOfShift(LevelComposition levelCompo)
    {
        selectedCustomer = null;
        isInTuto = levelCompo.balancing.levelNumber == 1;
    }

    protected void OnCustomerSelected(Customer customer)
    {
        // Selecting the same customer again does not restart the timer. Customers not asking for a
        // station are ignored.
        if (!customer || selectedCustomer == customer) return;
        if (!customer.IsAskingForStation()) return;
        selectedCustomer = customer;
        customerSelectedAtLevelTime = LevelScheduler.levelTime;
    }

    protected void OnCustomerDeselected(Customer customer)
    {
        // Any deselection clears the selection, whichever customer was deselected.
        if (!customer || !selectedCustomer) return;
        selectedCustomer = null;
        HintManager.Instance.RequestHideHint(this);
    }

    public override GameButton GetGameButtonHint()
    {
        return FindAvailableStationForSelectedCustomer();
    }

    protected GameButton FindAvailableStationForSelectedCustomer()
    {
        if (!selectedCustomer) return null;

        // The station is chosen from what the customer is asking for, and it is returned only if
        // it is free.
        var icon = Station.GetBestAvailableStationWithParameters(selectedCustomer.IsAskingForWhichStation());
        if (icon.IsFree())
        {
            return icon;
        }

        return null;
    }

    public override bool WantToShowHint()
    {
        // Both operands use Unity's object-to-bool conversion, so this is true only when the
        // customer and a free station are both present.
        return selectedCustomer && FindAvailableStationForSelectedCustomer();
    }
}
