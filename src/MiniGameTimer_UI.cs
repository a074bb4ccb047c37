/*
 * Draws a timer bar with heart markers. InitWithHeartTimes places one heart per time along the
 * bar's width, and UpdateWithTimeLeft turns off hearts whose time exceeds the time left and sets
 * the fill to the remaining fraction.
 */
using System.Collections.Generic;
using ELRENOR;
using UnityEngine;
using UnityEngine.UI;

public class MiniGameTimer_UI : MonoBehaviour
{
    [SerializeField] private GameObject timerHeartPrefab;
    [SerializeField] private Image timerFillImage;

    private Dictionary<int, GameObject> hearts;
    private int totalTime;

    public void InitWithHeartTimes(int[] heartTimes, int p_totalTime)
    {
        totalTime = p_totalTime;
        hearts = new Dictionary<int, GameObject>();
        var rectTransform = GetComponent<RectTransform>();

        for (int i = 0; i < heartTimes.Length; i++)
        {
            var heartTime = heartTimes[i];
            var heartGO = Instantiate(timerHeartPrefab);
            heartGO.transform.SetParent(transform, false);
            // A heart's x is its time's share of the bar width, e.g. 2000 of 5000 on a 300-wide
            // rect sits at 120; a duplicate time throws on Add.
            heartGO.transform.localPosition = new Vector2(heartTime / (float)totalTime * rectTransform.rect.width, 0);
            hearts.Add(heartTime, heartGO);
        }
    }

    public void UpdateWithTimeLeft(int timeLeft)
    {
        foreach (var time in hearts.Keys)
        {
            // Checked on every update, so hearts already past stay switched off.
            if (time > timeLeft)
            {
                hearts[time].transform.GetChild(0).transform.SetChildrenActive(false);
            }
        }

        // Fill is the remaining fraction, e.g. 1500 left of 5000 gives 0.3.
        timerFillImage.fillAmount = timeLeft / (float)totalTime;
    }
}
