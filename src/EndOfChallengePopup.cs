/*
 * Result screen for a challenge that, on initialization, adds one diamond to the saved
 * PlayerDiamonds count for each star reached beyond the previous best.
 */
using ELRENOR;
using UnityEngine;

public class EndOfChallengePopup : ResultScreenPopup 
{
    public override void Initialize()
    {
        base.Initialize();
        // For example, 3 stars reached with a previous best of 1 gives 2 diamonds; equal or fewer
        // stars gives none, because of the guard below.
        GiveDiamondToPlayerPerStar(ScoreSystem.Instance.GetStarsReached() - bestPreviousStars);
    }

    protected void GiveDiamondToPlayerPerStar(int nbStars)
    {
        if (nbStars < 1) { return; }
        int previousMoney = PlayerData.LoadInt("PlayerDiamonds", 0);
        int newMoney = nbStars;
        PlayerData.SaveInt("PlayerDiamonds", previousMoney + newMoney);
    }
}
