/*
 * Plays the game automatically by emulating clicks from coroutines. StartAutoplay picks the
 * world-map routine or the level routine from the current location name. It then subscribes to
 * level-ready, world-map-loaded and end-of-shift events, and each handler swaps in the matching
 * routine. In a level, customers are served one at a time: each is walked to the station of its
 * order, the hero does the product or treatment work, and the checkout is clicked. Gameplay clicks
 * are a press and deferred release through PointerManager at a world point's screen projection. UI
 * clicks go straight to the event system.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AutoPlayManager : MiveRix.Autoplay.AutoPlayManagerBase<AutoPlayManager>
{
    /// <summary>
    /// Cheat-menu entry that starts autoplay on the singleton instance.
    /// </summary>
    [CheatFunction(CheatCategory.Global, true, CustomMenuDisplay = "Start autoplay")]
    private static void InitializeAutoPlay()
    {
        Instance.StartAutoplay();
    }

    /// <summary>
    /// Menu mode holds only when the current location's name is exactly WorldMap.
    /// </summary>
    public bool IsMenu => Location.GetCurrentLocation().name == "WorldMap";

    public override void StartAutoplay()
    {
        if (IsMenu)
        {
            StartCoroutine(DoMenu());
        }
        else
        {
            StartCoroutine(StartPlayLevel());
        }

        // Each handler first stops every coroutine on this behaviour, nested waits included, so
        // the routine for the new screen replaces whatever was running.
        using (var context = GameEventSystem.Context(this))
        {
            var eventHolder = (EventHolder)context;
            eventHolder.levelReady.AddListener(
                delegate(LevelComposition composition)
                {
                    StopAllCoroutines();
                    StartCoroutine(StartPlayLevel());
                });

            eventHolder.worldMapLoaded.AddListener(delegate
            {
                StopAllCoroutines();
                StartCoroutine(DoMenu());
            });

            eventHolder.endOfShift.AddListener(delegate
            {
                StopAllCoroutines();
                StartCoroutine(DoLevelEndScreen());
            });
        }
    }

    public IEnumerator DoLevelEndScreen()
    {
        // Real-time waits keep counting even when the time scale is zero.
        yield return new WaitForSecondsRealtime(1f);
        // Needs a ResultScreenPopup in the scene with a child button named exactly ContinueButton;
        // First throws if no button matches.
        Button button = FindObjectOfType<ResultScreenPopup>().GetComponentsInChildren<Button>()
            .First(button1 => button1.gameObject.name == "ContinueButton");
        EmulateUIClick(button.gameObject);
    }

    public IEnumerator StartPlayLevel()
    {
        Customer customer = null;
        // Checked-out customers can still be in the scene, so this list keeps them from being
        // picked again.
        List<Customer> checkedOutCustomers = new List<Customer>();
        while (true)
        {
            while (customer == null)
            {
                // Polls once per frame until some customer not yet checked out exists.
                customer = FindObjectsOfType<Customer>().FirstOrDefault(customer1 => !checkedOutCustomers.Contains(customer1));
                yield return null;
            }

            yield return new WaitForSeconds(1f);
            CustomerParameters.Order currentOrder = null;

            while (true)
            {
                while (currentOrder == null)
                {
                    // An exception while reading the order is written to the console, and the read
                    // is retried next frame.
                    try
                    {
                        currentOrder = customer.currentOrder;
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }

                    yield return null;
                }

                // Walks the customer only when it has no station or sits at a station whose
                // parameters differ from the order's.
                if (customer.currentStation == null || currentOrder.station != customer.currentStation.parameters)
                {
                    yield return WalkCustomerToStation(customer, currentOrder.station);
                }

                yield return WaitUntilWalkDone(customer);
                // Checkout ends this customer: click the station, wait for the hero, record the
                // customer, and leave the order loop to pick the next one.
                if (customer.currentStation is CheckoutStation)
                {
                    DoGameplayClick(customer.currentStation.gameObject);
                    yield return WaitUntilWalkDone(Hero.Instance);
                    checkedOutCustomers.Add(customer);
                    break;
                }

                if (currentOrder.service is ProductRequest)
                {
                    yield return DoProductRequest(customer, currentOrder.service as ProductRequest);
                }
                else if (currentOrder.service is Treatment)
                {
                    // For a treatment, clicking the customer sends the hero there, and the wait
                    // lasts until the order index or station changes.
                    yield return ClickAndWaitForMove(Hero.Instance, customer.gameObject);
                    yield return WaitForServiceOver(customer);
                }

                yield return WaitUntilWalkDone(customer);
                // Clearing the order makes the next pass poll for the customer's following order.
                currentOrder = null;
            }


            customer = null;
        }
    }

    private IEnumerator WaitForServiceOver(Customer customer)
    {
        // Snapshots the order index and station; the wait ends when either changes or the customer
        // is disabled.
        var currentOrderIndex = customer.CurrentOrderIndex;
        var currentStation = customer.currentStation;
        while (currentOrderIndex == customer.CurrentOrderIndex && currentStation == customer.currentStation && customer.isActiveAndEnabled)
        {
            yield return null;
        }
    }

    private IEnumerator ClickAndWaitForMove(CharacterBehaviour character, GameObject target)
    {
        DoGameplayClick(target.transform.position + Vector3.up * 0.5f);
        // The pause lets the press and its deferred release take effect before the move state is
        // polled.
        yield return new WaitForSecondsRealtime(0.1f);
        while (character.Machine.currentState is MoveToState)
        {
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.1f);
    }

    private void DoGameplayClick(GameObject obj)
    {
        DoGameplayClick(obj.transform.position + new Vector3(0f, 0.5f));
    }

    private void DoGameplayClick(Vector3 pointerPosition)
    {
        // Projects through Camera.main, so a main camera must exist.
        var _pos = Camera.main.WorldToScreenPoint(pointerPosition);

        // Two DoClick calls at the same screen point, the second deferred through DelayExec with
        // zero delay, make up one click.
        PointerManager.Instance.DoClick(_pos, true, false);
        this.DelayExec(0, () =>
        {
            PointerManager.Instance.DoClick(_pos, false, true);
        });
    }

    private IEnumerator DoProductRequest(Customer customer, ProductRequest request)
    {
        // With a product button, the hero walks to it. Otherwise each recipe touch point is
        // clicked in order, waiting for the hero after each. After one second the customer's
        // station is clicked.
        if (ProductButton.FindProductButton(request.product, out var product))
        {
            yield return WalkToProductButton(Hero.Instance, product);
        }
        else
        {
            //Get touch points of station
            var touchPoints = CompoundAssembler.GetRecipeTouchPoints(request.product);
            foreach (Vector3 touchPos in touchPoints)
            {
                DoGameplayClick(touchPos);
                yield return WaitUntilWalkDone(Hero.Instance);
            }

            yield return new WaitForSeconds(1f);
            DoGameplayClick(customer.currentStation.gameObject);
        }

        yield return WaitForServiceOver(customer);

        yield break;
    }

    private IEnumerator WalkToProductButton(CharacterBehaviour character, ProductButton button)
    {
        yield return new WaitForSecondsRealtime(0.1f);
        // Clicks on the character first, then on the button, with 0.1 s real time between steps.
        DoGameplayClick(character.transform.position + Vector3.up * 0.4f);
        yield return new WaitForSecondsRealtime(0.1f);
        DoGameplayClick(button.transform.position + Vector3.up * 0.4f);
        yield return new WaitForSecondsRealtime(0.1f);

        while (character.Machine.currentState is MoveToState)
        {
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.1f);
    }

    private IEnumerator WalkCustomerToStation(CharacterBehaviour customer, StationParameters targetStation)
    {
        yield return new WaitForSecondsRealtime(0.1f);
        DoGameplayClick(customer.transform.position + Vector3.up * 0.4f);
        yield return new WaitForSecondsRealtime(0.1f);

        // Does not wait for the walk; callers follow up with WaitUntilWalkDone.
        var station = Station.GetBestAvailableStationWithParameters(targetStation);
        DoGameplayClick(station.transform.position + Vector3.up * 0.4f);
    }

    private IEnumerator WaitUntilWalkDone(CharacterBehaviour customer)
    {
        // A missing or inactive character ends the wait at once.
        if (customer == null || !customer.isActiveAndEnabled)
            yield break;
        yield return new WaitForSecondsRealtime(0.1f);
        while (customer.Machine.currentState is MoveToState)
        {
            yield return null;
        }

        yield return new WaitForSecondsRealtime(0.1f);
    }

    private void EmulateUIClick(GameObject button)
    {
        var pointer = new PointerEventData(EventSystem.current);
        pointer.position = button.transform.position;
        ExecuteEvents.Execute(button, pointer, ExecuteEvents.pointerDownHandler);
        // Only pointer-down and a deferred submit are sent; no pointer-up or click event is
        // executed.
        this.DelayExec(0, () => { ExecuteEvents.Execute(button, pointer, ExecuteEvents.submitHandler); });
    }

    private IEnumerator DoMenu()
    {
        yield return new WaitForSecondsRealtime(1f);
        // Three clicks on random interactable page buttons with random 0 to 1 s pauses.
        // Random.Range(0, n) never returns n, but an empty list makes the indexing throw.
        for (var i = 0; i < 3; i++)
        {
            var availablePages = ELRENOR.Singleton<WorldMapScreen>.Instance.PageSelectButtons.Where(button1 => button1.IsInteractable()).ToList();
            EmulateUIClick(availablePages[UnityEngine.Random.Range(0, availablePages.Count)].gameObject);
            yield return new WaitForSecondsRealtime(UnityEngine.Random.value);
        }

        yield return new WaitForSecondsRealtime(0.4f);
        // Returns to the first page, then opens the latest available level, which is handled as
        // either a digsite or an artifact button.
        EmulateUIClick(ELRENOR.Singleton<WorldMapScreen>.Instance.PageSelectButtons.First().gameObject);
        yield return new WaitForSecondsRealtime(1f);
        var lastAvailableButton = ELRENOR.Singleton<WorldMapScreen>.Instance.GetLatestAvailableLevelButton();
        if (lastAvailableButton is THDigsiteButton)
        {
            EmulateUIClick(lastAvailableButton.gameObject);
            yield return new WaitForSecondsRealtime(1f);
            // A digsite opens a level popup whose button named PlayButton is pressed.
            EmulateUIClick(FindObjectOfType<WorldMapLevelPopup>().GetComponentsInChildren<Button>()
                .First(button1 => button1.gameObject.name == "PlayButton").gameObject);
        }
        else if (lastAvailableButton is THWorldMapArtifactButton)
        {
            EmulateUIClick(lastAvailableButton.gameObject);
            yield return new WaitForSecondsRealtime(1f);
            var lastAvailableArtifactButton = MiveRix.Singleton<ArtifactMapManager>.Instance.GetLastAvailableButton();
            EmulateUIClick(lastAvailableArtifactButton.gameObject);
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }
}
