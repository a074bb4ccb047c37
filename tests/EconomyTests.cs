using ELRENOR;
using UnityEngine;
using Xunit;

// Tests of the hero's item economy: product buttons, the hero's tray (inventory) and its events, on the
// player's level "Shift1" (tray of 3) loaded the way the game starts it.
public class EconomyTests : EngineTest
{
    readonly TB.Recorder rec = new TB.Recorder();

    public override void Dispose()
    {
        rec.Dispose();
        base.Dispose();
    }

    // A product button next to the hero: tea, in stock (2 of 3), half a second of work.
    static ProductButton TeaButton(Product tea)
    {
        ProductButton button = null;
        EngineLoop.Build(() =>
        {
            var go = new GameObject("TeaButton");
            go.transform.position = new Vector3(2f, 1.5f, 0f);
            go.AddComponent<SpriteRenderer>();
            var material = go.AddComponent<SimpleInstancedMaterialControl>();
            button = go.AddComponent<ProductButton>();
            Fields.Set(button, "materialControler", material);
            button.pointable = go.AddComponent<Pointable>();
            Fields.Set(button.pointable, "hitboxes", new System.Collections.Generic.List<Rect> { new Rect(-0.5f, -0.5f, 1f, 1f) });
            button.heroPoints = TB.Anchor(button, "heroPoints", new Vector2(0f, -0.8f));
            button.simpleGamePoint = new AnchorReference("simpleGamePoint");
            button.workAnimation = new TimedAnimation { duration = 500 };
            button.loot = new LootObject(tea);
            button.hasStock = true;
            button.initialQuantity = 2;
            button.maxQuantity = 3;
        });
        return button;
    }

    // A click on a product sends the hero to it; after the work the product is looted into the tray
    // (loot, productAddedToInventory) and the stock goes down; once the stock is out the button refuses the
    // hero (heroMistake); a full tray refuses the loot (inventoryFull).
    [Fact]
    public void ProductClick_HeroLootsIntoTray_OutOfStockAndFullTrayRefused()
    {
        var events = GameEventSystem.Events;
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => rec.Lines.Contains("#LS# Waiting for customer 1000"), 30 * 60));
        var tea = TB.Asset<Product>("Tea");
        ProductButton button = TeaButton(tea);
        EngineLoop.RunFrame();
        rec.On(events.loot, "loot", l => l.product.name);
        rec.On(events.productAddedToInventory, "added", s => s.product.name);
        rec.On(events.inventoryFull, "full", p => p.name);
        rec.On(events.heroMistake, "mistake", b => b.name);
        Inventory tray = Hero.Instance.Inventory;
        Assert.Equal(3, tray.GetSize());

        button.OnClicked();
        Assert.Equal(1, tray.NumberOfReservations());
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 2, 30 * 10));
        Assert.Equal(new[] { "added:Tea", "loot:Tea" }, rec.Log);
        Assert.Equal(1, button.CurrentQuantity);
        Assert.True(tray.ContainsProduct(tea));

        button.OnClicked();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 4, 30 * 10));
        Assert.Equal(0, button.CurrentQuantity);
        Assert.Equal(2, tray.CountFullSlots());

        EngineLoop.RunFrames(10);
        button.OnClicked();
        Assert.Equal("mistake:TeaButton", rec.Log[4]);
        Assert.Equal(0, tray.NumberOfReservations());

        // A full tray: the next loot finds no free slot.
        events.loot.Invoke(new LootObject(tea));
        events.loot.Invoke(new LootObject(tea));
        Assert.Equal(3, tray.CountFullSlots());
        Assert.Equal(new[] { "added:Tea", "loot:Tea", "full:Tea", "loot:Tea" }, rec.Log.GetRange(5, 4));
    }

    // A click on a game button releases, two frames later, every tray reservation that no queued action
    // uses: two tea reservations whose actions were dropped are both released, with no exception.
    [Fact]
    public void ButtonClick_ReleasesEveryStaleReservation()
    {
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => rec.Lines.Contains("#LS# Waiting for customer 1000"), 30 * 60));
        ProductButton button = TeaButton(TB.Asset<Product>("Tea"));
        EngineLoop.RunFrame();
        Inventory tray = Hero.Instance.Inventory;
        button.OnClicked();
        button.OnClicked();
        Assert.Equal(2, tray.NumberOfReservations());

        Hero.Instance.ClearStateQueue();
        button.OnClicked();
        EngineLoop.RunFrames(3);
        Assert.Equal(0, tray.NumberOfReservations());
        Assert.DoesNotContain(rec.Lines, l => l.Contains("Collection was modified"));
    }

    // A cooker that turns raw rice into cooked rice (0.3 s). Rice arriving while it cooks is a hero mistake and
    // leaves the cooking rice in place: once ready, the hero takes it into the tray. A cooker switched off while
    // cooking comes back empty and takes the next rice.
    [Fact]
    public void SelfCooker_RiceArrivingWhileBusyIsAMistake_ReenabledCookerCooksAgain()
    {
        var events = GameEventSystem.Events;
        TB.BootLevel();
        Assert.True(EngineLoop.RunUntil(() => rec.Lines.Contains("#LS# Waiting for customer 1000"), 30 * 60));
        Product cooked = TB.Asset<Product>("CookedRice");
        var rice = new CookingItem { product = TB.Asset<Product>("Rice") };
        SelfCookingItemButton cooker = null;
        EngineLoop.Build(() =>
        {
            var go = new GameObject("RiceCooker");
            go.transform.position = new Vector3(2f, 1.5f, 0f);
            go.AddComponent<SpriteRenderer>();
            go.AddComponent<Animator>();
            var material = go.AddComponent<SimpleInstancedMaterialControl>();
            cooker = go.AddComponent<SelfCookingItemButton>();
            Fields.Set(cooker, "materialControler", material);
            cooker.pointable = go.AddComponent<Pointable>();
            cooker.heroPoints = TB.Anchor(cooker, "heroPoints", new Vector2(0f, -0.8f));
            cooker.workAnimation = new TimedAnimation { duration = 500 };
            cooker.selfCookingDuration = 300;
            cooker.maxQuantity = 1;
            cooker.cookingToLootItems = new[] { new SelfCookingItemButton.CookingToLoot { cookingItem = rice, loot = new LootObject(cooked) } };
            cooker.cookingToRestockItems = new SelfCookingItemButton.CookingToRestock[0];
        });
        rice.parentButton = cooker;
        EngineLoop.RunFrame();
        rec.On(events.selfCookingStarted, "cooking", b => b.name);
        rec.On(events.heroMistake, "mistake", b => b.name);
        rec.On(events.loot, "loot", l => l.product.name);

        rice.Execute();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 1, 30));
        rice.Execute();
        EngineLoop.RunFrames(30);
        cooker.OnClicked();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 3, 30 * 10));
        Assert.Equal(new[] { "cooking:RiceCooker", "mistake:RiceCooker", "loot:CookedRice" }, rec.Log);
        Assert.True(Hero.Instance.Inventory.ContainsProduct(cooked));

        rice.Execute();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 4, 30));
        cooker.gameObject.SetActive(false);
        cooker.gameObject.SetActive(true);
        rice.Execute();
        Assert.True(EngineLoop.RunUntil(() => rec.Log.Count == 5, 30));
        Assert.Equal("cooking:RiceCooker", rec.Log[4]);
    }

    // A generator that runs empty applies its penalty (customer work slowed x2 at the Kiln it names), and
    // its refill reverts it, each time it runs out: the Kiln's work goes 1300 -> 2600 -> 1300 -> 2600 -> 1300 ms.
    [Fact]
    public void GeneratorPenalty_RevertedOnRefill_KilnWorksAtItsSpeedAgain()
    {
        TB.Data();
        TB.Scene();
        var fire = TB.Asset<Treatment>("Fire");
        fire.customerWorkAnimation = new TimedAnimation { duration = 1300 };
        var kiln = TB.Asset<StationParameters>("Kiln");
        kiln.services = new Service[] { fire };
        Station station = null;
        EngineLoop.Build(() => (station = PS.Station<Station>("Kiln")).parameters = kiln);
        EngineLoop.RunFrame();
        var penalty = TB.Asset<Pause.NegativeBonusGlobalCustomerWorkSpeed>("GeneratorEmpty");
        Fields.Set(penalty, "_onlyOnThoseStations", new System.Collections.Generic.List<StationParameters> { kiln });
        penalty.bonusValue = 2f;

        penalty.ApplyToUpgradable(null); // as Generator.Empty does
        Assert.Equal(2600, station.parameters.services[0].customerWorkAnimation.duration);
        penalty.RevertBonus(null); // as Generator.Refill does
        Assert.Equal(1300, station.parameters.services[0].customerWorkAnimation.duration);
        penalty.ApplyToUpgradable(null); // the generator runs empty again
        Assert.Equal(2600, station.parameters.services[0].customerWorkAnimation.duration);
        penalty.RevertBonus(null);
        Assert.Equal(1300, station.parameters.services[0].customerWorkAnimation.duration);
    }
}
