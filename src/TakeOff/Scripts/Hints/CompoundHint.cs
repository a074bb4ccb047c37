using UnityEngine;
using UnityEngine.Events;
using System.Linq;
using ELRENOR;
using MiveRix;

namespace TakeOff.Scripts.Hints
{
    public class CompoundHint : GameHint
    {
        private const int DefaultPriority = 110;
        public override int Priority { get { return DefaultPriority; } }

        private int _ingredientRequestedAtLevelTime;

        private IngredientButton _ingredientButtonToHintAt;
        private IngredientButton _clickedIngredient;

        protected override int showHintAtLevelTime => _ingredientRequestedAtLevelTime;

        public override void OnEnable()
        {
            base.OnEnable();
            using (GameEventSystem.Context(this))
            {
                var myEventHolder = GameEventSystem.Events;
                myEventHolder.compoundAssembled.AddListener(OnCompoundAssembled);
                myEventHolder.compoundMistake.AddListener(OnCompoundMistake);
                myEventHolder.ingredientClicked.AddListener(OnIngredientButtonClicked);
            }
        }

        private void OnIngredientButtonClicked(IngredientButton ingredientButton)
        {
            if(!ingredientButton || ingredientButton == _clickedIngredient)
                return;

            _clickedIngredient = ingredientButton;
        }

        private void OnCompoundMistake(CompoundAssembler compoundAssembler)
        {
            if (!compoundAssembler)
                return;

            if (!compoundAssembler.predictedCompounds.Any())
            {
                _ingredientButtonToHintAt = compoundAssembler.GetFirstIngredientFor(_clickedIngredient);
            }
            else
            {
                _ingredientButtonToHintAt = compoundAssembler.predictedCompounds[0].GetAcceptableRecipes()[0].GetNextIngredient();
            }

            _ingredientRequestedAtLevelTime = LevelScheduler.levelTime;

            _ingredientButtonToHintAt.DelayExec(ScriptableObjectSingleton<GameParameters>.Instance.showCompoundHintDuration / 1000f, () =>
            {
                _ingredientButtonToHintAt = null;
                ELRENOR.Singleton<HintManager>.Instance.RequestHideHint(this);
            });
        }

        private void OnCompoundAssembled(CompoundAssembler compoundAssembler)
        {
            if(!compoundAssembler || !_ingredientButtonToHintAt)
                return;

            _ingredientButtonToHintAt = null;
            ELRENOR.Singleton<HintManager>.Instance.RequestHideHint(this);
        }
        
        public override bool WantToShowHint()
        {
            return _ingredientButtonToHintAt != null;
        }

        public override GameButton GetGameButtonHint()
        {
            return _ingredientButtonToHintAt;
        }
    }
}
