using UnityEngine;
using ELRENOR;
using static ELRENOR.GameEventSystem;

/// <summary>
/// Host the current amount of hearts of a customer. It is also in charge of changing the duration acceptable for a customer,
/// starting the dropping process and of notifying when the mood is empty. This component is necessary for a Customer to work.
/// </summary>
public class CustomerMood : ELRENORMono
{
    /// <summary>
    /// The CustomerMood source which will help determine its reaction to the change.
    /// </summary>
    public enum MoodSource
    {
        None,
        Station,
        Hero,
        MiniGame,
        Cheat
    }

    /// <summary>
    /// The different <see cref="CustomerMood"/> states.
    /// </summary>
    public enum State
    {
        None,
        Frozen,
        BeforeMoodDropping,
        MoodDropping,
        Golden,
        Dead,
        SpecialDigFindDisabled
    }

    public State currentState { get; protected set; }


    /// <summary>
    /// The heart count is split in two: fullHearts whole hearts plus currentHeart, the fraction (0
    /// to 1) of the heart above them.
    /// </summary>
    protected int maxHearts;
    private int _fullHearts;
    protected float currentHeart;

    protected int beforeMoodDroppingDuration;
    protected int moodDroppingDuration;

    protected int beforeMoodDroppingStartTime;
    protected int moodDroppingStartTime;

    protected Customer customer;

    protected int elapsedTime;
    /// <summary>
    /// Clamped to 0..maxHearts on every write, so callers may add or subtract freely; maxHearts
    /// must be set before this is assigned or the upper clamp uses the old value.
    /// </summary>
    protected int fullHearts
    {
        get { return _fullHearts; }
        set
        {
            _fullHearts = value;
            if (_fullHearts < 0)
            {
                _fullHearts = 0;
            }
            else if (_fullHearts > maxHearts)
            {
                _fullHearts = maxHearts;
            }
        }
    }

    /// <summary>
    /// Override for the base ELRENORMono Initialization (could use the Init coroutine too).
    /// </summary>
    /// <param name="initialHearts">The current amount of hearts to be full (the last hearts always stay empty until the dropping begins).</param>
    /// <param name="maxHearts">The max amount of heart possible</param>
    /// <param name="aCustomer">The <see cref="Customer"/> to which the CustomerMood is bounded</param>
    public void InitWithHeartsAndCustomer(int initialHearts, int maxHearts, Customer aCustomer)
    {
        if (maxHearts < 1)
        {
            maxHearts = 1;
        }
        // Set before fullHearts below because the fullHearts setter clamps against maxHearts.
        this.maxHearts = maxHearts;

        this.customer = aCustomer;
        // One heart is held back as currentHeart, so initialHearts 3 gives fullHearts 2 and
        // currentHeart 1, a mood of 3.
        fullHearts = initialHearts - 1;
        currentHeart = 1;
        // Starting Frozen means no drop runs until SetStateToBeforeMoodDropping supplies the
        // durations.
        SetState(State.Frozen);
    }

    /// <summary>
    /// Reset all variable to their initial value (0).
    /// </summary>
    public void Reset()
    {
        // maxHearts is zeroed first so the fullHearts clamp below yields 0.
        maxHearts = 0;
        this.customer = null;
        fullHearts = 0;
        currentHeart = 0;
        // Assigned directly because SetState refuses to leave Dead or Golden, which a reused
        // component may still hold.
        currentState = State.None;
        elapsedTime = 0;
    }

    public MoodSource MoodChangeSource { get; private set; }

    /// <summary>
    /// The Update call for the CustomerMood. This function will update the current heart value depending of its
    /// dropping state and send the corresponding event when the mood is empty.
    /// </summary>
    /// <param name="deltaTime">The time elapsed since the last frame when called from Update</param>
    public void UpdateMood(float deltaTime)
    {
        switch (currentState)
        {
            case State.BeforeMoodDropping:
                if (LevelScheduler.levelTime - beforeMoodDroppingStartTime >= beforeMoodDroppingDuration)
                {
                    SetState(State.MoodDropping);
                }
                break;
            case State.MoodDropping:
                // Time is measured from the level clock, not by summing deltaTime, so the
                // deltaTime parameter is not used.
                elapsedTime = LevelScheduler.levelTime - moodDroppingStartTime;
                // A zero or negative duration would divide by zero, so the heart value is left as
                // is and the heart is lost at once below.
                if (moodDroppingDuration > 0)
                {
                    // With a duration of 10 and 4 elapsed, the current heart shows 0.6.
                    SetCurrentHeartValue(1 - ((float)elapsedTime / moodDroppingDuration));
                }

                // Each expired heart costs one full heart and restarts the wait; only when no full
                // heart remains does the customer die.
                if (elapsedTime >= moodDroppingDuration)
                {
                    //This will be true until the last hearts for which the event should be sent.
                    if (fullHearts > 0)
                    {
                        DecreaseMood(MoodSource.None);
                        // DecreaseMood must run before leaving MoodDropping, because it ignores
                        // calls in any other state.
                        SetState(State.BeforeMoodDropping);
                    }
                    else
                    {
                        SetCurrentHeartValue(0);
                        SetState(State.Dead);
                        // Death reuses the moodDecreased event so listeners react to it like a
                        // lost heart.
                        Events.moodDecreased.Invoke(customer);
                    }
                }

                break;
        }
    }

    public State GetState()
    {
        return currentState;
    }

    public int GetMaxHearts()
    {
        return maxHearts;
    }

    /// <summary>
    /// Return the current mood as the number of full hearts plus the value of the current heart.
    /// </summary>
    /// <returns>Return the <see cref="fullHearts"/> variable plus the current heart value, or the max hearts when full.</returns>
    public float GetCurrentMood()
    {
        // When full, the current heart is not added on top, so the mood never exceeds maxHearts.
        if (fullHearts != maxHearts)
        {
            return fullHearts + currentHeart;
        }

        return maxHearts;
    }

    public int GetNumberOfFullHearts()
    {
        return fullHearts;
    }

    /// <summary>
    /// Since <see cref="GetCurrentHeart"/> will return 0 when there is no more hearts, it is not to be used to know
    /// how many hearts should be full.
    /// </summary>
    public int GetnumberOfFilledHearts()
    {
        if (fullHearts != maxHearts)
        {
            // A partly drained current heart still counts as one filled heart; 2 full plus 0.3
            // gives 3.
            return fullHearts + (currentHeart > 0 ? 1 : 0);
        }

        return maxHearts;
    }

    /// <summary>
    /// Return the currentHeart value. This value represent the current heart being displayed and not
    /// being in the MoodDropping state. It will return 0 when out of hearts.
    /// </summary>
    /// <returns>The current heart</returns>
    public float GetCurrentHeart()
    {
        return currentHeart;
    }

    public float GetElapsedTime()
    {
        return elapsedTime;
    }

    public float GetMoodDroppingDuration()
    {
        return moodDroppingDuration;
    }

    /// <summary>
    /// Return the number of hearts currently full. To be used in MoodDropping state as it
    /// will reflect the blinking state of the last heart.
    /// </summary>
    /// <returns>Return the <see cref="fullHearts"/> variable if not MoodDropping state.</returns>
    public int GetTotalHearts()
    {
        if(currentState == State.Golden)
        {
            // Golden reports one heart beyond the maximum so it ranks above a merely full mood.
            return maxHearts + 1;
        }
        else if (fullHearts == maxHearts)
        {
            return maxHearts;
        }
        else if (currentHeart > 0)
        {
            return fullHearts + 1;
        }

        return fullHearts;
    }

    /// <summary>
    /// Return the customer attached to this mood
    /// </summary>
    public Customer GetCustomer()
    {
        if (!customer)
        {
            customer = GetComponent<Customer>();
        }
        return customer;
    }

    /// <summary>
    /// Increase the current hearts number until it reaches the maxHearts. If the maximum is reached will put the
    /// components in a Golden state.
    /// </summary>
    /// <param name="source">Where the increase come from (Station or Hero).</param>
    /// <param name="hearts">The number of hearts to add.</param>
    public void IncreaseMood(MoodSource source, int hearts = 1)
    {
        if(hearts < 1)
        {
            return;
        }

        // Dead, disabled and golden customers cannot gain mood.
        if(currentState == State.Dead || currentState == State.SpecialDigFindDisabled)
        {
            return;
        }
        else if(currentState == State.Golden)
        {
            return;
        }

        // The source is exposed only for the duration of the event so listeners can read it;
        // afterwards it returns to None.
        MoodChangeSource = source;

        // The event fires before fullHearts changes, so listeners see the mood as it was before
        // the gain.
        if (fullHearts < maxHearts)
        {
            Events.moodIncreased.Invoke(customer);
        }

        MoodChangeSource = MoodSource.None;
        // The setter clamps an overshoot to maxHearts, and reaching it turns the customer golden
        // for good.
        fullHearts += hearts;
        if (fullHearts < maxHearts)
        {
            currentHeart = 1;
        }
        else
        {
            currentHeart = 0;
            SetState(State.Golden);
        }
    }

    /// <summary>
    /// Decrease the current hearts number. Will immediately drop the current heart.
    /// </summary>
    /// <param name="source">Where the decrease come from (Station or Hero).</param>
    /// <param name="hearts">The number of hearts to remove.</param>
    public void DecreaseMood(MoodSource source, int hearts = 1)
    {
        if(hearts < 1)
        {
            return;
        }

        // Hearts can only be lost while dropping; this also keeps the Frozen and Golden states
        // from losing hearts.
        if(currentState != State.MoodDropping)
        {
            return;
        }

        fullHearts -= hearts;
        // The next heart starts full because it becomes the one dropping.
        currentHeart = 1;
        MoodChangeSource = source;
        Events.moodDecreased.Invoke(customer);
        MoodChangeSource = MoodSource.None;
    }

    /// <summary>
    /// Change the value of the current heart. Heart value is clamped between 0 and 1.
    /// </summary>
    public void SetCurrentHeartValue(float heartValue)
    {
        // Outside MoodDropping the value is ignored, which is why UpdateMood sets Dead only after
        // zeroing the heart.
        if(currentState != State.MoodDropping)
        {
            return;
        }

        if (heartValue < 0)
        {
            heartValue = 0;
        }
        else if (heartValue > 1)
        {
            heartValue = 1;
        }

        currentHeart = heartValue;
    }

    /// <summary>
    /// Return the current heart to 1. Current heart is the one in the MoodDropping state.
    /// To be used for example when arriving at right station.
    /// </summary>
    public void RefillCurrentHeart()
    {
        if (currentState == State.Dead || currentState == State.Golden)
        {
            return;
        }

        currentHeart = 1;
    }

    /// <summary>
    /// Switch the CustomerMood state to BeforeMoodDropping. Sets the durations and starts the wait before the mood is actually dropping.
    /// </summary>
    /// <param name="beforeMoodDroppingDuration">Duration before the mood actually starts dropping.</param>
    /// <param name="moodDroppingDuration">The actual duration where mood is dropping (Change for the blinking heart).</param>
    public void SetStateToBeforeMoodDropping(int beforeMoodDroppingDuration, int moodDroppingDuration)
    {
        // The disabled state is never left through this path.
        if (currentState == State.SpecialDigFindDisabled)
        {
            return;
        }

        this.beforeMoodDroppingDuration = beforeMoodDroppingDuration;
        this.moodDroppingDuration = moodDroppingDuration;
        elapsedTime = 0;
        SetState(State.BeforeMoodDropping);
    }

    /// <summary>
    /// Freeze the mood dropping until SetStateToBeforeMoodDropping is called.
    /// </summary>
    public void FreezeMood()
    {
        if(currentState == State.Dead || currentState == State.Golden || currentState == State.SpecialDigFindDisabled)
        {
            return;
        }

        SetState(State.Frozen);
    }


    /// <summary>
    /// Return true if the customer is dead
    /// </summary>
    public bool IsDead()
    {
        return currentState == State.Dead;
    }

    /// <summary>
    /// Return true if the customer has full hearts
    /// </summary>
    public bool IsGolden()
    {
        return currentState == State.Golden;
    }

    protected void SetState(State state)
    {
        // Dead and Golden are final: no later call can change the state once either is reached.
        if(currentState == State.Dead || currentState == State.Golden)
        {
            return;
        }

        currentState = state;
        switch (state)
        {
            case State.Frozen:
                // -1 marks the durations as unset so no timer logic runs from stale values.
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                break;
            case State.BeforeMoodDropping:
                // Start times are stamped here, so re-entering a state always restarts its timer.
                beforeMoodDroppingStartTime = LevelScheduler.levelTime;
                break;
            case State.MoodDropping:
                moodDroppingStartTime = LevelScheduler.levelTime;
                break;
            case State.Golden:
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                ELRENOR.GameEventSystem.Events.customerBecomesGolden.Invoke(customer);
                break;
            case State.Dead:
                beforeMoodDroppingDuration = -1;
                moodDroppingDuration = -1;
                break;
            default:
                break;
        }
    }

    public void SetSpecialDigFindDisabled()
    {
        // Bypasses SetState, so this can override even Dead or Golden.
        currentState = State.SpecialDigFindDisabled;
    }

    public override string ToString()
    {
        if (currentState == State.Golden)
        {
            return "Golden";
        }
        if (currentState == State.Dead)
        {
            return "Dead";
        }
        return GetCurrentMood().ToString("0.00") + "/" + GetMaxHearts();
    }

}
