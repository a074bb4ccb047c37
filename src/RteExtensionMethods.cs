// RectTransform position helpers by CoordinateSystem, measured from the bottom-left corner of the
// parent (IgnoreAnchors*: of the pivot or, ...AndPivot, of the rect's own bottom-left corner; the
// Normalized form spans 0..1 over the free room parent size - own size) or of the root canvas
// (AsChildOfCanvas*: pivot position, Normalized over the canvas size). rtlAware mirrors x while the
// current language is written right to left.
using ELRENOR;
using UnityEngine;

public static class RteExtensionMethods
{
    public static RectTransform GetCanvas(this RectTransform self)
    {
        RectTransform canvas = null;
        // The walk runs all the way to the root, so the outermost Canvas wins, not the nearest
        // one.
        for (Transform t = self; t != null; t = t.parent)
        {
            if (t.GetComponent<Canvas>() != null)
            {
                canvas = t as RectTransform;
            }
        }
        // Falls back to the root transform when no Canvas is found; this is null if the root is
        // not a RectTransform.
        return canvas != null ? canvas : self.root as RectTransform;
    }

    public static Vector2 GetPosition(this RectTransform self, CoordinateSystem system = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtlAware = false)
    {
        Vector2 position;
        Vector2 room;
        if (system == CoordinateSystem.AsChildOfCanvas || system == CoordinateSystem.AsChildOfCanvasNormalized)
        {
            RectTransform canvas = self.GetCanvas();
            // Pivot position in the canvas's local space.
            Vector2 local = canvas.InverseTransformPoint(self.position);
            room = canvas.rect.size;
            position = local - canvas.rect.min;
        }
        else
        {
            var parent = self.parent as RectTransform;
            Vector2 parentMin = parent != null ? parent.rect.min : Vector2.zero;
            room = parent != null ? parent.rect.size : Vector2.zero;
            // localPosition is the pivot relative to the parent's pivot; subtracting parent
            // rect.min measures it from the parent's bottom-left corner.
            position = (Vector2)self.localPosition - parentMin;
            if (system != CoordinateSystem.IgnoreAnchors)
            {
                // Moves from the pivot to the rect's own bottom-left corner, e.g. pivot (0.5, 0.5)
                // and size (100, 40) subtract (50, 20).
                position -= Mul(self.pivot, self.rect.size);
                // The free room makes 1 put the rect flush with the far edge, e.g. parent 800 wide
                // and rect 100 wide leave 700, so x 350 reads 0.5.
                room -= self.rect.size;
            }
        }
        bool normalized = system == CoordinateSystem.AsChildOfCanvasNormalized || system == CoordinateSystem.IgnoreAnchorsAndPivotNormalized;
        if (normalized)
        {
            // An axis with zero room reads 0 instead of dividing by zero.
            position = new Vector2(room.x != 0f ? position.x / room.x : 0f, room.y != 0f ? position.y / room.y : 0f);
        }
        if (rtlAware && IsRightToLeft())
        {
            // Mirrors in the same units as the result: 1 - x when normalized, room - x otherwise.
            position.x = (normalized ? 1f : room.x) - position.x;
        }
        return position;
    }

    public static void SetPosition(this RectTransform self, Vector2 position, CoordinateSystem system = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtlAware = false)
    {
        Vector2 room;
        Vector2 origin;
        Transform space;
        if (system == CoordinateSystem.AsChildOfCanvas || system == CoordinateSystem.AsChildOfCanvasNormalized)
        {
            var canvas = self.GetCanvas();
            space = canvas;
            room = canvas.rect.size;
            origin = canvas.rect.min;
        }
        else
        {
            var parent = self.parent as RectTransform;
            // No conversion space: the result is written straight to localPosition.
            space = null;
            room = parent != null ? parent.rect.size : Vector2.zero;
            origin = parent != null ? parent.rect.min : Vector2.zero;
            if (system != CoordinateSystem.IgnoreAnchors)
            {
                room -= self.rect.size;
            }
        }
        bool normalized = system == CoordinateSystem.AsChildOfCanvasNormalized || system == CoordinateSystem.IgnoreAnchorsAndPivotNormalized;
        // Mirroring happens before scaling by the room, undoing GetPosition, which mirrors after
        // normalizing.
        if (rtlAware && IsRightToLeft())
        {
            position.x = (normalized ? 1f : room.x) - position.x;
        }
        if (normalized)
        {
            position = Mul(position, room);
        }
        // Only the pivot-based systems shift back from the bottom-left corner to the pivot;
        // IgnoreAnchors already works on the pivot.
        if (system == CoordinateSystem.IgnoreAnchorsAndPivot || system == CoordinateSystem.IgnoreAnchorsAndPivotNormalized)
        {
            position += Mul(self.pivot, self.rect.size);
        }
        Vector2 local = position + origin;
        if (space != null)
        {
            Vector3 world = space.TransformPoint(new Vector3(local.x, local.y, 0f));
            // Only x and y come from the canvas point; the rect keeps its own world z.
            self.position = new Vector3(world.x, world.y, self.position.z);
        }
        else
        {
            self.localPosition = new Vector3(local.x, local.y, self.localPosition.z);
        }
    }

    public static void SetPositionX(this RectTransform self, float x, CoordinateSystem system = CoordinateSystem.IgnoreAnchorsAndPivot, bool rtlAware = false)
    {
        // Reads and writes in the same system, so y keeps its current value in that system.
        Vector2 position = self.GetPosition(system, rtlAware);
        position.x = x;
        self.SetPosition(position, system, rtlAware);
    }

    public static Vector2 GetSize(this RectTransform self, CoordinateSystem system = CoordinateSystem.IgnoreAnchorsAndPivot)
    {
        Vector2 size = self.rect.size;
        if (system == CoordinateSystem.IgnoreAnchorsAndPivotNormalized || system == CoordinateSystem.AsChildOfCanvasNormalized)
        {
            RectTransform reference = system == CoordinateSystem.AsChildOfCanvasNormalized ? self.GetCanvas() : self.parent as RectTransform;
            // Normalizes by the full parent or canvas size, not by the free room. Without a
            // reference the size stays in units.
            Vector2 room = reference != null ? reference.rect.size : Vector2.one;
            size = new Vector2(room.x != 0f ? size.x / room.x : 0f, room.y != 0f ? size.y / room.y : 0f);
        }
        return size;
    }

    // Sets the size of the rect itself (sizeDelta when both anchors coincide), keeping the pivot in place.
    public static void SetSize(this RectTransform self, Vector2 size)
    {
        Vector2 current = self.rect.size;
        // The rect size is the anchor span plus sizeDelta, so adding the difference also works
        // with stretched anchors, e.g. rect 120 and wanted 100 lower sizeDelta by 20.
        self.sizeDelta += size - current;
    }

    // Centre of the rect in world space, which is screen pixels for a screen-space overlay canvas.
    public static Vector3 GetCenterFromScreenUIOverlayToScreenCoordinates(this RectTransform self)
    {
        Vector2 center = self.rect.center;
        return self.TransformPoint(new Vector3(center.x, center.y, 0f));
    }

    private static Vector2 Mul(Vector2 a, Vector2 b)
    {
        return new Vector2(a.x * b.x, a.y * b.y);
    }

    private static bool IsRightToLeft()
    {
        SystemLanguage language = Localization.Instance.CurrentLanguage;
        // Only Arabic and Hebrew count as right to left.
        return language == SystemLanguage.Arabic || language == SystemLanguage.Hebrew;
    }
}
