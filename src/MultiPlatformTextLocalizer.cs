/*
 * Uses the base localization id on touch-capable devices and the PC id everywhere else.
 */
using ELRENOR;
using UnityEngine;

public class MultiPlatformTextLocalizer : TextLocalizer
{
	[SerializeField]
	[LocalizedText]
	public string pcLocalizationId;

	protected override string GetLocalizationId()
	{
		if (Input.touchSupported) { return this.localizationId; }

		return this.pcLocalizationId;
	}
}
