/*
 * Schedules a set number of appearances spread evenly over a shift, raising show at each one. When
 * hide has subscribers, it raises hide after the appearance duration. Tick is a coroutine that the
 * owner starts with the shift length. All its waits go through one PausableWaitForLevelTime, so
 * SetPause freezes the schedule. PausableWaitForLevelTime adds that pause flag on top of
 * WaitForLevelTime.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class MultipleAppearanceParameters
{
    [Tooltip("Delay before the first appearance (in ms)"), Range(0, 500000)]
    [SerializeField] int appearanceDelay;

    [Tooltip("Number of times the event will occur in the level"), Range(0, 50)]
    [SerializeField] int appearanceCount = 3;

    [Tooltip("Duration of the appearance (in ms)"), Range(0, 100000)]
    [SerializeField] int appearanceDuration = 1000;

    [Tooltip("Apperance will be randomly delayed or advanced by this time (in ms)"), Range(0, 100000)]
    [SerializeField] int appearanceRandomTimeShift = 5000;

    int appearanceIndex;
    int nextAppearanceTime;
    public int Count
    {
        get { return appearanceCount; }
    }

    public int Duration
    {
        get {  return appearanceDuration; }
    }

    readonly PausableWaitForLevelTime waitForTime = new PausableWaitForLevelTime();
    public event System.Action show;
    public event System.Action hide;

    public IEnumerator Tick(int shiftDuration)
    {
        // With no appearances the coroutine ends without raising anything.
        if (appearanceCount <= 0)
        {
            yield break;
        }
        appearanceIndex = 0;
        int delay = Mathf.Max(0, appearanceDelay);
        if (delay > 0)
        {
            yield return waitForTime.Set(delay);
        }
        if(hide == null)
        {
            // With no hide listeners the loop skips the hide wait. This changes the field itself,
            // so Duration also reports 0 afterwards.
            appearanceDuration = 0;
        }
        // Example: a shift of 65000, a delay of 5000 and 3 appearances give (65000 - 5000) / 4 =
        // 15000, so appearances land near 20000, 35000 and 50000.
        int intervalLength = (shiftDuration - delay) / (appearanceCount + 1);
        while (appearanceIndex < appearanceCount)
        {
            appearanceIndex++;
            // The jitter is (value - 0.5) times the shift, so a shift of 5000 moves each time by
            // up to 2500 either way. These are absolute level times, not gaps between appearances.
            nextAppearanceTime = delay + appearanceIndex * intervalLength + (int)((Random.value - 0.5f) * appearanceRandomTimeShift);
            yield return waitForTime.Set(nextAppearanceTime);
            show.Invoke();
            if(appearanceDuration > 0)
            {
                // Hide waits until the appearance time plus the duration, for example 20000 + 1000
                // = 21000.
                yield return waitForTime.Set(nextAppearanceTime + appearanceDuration);
                hide.Invoke();
            }
        }
    }

    public void SetPause(bool pause)
    {
        waitForTime.pause = pause;
    }
}
////-----------------------
public class PausableWaitForLevelTime : WaitForLevelTime
{
    public bool pause;
    public PausableWaitForLevelTime() : base(0)
    {
        pause = false;
    }

	/// <summary>
	/// While paused, the wait holds regardless of the base time check.
	/// </summary>
	public override bool keepWaiting => pause || base.keepWaiting;
}
