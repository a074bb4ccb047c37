using UnityEngine;
using UnityEngine.Events;
using ELRENOR;
using MiveRix;

namespace TakeOff.Scripts.Hints
{
    public class MissingProductHint : ProductButtonHint
    {
	    private const int DefaultPriority = 110;
        public override int Priority { get { return DefaultPriority; } }

        private int _lastTimePlayerWasActive;
        private GameButton _hintAtGameButton;
        private int _requestedAtLevelTime;

        protected override int showHintAtLevelTime => _requestedAtLevelTime;

        public override void OnEnable()
        {
            base.OnEnable();
            using (GameEventSystem.Context(this))
            {
                var events = GameEventSystem.Events;
                events.productMissing.AddListener(OnProductMistake);
                events.startOfShift.AddListener(OnStartOfShift);
            }
        }

        private void OnProductMistake(Product missingProduct)
        {
            if (missingProduct == null)
                return;

            GameButton corresponingButton = GetButtonForProduct(missingProduct);

            if (corresponingButton!=null)
            {
                SetHintAtGameButton(corresponingButton);
            }
            else
            {
                var firstIngredientOfCompoundAssembler = GetFirstIngredientOfCompoundAssembler(missingProduct);
                SetHintAtGameButton(GetButtonForProduct(missingProduct) ?? firstIngredientOfCompoundAssembler);
            }
        }

        private void SetHintAtGameButton(GameButton theButton)
        {
            if (theButton == null)
            {
                Debug.Log("Can't find a ProductButton for the Product that was missing in a CustomerRequest");
                return;
            }

            _requestedAtLevelTime = LevelScheduler.levelTime;
            _hintAtGameButton = theButton;
            _hintAtGameButton.DelayExec(ScriptableObjectSingleton<GameParameters>.Instance.productMissingHintDuration / 1000f, () =>
            {
                _hintAtGameButton = null;
                ELRENOR.Singleton<HintManager>.Instance.RequestHideHint(this);
            });
        }
        
        public override bool WantToShowHint()
        {
            return _hintAtGameButton != null;
        }

        public override GameButton GetGameButtonHint()
        {
            return _hintAtGameButton;
        }
    }
}
