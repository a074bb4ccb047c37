/*
 * Runs a customer who waits at a station for the hero to deliver an ordered service. begin
 * resolves the service by name from the station parameters, shows the balloon, starts the mood
 * countdown, plays a wait animation, and subscribes to workStarting and workFinished; end removes
 * those listeners. When the hero starts on this customer's station, OnHeroStartsWorking may launch
 * a game, plays the receive animation, rewards quick service and freezes mood.
 * OnHeroFinishedWorking then starts CustomerWorks, which plays the customer's own work, validates
 * the order, and triggers any restock and loot bound to the service.
 */
using System.Collections;
using System.Linq;
using ELRENOR;
using MiveRix;
using UnityEngine;

public class AskForServiceState : CharacterState
{
  /// <summary>
  /// Set in begin only when the service is a HeroService: drones get the GameParameters drone
  /// animation, everyone else gets the service's own.
  /// </summary>
  private TimedAnimation _currentWaitForHeroAnimation;
  protected AskForServiceParam myParams;
  protected Service serviceAsked;
  protected Customer _customer;
  /// <summary>
  /// Game started by OnHeroStartsWorking and reset to null in begin. OnHeroFinishedWorking reads it
  /// to decide whether mood rises after work.
  /// </summary>
  protected StartGameWithClient aGame;

  protected override bool _usesMultiplier => true;

  public override void begin()
  {
    base.begin();
    myParams = baseParam as AskForServiceParam;
    _customer = _context as Customer;
    aGame = null;
    StationParameters parameters = _context.currentStation.parameters;
    // The order's service is matched by name against the current station's parameters, and every
    // later step reads the matched object.
    serviceAsked = parameters.GetServiceByName(myParams.order.service.name);
    _customer.CreateServiceBalloon(serviceAsked);
    // Listeners added inside this context belong to this state, which lets end drop them all with
    // a single UnregisterFromAllEvents call.
    using (GameEventSystem.Context(this))
    {
      EventHolder eventHolder = GameEventSystem.Events;
      eventHolder.workStarting.AddListener(OnHeroStartsWorking);
      eventHolder.workFinished.AddListener(OnHeroFinishedWorking);
    }
    _customer.mood.SetStateToBeforeMoodDropping(parameters.beforeCustomerMoodDroppingDuration, parameters.customerMoodDroppingDuration);
    HeroService heroService = serviceAsked as HeroService;
    if (heroService != null)
    {
      _currentWaitForHeroAnimation = _customer.IsDrone() ? ScriptableObjectSingleton<GameParameters>.Instance.DroneWaitForHeroAnimation : heroService.waitForHeroAnimation;
      if (_currentWaitForHeroAnimation.HasClip())
      {
        _currentWaitForHeroAnimation.StartPlayOn(_customer.Character);
      }
    }
    GameEventSystem.Events.serviceAsked.Invoke(new StationServiceData(_context.currentStation, serviceAsked));
    GameEventSystem.Events.customerWaitingForHeroInteractionStart.Invoke(_customer);
  }

  protected IEnumerator CustomerWorks(bool increaseMoodAfterWork = true)
  {
    StationParameters parameters = _context.currentStation.parameters;
    serviceAsked = parameters.GetServiceByName(myParams.order.service.name);
    _context.Character.work = true;
    // heroService is used without a null check below, so this coroutine expects the order to
    // resolve to a HeroService.
    HeroService heroService = serviceAsked as HeroService;
    _customer.Character.PlaySFX(heroService.onCustomerStartWorkingSFX);
    // A work animation with positive duration is played and awaited. Otherwise the receive
    // animation started in OnHeroStartsWorking is stopped instead.
    if (serviceAsked.customerWorkAnimation.duration > 0)
    {
      GameEventSystem.Events.customerStartedWork.Invoke(new CustomerAndAnimation(){animation = serviceAsked.customerWorkAnimation, customer = _customer});
      Debug.Log("AskForService Work anim start! " + serviceAsked.name, serviceAsked);
      yield return serviceAsked.customerWorkAnimation.PlayOn(_context.Character, 0);
    }
    else
    {
      yield return serviceAsked.customerReceiveAnimation.Stop(_context.Character, null);
    }
    // work is cleared before the mood and order updates; OnHeroStartsWorking ignores the hero
    // while it is true.
    _context.Character.work = false;
    // False when a MiniGame was started, as passed in by OnHeroFinishedWorking.
    if (increaseMoodAfterWork)
    {
      _customer.mood.IncreaseMood(CustomerMood.MoodSource.Station, 1);
    }
    _customer.mood.FreezeMood();
    GameEventSystem.Events.customerFinishedWork.Invoke(_customer);
    _customer.ValidateCurrentOrder();

    // Only the first restock entry bound to this exact service is used, and it runs only when some
    // item needs restocking.
    Station.ServiceRestockHolder restockHolder = _context.currentStation.RestockByService.FirstOrDefault(o => o.Service == serviceAsked);
    if (restockHolder != null)
    {
      Restock restock = restockHolder.Restock;
      restock.parentButton = _context.currentStation;
      if (restock.AnyItemNeedsRestocking())
      {
        restock.Execute();
      }
    }

    // The first loot entry for this service, if any, runs with the station as parent and a
    // product-button origin.
    Station.ServiceLootHolder lootHolder = _context.currentStation.LootByService.FirstOrDefault(o => o.Service == serviceAsked);
    if (lootHolder != null)
    {
      LootObject lootObject = lootHolder.LootObject;
      lootObject.parentButton = _context.currentStation;
      lootObject.origin = LootObject.eLootOrigin.productButton;
      lootObject.Execute();
    }
  }

  /// <summary>
  /// Events from other buttons or stations are ignored.
  /// </summary>
  protected void OnHeroFinishedWorking(GameButton button)
  {
    Station station = button as Station;
    if (!station || station != _context.currentStation) return;

    // For a product request, inventoryProductConsumed makes Inventory empty the first full slot
    // holding that product.
    if (serviceAsked is ProductRequest)
    {
      ProductRequest productRequest = serviceAsked as ProductRequest;
      GameEventSystem.Events.inventoryProductConsumed.Invoke(productRequest.product);
    }

    // True only when a game was started and its prefab is a MiniGame. In that case CustomerWorks
    // skips the mood increase.
    bool isMiniGame = aGame != null && aGame.gameToStart.gamePrefab is MiniGame;
    GameEventSystem.Events.customerWaitingForHeroInteractionStop.Invoke(_customer);
    StartCoroutine(CustomerWorks(!isMiniGame));
  }

  /// <summary>
  /// Returns early when the button is not this customer's station, when the customer is already
  /// working, or when a requested product is not in a full inventory slot; reservations do not
  /// count.
  /// </summary>
  protected void OnHeroStartsWorking(GameButton button)
  {
    if (button != _customer.currentStation) return;
    if (_context.Character.work) return;

    ProductRequest productRequest = serviceAsked as ProductRequest;
    if (productRequest && !Hero.Instance.Inventory.ContainsProduct(productRequest.product)) return;

    HeroService heroService = serviceAsked as HeroService;
    if (_currentWaitForHeroAnimation.HasClip())
    {
      _currentWaitForHeroAnimation.StopPlayOn(_customer.Character, false);
    }
    _customer.Character.PlaySFX(heroService.onDeliveredSFX);

    if (heroService && heroService.HasGame())
    {
      aGame = new StartGameWithClient(){customer = _customer, gameToStart = heroService.resultGame};
      // The game start is delayed by half the hero animation duration divided by 1000. For
      // example, a duration of 3000 gives DelayExec(1.5).
      if (heroService.StartGameDuringHeroWork)
      {
        Hero.Instance.DelayExec(heroService.heroTimedAnimation.duration / 2000f, () => aGame.Execute());
      }
      else
      {
        aGame.Execute();
      }
    }

    GameEventSystem.Events.heroStartedCustomerInteraction.Invoke(_customer);
    _context.Character.DelayExec(0f, () => serviceAsked.customerReceiveAnimation.StartPlayOn(_context.Character));

    // Quick service applies only when the hero starts before quickServiceTime has elapsed in this
    // state and the customer is not working. For example, with quickServiceTime 5 and timeInState
    // 3, mood rises by one and quickService fires.
    if (timeInState < serviceAsked.quickServiceTime)
    {
      if (!_context.Character.work)
      {
        HeroService.MinigameItemToUse = heroService.minigameItemType;
        _customer.mood.IncreaseMood(CustomerMood.MoodSource.Hero, 1);
        GameEventSystem.Events.quickService.Invoke(_customer);
      }
    }

    _customer.mood.FreezeMood();
    _context.Character.CloseBalloon();
  }

  /// <summary>
  /// Drops the listeners added in begin. Without this, a finished state would keep reacting to hero
  /// work on its old station.
  /// </summary>
  public override void end()
  {
    base.end();
    GameEventSystem.UnregisterFromAllEvents(this);
  }

  public override void OnDeselected()
  {
  }

  public override void OnSelected()
  {
  }

  /// <summary>
  /// A dead mood hands control to the customer and skips the base update for this frame.
  /// </summary>
  public override void update(float deltaTime)
  {
    if (_customer.mood.IsDead())
    {
      _customer.OnMoodDeadWhileAsking();
      return;
    }
    base.update(deltaTime);
  }
}
