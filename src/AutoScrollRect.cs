/*
 * A ScrollRect that scrolls its content downward on its own after a starting wait. The scroll
 * speeds up to a capped value, and holding the left mouse button stops it. The DoScroll coroutine
 * ends once the content has stayed at the bottom for a set time, so a caller can yield it and act
 * when it finishes. The base class's private velocity is reached through reflection so that
 * setting the position from code keeps the current drag inertia.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class AutoScrollRect : ScrollRect
{
    [SerializeField] private float scrollSpeed = 0.1f;
    [SerializeField] private float scrollAcceleration = 0.001f;
    /// <summary>
    /// The three delays are in milliseconds, and DoScroll divides them by 1000, so 3000 gives a
    /// 3-second wait.
    /// </summary>
    [SerializeField] private int delayBeforeScroll = 3000;
    [SerializeField] private int restartScrollDelay = 1000;
    [SerializeField] private int delayBeforeClose = 2000;

    private System.Reflection.FieldInfo speedField;

    protected override void Awake()
    {
        // The speed property reads and writes the value through this FieldInfo.
        speedField = typeof(ScrollRect).GetField("m_Velocity",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
    }

    Vector2 speed
    {
        get { return (Vector2) speedField.GetValue(this); }
        set { speedField.SetValue(this, value); }
    }

    /// <summary>
    /// Velocity is saved before the base call and written back after it, so the velocity after the
    /// call equals the velocity before it, whatever the base method does to it.
    /// </summary>
    protected override void SetNormalizedPosition(float value, int axis)
    {
        Vector2 oldSpeed = speed;
        base.SetNormalizedPosition(value, axis);
        speed = oldSpeed;
    }

    public IEnumerator DoScroll()
    {
        yield return new WaitForSecondsRealtime(delayBeforeScroll / 1000f);
        float curPos = normalizedPosition.y;
        float timeToClose = delayBeforeClose / 1000f;
        float currentSpeed = 0f;
        while (true)
        {
            yield return new WaitForEndOfFrame();
            if (Time.deltaTime <= 0)
                continue;
            // dif is how far the vertical position dropped since the previous frame; curPos is
            // then refreshed for the next frame.
            float dif = curPos - verticalNormalizedPosition;
            curPos = normalizedPosition.y;
            if (Input.GetMouseButton(0))
            {
                if (dif > 0)
                {
                    // If the content moved down while the button was held, the loop waits
                    // restartScrollDelay before checking again.
                    yield return new WaitForSecondsRealtime(restartScrollDelay / 1000f);
                }

                currentSpeed = 0;
            }
            else if (curPos > 0f)
            {
                // Speed rises by scrollAcceleration per second up to scrollSpeed; with the
                // defaults it rises by 0.001 per second, so after 10 s it moves 1% of the scroll
                // range per second and takes 100 s to reach the 0.1 cap.
                currentSpeed += scrollAcceleration * Time.deltaTime;
                if (currentSpeed > scrollSpeed)
                {
                    currentSpeed = scrollSpeed;
                }

                verticalNormalizedPosition -= Time.deltaTime * currentSpeed;
                // The close countdown restarts every frame the content still moves.
                timeToClose = delayBeforeClose / 1000f;
            }
            else
            {
                // At the bottom (position 0) the countdown runs; with the default 2000 ms the loop
                // breaks 2 seconds later and the coroutine ends.
                timeToClose -= Time.deltaTime;
                if (timeToClose < 0)
                    break;
            }
        }
    }
}
