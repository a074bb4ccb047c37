/*
 * Contract for box-selectable items with settable selected and pre-selected flags and a read-only
 * transform.
 */
using Achievements;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions.Tweens;
using UnityEngine.UI.Extensions;

namespace UnityEngine.UI.Extensions
{
    public interface IBoxSelectable
    {
        bool selected { get; set; }
        bool preSelected { get; set; }
        Transform transform { get; }
    }
}
