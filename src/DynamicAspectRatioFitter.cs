/*
 * Sets the sibling AspectRatioFitter's ratio: unenforced, it tracks the screen's width/height;
 * enforced, it enables the fitter with the ratio NoCorrectionNeeded writes back, unless that
 * reports no correction.
 */
using UnityEngine;
using UnityEngine.UI; 

[RequireComponent(typeof(AspectRatioFitter))]
public class DynamicAspectRatioFitter : RatioEnforcer
{
	AspectRatioFitter ratioFitter;

	protected override void Enforce( bool enforce )
	{
		ratioFitter = GetComponent<AspectRatioFitter>();
		float desiredRatio = (float)Screen.width / (float)Screen.height;

		if( !enforce )
		{
			ratioFitter.aspectRatio = desiredRatio;
			return;
		}

		if (NoCorrectionNeeded(out desiredRatio))
		{
			return;			
		}

		ratioFitter.enabled = true;
		ratioFitter.aspectRatio = desiredRatio;
	}
}
