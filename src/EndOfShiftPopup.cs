/*
 * Result screen for a shift. On initialization it saves the rewards: one diamond when the
 * objective is completed, plus money for each star reached beyond the previous best. After the
 * base score fill, it reveals the mouse reward icon and then the challenge reward icon, each with
 * its sound. The continue and restart buttons are disabled while the popup opens and enabled again
 * once it has opened.
 */
using ELRENOR;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EndOfShiftPopup : ResultScreenPopup 
{
    [SerializeField]
    private GameObject mouseReward = null;
    [SerializeField]
    private GameObject challengeReward = null;
    [SerializeField]
    private Button continueButton = null;
    [SerializeField]
    private Button restartButton = null;

    public override void OnOpening()
    {
        // Disabling the Button components blocks clicks during the opening transition; OnOpened
        // enables them again.
        restartButton.enabled = false;
        continueButton.enabled = false;
        base.OnOpening();
    }

    public override void OnOpened()
    {
        restartButton.enabled = true;
        continueButton.enabled = true;
        base.OnOpened();
    }

    public override void Initialize()
    {
        base.Initialize();
        if (ScoreSystem.Instance.HasCompletedObjective)
        {
            // One diamond is added each time Initialize runs while the objective is completed.
            int previousDiamonds = PlayerData.LoadInt("PlayerDiamonds", 0);
            PlayerData.SaveInt("PlayerDiamonds", previousDiamonds + 1 );
        }

        // Only stars beyond the previous best earn money; GiveMoneyToPlayerPerStar returns early
        // for zero or a negative count.
        GiveMoneyToPlayerPerStar(ScoreSystem.Instance.GetStarsReached() - bestPreviousStars);
    }

    protected override IEnumerator FillScore()
    {
        yield return base.FillScore();
        
        // Each reward icon is revealed either by enabling its Animator or, if it has none, by
        // setting its Image colour to white.
        Animator imageAnim = mouseReward.GetComponent<Animator>();

        if (ScoreSystem.Instance.HasFoundMouse)
        {
            if (imageAnim)
            {
                imageAnim.enabled = ScoreSystem.Instance.HasFoundMouse;
            }
            else
            {
                mouseReward.GetComponent<Image>().color = Color.white;
            }
            GameEventSystem.Events.mouseFoundOnLevel.Invoke(currentBalancing);
        }

        if (ScoreSystem.Instance.HasFoundMouse)
        {
            SFXSingletonPlayer.StaticPlay(GameParameters.Instance.mousePopsSFX, GameParameters.Instance.resultScreenAMG);
        }

        // The 0.7 second wait separates the mouse reveal from the objective reveal.
        yield return new WaitForSeconds(0.7f);

        Animator objAnim = challengeReward.GetComponent<Animator>();

        if (ScoreSystem.Instance.HasCompletedObjective)
        {
            if (objAnim)
            {
                objAnim.enabled = ScoreSystem.Instance.HasCompletedObjective;
            }
            else
            {
                challengeReward.GetComponent<Image>().color = Color.white;
            }
        }
        if (ScoreSystem.Instance.HasCompletedObjective)
        {
            SFXSingletonPlayer.StaticPlay(GameParameters.Instance.resultObjectiveReached, GameParameters.Instance.resultScreenAMG);
        }
    }

    protected void GiveMoneyToPlayerPerStar(int nbStars)
    {
        if(nbStars < 1) { return; }
        int previousMoney = PlayerData.LoadInt("PlayerMoney", 0);
        // For example, if moneyForEachStarReached were 50, two new stars would add 100 to
        // PlayerMoney.
        int newMoney = nbStars * GameParameters.Instance.moneyForEachStarReached;
        PlayerData.SaveInt("PlayerMoney", previousMoney + newMoney);
    }
}
