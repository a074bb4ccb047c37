/*
 * Every character state derives from this abstract base on SKMonoState<CharacterBehaviour>, which
 * tracks timeInState in milliseconds. begin resets the time to zero, and update adds each frame's
 * delta, scaled by the game's time multiplier when _usesMultiplier is true. ShouldUpdate holds
 * states still while a cinematic plays, or when no LevelScheduler exists, unless updateInStory is
 * true.
 */
using ELRENOR;
using Prime31.StateKit;
    
public abstract class CharacterState : SKMonoState<CharacterBehaviour>
{
    protected float timeInState;
    public abstract void OnSelected();
    public abstract void OnDeselected();
    protected virtual bool _usesMultiplier => false;
    protected virtual bool updateInStory => false;
    public override void begin()
    {
        timeInState = 0;
    }
    protected override bool ShouldUpdate()
    {
        return base.ShouldUpdate() && (updateInStory || (Singleton<LevelScheduler>.Instance != null && !Singleton<LevelScheduler>.Instance.IsPlayingCinematic()));
    }

    public override void update(float deltaTime)
    {
        if (_usesMultiplier)
        {
            // For deltaTime 0.016 and a multiplier of 2, timeInState grows by 32 ms.
            timeInState += deltaTime * 1000 * ScriptableObjectSingleton<GameParameters>.Instance.CurrentTimeMultiplier;
        }
        else
        {
            timeInState += deltaTime * 1000;
        }
    }
}
