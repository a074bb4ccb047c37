// UI instantiation helpers: a prefab placed under a parent keeping its own anchors and size, and the
// layout of one RectTransform copied onto another object.
using UnityEngine;

public static class UI_Helper
{
    public static T PopUIPrefabWithAnchors<T>(T prefab, Transform parent) where T : Component
    {
        // worldPositionStays false keeps the prefab's local values under the new parent.
        T instance = Object.Instantiate(prefab, parent, false);
        // Keeps the prefab's name, without Unity's "(Clone)" suffix.
        instance.name = prefab.name;
        var source = prefab.transform as RectTransform;
        var target = instance.transform as RectTransform;
        if (source != null && target != null)
        {
            CopyRect(source, target);
        }
        return instance;
    }

    public static void ApplyRectTransformOnGameObject(GameObject target, RectTransform rectToCopy)
    {
        if (target == null || rectToCopy == null)
        {
            return;
        }
        var rect = target.transform as RectTransform;
        if (rect != null)
        {
            CopyRect(rectToCopy, rect);
        }
    }

    private static void CopyRect(RectTransform source, RectTransform target)
    {
        // Anchors and pivot go first, because anchoredPosition and sizeDelta are read relative to
        // them.
        target.anchorMin = source.anchorMin;
        target.anchorMax = source.anchorMax;
        target.pivot = source.pivot;
        target.anchoredPosition = source.anchoredPosition;
        target.sizeDelta = source.sizeDelta;
        target.localScale = source.localScale;
        target.localRotation = source.localRotation;
    }
}
