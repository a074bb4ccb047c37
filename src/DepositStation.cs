/*
 * Spawns a deposit object for each customer who starts work or is served by the hero at a
 * configured station, and hands it back to that customer later. The droppedObjects dictionary is
 * the shared state: DoDrop adds the entry, and RemoveBasket is the only place that removes it.
 * After work the deposit tweens to an unspawn anchor and is hidden. When the customer starts
 * moving, it is shown again and slides from a respawn anchor to a pickup anchor. Pickup happens at
 * the start or at the end of work, depending on pickupAtStartOfWork, or when the customer exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using UnityEngine;
using MiveRix;

public class DepositStation : ELRENORMono
{
    [SerializeField][AnchorRef(iconName = "basket_deposit", hideForward = true)][Header("Deposit")]
    private AnchorReference depositPosition;
    [SerializeField][AnchorRef(iconName = "basket_despawn", hideForward = true)]
    private AnchorReference unspawnPosition;
    /// <summary>
    /// The array index of each entry picks the deposit anchor, and it is also stored on the deposit
    /// so that the same index picks the unspawn anchor.
    /// </summary>
    [SerializeField] private StationSettings[] dropSettings;

    [SerializeField][AnchorRef(iconName = "basket_spawn", hideForward = true)][Header("Respawn")]
    private AnchorReference respawnPosition;
    [SerializeField] private Animator moveDespositAnimator;

    [SerializeField][AnchorRef(iconName = "basket_pickup", hideForward = true)][Header("Pick up")]
    private AnchorReference pickupPosition;
    [SerializeField] private bool pickupAtStartOfWork;
    /// <summary>
    /// The array index of the matching entry picks both the respawn anchor and the pickup anchor,
    /// by modulo over each anchor list.
    /// </summary>
    [SerializeField] private PickupSettings[] pickupSettings;

    [Serializable]
    public struct StationSettings {
        public Station station;
        public DespositSettings depositSettings;
    }

    /// <summary>
    /// Milliseconds; it is divided by 1000 for the tween, and zero or less skips the tween
    /// entirely.
    /// </summary>
    [SerializeField] int gotoUnspawnTime = 500;

    /// <summary>
    /// Nothing in the class changes this, so every Show(!hideAfterWork) call passes false and hides
    /// the deposit.
    /// </summary>
    private bool hideAfterWork = true;
    [SerializeField] string startMovingTrigger = "start";
    [SerializeField] string stopMovingTrigger = "stop";

    [SerializeField] int heroDropBasketDelay = 1000;
    /// <summary>
    /// Holds at most one deposit per customer, because DoDrop only runs when no key exists yet.
    /// </summary>
    Dictionary<Customer, Deposit> droppedObjects;

    void Awake() {
        using (GameEventSystem.Context(this)) {
            var events = GameEventSystem.Events;
            events.customerStartedWork.AddListener(OnCustomerStartWorking);
            events.heroStartedCustomerInteraction.AddListener(OnHeroStartedInteraction);
            events.customerFinishedWork.AddListener(OnCustomerFinishedWorking);
            events.customerStartedMoving.AddListener(OnCustomerStartMoving);
            events.customerExit.AddListener(OnCustomerExit);
        }

        droppedObjects = new Dictionary<Customer, Deposit>();
     }

    void OnCustomerStartWorking(CustomerAndAnimation startWork) {
        var customer = startWork.customer;
        // A matching drop setting ends the handler even when a deposit already exists, so a pickup
        // at the start of work only happens at stations with no drop setting.
        if (TryToDrop(customer, 0)) return;
        if (pickupAtStartOfWork) TryPickup(customer);
    }

    void OnCustomerFinishedWorking(Customer customer) {
        TryMoveFromDropToDeposit(customer);
        if (!pickupAtStartOfWork) TryPickup(customer);
    }

    void OnCustomerExit(Customer customer) {
        if (customer) RemoveBasket(customer);
    }

    private void OnCustomerStartMoving(Customer customer) {
        for (int settingIndex = 0; settingIndex < pickupSettings.Length; settingIndex++) {
            var setting = pickupSettings[settingIndex];
            // Only the first setting whose station matches the order is used, because the loop
            // breaks after it whether or not a deposit was found.
            if (setting.station != customer.currentOrder.station) continue;
            if (droppedObjects.TryGetValue(customer, out var deposit)) {
                // For example, a settingIndex of 3 with 2 respawn anchors uses anchor 1.
                var anchorIndex = settingIndex % respawnPosition.Length;
                Vector3 depositPosition = respawnPosition[anchorIndex].WorldPosition;
                var pickupIndex = settingIndex % this.pickupPosition.Length;
                Vector3 pickupPosition = this.pickupPosition[pickupIndex].WorldPosition;
                StartCoroutine(MoveFromDespositToPickup(setting, deposit, depositPosition, pickupPosition));
            }
            break;
        }
    }

    IEnumerator MoveFromDespositToPickup(PickupSettings setting, Deposit deposit, Vector3 start, Vector3 end) {
        float time = 0f;
        deposit.Show(true);
        // moveDuration is in milliseconds, so the default of 1000 gives 1 second.
        float settingMoveDuration = setting.moveDuration / 1000.0f;
        if (moveDespositAnimator) {
            moveDespositAnimator.SetTrigger(startMovingTrigger);
        }
        // With a duration of zero or less the loop is skipped and the deposit snaps straight to
        // the end, while both animator triggers still fire.
        while (time < settingMoveDuration) {
            var t = time / settingMoveDuration;
            // If the deposit is destroyed mid-move, for example by RemoveBasket, the coroutine
            // stops and the stop trigger is never sent.
            if (!deposit) yield break;
            // With no curve the motion is linear in t.
            deposit.transform.position = Vector3.Lerp(start, end, setting.curve == null ? t : setting.curve.Evaluate(t));
            yield return null;
            // Time advances after the yield, so the first frame places the deposit exactly at
            // start.
            time += Time.deltaTime;
        }

        if (moveDespositAnimator) {
            moveDespositAnimator.SetTrigger(stopMovingTrigger);
        }
        // The last loop step has t below 1, so this snaps the deposit to the exact target.
        deposit.transform.position = end;
    }

    void TryMoveFromDropToDeposit(Customer customer) {
        if (droppedObjects.Count <= 0) return;
        if (droppedObjects.TryGetValue(customer, out var deposit)) {
            
            // A customer whose current station has no drop setting keeps its deposit where it is.
            if (!dropSettings.Any(s=>s.station == customer.currentStation)) {
                return;
            }
            
            // With no unspawn anchor or no tween time, the deposit is hidden in place at once.
            if (unspawnPosition.Count == 0 || gotoUnspawnTime <= 0) {
                deposit.Show(!hideAfterWork);
                return;
            }

            AnchorPoint pos = unspawnPosition[deposit.index % unspawnPosition.Length];
            // With the default of 500 the tween lasts 0.5 seconds, and the deposit is hidden only
            // when the tween completes.
            deposit.transform.DOMove(pos.WorldPosition, gotoUnspawnTime / 1000f).onComplete += () => deposit.Show(!hideAfterWork);
        }
    }

    private void OnHeroStartedInteraction(Customer customer) {
        TryToDrop(customer, heroDropBasketDelay);
    }

    bool TryToDrop(Customer customer, int delay) {
        for (int i = 0; i < dropSettings.Length; i++) {
            var setting = dropSettings[i];
            // The first setting whose station matches and whose deposit list covers the order's
            // service wins.
            if (setting.station != customer.currentStation || !setting.depositSettings.IsAffected(customer)) continue;
            // An existing deposit still counts as handled, so callers stop without a second spawn.
            if (droppedObjects.ContainsKey(customer)) {
                return true;
            }

            StartCoroutine(DoDrop(customer, setting, i, delay));
            return true;
        }

        return false;
    }

    IEnumerator DoDrop(Customer customer, StationSettings settings, int index, int delay) {
        // For example, index 3 with 2 deposit anchors spawns at anchor 1.
        var pos = depositPosition[index % depositPosition.Count].WorldPosition;
        var deposit = settings.depositSettings.SpawnContainer(customer, pos);
        deposit.index = index;
        // The entry is registered before the delay, so drops requested during the wait find the
        // key and do nothing.
        droppedObjects.Add(customer, deposit);
        if (delay > 0) {
            // During the hero delay the deposit exists but stays inactive, so it is neither
            // visible nor running.
            deposit.gameObject.SetActive(false);
            yield return new WaitForDurationInLevel(delay);
            deposit.gameObject.SetActive(true);
        }
    }

    void TryPickup(Customer customer) {
        for (int i = 0; i < pickupSettings.Length; i++) {
            var setting = pickupSettings[i];
            if (setting.station != customer.currentOrder.station) continue;
            // Stops at the first successful removal; a failed removal on one matching setting lets
            // later matching settings try again.
            if (RemoveBasket(customer)) return;
        }
    }

    bool RemoveBasket(Customer customer) {
        if (droppedObjects.TryGetValue(customer, out var deposit)) {
            // The deposit is handed to the customer before its entry is removed and the deposit is
            // destroyed.
            deposit.ToCustomer(customer);
            droppedObjects.Remove(customer);
            deposit.Destroy();
            return true;
        }

        return false;
    }
}
