/*
 * Station that seats its customer on a swing and plays swing animations on the customer and the
 * hero in step with one simple game. When that game starts, the hero begins an idle animation.
 * Each finished gesture stops both idles, starts two coroutines that play the swing animations and
 * return to idle, and fires the swing animator's trigger. Both handlers act only when the event
 * comes from this station's simple game, the station has an occupant and the hero's current
 * station is this one. Freeing the station undoes all of this and returns the character to its
 * customer's transform.
 */
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

public class SwingStation : Station
{
    /// <summary>
    /// Parent for the customer's character on arrival; the character sits at its origin with unit
    /// scale and no rotation.
    /// </summary>
    [BoxGroup("SwingStuff")]
    [SerializeField]
    private Transform _swingAnchor;

    [BoxGroup("SwingStuff")]
    [InfoBox("Make sure the delay of the gestures and the duration of the animations match!", InfoMessageType.Warning)]
    [BoxGroup("SwingStuff")]
    [SerializeField]
    private SimpleGame _swingSimpleGame;

    [BoxGroup("SwingStuff")]
    [SerializeField]
    private Animator _swingAnimator;

    /// <summary>
    /// Trigger set on _swingAnimator each time a gesture finishes, so the swing's own animation
    /// runs alongside the character animations.
    /// </summary>
    [BoxGroup("SwingStuff")]
    [SerializeField]
    private string _swingAnimationTrigger;

    [BoxGroup("SwingStuff")]
    [SerializeField]
    private TimedAnimation _swingCustomerAnimation;

    [BoxGroup("SwingStuff")]
    [SerializeField]
    private TimedAnimation _swingHeroAnimation;

    [BoxGroup("SwingStuff")]
    [SerializeField]
    private TimedAnimation _swingCustomerAnimationIdle;

    [BoxGroup("SwingStuff")]
    [SerializeField]
    private TimedAnimation _swingHeroAnimationIdle;

    /// <summary>
    /// Listeners are added here and removed in OnDisable, so a disabled station ignores simple game
    /// events.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        GameEventSystem.Events.simpleGameGestureFinished.AddListener(OnSimpleGameGestureFinished, this);
        GameEventSystem.Events.simpleGameStarted.AddListener(OnSimpleGameStarted, this);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        GameEventSystem.Events.simpleGameGestureFinished.RemoveListener(OnSimpleGameGestureFinished);
        GameEventSystem.Events.simpleGameStarted.RemoveListener(OnSimpleGameStarted);
    }

    private void OnSimpleGameStarted(SimpleGame arg0)
    {
        if (arg0 != _swingSimpleGame)
        {
            return;
        }
        
        if (occupant == null)
        {
            return;
        }

        if (Hero.Instance.currentStation != this)
        {
            return;
        }

        _swingHeroAnimationIdle.StartPlayOn(Hero.Instance.Character);
    }

    private void OnSimpleGameGestureFinished(SimpleGame arg0)
    {
        if (arg0 != _swingSimpleGame)
        {
            return;
        }
        if (occupant == null)
        {
            return;
        }

        if (Hero.Instance.currentStation != this)
        {
            return;
        }
        
        _swingCustomerAnimationIdle.StopPlayOn(occupant.Character, false);
        _swingHeroAnimationIdle.StopPlayOn(Hero.Instance.Character, false);
        StartCoroutine(CustomerSwingAnim());
        StartCoroutine(HeroSwingAnim());
        _swingAnimator.SetTrigger(_swingAnimationTrigger);
    }

    private IEnumerator HeroSwingAnim()
    {
        _swingHeroAnimation.StartPlayOn(Hero.Instance.Character);
        // Waits one unit less than the animation's duration, so the idle starts before the swing
        // clip ends. For example, a duration of 3 switches to idle after 2.
        yield return new WaitForDurationInLevel(_swingHeroAnimation.duration - 1);
        _swingHeroAnimation.StopPlayOn(Hero.Instance.Character, false);
        _swingHeroAnimationIdle.StartPlayOn(Hero.Instance.Character);
    }

    private IEnumerator CustomerSwingAnim()
    {
        _swingCustomerAnimation.StartPlayOn(occupant.Character);
        yield return new WaitForDurationInLevel(_swingCustomerAnimation.duration - 1);
        _swingCustomerAnimation.StopPlayOn(occupant.Character, false);
        _swingCustomerAnimationIdle.StartPlayOn(occupant.Character);
    }

    public override void CustomerHasArrived(Customer customer)
    {
        base.CustomerHasArrived(customer);
        // Returns without moving the customer if no occupant is set after the base call.
        if (occupant == null)
        {
            return;
        }
        // Look-at is cleared before the character is parented and reset to the anchor's origin,
        // scale and rotation. The idle then starts in place.
        customer.Character.ClearLookAt();
        customer.Character.characterTransform.parent = _swingAnchor;
        customer.Character.characterTransform.localPosition = Vector3.zero;
        customer.Character.characterTransform.localScale = Vector3.one;
        customer.Character.characterTransform.localRotation = Quaternion.identity;
        _swingCustomerAnimationIdle.StartPlayOn(occupant.Character);
    }

    public override void FreeStation()
    {
        // Coroutines stop first so a pending swing coroutine cannot restart an idle after cleanup.
        // The character is reparented before base.FreeStation runs.
        StopAllCoroutines();
        _swingCustomerAnimationIdle.StopPlayOn(occupant.Character, false);
        _swingHeroAnimationIdle.StopPlayOn(Hero.Instance.Character, false);
        occupant.Character.characterTransform.parent = occupant.transformCached;
        occupant.Character.characterTransform.localPosition = Vector3.zero;
        occupant.Character.characterTransform.localScale = Vector3.one;
        base.FreeStation();
    }

}
