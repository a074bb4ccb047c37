/*
 * Unity UI helpers. TransformBoundsTo expresses a rect's corners as bounds in another transform's
 * space, and NormalizeScrollDistance turns a distance into a fraction of the scrollable range.
 * ScrollToCenter combines both to tween a vertical scroll view toward a target.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public static class UIExtensions
{
	/// <summary>
	/// Given a RectTransform and a target transform, transforms the rect's bounds
	/// relative to the target transform
	/// </summary>
	/// <param name="source">The transform whos bounds we want to get</param>
	/// <param name="target">The transform that defines the coordinate space</param>
	/// <returns>The source's bounds relative to the target</returns>
	public static Bounds TransformBoundsTo (this RectTransform source, Transform target)
	{
		// A null source returns default bounds with zero center and zero size.
		var bounds = new Bounds();
		if (source != null)
		{
			var relativePoints = new Vector3[4];
			source.GetWorldCorners(relativePoints);
			
			// The componentwise min and max over the four corners in target space give the
			// enclosing box.
			var vMin = new Vector3 (float.MaxValue, float.MaxValue, float.MaxValue);
			var vMax = new Vector3 (float.MinValue, float.MinValue, float.MinValue);
			
			var worldToLocalSpace = target.worldToLocalMatrix;
			for (int i = 0; i < 4; i++)
			{
				var vTmp = worldToLocalSpace.MultiplyPoint3x4 (relativePoints [i]);
				vMin = Vector3.Min (vTmp, vMin);
				vMax = Vector3.Max (vTmp, vMax);
			}
			bounds = new Bounds (vMin, Vector3.zero);
			bounds.Encapsulate (vMax);
		}
		return bounds;
	}

	public static float NormalizeScrollDistance (this ScrollRect scrollRect, int axis, float distance) {
		RectTransform viewport = scrollRect.viewport;
		RectTransform cViewport = viewport != null ? viewport : scrollRect.GetComponent<RectTransform>();
		Bounds viewBounds = new Bounds(cViewport.rect.center, cViewport.rect.size);
		RectTransform content = scrollRect.content;
		Bounds contentBounds = !(content != null) ? new Bounds() : content.TransformBoundsTo(cViewport);
		// The scrollable range is content size minus viewport size along axis 0 for x or 1 for y.
		// Content 1000 high in a 400 viewport gives 600, so a distance of 150 becomes 0.25.
		float num = contentBounds.size[axis] - viewBounds.size[axis];
		return distance / num;
	}

	public static void ScrollToCenter (this ScrollRect scrollRect, RectTransform target, float animTime = 0.0f) {
		RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : scrollRect.GetComponent<RectTransform>();
		Rect viewRect = viewport.rect;
		Bounds targetBounds = target.TransformBoundsTo(viewport);
		float distance = viewRect.center.y - targetBounds.center.y;
		// A target below the viewport center gives a positive distance and lowers the position, so
		// 0.5 minus 0.25 gives 0.25; the clamp keeps the result within 0 to 1.
		float normalized = scrollRect.verticalNormalizedPosition - scrollRect.NormalizeScrollDistance(1, distance);
		float clamp = (float) Mathf.Clamp(normalized, 0.0f, 1f);
		scrollRect.DOVerticalNormalizedPos(clamp, animTime).SetEase(Ease.InOutCubic);
	}
}
