using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using ELRENOR;

namespace TakeOff.Scripts.Hints
{
    public abstract class ProductButtonHint : GameHint
    {
        private List<ProductButton> _productButtons = new List<ProductButton>();
        private List<CompoundAssembler> _compoundAssemblers = new List<CompoundAssembler>();

        public override void OnEnable()
        {
            base.OnEnable();
            using (GameEventSystem.Context(this))
            {
                GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift);
            }
        }

        protected virtual void OnStartOfShift(LevelComposition levelCompo)
        {
            _productButtons.Clear();
            _compoundAssemblers.Clear();
            _productButtons.AddRange(UnityEngine.Object.FindObjectsOfType<ProductButton>());
            _compoundAssemblers.AddRange(UnityEngine.Object.FindObjectsOfType<CompoundAssembler>());
        }

        protected GameButton GetButtonForProduct(Product requestedProduct)
        {
            foreach (ProductButton button in _productButtons)
            {
                if (button.loot.product == requestedProduct)
                {
                    return button;
                }
            }

            return null;
        }

        protected GameButton GetFirstIngredientOfCompoundAssembler(Product requestedProduct)
        {
            for (int i = _compoundAssemblers.Count - 1; i >= 0; i--)
            {
                if (_compoundAssemblers[i].CanLoot(requestedProduct))
                {
                    return _compoundAssemblers[i].GetRequiredIngredientButtonsToLoot(requestedProduct)[0];
                }
            }

            return null;
        }
    }
}
