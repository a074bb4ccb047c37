/*
 * Internal paging contract to change the page, toggle lerp, read the current page and start a
 * screen change.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    internal interface IScrollSnap
    {
        void ChangePage(int page);
        void SetLerp(bool value);
        int CurrentPage();
        void StartScreenChange();
    }
}
