/*
 * Popup showing a level's number, title, objective, best score and badges, with either a play
 * button or a play-and-buy group depending on purchase. InitWithBalancing fills everything from
 * the level data and an optional saved result. It then starts a coroutine that destroys the popup
 * once WorldMapDayButton_UI.preventPopups is set. Pressing play starts the level and closes the
 * popup without the close sound.
 */
using ELRENOR;
using TMPro;
using UnityEngine;

public class WorldMapLevelPopup : PopupBaseWindow
{
    [SerializeField] private GameObject foundMouse;
    [SerializeField] private GameObject challengeCompleted;
    [SerializeField] private TextMeshProUGUI levelNumberText;
    [SerializeField] private TextMeshProUGUI levelTitleText;
    [SerializeField] private TextMeshProUGUI objectiveDescriptionText;
    [SerializeField] private ScoreBar_UI scoreBar;
    [SerializeField] private GameObject mouseAndChallengeArea;

    [SerializeField] private GameObject onlyPlayButtonGroup;
    [SerializeField] private GameObject playAndBuyButtonGroup;

    /// <summary>
    /// Set when play starts the level, so the close sound is skipped while leaving the map.
    /// </summary>
    private bool leavingWorldMap = false;

    private LevelBalancing balancing;

    public void InitWithBalancing(LevelBalancing p_balancing, ScoreSystem.LevelResult result)
    {
        leavingWorldMap = false;
        balancing = p_balancing;

        scoreBar.InitWithBalancing(balancing);
        
        // A null result means the level was never played: badges off and score bar at zero.
        // Challenge levels leave their badge objects untouched either way.
        if (result != null)
        {
            scoreBar.SetForScore(result.bestScore);
            if (!p_balancing.isChallenge)
            {
                foundMouse.SetActive(result.mouseFound);
                
                challengeCompleted.SetActive(result.objectiveCompleted);
            }
        }
        else
        {
            if (!p_balancing.isChallenge)
            {
                foundMouse.SetActive(false);
                challengeCompleted.SetActive(false);
            }
            scoreBar.SetForScore(0);
        }

        SetButtons(p_balancing);

        levelTitleText.text = Localization.Localize(balancing.displayName);
        objectiveDescriptionText.text = Localization.Localize(balancing.objectiveDescription);

        // Two-digit format, so level 7 shows as 07.
        levelNumberText.text = balancing.levelNumber.ToString("00");

        StartCoroutine(SuicideIfForbidden());
    }


    System.Collections.IEnumerator SuicideIfForbidden()
    {
        // Checks once per frame, starting the frame after Init, until the popup is destroyed.
        while (true)
        {
            yield return null;
            if (WorldMapDayButton_UI.preventPopups)
            {
                Destroy(gameObject);
            }
        }
    }

    private void SetButtons(LevelBalancing p_balancing)
    {
        // Exactly one of the two button groups is active, chosen by whether the store treats the
        // level as free.
        bool purchased = PellaNo.IAPManager.IsLevelFree(p_balancing);
        
        if (onlyPlayButtonGroup)
        {
            onlyPlayButtonGroup.SetActive(purchased);
        }
        if (playAndBuyButtonGroup)
        {
            playAndBuyButtonGroup.SetActive(!purchased);
        }
    }

    public void OnButtonPressed()
    {
        if (balancing != null)
        {
            leavingWorldMap = true;
            LevelsManifest.StartLevel(balancing);
            Close();
        }
    }

    public void OnBuyButtonPressed()
    {
        // After a paywall that was not cancelled, the button groups are refreshed in case the
        // level is now owned.
        PellaNo.IAPManager.ShowPaywall((bool canceled) =>
        {
            if (!canceled)
            {
                SetButtons(balancing);
            }
        });
    }

    protected override void PlayOnClosedSFX()
    {
        if (!leavingWorldMap)
        {
            base.PlayOnClosedSFX();
        }
    }
}
