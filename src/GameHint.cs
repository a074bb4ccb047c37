/*
 * Base class for a gameplay hint. Each frame, Update asks the hint manager to show it when it
 * wants to, is not already showing, and the level time has reached its threshold. The manager sets
 * and clears the showing flag through ShowingHint and HidingHint, which stops repeat requests
 * while the hint is shown.
 */
using ELRENOR;
using UnityEngine;

public abstract class GameHint
{
    protected bool showingHint = false;

    public abstract int Priority { get; }
    protected abstract int showHintAtLevelTime { get; }
    public abstract bool WantToShowHint();

    public abstract GameButton GetGameButtonHint();

    public virtual void OnEnable()
    {
        
    }

    public virtual void OnDisable()
    {
        // Disabling removes every event listener registered with this hint as owner.
        ELRENOR.GameEventSystem.UnregisterFromAllEvents(this);
    }

    public virtual void Update()
    {
        if (AbleToShowHint())
        {
            ELRENOR.Singleton<HintManager>.Instance.RequestShowHint(this);
        }
    }

    public virtual bool AbleToShowHint()
    {
        if (showingHint || !WantToShowHint())
        {
            return false;
        }

        if (LevelScheduler.levelTime < showHintAtLevelTime)
        {
            return false;
        }

        return true;
    }

    public void ShowingHint()
    {
        showingHint = true;
    }

    public void HidingHint()
    {
        showingHint = false;
    }
}
