/*
 * Drives a character's facial expression from weighted expression clips each frame. Weighted
 * inputs are collected into weights with their target settings and a start pose captured from the
 * character on first use. A single input is interpolated from its start pose; two are interpolated
 * between their targets by relative weight. In edit mode the result is written straight to the
 * head skinned mesh, while in play mode it goes through the character's current expression
 * settings. A cinematic skip clears the expression.
 */
using UnityEngine;
using UnityEngine.Playables;
using ELRENOR;
using System.Collections.Generic;

public class CineCharacterExpressionMixerBehaviour : CharacterPlayableBehaviour
{
    /// <summary>
    /// One weighted input for the current frame: its mixer weight, its captured start pose and its
    /// target settings.
    /// </summary>
    private struct WeightFacial
    {
        public float weight;
        public FacialExpression.Settings from;
        public FacialExpression.Settings expression;
    }

    private List<WeightFacial> weights;

    public override void OnGraphStart(Playable playable)
    {
        base.OnGraphStart(playable);
        // Sized to the clip count and reused, being cleared every frame; ProcessFrame relies on
        // this having run first.
        weights = new List<WeightFacial>(playable.GetInputCount());
    }

    public override void OnPlayableCreate(Playable playable)
    {
        GameEventSystem.Events.cinematicSkipped.AddListener(ClearCurrentFacialExpression, this);
        base.OnPlayableCreate(playable);
    }

    public override void OnPlayableDestroy(Playable playable)
    {
        GameEventSystem.UnregisterFromAllEvents(this);
        base.OnPlayableDestroy(playable);
    }

    public override void ProcessFrame(Playable playable, FrameData info, object playerData)
    {
        base.ProcessFrame(playable, info, playerData);

        // With no character behaviour available, nothing is mixed.
        if (!characterBehaviour)
        {
            return;
        }

        int inputCount = playable.GetInputCount();

        // Cleared so only this frame's weighted inputs are counted.
        weights.Clear();

        for (int i = 0; i < inputCount; i++)
        {
            float inputWeight = playable.GetInputWeight(i);
            ScriptPlayable<CineCharacterExpressionBehaviour> inputPlayable = (ScriptPlayable<CineCharacterExpressionBehaviour>)playable.GetInput(i);
            CineCharacterExpressionBehaviour input = inputPlayable.GetBehaviour();

            if (inputWeight <= 0)
                continue;

            // A clip without an expression asset clears the character's expression and ends the
            // frame at once, ignoring every other input.
            FacialExpression.Settings facialSettings = input.facialExpression ? input.facialExpression.settings : null;
            if (facialSettings == null)
            {
                characterBehaviour.Character.ClearCurrentFacialExpression();
                return;
            }

            // The start pose is captured once per clip behaviour and kept, so later frames
            // interpolate from the same pose; if the character has no current settings, one is
            // built from the skinned mesh.
            if (input.fromExpression == null)
            {
                input.fromExpression = characterBehaviour.Character.GetCurrentFacialExpressionSettings();
                if (input.fromExpression == null)
                    input.fromExpression = characterBehaviour.Character.GenerateFacialExpressionSettingsFromSkinnedMesh();
            }

            weights.Add(new WeightFacial() { weight = inputWeight, expression = facialSettings, from = input.fromExpression });
        }

        switch (weights.Count)
        {
            // No weighted clip: in edit mode the head mesh is reset to default settings before the
            // expression is cleared.
            case 0:
                if (!Application.isPlaying)
                    new FacialExpression.Settings().ApplyToSkinnedMesh(characterBehaviour.Character.GetHeadSkinnedMeshRenderer());
                characterBehaviour.Character.ClearCurrentFacialExpression();
                break;
            case 1:
                // Single clip: its weight is passed straight as the interpolation factor from
                // start pose to target, e.g. weight 0.25 gives t = 0.25.
                FacialExpression.Settings settingToLerp = FacialExpression.Settings.Lerp(weights[0].from, weights[0].expression, weights[0].weight);
                if (!Application.isPlaying)
                    settingToLerp.ApplyToSkinnedMesh(characterBehaviour.Character.GetHeadSkinnedMeshRenderer());
                else
                    characterBehaviour.Character.SetCurrentFacialExpressionSettings(settingToLerp);
                break;
            case 2:
            default:
                // With more than two inputs, only the first two are blended and an error is
                // logged.
                if (weights.Count > 2)
                    Debug.LogError("More than two expressions to blend on character " + characterBehaviour.Character.name);

                float weight1 = weights[0].weight;
                float weight2 = weights[1].weight;

                // Weights are normalized, e.g. 0.6 and 0.2 give 0.2 / 0.8 = 0.25 toward the second
                // target; the sum is never zero because zero weights were skipped, and start poses
                // are not used here.
                float weightRelative2 = weight2 / (weight1 + weight2);
                FacialExpression.Settings settingToLerp2 = FacialExpression.Settings.Lerp(weights[0].expression, weights[1].expression, weightRelative2);

                if (!Application.isPlaying)
                    settingToLerp2.ApplyToSkinnedMesh(characterBehaviour.Character.GetHeadSkinnedMeshRenderer());
                else
                    characterBehaviour.Character.SetCurrentFacialExpressionSettings(settingToLerp2);
                break;
        }
    }

    /// <summary>
    /// Cinematic skip handler; it checks for null because it can fire when no character is bound.
    /// </summary>
    private void ClearCurrentFacialExpression()
    {
        if (characterBehaviour != null && characterBehaviour.Character != null)
        {
            characterBehaviour.Character.ClearCurrentFacialExpression();
        }
    }
}
