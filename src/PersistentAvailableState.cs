/*
 * A persistent customer stands at its spawn station waiting for the hero. begin announces it as
 * available, faces it along the station's first customer point and sets the station's waiting
 * animation. If the station has a special idle clip, a callback delayed by a random 0 to 1 second
 * starts either the drone idle or the station's idle. end stops that animation when it has a clip.
 */
using ELRENOR;
using MiveRix;
using UnityEngine;
using Random = UnityEngine.Random;

public class PersistentAvailableState : CharacterState
{
    private TimedAnimation _currentWaitForHeroAnimation;
    protected PersistentAvailableParam myParams;
    protected PersistentCustomer myCustomer;

    public override void begin()
    {
        base.begin();
        myParams = baseParam as PersistentAvailableParam;
        myCustomer = _context as PersistentCustomer;

        GameEventSystem.Events.persistentCustomerAvailable.Invoke(new CustomerStationData(myCustomer, myParams.SpawnStation));
        
        myCustomer.SetLookAt(_context.Character.transformCached.position + myParams.SpawnStation.customerPoints[0].WorldDirection);
        myCustomer.SetCurrentWaitingAnimation(myParams.SpawnStation.customerWaitingAnimation);

        if (myParams.SpawnStation.SpecialIdleAnimation.HasClip())
        {
            // The random delay spreads the start of the special idle over up to one second.
            myCustomer.DelayExec(Random.Range(0, 1f), () =>
            {
                // The chosen animation is checked again, since the drone animation may have no
                // clip even when the station's does.
                _currentWaitForHeroAnimation = myCustomer.IsDrone()
                    ? ScriptableObjectSingleton<GameParameters>.Instance.SpecialDroneIdleAnimation
                    : myParams.SpawnStation.SpecialIdleAnimation;
                if(_currentWaitForHeroAnimation.HasClip())
                    _currentWaitForHeroAnimation.StartPlayOn(myCustomer.Character);
            });
        }
    }

    public override void end()
    {
        base.end();
        // The animation is stopped only when the callback assigned one that has a clip.
        if (_currentWaitForHeroAnimation.HasClip())
            _currentWaitForHeroAnimation.StopPlayOn(myCustomer.Character);
    }

    public override void OnSelected() {}
    public override void OnDeselected() {}
}
