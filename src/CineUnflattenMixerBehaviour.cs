/*
 * Switches the bound character between a flattened and a full-depth look during a cinematic. Each
 * frame it reads all clips, then sets the character's z scale, the outline width on the clip
 * material and eye blinking, and can point the shadow at the 3D camera. Head group, shadow, last
 * material and shadow flag are kept across frames. Reset uses them to restore the flattened
 * defaults when a cinematic is skipped, an intro or outro ends, or the playable is destroyed.
 */
using ELRENOR;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;

// A behaviour that is attached to a playable
public class CineUnflattenMixerBehaviour : CharacterPlayableBehaviour
{
	private static int		outlineWidthHash	= Shader.PropertyToID("_OutlineWidth");
	private Material		_material;
	private HeadGroup		headGroup;
	private CharacterShadow characterShadow;
	private bool use3DShadow;

	public override void ProcessFrame(Playable playable, FrameData info, object playerData)
	{
		base.ProcessFrame(playable, info, playerData);	// This does the character track
		// Nothing to drive without a bound character whose cached transform is still alive under
		// Unity's null check.
		if (characterBehaviour == null || !characterBehaviour.transformCached)
		{
			return;
		}

		if (headGroup == null)
		{
			headGroup = characterBehaviour.gameObject.GetComponentInChildren<HeadGroup>();
		}

		int inputCount = playable.GetInputCount ();
		float totalWeight = 0f;
		bool unFlatten = false;
		Material material = null;

		for (int i = 0; i < inputCount; i++)
		{
			float inputWeight = playable.GetInputWeight(i);
			totalWeight += inputWeight;

			ScriptPlayable<CineUnflattenBehaviour> inputPlayable = (ScriptPlayable<CineUnflattenBehaviour>)playable.GetInput(i);
			CineUnflattenBehaviour input = inputPlayable.GetBehaviour ();
			// Material, 3D shadow flag and blink setting are taken from each input in turn, so the
			// last input wins whatever its weight; only unflatten depends on weight above 0.9.
			material = input.characterMaterial;

			if (inputWeight > .9f && input.isUnflatten)
			{
				unFlatten = true;
			}

			this.use3DShadow = input.use3DShadow;

			if (Application.isPlaying)
			{
				characterBehaviour.Character.SetAutoEyeBlink(input.placeHolderAutoBlink);
			}
		}

		// When no clip has weight, such as between clips, automatic blinking is switched back on.
		if (totalWeight < .001f && Application.isPlaying)
		{
			characterBehaviour.Character.SetAutoEyeBlink(true);
		}

		// With unflatten the scale is (1, 1, 1); otherwise z becomes defaultCharacterZSize from
		// GameParameters.
		characterBehaviour.transformCached.localScale = new Vector3 (1, 1, unFlatten? 1 : ScriptableObjectSingleton<GameParameters>.Instance.defaultCharacterZSize);

		if (material)
		{
			_material = material;
			// Outline width is 0 when unflattened and 0.03 when flat; the head group then corrects
			// its own outline width to match.
			material.SetFloat(outlineWidthHash, unFlatten ? 0 : 0.03f);
			if (headGroup)
				headGroup.AutoCorrectHeadOutlineWidth();
		}

		// orient the shadow towards the 3D camera
		if (this.use3DShadow)
		{
			if (characterShadow == null)
			{
				characterShadow = characterBehaviour.gameObject.GetComponentInChildren<CharacterShadow>();
			}

			if (characterShadow)
			{
				characterShadow.LookAt3DCamera();
			}
		}
	}

	private void Reset()
	{
		if (characterBehaviour != null)
		{
			// Restores the flattened state: z scale from GameParameters and automatic blinking.
			characterBehaviour.transformCached.localScale = new Vector3(1, 1, ScriptableObjectSingleton<GameParameters>.Instance.defaultCharacterZSize);
			characterBehaviour.Character.SetAutoEyeBlink(true);
		}

		if (_material != null)
		{
			_material.SetFloat(outlineWidthHash, 0.03f);
		}

		if (headGroup)
		{
			headGroup.AutoCorrectHeadOutlineWidth();
		}

		// The shadow's 3D camera link is only removed if the last processed frame used the 3D
		// shadow.
		if (this.use3DShadow && characterShadow)
		{
			characterShadow.Remove3DCamera();
		}
	}

	public override void OnPlayableCreate(Playable playable)
	{
		base.OnPlayableCreate(playable);
		GameEventSystem.Events.cinematicSkipped.AddListener(Reset, this);
		GameEventSystem.Events.introFinished.AddListener(Reset, this);
		GameEventSystem.Events.outroFinished.AddListener(Reset, this);
	}

	public override void OnPlayableDestroy(Playable playable)
	{
		GameEventSystem.UnregisterFromAllEvents(this);
		Reset();
	}
}
