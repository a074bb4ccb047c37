using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using ELRENOR.Core;
using Prime31.StateKit;
using UnityEngine;

/// <summary>
/// Represents a Delivery guy. He will head to a certain location, activate a delivery and wait for the Hero to interact
/// with the delivery to deactivate it and despawn the Delivery Man.
/// </summary>
[CharacterWizard("Character_", "DeliveryMan")]
public class DeliveryMan : CharacterBehaviour
{

    private GameObject _parcel;
    /// <summary>
    /// One delivery man is kept and reused while the same prefab is asked for; a new prefab makes a
    /// new instance.
    /// </summary>
    private static DeliveryMan lastPrefabUsed;
    private static DeliveryMan currentDeliveryMan;

    private GameObject Parcel
    {
        get { return _parcel; }
        set
        {
            // Remove from hand when changing object
            if (_parcel)
            {
                Transform root = _parcel.transform.root;

                if (root == Character.rightHand || root == transform.root)
                {
                    _parcel.SetActive(false);
                }
            }

            // Change the parcel reference
            _parcel = value;

            // Add to hand if not null
            if (_parcel)
            {
                _parcel.SetActive(true);
                // Falls back to the character's own transform when there is no right hand.
                _parcel.transform.SetParent(Character.rightHand ? Character.rightHand : transform, false);
            }
        }
    }

    /// <summary>
    /// Start a new delivery for a determined player.
    /// </summary>
    /// <param name="delivery">The the player are attached to the parcel</param>
    private void StartDelivery(Delivery delivery)
    {
        Parcel = delivery.instanciedObject;

        // Moves to the delivery position first, then waits for the click once the move finishes.
        _machine.changeState(new MoveToParam(delivery.owner.DeliveryPosition));
        EnqueueStateParam(new DeliveryStates.WaitForClickParam(delivery));
    }

    public override System.Collections.IEnumerator Init()
    {
        yield break;
    }

    /// <summary>
    /// Spawn and start a delivery for a the desired player. 
    /// </summary>
    /// <param name="delivery">The player to whom the delivery will be given</param>
    /// <returns>The instanced delivery man</returns>
    public static DeliveryMan Spawn(Delivery delivery, Transform parent)
    {
        if (lastPrefabUsed != delivery.deliveryManPrefab)
        {
            lastPrefabUsed = delivery.deliveryManPrefab;
            currentDeliveryMan =
                Instantiate(lastPrefabUsed.gameObject, delivery.owner.SpawnPoint.WorldPosition, Quaternion.identity, parent).GetComponent<DeliveryMan>();
        }
        else
        {
            // Reused instances are reactivated and moved to the spawn point rather than created
            // again.
            currentDeliveryMan.gameObject.SetActive(true);
            currentDeliveryMan.transform.position = delivery.owner.SpawnPoint.WorldPosition;
        }

        currentDeliveryMan.StartDelivery(delivery);
        return currentDeliveryMan;
    }

    void OnDestroy()
    {
        // Clears the cache so the next Spawn creates a fresh instance instead of using a destroyed
        // one.
        if (this == currentDeliveryMan)
        {
            lastPrefabUsed = null;
            currentDeliveryMan = null;
        }
    }

    public void CancelDelivery()
    {

    }

    /// <summary>
    /// Update Called by the IMachine every frame
    /// </summary>
    protected override void Tick()
    {
        _machine.update(LevelScheduler.floatLevelDeltaTime);
    }

    public override void OnActionFinished()
    {
        if (_stateQueue.Count > 0)
        {
            BaseParam nextState = _stateQueue.Dequeue();
            _machine.changeState(nextState);
        }
        else
        {
            // With no queued state left, the man is hidden and kept for reuse by Spawn.
            gameObject.SetActive(false);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The machine and queue are rebuilt on every enable, so a reused instance starts with no
        // leftover states.
        _machine = new SKStateMachine<CharacterBehaviour>(this); // Prime31.StateKit

        // Make sure to add all the potential States to the StateMachine
        _machine.addState(new DeliveryManMoveToState());
        _machine.addState(new DeliveryStates.WaitForClickState());
        _machine.addState(new DeliveryStates.WaitForHeroState());
        _machine.addState(new DeliveryStates.DoExchangeState());

        _stateQueue = new Queue<BaseParam>();
    }
}
