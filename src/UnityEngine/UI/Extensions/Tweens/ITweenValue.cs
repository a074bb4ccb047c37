/*
 * Internal tween target contract that applies a progress value and reports timing settings, target
 * validity and completion.
 */
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions.Tweens
{
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();

        void Finished();
    }
}
