/*
 * Hosts the herb-grinding game and exposes its sounds, vessel sprite and timing to the Herb, Motar
 * and Pestle components. Mortar and Pestle are found among the children when the game starts and
 * are null before that.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

public class GrindHerbsMinigame : THMinigame<GrindHerbsMinigamePreset>
{
	[SerializeField] private float _afterGrindDuration = 1;
	[SerializeField] private ELRENOR.SFX _grindLoopSfx = default;
    [SerializeField] private ELRENOR.SFX _pickupIngredientSfx = default;
    [SerializeField] private ELRENOR.SFX _pickupMortarSfx = default;
    [Required] [SerializeField] private SpriteRenderer _herbVesselSpriteSprite = default;

    /// <summary>
    /// Only branch and root items are accepted by this game.
    /// </summary>
    protected override MinigameItemType[] _compatibleItemTypes => new[]
    {
        MinigameItemType.GrindHerbsBranches,
        MinigameItemType.GrindHerbsRoots
    };

	public float AfterGrindDuration => _afterGrindDuration;
    public SpriteRenderer HerbVesselSpriteSprite => _herbVesselSpriteSprite;
    public override bool IsInfinite => false;

    public Motar Mortar { get; private set; }
    public Pestle Pestle { get; private set; }
    public ELRENOR.SFX GrindLoopSfx => _grindLoopSfx;
    public ELRENOR.SFX PickupIngredientSfx => _pickupIngredientSfx;
    public ELRENOR.SFX PickupMortarSfx => _pickupMortarSfx;

    protected override IEnumerator StartMinigame()
	{
		Mortar = this.GetComponentInChildren<Motar>();
		Pestle = this.GetComponentInChildren<Pestle>();

		// Nothing else to set up; the coroutine ends after one frame.
		yield return null;
	}
}
