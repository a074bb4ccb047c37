/*
 * Sets up the leaf cutting minigame by spawning the preset's number of leaves, each a random
 * prefab at a random point in the spawn area, before the base initialization runs. Starting the
 * minigame only waits a frame; snap distance, penalty time, plate, particles and sound are exposed
 * as properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using MiveRix;
using UnityEngine;

public class CutLeavesMinigame : THMinigame<CutLeavesMinigamePreset>
{
    [SerializeField] private MinigameLeave[] _leavePrefab;
    [SerializeField] private float _leavesSnapDistance = 0.08f;
    [SerializeField] private Transform _leaveSpawnArea;
    [SerializeField] private int _penaltyTime = 250;
    [SerializeField] private Transform _plate;
    [SerializeField] private float _plateWidth = 0.5f;
    [SerializeField] private ParticleSystem _snapOffParticles;
    [SerializeField] private SFX _snapSfx;
    
    public override bool IsInfinite => false;

    public float LeavesSnapDistance => _leavesSnapDistance;
    public int PenaltyTime => _penaltyTime;
    public Transform Plate => _plate;
    public float PlateWidth => _plateWidth;
    public ParticleSystem SnapOffParticles => _snapOffParticles;
    public SFX SnapSfx => _snapSfx;

    private void OnDrawGizmos()
    {
        Gizmos.matrix = _leaveSpawnArea.localToWorldMatrix;
        Gizmos.DrawWireSphere(Vector3.zero, 1);
    }

    public override void Initialize(MiniGamePreset preset, MiniGame owner, Customer customer)
    {
        List<MinigameLeave> spawned = new List<MinigameLeave>();
        bool firstRunDone = TutorialDoneSaved;
        for (int i = 0; i < ((CutLeavesMinigamePreset) preset).LeaveAmount; i++)
        {
            // A unit-circle point mapped through the spawn area's transform, so the area's scale
            // sets the ellipse the leaves land in, matching the gizmo sphere.
            Vector3 position2D = UnityEngine.Random.insideUnitCircle;
            position2D = _leaveSpawnArea.localToWorldMatrix.MultiplyPoint(position2D);

            if (i == 0 && !firstRunDone) // create first one in tutorial area, in the first run.
            {
                position2D = _tutorialAnimation.transform.position;
            }
            
            spawned.Add(Instantiate(_leavePrefab.GetRandomElement(), position2D, Quaternion.identity,
                transform));
        }

        // Runs after spawning, so the leaves already exist as children when the base initializes.
        base.Initialize(preset, owner, customer);
    }

    protected override IEnumerator StartMinigame()
    {
        yield return null;
    }
}
