/*
 * Provides a treatment that chooses its result minigame from the next optional the customer found,
 * then marks itself initialised. The flag is NonSerialized, so it is not saved and reads false on
 * a new or deserialized instance.
 */
using System;
using MiveRix;
using ELRENOR;

[Serializable]
public class OptionalFoundTreatment : Treatment
{
    [NonSerialized]
    private bool _isInitialized;

    public bool IsInitialized
    {
        get { return _isInitialized; }
        set { _isInitialized = value; }
    }

    public void InitResultGame(Customer customer)
    {
        // Only read here: the optional minigame takes it for this customer.
        var nextFoundOptional = ELRENOR.Singleton<ScoreSystem>.Instance.GetNextFoundOptional(customer, false);

        // Without a found optional the prefab stays as it was, yet the treatment is still marked
        // initialised.
        if (nextFoundOptional != null)
        {
            var reactionMinigame = nextFoundOptional.ReactionMinigame;
            // OptionalsSetup's mapping turns the optional's reaction minigame into a game prefab.
            resultGame.gamePrefab = ScriptableSingleton<OptionalsSetup>.Instance.MinigameMapping[reactionMinigame];
        }

        _isInitialized = true;
    }
}
