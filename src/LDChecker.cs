/*
 * Checks a level's children and logs errors: each Canvas whose z is lower than the main camera's,
 * and every SpriteRenderer.
 */
using ELRENOR;
using UnityEngine;

public class LDChecker : ELRENORMono
{
	public override void SanityCheck()
	{
		float camZ = Camera.main.transform.position.z;

		Canvas[] canvases = GetComponentsInChildren<Canvas>();

		foreach(Canvas canvas in canvases)
		{
			// For example, with the camera at z -10, a canvas at z -20 is reported.
			if (canvas.transform.position.z < camZ)
			{
				Debug.LogError("Canvas " + canvas.name + " is behind the camera and can't be clicked");
			} 
		}

		// On Level we should not use Sprite Renderer we are using canvas only
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer sprite in sprites)
		{
			Debug.LogError(sprite.gameObject.name + " has a SpriteRenderer. They are not allowed in LD");
		}

		base.SanityCheck();
	}
}
