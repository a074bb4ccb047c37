// Stand-in for DOTween (DG.Tweening): the DOTween entry points (To, Sequence), the settings chained on a tween
// (SetEase, SetUpdate, SetRelative, OnComplete) and the shortcut tweens on Transform, SpriteRenderer, CanvasGroup
// and the uGUI Graphic and ScrollRect that the game uses.
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            t.easeCurve = null;
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            t.easeCurve = animCurve;
            return t;
        }

        // true: the tween runs on unscaled time.
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }

        // The end value is taken as an offset from the start value.
        public static T SetRelative<T>(this T t) where T : Tween
        {
            t.relative = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static Vector3 Add(Vector3 a, Vector3 b) => a + b;

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, Add, null, target);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<float>(() => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration, Mathf.LerpUnclamped, (a, b) => a + b, null, target);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return new ValueTweener<Vector3>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped, Add, null, target);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, Add, null, target);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        // Euler angles are interpolated; Fast takes each axis the short way round, FastBeyond360 goes the full way.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new ValueTweener<Vector3>(() => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration, Vector3.LerpUnclamped, Add, Shortest(mode), target);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return new ValueTweener<Vector3>(() => target.localEulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration, Vector3.LerpUnclamped, Add, Shortest(mode), target);
        }

        static System.Func<Vector3, Vector3, Vector3> Shortest(RotateMode mode)
        {
            if (mode != RotateMode.Fast) return null;
            return (from, to) => new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
        }

        // Shakes the scale by punch, vibrato swings that fade out (the backward swings scaled by elasticity),
        // ending on the start scale.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            int swings = Mathf.Max(1, vibrato);
            float elastic = Mathf.Clamp01(elasticity);
            Vector3 start = Vector3.zero;
            var t = new ValueTweener<float>(() => { start = target.localScale; return 0f; }, p =>
            {
                float s = Mathf.Sin(p * Mathf.PI * 2f * swings) * (1f - p);
                if (s < 0f) s *= elastic;
                target.localScale = start + punch * s;
            }, 1f, duration, Mathf.LerpUnclamped, null, null, target);
            t.ease = Ease.Linear;
            return t;
        }
    }
}
