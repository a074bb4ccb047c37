/*
 * A progress gauge placed on its own canvas at a given position, shown and hidden with a
 * canvas-group fade, with its fill set through SetProgress.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WorkGauge : ELRENORMono
{
    [SerializeField] Image progressImage;
    [SerializeField] int fadingTime = 1000;
    CanvasGroup canvasGroup;

    public static WorkGauge Create(Vector3 position)
    {
        Debug.Log("Create workgauge @ " + position);
        var canvas = PlaneProjHelper.AddWorkGaugeCanvas(position);
        // The canvas overrides sorting on the UI sorting layer from GameParameters, and its pivot
        // is centred on the position.
        canvas.overrideSorting = true;
        canvas.sortingLayerName = ScriptableObjectSingleton<GameParameters>.Instance.UISortingLayer;
        canvas.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        var gauge = Instantiate(ScriptableObjectSingleton<GameParameters>.Instance.workGauge, canvas.transform);
        // The canvas group is cached before Show, because Show fades only when one is present.
        gauge.canvasGroup = gauge.GetComponent<CanvasGroup>();
        gauge.Show();
        return gauge;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        if (canvasGroup)
        {
            StopAllCoroutines();
            StartCoroutine(GroupAlpha(0f, 1f, fadingTime / 1000f, null));
        }
    }

    public void Hide(bool immediate = false)
    {
        // Fades out and then deactivates; with immediate set or no canvas group, it deactivates at
        // once.
        if (canvasGroup && !immediate)
        {
            gameObject.SetActive(true);
            StopAllCoroutines();
            StartCoroutine(GroupAlpha(1f, 0f, fadingTime / 1000f, delegate
            {
                gameObject.SetActive(false);
            }));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Uses scaled delta time, so the fade follows the game's time scale, and the first step comes
    /// after one frame. Example: 1000 ms gives a one-second fade. The end alpha is set exactly
    /// before onFinished runs.
    /// </summary>
    private IEnumerator GroupAlpha(float startAlpha, float endAlpha, float fadingTime, System.Action onFinished)
    {
        canvasGroup.alpha = startAlpha;
        float time = 0f;
        while (time < fadingTime)
        {
            yield return null;
            time += Time.deltaTime;
            canvasGroup.alpha = Mathf.Lerp(startAlpha, endAlpha, time / fadingTime);
        }
        canvasGroup.alpha = endAlpha;
        onFinished?.Invoke();
    }

    public void SetProgress(float progress)
    {
        progressImage.fillAmount = progress;
    }
}
