// Stand-in for DOTween's Unity modules (DOTweenModuleUI, DOTweenModuleSprite): fades and colour tweens on uGUI
// graphics, SpriteRenderer and CanvasGroup, and ScrollRect.DOVerticalNormalizedPos.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new ValueTweener<float>(() => target.alpha, a => target.alpha = a, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, null, target);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new ValueTweener<float>(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, null, target);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new ValueTweener<Color>(() => target.color, c => target.color = c, endValue, duration, Color.LerpUnclamped, (a, b) => a + b, null, target);
        }

        /// <summary>
        /// snapping is ignored in this stub; in DOTween it rounds the tweened value to whole
        /// numbers.
        /// </summary>
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(() => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, null, target);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new ValueTweener<float>(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, null, target);
        }
    }
}
