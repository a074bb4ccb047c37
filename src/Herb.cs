/*
 * Drives one draggable herb through pick-up, grinding and finishing as a state machine:
 * GetNextState picks the next state from the current one, and OnStateChange applies the effects of
 * entering it. A released herb settles in the mortar when Motar.CanSettle accepts it, and
 * otherwise snaps back to its start. While it is settled, fast pestle strokes close by add grind
 * time. Past GrindDuration it shows a ground sprite, waits AfterGrindDuration, then hides, frees
 * the mortar and puts dust in the vessel. Herbs not chosen for this run hide at once.
 */
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;

[RequireComponent(typeof(PolygonCollider2D))]
public class Herb : MinigameWinBehaviourStateMashine<GrindHerbsMinigame,Herb.HerbState>
{
    public enum HerbState
    {
        Idle,
        PickedUp,
        BeingGrinded,
        GrindingDone,
        Finished,
        NotUsed
    }

    private static readonly int Step2 = Animator.StringToHash("Step2");
    /// <summary>
    /// Shared by every herb. It is set when one herb settles in the mortar and cleared when that
    /// herb's grinding ends, so no other herb can be picked up meanwhile.
    /// </summary>
    private static Herb _currentlyActiveHerb;

    [Required]
    [SerializeField] private Sprite _grindedSprite = null;
    [Required]
    [SerializeField] private Sprite _dustSprite = null;
    [Required]
    [SerializeField] private ParticleSystem _grindParticlePrefab = null;
    
    [SerializeField] private MinigameItemType _herbType = default;

    private Vector3 _initialPosition;
    private float _grindAmount;
    private Collider2D[] _colliderResults;
    private float _afterGrindCountdown;
    private ParticleSystem _girdParticleInstance;
    /// <summary>
    /// Pestle movement from the last fast frame. It is null after a slow or distant frame, so the
    /// next fast stroke restarts the particles.
    /// </summary>
    private Vector3? _lastPositionDelta;

    protected override HerbState InitialState => HerbState.Idle;
    /// <summary>
    /// NotUsed also counts as done, so unused herbs don't block completion.
    /// </summary>
    public override bool IsDone => State == HerbState.Finished || State == HerbState.NotUsed;

    protected override void Awake()
    {
        base.Awake();

        _initialPosition = transform.position;
        // One particle instance per herb, parented to it and replayed on strokes.
        _girdParticleInstance = Instantiate(_grindParticlePrefab, transform);
    }

    protected override void Update()
    {
        base.Update();

        switch (State)
        {
            case HerbState.PickedUp:
                transform.position = _minigame.MouseWorldSpacePosition;
                break;
        }
    }

    protected override HerbState GetNextState()
    {
        switch (State)
        {
            case HerbState.Idle:
                // Bark is always usable; any other type hides itself unless it matches the item
                // the hero chose.
                if (_herbType != MinigameItemType.GrindHerbsBark && _herbType != HeroService.MinigameItemToUse)
                {
                    return HerbState.NotUsed;
                }
                
                //pick up
                if (IsClicked && _currentlyActiveHerb == null)
                {
                    return HerbState.PickedUp;
                }

                break;
            case HerbState.PickedUp:
                transform.position = _minigame.MouseWorldSpacePosition;

                // Releasing the mouse decides between settling in the mortar and going back to the
                // start.
                if (!Input.GetMouseButton(0))
                {
                    if (_minigame.Mortar.CanSettle(this))
                    {
                        return HerbState.BeingGrinded;
                    }

                    return HerbState.Idle;
                }

                break;
            case HerbState.BeingGrinded:

                //lets helper mortar with the missing y offset
                if (Vector3.Distance(transform.position, _minigame.Pestle.transform.position) < 1.5f) 
                {
                    // Pestle speed in units per second. At 60 fps the pestle must move over about
                    // 0.17 units in a frame to count.
                    if (_minigame.Pestle.PositionDelta.magnitude / Time.deltaTime > 10)
                    {
                        _grindAmount += Time.deltaTime;

                        // Mathf.Sign returns 1 for 0, so the burst replays on the first fast
                        // stroke and whenever the horizontal direction flips.
                        if (_lastPositionDelta == null ||
                            Mathf.Sign(_lastPositionDelta.Value.x) !=
                            Mathf.Sign(_minigame.Pestle.PositionDelta.x))
                        {
                            _girdParticleInstance.transform.LookAt(
                                transform.position + _minigame.Pestle.PositionDelta, Vector3.back);
                            _girdParticleInstance.Play();
                        }

                        _lastPositionDelta = _minigame.Pestle.PositionDelta;
                        
				        _minigame.TutorialDone();

				        PlaySFX(_minigame.GrindLoopSfx, true);
                    }
                    else
                    {
                        _lastPositionDelta = null;
                    }
                }
                else
                {
                    _lastPositionDelta = null;
                    // The pestle is too far away, so the grinding loop sound stops.
                    SFXSingletonPlayer.StaticStop(_minigame.GrindLoopSfx);
                }


                // With GrindDuration 1, about a second of fast strokes in total is needed. Slow
                // frames add nothing but don't reset the amount.
                if (_grindAmount > _minigame.Preset.GrindDuration)
                {
				    SFXSingletonPlayer.StaticStop(_minigame.GrindLoopSfx);
                    return HerbState.GrindingDone;
                }

                break;
            case HerbState.GrindingDone:
                _afterGrindCountdown -= Time.deltaTime;
                if (_afterGrindCountdown < 0)
                {
                    SpriteRenderer.enabled = false;
                    return HerbState.Finished;
                }

                break;
        }

        return State;
    }
    
    protected override void OnStateChange(HerbState oldState, HerbState newState)
    {
        switch (newState)
        {
            case HerbState.Idle:
                transform.position = _initialPosition;
                break;
            case HerbState.PickedUp:
                PlaySFX(_minigame.PickupIngredientSfx, false);
                break;
            case HerbState.BeingGrinded:
                // Claims the mortar for this herb and snaps the herb onto it.
                _currentlyActiveHerb = this;
                transform.position = _minigame.Mortar.transform.position;
		        _minigame.TutorialAnimation.SetTrigger(Step2);
                break;
            case HerbState.GrindingDone:
                // Starts the countdown read in GetNextState's GrindingDone branch.
                _afterGrindCountdown = _minigame.AfterGrindDuration;
                SpriteRenderer.sprite = _grindedSprite;
                _currentlyActiveHerb = null;
                break;
            case HerbState.Finished:
                SpriteRenderer.enabled = false;
                _minigame.Mortar.OnHerbDone();
                _minigame.HerbVesselSpriteSprite.sprite = _dustSprite;
                break;
            case HerbState.NotUsed:
                SpriteRenderer.enabled = false;
                break;
        }
    }
}
