/*
 * Drives the checkout character's animations from game events. It records customers waiting at the
 * checkout in a set and switches to a waiting animation when one arrives. When a customer leaves,
 * a single coroutine plays a checked-out animation and then returns the character to waiting or
 * idle. Listeners are added in OnEnable and all removed in OnDisable. Level-ready also places the
 * character at the checkout station's anchor, and the inspector shows an error while other
 * components sit beside it.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CheckoutCharacter : MonoBehaviour
{
    /// <summary>
    /// The error box is shown while CheckComponents returns true, that is, while the object holds a
    /// component other than Character, this class or Transform.
    /// </summary>
    [SerializeField, InfoBox("Remove all other Components except 'Character'!", InfoMessageType.Error, "CheckComponents")]
    private TimedAnimation _idleAnimation;
    [SerializeField]
    private TimedAnimation _customerWaitingAnimation;
    
    [SerializeField]
    private TimedAnimation _customerCheckedOutAnimation;

    [SerializeField]
    private TimedAnimation _customAnimation;

    Character _character;
    /// <summary>
    /// Stays non-null from the start of CustomerHandled until after its closing delay, and gates
    /// both new handling and the waiting animation.
    /// </summary>
    Coroutine _handleCoroutine;
    /// <summary>
    /// Because this is a set, a customer arriving twice is stored once, and Remove reports whether
    /// the customer was present.
    /// </summary>
    HashSet<Customer> _customersWaiting = new HashSet<Customer>();

    public void PlayCustomAnimation()
    {
        StartCoroutine(PlayCustomAnimationCoroutine());
    }

    /// <summary>
    /// Waits for the custom animation to finish, then goes back to idle whatever the waiting state
    /// is.
    /// </summary>
    private IEnumerator PlayCustomAnimationCoroutine()
    {
        yield return _customAnimation.PlayOn(_character);
        _idleAnimation.StartPlayOn(_character);
    }

    bool CheckComponents()
    {
        // The MonoBehaviour list repeats entries from the Component list, which Any tolerates; the
        // result is true as soon as one component is none of the three allowed types.
        return GetComponents<Component>().Concat(GetComponents<MonoBehaviour>()).Any(c => { return !(c is Character) && !(c is CheckoutCharacter) && !(c is Transform); });
    }

    void OnEnable()
    {
        _character = GetComponent<Character>();
        
        // Both checkout and leaving-checkout route to OnCustomerLeft, and its set removal keeps a
        // customer reported by both from being handled twice.
        ELRENOR.GameEventSystem.Events.checkoutPositionReached.AddListener(OnCustomerArrived, this);
        ELRENOR.GameEventSystem.Events.customerCheckout.AddListener(OnCustomerLeft, this);
        ELRENOR.GameEventSystem.Events.customerLeavesCheckout.AddListener(OnCustomerLeft, this);
        ELRENOR.GameEventSystem.Events.levelReady.AddListener(OnLevelReady, this);
        ELRENOR.GameEventSystem.Events.introFinished.AddListener(OnIntroFinished, this);

    }

    private void OnIntroFinished()
    {
        _idleAnimation.StartPlayOn(_character);
    }

    /// <summary>
    /// The level argument is not read; the position comes from the checkout station singleton.
    /// </summary>
    private void OnLevelReady(LevelComposition arg0)
    {
        _idleAnimation.StartPlayOn(_character);
        var anchorRef = CheckoutStation.Instance.CheckoutCharacterPosition;
        transform.position = anchorRef.WorldPosition;
        // The character faces the point reached by adding the anchor's direction to its position.
        _character.lookAtTarget = anchorRef.WorldPosition + anchorRef.WorldDirection;
    }

    void OnDisable()
    {
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    void OnCustomerLeft(Customer arg0)
    {
        // Customers that never arrived, or were already removed, are ignored.
        if (!_customersWaiting.Remove(arg0))
        {
            return;
        }

        // While handling runs, later departures only leave the set; the running coroutine chooses
        // the next animation from the set's count.
        if (_handleCoroutine != null) return;
        _handleCoroutine = StartCoroutine(CustomerHandled());
    }
    void OnCustomerArrived(Customer arg0)
    {
        _customersWaiting.Add(arg0);
        // During handling the arrival only joins the set, and the coroutine picks the waiting
        // animation once the checked-out animation ends.
        if (_handleCoroutine == null)
        {
            _customerWaitingAnimation.StartPlayOn(_character);
        }
    }

    IEnumerator CustomerHandled()
    {
        yield return _customerCheckedOutAnimation.PlayOn(_character);
        if (_customersWaiting.Count == 0)
        {
            _idleAnimation.StartPlayOn(_character);
        }
        else
        {
            _customerWaitingAnimation.StartPlayOn(_character);
        }

        // Keeps _handleCoroutine set for 0.2 s more, so arrivals and departures in that window
        // start no new animation.
        yield return new WaitForSeconds(0.2f);

        _handleCoroutine = null;
    }
}
