/*
 * Checks the SpriteRenderers under this object and only logs errors. SanityCheck reports each
 * renderer with an image whose shared material name doesn't start with MAT_SpriteEnvironment.
 * LDSanityCheck reports each renderer with no sprite, or with a pixels-per-unit different from the
 * shared settings.
 */
using ELRENOR;
using UnityEngine;

public class EnvironmentChecker : ELRENORMono, ILDSanityCheck
{
	public override void SanityCheck()
	{
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		foreach(SpriteRenderer sprite in sprites)
		{
			// Renderers with no sprite are skipped here; LDSanityCheck reports them.
			if(sprite.sprite != null && !sprite.sharedMaterial.name.StartsWith("MAT_SpriteEnvironment")){
				Debug.LogError("Environment sprite " + sprite.gameObject.name + " has an image (" + sprite.sprite.name + ") that doesn't use MAT_SpriteEnvironment ");
			}
		}

		base.SanityCheck();
	}

	public void LDSanityCheck(LDSharedSettings settings)
	{
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();

		for (int i = 0; i < sprites.Length; i++)
		{
			SpriteRenderer sprite = sprites[i];
			if (sprite.sprite == null)
			{
				Debug.LogError("Environment sprite " + sprite.gameObject.name + " has no sprite");
			} else if (sprite.sprite.pixelsPerUnit != settings.spritePixelPerUnit)
			{
				Debug.LogError("Environment sprite " + sprite.gameObject.name + " has " + sprite.sprite.pixelsPerUnit + " pixels per unit (should be : " + settings.spritePixelPerUnit + ")");			
			}
		}
	}
}
