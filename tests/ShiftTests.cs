using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ELRENOR;
using UnityEngine;
using Xunit;

// Tests of playing a shift, driven from the player's boot of the game (player/) with its level "Shift1"
// of the location "Digsite": two customers at 1000 and 4000 ms, served by the game's autoplay hands.
public class ShiftTests : EngineTest
{
    readonly TB.Recorder rec = new TB.Recorder();

    public override void Dispose()
    {
        rec.Dispose();
        base.Dispose();
    }

    static string RepoRoot([CallerFilePath] string file = "")
    {
        return Path.GetDirectoryName(Path.GetDirectoryName(file));
    }

    // levelReady starts the scheduler: the customer list is picked (saved Shift1_lastCustomerListIndex), the
    // shift starts, each customer spawns at its level time, and once the last one has left the shift ends, the
    // level finishes and the results popup opens.
    [Fact]
    public void Shift_FromLevelReady_SpawnsCustomersInTime_EndsAndOpensResults()
    {
        var events = GameEventSystem.Events;
        rec.On(events.levelReady, "ready");
        rec.On(events.startOfShift, "start");
        rec.On(events.willSpawnCustomer, "will");
        rec.On(events.spawnCustomer, "spawn", p => p.time.ToString());
        rec.On(events.customerSpawned, "spawned", c => LevelScheduler.levelTime >= c.Parameters.time ? "on time" : "early");
        rec.On(events.lastCustomerSpawned, "last");
        rec.On(events.endOfShift, "end");
        rec.On(events.levelFinished, "finished");
        rec.On(events.onResultScreen, "results");

        PlayerRun.Setup(RepoRoot(), dataPath);
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Contains("results:Shift1"), 30 * 60 * 3));

        Assert.Equal(new[]
        {
            "ready:Shift1", "start:Shift1",
            "will:0", "spawn:1000", "spawned:on time",
            "will:1", "spawn:4000", "spawned:on time",
            "last", "end", "finished", "results:Shift1"
        }, rec.Log);
        Assert.Contains("Picking present customer list, <b>normal</b> index 0", rec.Lines);
        Assert.Equal(0, PlayerData.LoadInt("Shift1_lastCustomerListIndex", -1));
        Assert.Contains("#LS# Waiting for customer 4000", rec.Lines);
        Assert.Contains("#Wait# Start 2N 0P", rec.Lines);
        Assert.True(rec.Lines.Count(l => l.StartsWith("#Wait# One Customer Done")) == 2);
    }

    // The hero's work at the dig station lasts the Dig treatment's 1500 ms, as its clip plays.
    [Fact]
    public void Shift_HeroWorksAtTheDigStationForTheTreatmentsDuration()
    {
        var times = new List<float>();
        GameEventSystem.Events.workStarting.AddListener(b => { if (b.name == "DigStation") times.Add(Time.time); }, rec);
        GameEventSystem.Events.workFinished.AddListener(b => { if (b.name == "DigStation") times.Add(Time.time); }, rec);

        PlayerRun.Setup(RepoRoot(), dataPath);
        Assert.True(EngineLoop.RunUntil(() => times.Count == 2, 30 * 60));
        Assert.InRange(times[1] - times[0], 1.5f, 1.6f);
    }

    // The luggage conveyor runs only during the shift: from startOfShift it sends a luggage along its
    // points every spawnDelay (1 s) at luggagesSpeed (1 unit/s), removing it at the last point; a station break
    // stops belt and spawns until the station is fixed; endOfShift stops the spawns.
    [Fact]
    public void LuggageConveyor_RunsDuringShift_StopsOnBreak()
    {
        LuggageConveyor conveyor = null;
        EngineLoop.Build(() =>
        {
            var go = new GameObject("LuggageConveyor");
            var points = new ConveyorPoint[3];
            for (int i = 0; i < points.Length; i++)
            {
                var point = TB.Child(go, "Point" + i);
                point.transform.position = new Vector3(i, 0f, 0f);
                points[i] = point.AddComponent<ConveyorPoint>();
                points[i].rotator = point.transform;
            }
            var luggage = EngineLoop.BuildAsset(() => new GameObject("Suitcase").AddComponent<MovingLuggage>());
            conveyor = go.AddComponent<LuggageConveyor>();
            Fields.Set(conveyor, "conveyorPoints", points);
            Fields.Set(conveyor, "luggagePrefabs", new[] { luggage });
            Fields.Set(conveyor, "spawnDelay", new ELRENOR.Core.MinMaxRangeInt { rangeStart = 1000, rangeEnd = 1000 });
        });
        var events = GameEventSystem.Events;
        EngineLoop.RunFrames(5);
        Assert.Empty(conveyor.GetMovingLuggages());

        events.startOfShift.Invoke(new LevelComposition());
        EngineLoop.RunFrames(16);
        MovingLuggage first = Assert.Single(conveyor.GetMovingLuggages());
        float x = first.transform.position.x;
        Assert.InRange(x, 0.4f, 0.6f);

        events.stationBreak.Invoke();
        EngineLoop.RunFrames(60);
        Assert.Equal(x, first.transform.position.x);
        Assert.Single(conveyor.GetMovingLuggages());

        events.stationFixed.Invoke();
        Assert.True(EngineLoop.RunUntil(() => !first, 60));
        Assert.InRange(Assert.Single(conveyor.GetMovingLuggages()).transform.position.x, 0.9f, 1.1f);

        events.endOfShift.Invoke();
        Assert.True(EngineLoop.RunUntil(() => conveyor.GetMovingLuggages().Count == 0, 90));
        EngineLoop.RunFrames(60);
        Assert.Empty(conveyor.GetMovingLuggages());
    }

    // With the checkout's auto-checkout off (checked out by a click, no hero), both served customers
    // queued (one at the counter, one waiting for a spot): a click checks out the first, then the next one in
    // turn once at the counter, and the second checkout in a row is announced (checkoutComboEvent 2).
    [Fact]
    public void CheckoutByClick_ChecksOutTheQueueAndAnnouncesCombo()
    {
        var events = GameEventSystem.Events;
        var customers = new List<Customer>();
        events.customerArrivesAtStation.AddListener(d => { if (!customers.Contains(d.Customer)) customers.Add(d.Customer); }, rec);
        rec.On(events.checkoutPositionReached, "atCounter", c => "");
        rec.On(events.customerCheckout, "checkout", c => "");
        rec.On(events.checkoutComboEvent, "combo");
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => customers.Count == 2, 30 * 30));
        CheckoutStation checkout = CheckoutStation.Instance;
        Fields.Set(checkout, "_autoCheckout", false);
        checkout.CheckoutNeedsHero = false;

        customers.ForEach(c => c.ValidateCurrentOrder()); // both served
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Contains("atCounter:"), 30 * 10));
        checkout.OnClicked();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count(l => l == "checkout:") == 2, 30 * 20));
        Assert.Contains("combo:2", rec.Log);
    }

    // A tap on a station that a customer has only reserved (still walking to it) queues the hero's walk and work.
    [Fact]
    public void Shift_TapOnAStationOnlyReserved_QueuesTheHerosWork()
    {
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => Object.FindObjectsOfType<Customer>().Length > 0, 30 * 60));
        Customer customer = Object.FindObjectsOfType<Customer>()[0];
        Station dig = Object.FindObjectsOfType<Station>().Single(s => s.name == "DigStation");
        dig.ReserveStation(customer);
        Assert.False(dig.IsOccupied());
        Hero.Instance.ClearStateQueue();
        GameEventSystem.Events.stationClicked.Invoke(dig);
        Assert.True(Hero.Instance.StateQueueCount() > 0);
    }

    // Level time keeps each frame's fractional milliseconds: 30 frames of 1/30 s make 1000 ms.
    [Fact]
    public void LevelClock_KeepsEachFramesFractionalMilliseconds()
    {
        PS.LevelClock();
        EngineLoop.RunFrame();
        int start = LevelScheduler.levelTime;
        EngineLoop.RunFrames(30);
        try { Assert.InRange(LevelScheduler.levelTime - start, 999, 1001); }
        finally { PS.StopLevelClock(); }
    }

    // A customer whose first order is served at the waiting seat it was given asks for that service there.
    [Fact]
    public void Shift_CustomerSeatedForAnOrderAtTheSeat_AsksForTheServiceThere()
    {
        var asked = new List<string>();
        GameEventSystem.Events.serviceAsked.AddListener(d => asked.Add(d.Station.name), rec);
        TB.BootLevel();
        GameData.WaitingSeat.services = new Service[] { GameData.Dig };
        GameData.Customers[0].orderList[0] = new CustomerParameters.Order(GameData.WaitingSeat, GameData.Dig);
        Assert.True(EngineLoop.RunUntil(() => asked.Count > 0, 30 * 20));
        Assert.Equal("WaitingSeat", asked[0]);
    }

    // A customer who reaches the checkout while a cinematic plays is announced once, after the cinematic, and the
    // auto checkout then checks the customer out.
    [Fact]
    public void CheckoutReachedDuringCinematic_AnnouncedOnce_StillAutoCheckedOut()
    {
        var events = GameEventSystem.Events;
        var customers = new List<Customer>();
        var atCheckout = new List<string>();
        events.customerArrivesAtStation.AddListener(d => { if (!customers.Contains(d.Customer)) customers.Add(d.Customer); if (d.Station is CheckoutStation) atCheckout.Add(d.Customer.name); }, rec);
        rec.On(events.customerCheckout, "checkout", c => "");
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => customers.Count == 2, 30 * 30));
        Customer customer = customers[0];
        var spot = CheckoutStation.Instance.GetFirstFreeSpot();
        customer.transform.position = Singleton<PlaneProj>.Instance.NavmeshToWorld(spot.AnchorPoint.NavMeshPosition);
        var scheduler = Singleton<LevelScheduler>.Instance;
        Fields.Set(scheduler, "_isPlayingCine", true);
        customer.ValidateCurrentOrder();
        EngineLoop.RunFrames(30);
        Assert.Empty(atCheckout);
        Fields.Set(scheduler, "_isPlayingCine", false);
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Contains("checkout:"), 30 * 10));
        Assert.Single(atCheckout);
    }
}
