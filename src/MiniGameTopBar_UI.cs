/*
 * Top bar for a mini-game that passes its heart times and remaining time on to the timer widget
 * unchanged.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameTopBar_UI : ELRENORMono
{
    [SerializeField] private MiniGameTimer_UI timer_UI;
    private int timeLeft;

    public void InitWithTimes(int[] heartTimes, int totalTime)
    {
        timer_UI.InitWithHeartTimes(heartTimes, totalTime);
    }

    public void UpdateWithTimeLeft(int timeLeft)
    {
        timer_UI.UpdateWithTimeLeft(timeLeft);
    }
}
