/*
 * Makes a sprite flicker by fading its alpha forever toward new targets, each over a new duration
 * taken from the two ranges. The sprite's original RGB is kept throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ELRENOR;
using ELRENOR.Core;

public class TVEnvironmentAlpha : MonoBehaviour {

    [MinMaxRange(0,1)]
    public MinMaxRange tvSpeed;
    [MinMaxRange(0,1)]
    public MinMaxRange alphaValue;
    /// <summary>
    /// Starts at 1, so the first fade begins fully opaque whatever the sprite's own alpha is.
    /// </summary>
    private float previousAlpha = 1;

    private SpriteRenderer tvSprite;

    private float lerpTime;

    private float nextDuration;
    private float nextAlpha;

    private Color initalColor;

	void OnEnable ()
    {
        tvSprite = GetComponent<SpriteRenderer>();
        initalColor = tvSprite.color;
        StartCoroutine(Blink());
	}

    private IEnumerator Blink()
    {
        while(true)
        {
            nextDuration = tvSpeed.Value;
            nextAlpha = alphaValue.Value;
            lerpTime = 0;

            while(lerpTime < nextDuration)
            {
                lerpTime += Time.deltaTime;
                // Lerp clamps t, so a last frame past the duration lands exactly on the target.
                // For example, a duration of 0.5 with 0.25 elapsed gives the midpoint.
                float newAlphaValue =  Mathf.Lerp (previousAlpha, nextAlpha, lerpTime / nextDuration);
                tvSprite.color = new Color (initalColor.r,initalColor.g,initalColor.b,newAlphaValue);
                yield return new WaitForEndOfFrame();
            }
            // The next fade starts where this one ended.
            previousAlpha = nextAlpha;
        }
    }

}
