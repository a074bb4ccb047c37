using System;
using ELRENOR;
using MiveRix;
using UnityEngine;

namespace SylaZo.Scripts.Gameplay
{
    /// <summary>
    /// Selects a currency optional and sets the result game from its mapping defined in the OptionalsSetup asset.
    /// Possible reaction minigames and their mapping can be customized in OptionalsSetup and in ReactionMinigamePrefabMapping
    /// Uses the special balloon sprite when all optionals are collected
    /// </summary>
    public class CurrencyFoundTreatment : Treatment
    {
        [SerializeField] Sprite _allOptionalsFoundAltSprite = default;
        [NonSerialized] private bool _isInitialized;

        public bool IsInitialized
        {
            get => _isInitialized;
            set => _isInitialized = value;
        }

        /// <summary>
        /// Returns false without picking an optional when all optionals are found; otherwise takes
        /// one at random out of the available list.
        /// </summary>
        public bool InitResultGame(Customer customer)
        {
            var currentResult = ELRENOR.Singleton<ScoreSystem>.Instance;
            
            if (ELRENOR.Singleton<ScoreSystem>.Instance.AllOptionalsFound)
            {
                return false;
            }
                
            var optional = UnityUtils.RemoveRandomElement(currentResult.AvailableCurrencyOptionals);
            currentResult.CurrentCurrencyOptional = optional;
            // With no optional left, the result game prefab is left as it was but the treatment
            // still counts as initialized.
            if (optional != null)
            { 
                var minigameType = optional.ReactionMinigame;
                resultGame.gamePrefab = ScriptableSingleton<OptionalsSetup>.Instance.MinigameMapping[minigameType];
            }
            
            IsInitialized = true;
            return true;
        }

        public override bool HasGame()
        { // Hides reaction minigame if all optionals are found
            if (ELRENOR.Singleton<ScoreSystem>.Instance.AllOptionalsFound)
            {
                return false;
            }

            return base.HasGame();
        }

        public override Sprite GetBalloonSprite()
        { // Returns special balloon sprite if all optionals are found
            if (ELRENOR.Singleton<ScoreSystem>.Instance.AllOptionalsFound)
            {
                return _allOptionalsFoundAltSprite;
            }
            return base.GetBalloonSprite();
        }

    }
}
