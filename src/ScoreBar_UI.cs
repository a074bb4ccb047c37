/*
 * Drives an end-of-shift score bar whose fill, score text and threshold icons (stars, or diamonds
 * in challenge levels) follow a score. InitWithBalancing must run first: it picks the icon set,
 * seeds the currency display, resets the animation state and builds a score-to-fill curve and its
 * inverse from the level's star scores and the fillForStar fractions. SetForScore jumps straight
 * to a score. AnimateForScore runs FillWithAnimation, which advances the fill at a fixed rate and
 * reads the score back through the inverse curve, together with Glow, which fades the overlays.
 * FillScoreBarImage is the single writer of the bar's visual fill and also reapplies the shared
 * glowColor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;

public class ScoreBar_UI : ELRENORMono
{
    [SerializeField]
    private Image scoreImage = null;
    [SerializeField]
    private RectTransform scoreBGTransform = null;
    [SerializeField]
    private Image additiveScoreImage = null;
    [SerializeField]
    private Image glowImage = null;
    [SerializeField]
    private float additiveAlphaDecreaseSpeed = 1f;
    [SerializeField]
    private float glowAlphaDecreaseSpeed = 1f;
    [SerializeField]
    private float scoreFillDuration = 3f;
    [SerializeField]
    private float scoreFillDelay = .25f;
    [SerializeField]
    private float maxAdditiveAlpha;
    [SerializeField]
    private ScoreBarStar[] stars = null;
    [SerializeField]
    private ScoreBarStar[] diamonds = null;

    /// <summary>
    /// Holds either the stars or the diamonds, chosen in InitWithBalancing, and is indexed in step
    /// with balancing.starScore.
    /// </summary>
    private ScoreBarStar[] currentScoreBarStars;

    [Space][SerializeField]
    private float[] fillForStar = null;
    [SerializeField]
    private TextMeshProUGUI scoreText = null;
    [SerializeField]
    private GameObject starUnlockVFX = null;
    [SerializeField]
    private GameObject moneyUnlockVFX = null;
    [SerializeField]
    private Animator mouseUnlockedAnimator = null;
    [SerializeField]
    private TextMeshProUGUI dayText = null;
    [SerializeField]
    private TextMeshProUGUI challengeNumberText = null;
    [SerializeField]
    private TextMeshProUGUI coinsReceivedText = null;
    [SerializeField]
    private Animator coinsReceivedAnimator = null;

    private float currentScoreDisplayValue;
    private AnimationCurve fillCurve;
    private AnimationCurve invertFillCurve;
    /// <summary>
    /// Current position along the bar in fill units, used as the input of invertFillCurve while
    /// animating.
    /// </summary>
    private float scoreCurveEvaluation;
    private float scoreFillSpeed;
    private LevelBalancing currentBalancing;
    private Color additiveColor;
    /// <summary>
    /// Stays at the default clear color until Glow runs, so FillScoreBarImage keeps the glow
    /// invisible before the first animation.
    /// </summary>
    private Color glowColor;
    private int totalCoinsDisplayValue;
    private int totalDiamondDisplayValue;
    private int previousBestStars;

    /// <summary>
    /// Fetched lazily, and Unity's object truth test also refetches it if the cached component was
    /// destroyed.
    /// </summary>
    private RectTransform _fillRectTransform;
    public RectTransform FillRectTransform
    {
        get
        {
            if (!_fillRectTransform)
            {
                _fillRectTransform = scoreImage.GetComponent<RectTransform>();
            }
            return _fillRectTransform;
        }
    }

    [HideInInspector]
    public EndOfShiftCamera endOfShiftCamera;

    public void InitWithBalancing(LevelBalancing balancing)
    {
        currentScoreBarStars = balancing.isChallenge ? diamonds : stars;
        
        if (!balancing.isChallenge)
        {
            // Non-challenge levels show the saved coin total, and the stars keep whatever active
            // state they already have.
            totalCoinsDisplayValue = PlayerData.LoadInt("PlayerMoney", 0);

            if (coinsReceivedText)
            {
                coinsReceivedText.text = totalCoinsDisplayValue.ToString();
            }
        }
        else
        {
            // Set the stars inactive
            foreach (var star in stars)
            {
                star.gameObject.SetActive(false);
            }
            
            // Set the diamonds active
            foreach (var diamond in diamonds)
            {
                diamond.gameObject.SetActive(true);
            }
            
            // Challenge levels hide the stars, show the diamonds and start the counter at the
            // available diamonds.
            totalDiamondDisplayValue = ScoreSystem.GetAvailableDiamonds();
            
            if (coinsReceivedText)
            {
                coinsReceivedText.text = totalDiamondDisplayValue.ToString();
            }
        }

        // Reset so that a new animation starts from an empty bar rather than from a previous
        // level's progress.
        scoreCurveEvaluation = 0f;
        currentScoreDisplayValue = 0f;
        currentBalancing = balancing;

        if (challengeNumberText || dayText)
        {
            // Get the day number
            var dayNumber = Singleton<LevelScheduler>.Instance.CurrentLevel.levelNumber.ToString("00");

            // The challenge label is used only in challenge levels; otherwise the day label, if
            // set, gets the number.
            if (challengeNumberText && balancing.isChallenge)
            {
                challengeNumberText.text = dayNumber;
            }
            else if (dayText)
            {
                dayText.text = dayNumber;
            }
        }
        FillScoreBarImage(0f);
        if (additiveScoreImage != null)
        {
            additiveScoreImage.fillAmount = 0f;
        }
        // Must come after the assignment of currentBalancing, because the curve keys read it.
        CreateFillCurve();
        for (int i = 0; i < currentScoreBarStars.Length; i++)
        {
            if(!currentScoreBarStars[i])
            {
                Debug.LogError("You haven't set the stars in the ScoreBar component");
            }
            // Indexes starScore with the icon index, so the level needs at least as many star
            // scores as there are icons.
            currentScoreBarStars[i].SetScore(balancing.starScore[i]);
        }
        // Converts the duration into fill per second, e.g. 3 seconds gives about 0.33, so filling
        // an empty bar to full takes the whole duration.
        scoreFillSpeed = 1f / scoreFillDuration;
    }
    /// <summary>
    /// Builds fillCurve, which maps score to bar fraction through five points (0, star 1, star 2,
    /// star 3, star 3 plus the extra full-bar score), and invertFillCurve from the same points
    /// swapped. E.g. star scores 100/200/300, extra 50 and fractions 0/0.3/0.6/0.9/1 give points
    /// (100, 0.3) up to (350, 1); the curve passes through every point, with smoothed tangents
    /// between them.
    /// </summary>
    private void CreateFillCurve()
    {
        fillCurve = new AnimationCurve();

        fillCurve.AddKey(0f, fillForStar[0]);
        fillCurve.AddKey((float)currentBalancing.starScore[0], fillForStar[1]);
        fillCurve.AddKey((float)currentBalancing.starScore[1], fillForStar[2]);
        fillCurve.AddKey((float)currentBalancing.starScore[2], fillForStar[3]);
        fillCurve.AddKey((float)(currentBalancing.starScore[2] + ScriptableObjectSingleton<GameParameters>.Instance.extraScoreForFullBar), fillForStar[4]);

        invertFillCurve = new AnimationCurve();

        invertFillCurve.AddKey(fillForStar[0], 0f);
        invertFillCurve.AddKey(fillForStar[1], (float)currentBalancing.starScore[0]);
        invertFillCurve.AddKey(fillForStar[2], (float)currentBalancing.starScore[1]);
        invertFillCurve.AddKey(fillForStar[3], (float)currentBalancing.starScore[2]);
        invertFillCurve.AddKey(fillForStar[4], (float)(currentBalancing.starScore[2] + ScriptableObjectSingleton<GameParameters>.Instance.extraScoreForFullBar));
    }

    /// <summary>
    /// FillWithAnimation reads this to pay out only for stars above this count, so set it before a
    /// result-screen animation.
    /// </summary>
    public void SetPreviousBestStars(int value)
    {
        previousBestStars = value;
    }

    /// <summary>
    /// Returns rect position for a score bar with the current fill amount,
    /// where parentCanvas is the rect of the parent canvas of the ScoreBar
    /// </summary>
    /// <param name="parentCanvas"></param>
    /// <returns>Vector2</returns>
    public Vector2 BarPositionForCurrentFill(RectTransform parentCanvas)
    {
        // A filled image keeps its rect size, so the edge is offset from the rect position by
        // (fillAmount − 0.5) × width, e.g. width 400 and fill 0.75 give +100 on x.
        if (scoreImage.type == Image.Type.Filled)
            return
                Singleton<PlaneProj>.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + new Vector2(
                    FillRectTransform.sizeDelta.x * (scoreImage.fillAmount - .5f), 0f);

        // A sliced image is resized itself, so its full width is added instead.
        return
            Singleton<PlaneProj>.Instance.WorldToRect(FillRectTransform.position, parentCanvas) + new Vector2(
                FillRectTransform.sizeDelta.x, 0f);
    }

    public void SetForScore(int score)
    {
        score = Mathf.Clamp(score, 0, score);
        
        // Sets the final state at once with no effects: the bar fraction comes from fillCurve, and
        // each icon shows once the score reaches its threshold.
        FillScoreBarImage(fillCurve.Evaluate(score));

        for (int i = 0; i < currentBalancing.starScore.Length; i++)
        {
            currentScoreBarStars[i].ShowStar(score >= currentBalancing.starScore[i]);
        }

        scoreText.text = ScoreSystem.ScoreToString(score);

        // Stored so that a later FillWithAnimation continues from this score and only plays icons
        // for thresholds still above it.
        currentScoreDisplayValue = score;
    }
    public void AnimateForScore(int playerScore)
    {
        // Result-screen effects stay off here because isResultScreen keeps its false default.
        StartCoroutine(FillWithAnimation(playerScore));

        if (glowImage || additiveScoreImage)
        {
            StartCoroutine(Glow());
        }
    }
    /// <summary>
    /// Restarts both overlays at full strength (glow alpha 1, additive alpha maxAdditiveAlpha) and
    /// lowers each by its speed per second, e.g. a speed of 2 fades in half a second. Clamp01 lets
    /// both reach exactly zero, which ends the loop. The additive image copies the bar's fill every
    /// frame so that it tracks the animating bar.
    /// </summary>
    public IEnumerator Glow()
    {
        additiveColor = new Color(1f, 1f, 1f, maxAdditiveAlpha);
        glowColor = new Color(1f, 1f, 1f, 1f);

        while (glowColor.a > 0f || additiveColor.a > 0f)
        {
            glowColor.a = Mathf.Clamp01(glowColor.a - (glowAlphaDecreaseSpeed * Time.deltaTime));
            additiveColor.a = Mathf.Clamp01(additiveColor.a - (additiveAlphaDecreaseSpeed * Time.deltaTime));
            if (additiveScoreImage)
            {
                additiveScoreImage.color = additiveColor;
                additiveScoreImage.fillAmount = scoreImage.fillAmount;
            }
            if (glowImage)
            {
                glowImage.color = glowColor;
            }
            yield return new WaitForEndOfFrame();
        }
    }
    /// <summary>
    /// Waits scoreFillDelay, then each frame advances scoreCurveEvaluation and turns it into a
    /// displayed score through invertFillCurve, clamped to playerScore. The loop ends once the
    /// display reaches playerScore or the full-bar score, whichever comes first.
    /// </summary>
    public IEnumerator FillWithAnimation(int playerScore, bool isResultScreen = false)
    {
        yield return new WaitForSeconds(scoreFillDelay);
        var waitForEndOfFrame = new WaitForEndOfFrame();

        // This is the score of the fifth key, the full-bar score, so higher scores never fill past
        // the bar's end.
        var maximumDisplayedValue = invertFillCurve[4].value;
        while (currentScoreDisplayValue < playerScore && currentScoreDisplayValue < maximumDisplayedValue)
        {
            scoreCurveEvaluation += scoreFillSpeed * Time.deltaTime;
            var oldScoreDisplayValue = currentScoreDisplayValue;
            currentScoreDisplayValue = invertFillCurve.Evaluate(scoreCurveEvaluation);
            currentScoreDisplayValue = Mathf.Clamp(currentScoreDisplayValue, 0f, playerScore);
            // Capped at the player's own fraction, so the bar stops there while
            // scoreCurveEvaluation keeps running for the text.
            FillScoreBarImage(Mathf.Min(scoreCurveEvaluation, (fillCurve.Evaluate(playerScore))));
            scoreText.text = ScoreSystem.ScoreToString((int)currentScoreDisplayValue);

            for (int i = 0; i < currentBalancing.starScore.Length; i++)
            {
                // A threshold fires only in the frame where the display crosses it, so each icon
                // plays once per animation, and icons already passed before the animation began
                // stay quiet.
                if (currentScoreDisplayValue >= currentBalancing.starScore[i] &&
                    oldScoreDisplayValue < currentBalancing.starScore[i])
                {
                    currentScoreBarStars[i].Play();

                    // Instantiate the star unlock VFX
                    if (starUnlockVFX != null)
                    {
                        Transform starVFX = Instantiate(starUnlockVFX).transform;
                        starVFX.SetParent(currentScoreBarStars[i].gameObject.transform, false);
                        starVFX.rotation = starVFX.parent.rotation;
                        starVFX.GetComponent<RectTransform>().anchoredPosition = currentScoreBarStars[i].GetStarCenter();
                        starVFX.localScale = Vector3.one;
                    }

                    // Check if this star is a new best and awards currency
                    if (isResultScreen && coinsReceivedText && (i + 1) > previousBestStars)
                    {
                        // Instantiate the money unlock VFX
                        if (moneyUnlockVFX)
                        {
                            Transform moneyVFX = Instantiate(moneyUnlockVFX).transform;
                            moneyVFX.SetParent(coinsReceivedText.transform, false);
                            moneyVFX.GetComponent<RectTransform>().anchoredPosition = coinsReceivedText.GetComponent<RectTransform>().rect.center;
                            moneyVFX.localScale = Vector3.one;
                        }

                        // Both display counters grow; the text shows coins in normal levels and
                        // diamonds in challenges.
                        totalCoinsDisplayValue += ScriptableObjectSingleton<GameParameters>.Instance.moneyForEachStarReached;
                        totalDiamondDisplayValue += 1;

                        coinsReceivedText.text = !currentBalancing.isChallenge ? totalCoinsDisplayValue.ToString() : totalDiamondDisplayValue.ToString();

                        if (coinsReceivedAnimator)
                        {
                            coinsReceivedAnimator.SetTrigger("Increment");
                        }
                    }

                    if (isResultScreen)
                    {
                        // Needs a resultStarReached entry for each star index.
                        SFXSingletonPlayer.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.resultStarReached[i], ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
                    }
                }
            }
            yield return waitForEndOfFrame;
        }
        // endOfShiftCamera must be assigned before any result-screen animation.
        if (isResultScreen)
        {
            endOfShiftCamera.ResultFinished();
        }
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// This function should be used when the animation of when the player spots the mouse in the end of shift
    /// screen is to be shared.
    /// </summary>
    public void AnimateMouseFound()
    {
        mouseUnlockedAnimator.enabled = true;
    }

    public void FillScoreBarImage(float fillAmount)
    {
        // Filled images use fillAmount; sliced images are resized to that fraction of the
        // background width, e.g. a background of 400 and a fraction of 0.25 give a width of 100.
        switch (scoreImage.type)
        {
            case Image.Type.Filled:
                scoreImage.fillAmount = fillAmount;
                break;
            case Image.Type.Sliced:
                FillRectTransform.sizeDelta = new Vector2(scoreBGTransform.sizeDelta.x * fillAmount, FillRectTransform.sizeDelta.y);
                break;
            default:
                Debug.Log("Score image sprite type does not support filling. Set it to Filled or Sliced.");
                break;
        }
        if (glowImage)
        {
            // Moves the glow to the fill's end in background units and reapplies glowColor, which
            // Glow fades.
            glowImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(scoreBGTransform.sizeDelta.x * fillAmount, 0f);
            glowImage.color = glowColor;
        }
    }
}
