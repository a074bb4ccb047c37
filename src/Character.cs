/*
 * Drives a Unity character's presentation: animator parameters, cinematic clip sequences played
 * through a SimpleAnimation layer, turning toward a look-at point, speech balloons kept on screen,
 * head blend shapes and hand-held props. Update feeds the animator, rotates toward lookAtTarget
 * and repositions the balloon, while LateUpdate writes the head blend shapes in a fixed order:
 * expression, then blink, then mouth. Game events registered in OnEnable hold running off during
 * tell-story and shop phases, and tear down cinematic animation and balloons when a cinematic ends
 * or is skipped. ChangeCinematicAnimation starts a coroutine that crossfades through a clip list
 * and then hands over to a looping coroutine on the last clip, which ends once the level scheduler
 * stops reporting a cinematic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Playables;
using SylaZo.Scripts;

public class Character : ELRENORMono
{
    #region private

    /// <summary>
    /// Camera.main taken in OnEnable; UpdateBalloonPosition projects between world and screen
    /// through it.
    /// </summary>
    private Camera _cam = null;
    private bool _firstPauseAnimationSet = false;
    #endregion

    #region Public Members

    /// <summary>
    /// Upper bound in seconds for cinematic crossfades; each fade is also capped at 40% of the
    /// length of the clip being faded in.
    /// </summary>
    private const float BLEND_DURATION = 0.3f;
    [Header("Character")]
    [SerializeField]
    public CharacterParameters characterParameters;
    [SerializeField]
    public bool autoEyeBlinkEnabled;

    [NotNull("This character won't be able to carry something without right hand")]
    public Transform rightHand;

    [NotNull("This character won't be able to carry something without left hand")]
    public Transform leftHand;

    [SerializeField]
    protected internal Transform characterTransform;

    /// <summary>
    /// Nullable world point; Update turns characterTransform toward it around the vertical axis and
    /// clears it once the character stands within 0.1 units of it.
    /// </summary>
    [Sirenix.OdinInspector.ReadOnly, ShowInInspector]
    internal Vector3? lookAtTarget;

    [SerializeField]
    protected CharacterBodyType bodyType;

    [Space(6f)]
    [Header("Outfits")]
    public CustomerOutfit[] outfits;

    #endregion

    #region Serialize Private Members

    #region Facial Expression

    /// <summary>
    /// Start of the current facial blend in whole milliseconds of Time.time;
    /// FacialExpressionFunction measures blend progress from it.
    /// </summary>
    [Header("Facial Expression")]
    protected int facialExpressionBlendStartTime;

    /// <summary>
    /// Settings the blend starts from, captured by SetPreviousFacialExpression.
    /// </summary>
    protected FacialExpression.Settings previousFacialExpression;

    /// <summary>
    /// Settings applied to the head each LateUpdate; while null, no expression is written at all.
    /// </summary>
    protected FacialExpression.Settings currentFacialExpression;

    /// <summary>
    /// Target of a blend in progress; null means no blend is running.
    /// </summary>
    protected FacialExpression.Settings blendingFacialExpressionSettings;

    #endregion

    #region Blinking

    /// <summary>
    /// Blink weight on the 0 (open) to 100 (closed) scale, written by EyeBlink and applied by
    /// EyeBlinkFunction.
    /// </summary>
    protected float eyeBlendShapeWeight;

    protected const float blendShapeEyesOpened = 0;
    protected const float blendShapeEyesClosed = 100;

    #endregion

    #region Mouth Movement

    [Header("Mouth Movement Parameters")]

    /// <summary>
    /// override the mouth and use the global settings from CharacterParameters to move the mouth
    /// </summary>
    protected bool overrideMouthMovement;

    /// <summary>
    /// Time.time in whole milliseconds at which mouth movement turns itself off.
    /// </summary>
    protected int moveMouthEndTime;

    #endregion

    #region Animator

    [Header("Animator")]
    [SerializeField]
    protected SkinnedMeshRenderer headSkinnedMeshRenderer;

    [SerializeField]
    public Animator characterAnimator;

    private RuntimeAnimatorController originalAnimator;

    /// <summary>
    /// Added to the animator's object for the first clip list and destroyed when a cinematic ends
    /// or is skipped, so it is rebuilt for each cinematic.
    /// </summary>
    internal SimpleAnimation cineSimpleAnimation;

    /// <summary>
    /// First animation output of the SimpleAnimation graph, fetched right after the component is
    /// created; its weight is set through SetCineAnimationOutputWeight.
    /// </summary>
    internal AnimationPlayableOutput cineAnimationOutput;

    AnimationClipPlayable _clipPlayable;

    /// <summary>
    /// Runs PlayPauseCinematicAnimations; ChangeCinematicAnimation stops the previous one before
    /// starting another, so only one sequence runs at a time.
    /// </summary>
    internal Coroutine cineAnimationCoroutine;

    /// <summary>
    /// Runs LoopOnClipCoroutine; OnDialogSkipped only starts one when this is null.
    /// </summary>
    internal Coroutine cineAnimationLoopOnLastCoroutine;

    /// <summary>
    /// Last clip of the most recent list given to PlayPauseCinematicAnimations; OnDialogSkipped
    /// jumps straight to looping it.
    /// </summary>
    AnimationClip lastPauseClip;

    CustomerMoodUI _customerMoodUI;

    public WaitForDurationInLevel CurrentAnimWaitFor;

    public WorkClock_UI CurrentWorkClock;
    #endregion

    #region Balloons

    [Header("Balloons")]
    [SerializeField]
    protected Transform balloonAnchor;

    /// <summary>
    /// Set only by CreateDialogBalloon from its overrideAnchor name and reset at the start of every
    /// such call; when set, GetBalloonAnchorPosition returns its position instead of
    /// balloonAnchor's.
    /// </summary>
    private Transform balloonAnchorOverrideTransform;

    /// <summary>
    /// The balloon this character currently shows, set either through the Balloon setter or by
    /// CreateDialogBalloon.
    /// </summary>
    Balloon _balloon;

    [HideInInspector]
    public CinematicDialogBehaviour _balloonOrigin;
    #endregion

    #region Audio

    /// <summary>
    /// Passed to every sound played through PlaySFX.
    /// </summary>
    protected internal AudioMixerGroup audioMixerGroup;
    public CharacterVoicePack voicePack;

    #endregion

    #endregion

    /// <summary>
    /// Invoked at the end of each Update that runs to completion, so not while the animator is
    /// missing or paused in a minigame.
    /// </summary>
    public Action onTick;

    protected virtual void OnEnable()
    {
        // Shop opening and closing reuse the tell-story handlers, so both phases hold running off
        // in the same way.
        using (GameEventSystem.Context(this))
        {
            var events = GameEventSystem.Events;

            // Clearing the level deactivates the whole object, which also closes its balloon
            // through OnDisable.
            events.onClearLevel.AddListener(() =>
            {
                gameObject.SetActive(false);
            });

            events.cinematicSkipped.AddListener(OnCinematicSkippedOrFinished);
            events.introFinished.AddListener(OnCinematicSkippedOrFinished);
            events.outroFinished.AddListener(OnCinematicSkippedOrFinished);

            events.introStarted.AddListener(OnCinematicsStarted);
            events.outroStarted.AddListener(OnCinematicsStarted);

            events.dialogSkipped.AddListener(OnDialogSkipped);

            events.tellStoryStarted.AddListener(OnTellStoryStarted);
            events.tellStoryFinished.AddListener(OnTellStoryFinished);

            events.openShop.AddListener(OnTellStoryStarted);
            events.shoppingFinished.AddListener(OnTellStoryFinished);



        }

        // Caches whether the animator has a run parameter before the first Update feeds it.
        CheckAvailableAnimatorProperties();

        // STARTING THE BLINK SYSTEM COROUTINE
        if (characterParameters)
        {
            // Started only if characterParameters is assigned at this point; assigning it later
            // does not start blinking until the next OnEnable.
            StartCoroutine(EyeBlinkCoroutine());
        }

        _cam = Camera.main;
    }

    /// <summary>
    /// _beforeTellStoryRun holds the run value to restore when the tell-story or shop phase ends;
    /// while _tellStoryActive is set, the run setter writes there instead of to _run.
    /// </summary>
    private bool _beforeTellStoryRun;
    private bool _preventBalloonTellStoryFadeOut;
    private bool _tellStoryActive;
    /// <summary>
    /// The flag is cleared before run is assigned so the setter writes the saved value into _run
    /// rather than back into _beforeTellStoryRun.
    /// </summary>
    private void OnTellStoryFinished()
    {
        _tellStoryActive = false;
        run = _beforeTellStoryRun;
    }

    /// <summary>
    /// Order matters: run is saved and set to false while _tellStoryActive is still false, so the
    /// false reaches _run; setting the flag first would send it into _beforeTellStoryRun and lose
    /// the saved value.
    /// </summary>
    private void OnTellStoryStarted()
    {
        _beforeTellStoryRun = run;
        run = false;
        _tellStoryActive = true;
    }

    /// <summary>
    /// Places the balloon's canvas at balloonAnchor, at the canvas's own depth, then pushes it down
    /// when its top would leave the screen or when it overlaps the tray or the objective gauge
    /// horizontally. Called from Update whenever a balloon exists.
    /// </summary>
    public void UpdateBalloonPosition()
    {
        if (_balloon != null && _balloon.parentCanvas != null)
        {
            Vector3 newPosition = new Vector3(balloonAnchor.transform.position.x, balloonAnchor.transform.position.y, _balloon.parentCanvas.transform.position.z);
            Vector3 screenPos = _cam.WorldToScreenPoint(newPosition);

            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so v[0] and
            // v[2] give the balloon's screen width and height.
            Vector3[] v = new Vector3[4];
            if (_balloon is DialogBalloon balloon2 && balloon2 != null)
                balloon2.balloonRect.GetWorldCorners(v);
            else
                _balloon.GetComponentInChildren<RectTransform>().GetWorldCorners(v);
            float height = _cam.WorldToScreenPoint(v[2]).y - _cam.WorldToScreenPoint(v[0]).y;
            float width = _cam.WorldToScreenPoint(v[2]).x - _cam.WorldToScreenPoint(v[0]).x;
            // v1 is the screen y of the balloon's top, taking the balloon as sitting above the
            // anchor point.
            float v1 = screenPos.y + height;

            if (TrayUI.Instance != null)
            {
                Vector2 tray = TrayUI.Instance.BottomRightScreenPoint;
                // When the balloon's left edge reaches left of the tray's bottom-right x, the
                // tray's height measured from the top of the screen is added, so the balloon ends
                // up kept below the tray.
                if ((screenPos.x - width / 2) < tray.x)
                    v1 += Screen.height - tray.y;
            }

            if (ObjectiveGauge.Instance != null)
            {
                Vector2 tray = ObjectiveGauge.Instance.BottomLeftScreenPoint;
                // Same rule on the right: overlap past the gauge's bottom-left x adds the gauge's
                // height from the top of the screen.
                if ((screenPos.x + width / 2) > tray.x)
                    v1 += Screen.height - tray.y;
            }

            // Holds the unshifted world position so the shift applied below can be measured
            // against it.
            Vector3 newScreenBalloonPos = newPosition;
            // Example: Screen.height 1080, anchor at y 900 and a 250-high balloon give v1 1150, so
            // y drops by 70 to 830; if a tray with its bottom at 900 also overlaps, v1 is 1330 and
            // y drops to 650. screenPos keeps the depth from WorldToScreenPoint, so the point
            // returns at the same camera distance.
            if (v1 >= Screen.height)
            {
                float offset = v1 - Screen.height;
                screenPos.y = screenPos.y - offset;
                newPosition = _cam.ScreenToWorldPoint(screenPos);
            }

            if (newPosition != _balloon.parentCanvas.transform.position)
            {
                // The offset is passed to CustomerMoodUI only when the vertical shift is at least
                // 0.01; smaller moves leave its previous BalloonOffset until CloseBalloon resets
                // it to zero.
                if (!(Math.Abs(newScreenBalloonPos.y - newPosition.y) < 0.01f))
                {
                    if (_customerMoodUI != null)
                    {
                        var diff = newPosition - newScreenBalloonPos;
                        _customerMoodUI.BalloonOffset = diff;
                    }
                }
                _balloon.parentCanvas.transform.position = newPosition;
            }
        }
    }

    [SerializeField]
    protected float rotateSpeed = 1600f;

    /// <summary>
    /// When false, Update disables the animator while the level scheduler reports a minigame.
    /// </summary>
    public bool AnimateInMinigames { get; set; }

    private bool _run = false;
    /// <summary>
    /// While a tell-story or shop phase is active, writes are deferred into _beforeTellStoryRun and
    /// applied when the phase ends; the getter still returns the live _run, which stays false
    /// during the phase.
    /// </summary>
    public bool run
    {
        get => _run;
        set
        {
            if (_tellStoryActive) 
            {
                _beforeTellStoryRun = value;
            }
            else
            {
                _run = value;
            }
        }
    }
    public bool work { get; set; } = false;
    /// <summary>
    /// Assigning closes the previous balloon first, then plays the new balloon's OverrideSfx or the
    /// global pop-up sound and, when PreventBalloonTellStoryFadeOut is on, turns off its tell-story
    /// fader. Assigning null only closes the old one.
    /// </summary>
    public Balloon Balloon
    {
        get => _balloon;
        set
        {
            CloseBalloon();
            _balloon = value;
            if (_balloon) 
            {
                if (value.OverrideSfx != null)
                {
                    PlaySFX(value.OverrideSfx);
                    
                }
                else
                {
                    PlaySFX(GameParameters.Instance.customerBalloonPopUpSFX);
                }

                if (_preventBalloonTellStoryFadeOut)
                {
                    BalloonTellStoryFaderEnable(false);
                }
            } 
        }
            
    }

    public SkinnedMeshRenderer GetHeadSkinnedMeshRenderer()
    {
        return headSkinnedMeshRenderer;
    }

    /// <summary>
    /// Closes any open balloon whenever the character is disabled.
    /// </summary>
    private void OnDisable()
    {
        CloseBalloon();
    }

    private LevelScheduler _levelScheduler;

    private void Start()
    {

        #region OCULL PROPERLY CHARACTERS
        // Each non-head renderer's local bounds are copied onto the head renderer, so with several
        // body meshes the last one visited wins; updateWhenOffscreen keeps skinning running while
        // a renderer is off screen.
        foreach (var item in GetComponentsInChildren<SkinnedMeshRenderer>(true))
        {
            if (item != headSkinnedMeshRenderer && headSkinnedMeshRenderer != null)
            {
                headSkinnedMeshRenderer.localBounds = item.localBounds;
            }
            item.localBounds.Expand(4f);
            item.updateWhenOffscreen = true;
        }
        #endregion

        // Both are read by Update, UpdateBalloonPosition and CloseBalloon; before Start runs they
        // are null and the code that uses them skips those steps.
        _customerMoodUI = GetComponent<CustomerMoodUI>();
        _levelScheduler = Singleton<LevelScheduler>.Instance;
    }

    /// <summary>
    /// Wires a character built at runtime by looking up its hands, body, head and balloon anchor by
    /// name, then adds the animation event forwarders to the animator's object. hasRun is computed
    /// only in OnEnable and on cinematic events, so if this runs after OnEnable the run parameter
    /// is not fed until one of those refreshes it.
    /// </summary>
    public void SetupPastHeroCharacter()
    {
        rightHand = transform.FindRecursive("be_R_grabAnchor");
        leftHand = transform.FindRecursive("be_L_grabAnchor");
        characterTransform = transform.Find("Character(Clone)");

        Transform hg = transform.FindRecursive("HeadGroup");
        headSkinnedMeshRenderer = hg.Find("Head").GetComponent<SkinnedMeshRenderer>();
        balloonAnchor = hg.Find("BalloonAnchor");

        characterAnimator = characterTransform.GetComponent<Animator>();

        characterAnimator.gameObject.AddComponent<AnimationParticleEventForwarder>();
        characterAnimator.gameObject.AddComponent<SylaZo.Scripts.AnimationEventSFXForwarder>();
    }

    bool hasRun = false;
    /// <summary>
    /// Caches whether the animator has a run parameter so UpdateAnimatorParameters only sets it
    /// when present; refreshed when a cinematic starts, finishes or is skipped.
    /// </summary>
    private void CheckAvailableAnimatorProperties()
    {
        hasRun = characterAnimator && characterAnimator.HasProperty("run");
    }

    private void OnCinematicsStarted()
    {
        CheckAvailableAnimatorProperties();
    }

    /// <summary>
    /// Ends cinematic state: mouth movement and balloon are closed and the SimpleAnimation
    /// component is destroyed, so the next clip list starts on a fresh component.
    /// </summary>
    private void OnCinematicSkippedOrFinished()
    {
        StopMouthMovement();
        CloseBalloon();
        StopCineAnimationCoroutine(true);
        CheckAvailableAnimatorProperties();
    }

    /// <summary>
    /// Skipping a dialog jumps from the clip sequence straight to looping lastPauseClip while
    /// keeping the SimpleAnimation; nothing happens when a loop is already running or no cinematic
    /// animation exists.
    /// </summary>
    private void OnDialogSkipped()
    {
        if (cineSimpleAnimation && cineAnimationLoopOnLastCoroutine == null)
        {
            StopCineAnimationCoroutine(destroy: false);
            this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine, LoopOnClipCoroutine(lastPauseClip, true));
        }
    }

    /// <summary>
    /// A state that is almost silent (weight under 0.1) is rewound so it starts from its beginning.
    /// When more than one state already has weight, the target is snapped to full weight and all
    /// others are stopped; otherwise it crossfades over duration, or plays at once when duration is
    /// 0 or less.
    /// </summary>
    private bool TryToCrossfadeTo(string stateName, float duration = BLEND_DURATION)
    {
        if (cineSimpleAnimation.GetState(stateName).weight < 0.1f)
        {
            cineSimpleAnimation.GetState(stateName).normalizedTime = 0.0f;
        }
        if (CharacterBehaviour.ShowDebug.showDebug)
        {
            DisplayAllSimpleCineStates();
        }

        var count = 0;
        foreach (var state in cineSimpleAnimation.GetStates())
        {
            if (state.weight > 0)
            {
                count++;
            }
        }

        if (count > 1)
        {
            foreach (var state in cineSimpleAnimation.GetStates())
            {
                if (state.name == stateName)
                {
                    state.weight = 1.0f;
                    cineSimpleAnimation.Play(state.name);
                }
                else
                {
                    state.weight = 0.0f;
                    cineSimpleAnimation.Stop(state.name);
                }
            }
            cineSimpleAnimation.Play(stateName);
        }
        else
        {
            if (duration <= 0)
            {
                cineSimpleAnimation.Play(stateName);
            }
            else
            {
                cineSimpleAnimation.CrossFade(stateName, duration);
            }
        }
        return true;
    }

    /// <summary>
    /// Stops only the clip-sequence coroutine, leaving the loop coroutine running; with destroy the
    /// SimpleAnimation component is removed as well.
    /// </summary>
    public void StopCineAnimationCoroutine(bool destroy = false)
    {
        if (cineAnimationCoroutine != null)
        {
            this.DestroyCoroutine(ref cineAnimationCoroutine);
        }

        if (destroy && cineSimpleAnimation)
        {
            Destroy(cineSimpleAnimation);
        }
    }

    /// <summary>
    /// Raised from UpdateAnimatorParameters each frame the animator's object is active, so other
    /// code can set its own parameters in the same pass.
    /// </summary>
    public event Action onUpdateAnimationParameters;
    
    /// <summary>
    /// Skipped entirely while the animator's object is inactive in the hierarchy.
    /// </summary>
    private void UpdateAnimatorParameters()
    {
        if (characterAnimator.gameObject.activeInHierarchy)
        {
            if (hasRun)
                characterAnimator.SetBool("run", run);

            onUpdateAnimationParameters?.Invoke();
        }
    }

    public Animator GetAnimator()
    {
        return characterAnimator;
    }

    public void AnimatorSetBool(string paramName, bool value)
    {
        characterAnimator.SetBool(paramName, value);
    }

    public void AnimatorSetBool(int paramHash, bool value)
    {
        characterAnimator.SetBool(paramHash, value);
    }

    public void AnimatorSetTrigger(string paramName)
    {
        characterAnimator.SetTrigger(paramName);
    }
    public void AnimatorSetTrigger(int paramHash)
    {
        characterAnimator.SetTrigger(paramHash);
    }

    public void AnimatorSetFloat(string paramName, float value)
    {
        characterAnimator.SetFloat(paramName, value);
    }
    public void AnimatorSetFloat(int paramHash, float value)
    {
        characterAnimator.SetFloat(paramHash, value);
    }

    public void AnimatorSetInt(string paramName, int value)
    {
        characterAnimator.SetInteger(paramName, value);
    }
    public void AnimatorSetInt(int paramHash, int value)
    {
        characterAnimator.SetInteger(paramHash, value);
    }

    /// <summary>
    /// The weight is clamped to at least 0.001, so passing 0 leaves the output at 0.001 rather than
    /// fully off. Ignored when no SimpleAnimation exists.
    /// </summary>
    public void SetCineAnimationOutputWeight(float newWeight)
    {
        if (cineSimpleAnimation)
            cineAnimationOutput.SetWeight(Mathf.Max(0.001f, newWeight));
    }

    /// <summary>
    /// Takes the first animation output of the SimpleAnimation graph; it must run after the
    /// component is created, as PlayPauseCinematicAnimations does.
    /// </summary>
    private void OverrideCineAnimationOutput()
    {
        cineAnimationOutput = (AnimationPlayableOutput)cineSimpleAnimation.GetGraph().GetOutputByType<AnimationPlayableOutput>(0);
    }

    /// <summary>
    /// Acts only in play mode. Both cinematic coroutines are stopped before the new sequence
    /// starts, so only one sequence sets state weights at a time.
    /// </summary>
    public void ChangeCinematicAnimation(List<AnimationClip> clips, float animSpeed)
    {
        if (Application.isPlaying)
        {
            StopCineAnimationCoroutine(destroy: false);
            if (cineAnimationLoopOnLastCoroutine != null)
            {
                this.DestroyCoroutine(ref cineAnimationLoopOnLastCoroutine);
            }

            cineAnimationCoroutine = StartCoroutine(PlayPauseCinematicAnimations(clips, animSpeed));
        }
    }

    /// <summary>
    /// A null or empty list silences every state and drops the output weight to its 0.001 floor.
    /// Otherwise, after waiting for the end of the frame, it creates the SimpleAnimation if needed,
    /// registers each clip once under its name, crossfades through all clips but the last, then
    /// hands over to LoopOnClipCoroutine with the last clip.
    /// </summary>
    IEnumerator PlayPauseCinematicAnimations(List<AnimationClip> clips, float animSpeed)
    {
        if (clips == null || clips.Count == 0)
        {
            if (cineSimpleAnimation)
            {
                foreach (var state in cineSimpleAnimation.GetStates())
                {
                    state.weight = 0.0f;
                    cineSimpleAnimation.Stop(state.name);
                }
                cineSimpleAnimation.Stop();
                SetCineAnimationOutputWeight(0);
            }
            yield break;
        }
        yield return new WaitForEndOfFrame();
        {
            // If creating or hooking up the component throws, cineSimpleAnimation is left null and
            // the whole sequence is skipped.
            try
            {
                if (!cineSimpleAnimation)
                {
                    cineSimpleAnimation = characterAnimator.gameObject.EnsureExists<SimpleAnimation>();
                    cineSimpleAnimation.enabled = true;
                    cineSimpleAnimation.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                    OverrideCineAnimationOutput();
                }
            }
            catch (Exception)
            {
                cineSimpleAnimation = null;
            }

            if (cineSimpleAnimation)
            {
                // New clips enter at weight 0 and time 0; every clip, new or not, gets animSpeed.
                // After this loop lastPauseClip is the list's last clip.
                foreach (var aClip in clips)
                {
                    if (!cineSimpleAnimation.GetStates().Any(state => state.name == aClip.name))
                    {
                        cineSimpleAnimation.AddClip(aClip, aClip.name);
                        cineSimpleAnimation.GetState(aClip.name).weight = 0.0f;
                        cineSimpleAnimation.GetState(aClip.name).normalizedTime = 0.0f;
                    }
                    cineSimpleAnimation.GetState(aClip.name).speed = animSpeed;
                    lastPauseClip = aClip;
                }
                // Every clip but the last plays here; a one-clip list goes straight to the loop
                // coroutine.
                for (int animationIndex = 0; animationIndex < clips.Count - 1; animationIndex++)
                {
                    var currentClip = clips[animationIndex];
                    var curveFadeDuration = Mathf.Min(BLEND_DURATION, currentClip.length * 0.4f); //as max 0.3 sec or 40% of the animation length;
                    if (!TryToCrossfadeTo(currentClip.name, curveFadeDuration))
                    {
                        Debug.Log("TryToCrossfadeTo " + currentClip.name + " failed on " + name);
                    }

                    var nextFadeDuration = 0f;

                    // Example: a 2 s current clip and a 0.5 s next clip give a next fade of
                    // min(0.3, 0.2, 1) = 0.2, so the wait is 1.8 s and the next crossfade finishes
                    // as the current clip ends.
                    nextFadeDuration = Mathf.Min(BLEND_DURATION, clips[animationIndex + 1].length * 0.4f);
                    nextFadeDuration = Mathf.Min(nextFadeDuration, currentClip.length / 2);

                    yield return new WaitForSeconds(currentClip.length - nextFadeDuration);
                }
                // Start the coroutine at the last clip they have
                this.StopAndStartCoroutine(ref cineAnimationLoopOnLastCoroutine, LoopOnClipCoroutine(clips.Last(), true));
            }
        }
    }

    /// <summary>
    /// Stops the clip-sequence coroutine, optionally crossfades into the clip and waits one length,
    /// then replays it once per length while the level scheduler reports a cinematic. Without a
    /// scheduler, or outside a cinematic, it ends after the first pass and leaves the state as it
    /// is.
    /// </summary>
    IEnumerator LoopOnClipCoroutine(AnimationClip aClip, bool crossfade = false)
    {
        this.DestroyCoroutine(ref cineAnimationCoroutine);
        if (crossfade)
        {
            var curveFadeDuration = Mathf.Min(BLEND_DURATION, aClip.length * 0.4f); //as max 0.3 sec or 40% of the animation length;
            TryToCrossfadeTo(aClip.name, curveFadeDuration);
            yield return new WaitForSeconds(aClip.length);
        }

        var levelScheduler = Singleton<LevelScheduler>.Instance;
        if (levelScheduler)
        {
            while (levelScheduler.IsPlayingCinematic())
            {
                cineSimpleAnimation.Play(aClip.name);
                yield return new WaitForSeconds(aClip.length);
            }
        }
    }

    private void DisplayAllSimpleCineStates()
    {
        foreach (var state in cineSimpleAnimation.GetStates())
        {
        }
    }

    /// <summary>
    /// Clears any anchor override from an earlier call, closes the current balloon and creates the
    /// new one at the named override anchor if found, else at balloonAnchor. It sets _balloon
    /// directly, so unlike the Balloon setter no pop-up sound is played here.
    /// </summary>
    public DialogBalloon CreateDialogBalloon(BalloonParameters.BalloonPointer pointer, string textValue, string overrideAnchor = "", DialogBalloon prefab = null)
    {
        balloonAnchorOverrideTransform = null;
        CloseBalloon();
        if (!string.IsNullOrEmpty(overrideAnchor))
        {
            OverrideBalloonAnchorPosition(overrideAnchor);
        }

        _balloon = BalloonManager.Instance.CreateDialogBalloon(GetBalloonAnchorPosition(), pointer, textValue, prefab);

        if (_preventBalloonTellStoryFadeOut)
        {
            BalloonTellStoryFaderEnable(false);
        }
        return (DialogBalloon)_balloon;
    }

    /// <summary>
    /// Resets the mood UI offset and re-enables the tell-story fader before closing. _balloon is
    /// not set to null here, so HasBalloon keeps returning true until the balloon object is
    /// destroyed.
    /// </summary>
    public void CloseBalloon()
    {
        if (_balloon != null)
        {
            if (_customerMoodUI != null)
                _customerMoodUI.BalloonOffset = Vector3.zero;
            
            BalloonTellStoryFaderEnable(true);
                
            _balloon.Close();
        }
    }

    /// <summary>
    /// Enables or disables the TellStoryUIFader found on the balloon or its parents; does nothing
    /// when none is found.
    /// </summary>
    public void BalloonTellStoryFaderEnable(bool enable)
    {
        var tellStoryFigure = _balloon.GetComponentInParent<TellStoryUIFader>();
        if (tellStoryFigure != null)
            tellStoryFigure.enabled = enable;
    }

    /// <summary>
    /// Uses Unity's object truth test, so a destroyed balloon counts as absent.
    /// </summary>
    public bool HasBalloon()
    {
        return _balloon;
    }

    public Balloon GetBalloon()
    {
        return _balloon;
    }

    /// <summary>
    /// Searches the whole hierarchy under transformCached by name; a name that is not found logs a
    /// warning and falls back to balloonAnchor.
    /// </summary>
    private void OverrideBalloonAnchorPosition(string overrideAnchor)
    {
        Transform newBalloonAnchorTransform = transformCached.FindRecursive(overrideAnchor);
        if (newBalloonAnchorTransform)
        {
            balloonAnchorOverrideTransform = newBalloonAnchorTransform;
        }
        else
        {
            Debug.LogWarning("Could find override anchor named " + overrideAnchor + ". Using default balloon anchor instead");
            balloonAnchorOverrideTransform = null;
        }
    }

    public Vector3 GetBalloonAnchorPosition()
    {
        if (balloonAnchorOverrideTransform != null)
        {
            return balloonAnchorOverrideTransform.position;
        }

        return balloonAnchor.position;
    }

    public Transform GetBalloonAnchor()
    {
        return balloonAnchor;
    }

    /// <summary>
    /// Halved while a cinematic plays or when no LevelScheduler exists: the default 1600 degrees
    /// per second becomes 800.
    /// </summary>
    public float GetRotateSpeed()
    {
        if (Singleton<LevelScheduler>.Instance == null || Singleton<LevelScheduler>.Instance.IsPlayingCinematic())
        {
            // Reduce rotation if playing cinematic
            return rotateSpeed / 2;
        }
        return rotateSpeed;
    }

    public void PlaySFX(SFX sfx)
    {
        SFXSingletonPlayer.StaticPlay(sfx, audioMixerGroup: audioMixerGroup);
    }

    /// <summary>
    /// Forces AlwaysAnimate every frame, overriding any culling mode set elsewhere. In a minigame
    /// without AnimateInMinigames the animator is disabled and the rest of Update, including
    /// look-at, balloon placement and onTick, is skipped.
    /// </summary>
    public void Update()
    {
        if (!characterAnimator)
        {
            return;
        }

        if (characterAnimator.cullingMode != AnimatorCullingMode.AlwaysAnimate)
        {
            characterAnimator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }

        // If not animate in mini game, do not animate
        if ((!AnimateInMinigames && _levelScheduler != null && _levelScheduler.IsInMinigame()))
        {
            characterAnimator.enabled = false;
            return;
        }
        else if (!characterAnimator.enabled)
        {
            characterAnimator.enabled = true;
        }

        UpdateAnimatorParameters();
        
        if (lookAtTarget.HasValue)
        {
            var lookAtTargetPos = lookAtTarget.Value;
            // The target's height is replaced by the character's so the character turns only
            // around the vertical axis.
            lookAtTargetPos.y = characterTransform.position.y;

            var lookDir = (lookAtTargetPos - characterTransform.position);

            // The target is kept until the flat distance falls to 0.1 units or less (squared
            // 0.01), then cleared. RotateTowards moves at most Time.deltaTime times the speed in
            // degrees per frame: at 60 fps and 1600 degrees per second that is about 26.7 degrees.
            if (lookDir.sqrMagnitude > 0.01f)
            {
                var rot = Quaternion.LookRotation(lookDir);
                var currRot = characterTransform.rotation;

                if (rot != currRot)
                {
                    characterTransform.rotation = Quaternion.RotateTowards(currRot, rot, Time.deltaTime * GetRotateSpeed());
                }
            }
            else
                lookAtTarget = null;
        }

        if (_balloon != null)
        {
            UpdateBalloonPosition();
        } 

        onTick?.Invoke();
    }
    public void ClearLookAt()
    {
        lookAtTarget = null;
    }

    /// <summary>
    /// Setting it applies at once to a balloon already shown: true disables its tell-story fader,
    /// false re-enables it.
    /// </summary>
    public bool PreventBalloonTellStoryFadeOut
    {
        get
        {
            return _preventBalloonTellStoryFadeOut;
        }
        set
        {
            _preventBalloonTellStoryFadeOut = value;

            if (HasBalloon())
                BalloonTellStoryFaderEnable(!value);
        }
    }

    #region FacialExpressionFunction
    #region Life Cycle
    /// <summary>
    /// Order matters: the expression is applied first, then blink and mouth weights are written on
    /// top, so the mouth weight written last takes effect over any value the expression set in the
    /// same frame.
    /// </summary>
    private void LateUpdate()
    {
        FacialExpressionFunction();
        EyeBlinkFunction();
        MoveMouthFunction();
    }
    #endregion

    #region Noval Changes

    /// <summary>
    /// Blends based on character initial settings (not elevators)
    /// </summary>
    /// <param name="facialExpression"></param>
    public void BlendInFacialExpression(FacialExpression facialExpression)
    {
        if (!facialExpression)
        {
            return;
        }

        BlendInFacialExpressionSettings(facialExpression.settings);
    }

    /// <summary>
    /// Starts a blend toward the given settings over
    /// characterParameters.facialExpressionBlendDuration milliseconds, from the current expression
    /// or, when none is set, from the mesh's present weights. A null argument leaves any running
    /// blend untouched.
    /// </summary>
    public void BlendInFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
    {
        if (facialExpressionSettings == null)
        {
            return;
        }

        SetPreviousFacialExpression();
        blendingFacialExpressionSettings = facialExpressionSettings;
        facialExpressionBlendStartTime = (int)(Time.time * 1000);
    }

    /// <summary>
    /// Switches instantly and cancels any blend in progress; passing null stops expression updates,
    /// leaving the mesh at its last weights.
    /// </summary>
    public void SetCurrentFacialExpressionSettings(FacialExpression.Settings facialExpressionSettings)
    {
        SetPreviousFacialExpression();
        currentFacialExpression = facialExpressionSettings;
        blendingFacialExpressionSettings = null;
    }

    /// <summary>
    /// After this FacialExpressionFunction writes nothing; the next blend reads fresh starting
    /// settings from the mesh.
    /// </summary>
    public void ClearCurrentFacialExpression()
    {
        previousFacialExpression = currentFacialExpression;
        currentFacialExpression = null;
    }

    protected void SetPreviousFacialExpression()
    {
        // if the current face expression is null, then assume the character has initial settings
        if (currentFacialExpression == null && headSkinnedMeshRenderer != null)
        {
            currentFacialExpression = GenerateFacialExpressionSettingsFromSkinnedMesh();
        }
        
        previousFacialExpression = currentFacialExpression;
    }
    #endregion

    public FacialExpression.Settings GetCurrentFacialExpressionSettings()
    {
        return currentFacialExpression;
    }

    public FacialExpression.Settings GenerateFacialExpressionSettingsFromSkinnedMesh()
    {
        return FacialExpression.Settings.GetSettingsFromSkinnedMesh(headSkinnedMeshRenderer);
    }

    /// <summary>
    ///  Smoothly blend between the different face settings
    /// </summary>
    protected void FacialExpressionFunction()
    {
        // Nothing is applied until an expression has been set or blended in.
        if (currentFacialExpression == null)
        {
            return;
        }

        if (blendingFacialExpressionSettings != null)
        {
            if (previousFacialExpression == null)
            {
                previousFacialExpression = GenerateFacialExpressionSettingsFromSkinnedMesh();
            }

            // Example: with a 300 ms blend duration, 150 ms after the start the lerp factor is
            // 0.5. Once more than the duration has passed the blend target is dropped and
            // currentFacialExpression keeps the last lerped settings.
            int curTime = (int)(Time.time * 1000);

            currentFacialExpression = FacialExpression.Settings.Lerp(previousFacialExpression, blendingFacialExpressionSettings,
                (float)(curTime - facialExpressionBlendStartTime) / (float)characterParameters.facialExpressionBlendDuration);

            if (curTime > facialExpressionBlendStartTime + characterParameters.facialExpressionBlendDuration)
            {
                blendingFacialExpressionSettings = null;
            }
        }

        currentFacialExpression.ApplyToSkinnedMesh(headSkinnedMeshRenderer);
    }

    #endregion

    #region Eye Blink Function

    /// <summary>
    /// Applies the proper blend shape if eyes are closed
    /// </summary>
    protected void EyeBlinkFunction()
    {
        if (!characterParameters || !autoEyeBlinkEnabled)
        {
            return;
        }

        if (!headSkinnedMeshRenderer)
            Debug.LogError(gameObject.name + " has no headSkinnedMeshRenderer");

        // Each eye shape is written only when the blink weight is above the mesh's current weight,
        // so an open-eye blink weight of 0 leaves whatever the expression set just before.
        if (eyeBlendShapeWeight > headSkinnedMeshRenderer.GetBlendShapeWeight((int)BlendShape.Head_EyesOpened))
        {
            headSkinnedMeshRenderer.SetBlendShapeWeight((int)BlendShape.Head_EyesOpened, eyeBlendShapeWeight);
        }

        if (eyeBlendShapeWeight > headSkinnedMeshRenderer.GetBlendShapeWeight((int)BlendShape.Head_EyesClosed))
        {
            headSkinnedMeshRenderer.SetBlendShapeWeight((int)BlendShape.Head_EyesClosed, eyeBlendShapeWeight);
        }
    }

    /// <summary>
    /// Coroutine that calls EyeBlink to generate the blinking characteristic on the character
    /// </summary>
    protected IEnumerator EyeBlinkCoroutine()
    {
        // Checks once per frame. Time keeps counting while autoEyeBlinkEnabled is off, so turning
        // it back on after the due time blinks at once; the next blink is scheduled only after the
        // current one finishes.
        var wfeof = new WaitForEndOfFrame();
        float nextBlinkTime = NextBlinkTime();

        while (true)
        {
            if (autoEyeBlinkEnabled && Time.time >= nextBlinkTime)
            {
                yield return EyeBlink();
                nextBlinkTime = NextBlinkTime();
            }

            yield return wfeof;
        }
    }

    /// <summary>
    /// Closes the eyes for a certain period, blend-shaping gradually, then opening
    /// </summary>
    protected IEnumerator EyeBlink()
    {
        var wfeof = new WaitForEndOfFrame();

        // generate vars from parameters
        int currentBlinkDuration = characterParameters.eyeBlinkDuration.Value;
        // Example: a 200 ms blink with eyeClosingPercentage 0.4 closes over 80 ms and opens over
        // 120 ms; both phases are timed from the same start, ending at +80 and +200 ms.
        int currentEyeClosingDuration = (int)(currentBlinkDuration * characterParameters.eyeClosingPercentage);
        int currentEyeOpeningDuration = (int)(currentBlinkDuration * (1 - characterParameters.eyeClosingPercentage));

        // sets the timings for closing & opening
        int curTime = (int)(Time.time * 1000);
        int endOfEyeClosingTime = curTime + currentEyeClosingDuration;
        int endOfEyeOpeningTime = curTime + currentBlinkDuration;

        while (curTime < endOfEyeClosingTime)
        {
            // The factor runs from 1 down to 0 as time passes, so the weight goes from 0 (open) to
            // 100 (closed); the opening loop below uses the mirrored Lerp to come back.
            eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesClosed, blendShapeEyesOpened, (float)(endOfEyeClosingTime - curTime) / (float)currentEyeClosingDuration);
            yield return wfeof;
            curTime = (int)(Time.time * 1000);
        }
        // Holds the eyes fully closed for at least one frame before opening.
        eyeBlendShapeWeight = blendShapeEyesClosed;

        yield return wfeof;

        curTime = (int)(Time.time * 1000);

        while (curTime < endOfEyeOpeningTime)
        {
            eyeBlendShapeWeight = Mathf.Lerp(blendShapeEyesOpened, blendShapeEyesClosed, (float)(endOfEyeOpeningTime - curTime) / (float)currentEyeOpeningDuration);
            yield return wfeof;
            curTime = (int)(Time.time * 1000);
        }

        eyeBlendShapeWeight = blendShapeEyesOpened;
    }

    /// <summary>
    /// Calculates the Time.time for the following blink
    /// </summary>
    /// <returns></returns>
    protected float NextBlinkTime()
    {
        // eyeBlinkFrequency is in milliseconds: a value of 3000 schedules the next blink 3 s from
        // now.
        return Time.time + characterParameters.eyeBlinkFrequency.Value / 1000f;
    }

    public void SetAutoEyeBlink(bool enabled)
    {
        autoEyeBlinkEnabled = enabled;
    }
    #endregion

    #region MoveMouthFunction

    protected void MoveMouthFunction()
    {
        if (!overrideMouthMovement)
        {
            return;
        }

        int currTime = (int)(Time.time * 1000);

        // Reaching the end time turns the override off; the mouth weight last written stays on the
        // mesh.
        if (moveMouthEndTime <= currTime)
        {
            StopMouthMovement();
            return;
        }

        if (!characterParameters)
        {
            Debug.LogError("MoveMouthFunction : No character parameters for mouth movement on " + name);
            return;
        }

        // The curve is sampled on 0 to 1, one cycle every 1000 / mouthMouvementSpeed ms. Example:
        // currTime 12345 and speed 2 give 24690 % 1000 = 690, so x is 0.69.
        float x = ((int)(currTime * characterParameters.mouthMouvementSpeed) % 1000) / 1000f;

        headSkinnedMeshRenderer.SetBlendShapeWeight((int)BlendShape.Head_MouthOpen, characterParameters.mouthOpenAnimationCurve.Evaluate(x));
    }

    /// <summary>
    /// duration is in milliseconds; a later call replaces the end time rather than adding to it.
    /// </summary>
    public void EnableMouthMovement(int duration)
    {
        moveMouthEndTime = (int)(Time.time * 1000) + duration;
        overrideMouthMovement = true;
    }

    public void StopMouthMovement()
    {
        moveMouthEndTime = 0;
        overrideMouthMovement = false;
    }

    #endregion

    public CharacterBodyType BodyType
    {
        get
        {
            return bodyType;
        }
    }
    
    public bool SimpleAnimationDirty { get; set; } = false;
    
    /// <summary>
    /// Props this character carries; the list is created on the first attach.
    /// </summary>
    List<AnimationProp> props;
    /// <summary>
    /// Without show or release times the prop is attached at once; otherwise a coroutine attaches
    /// it after propShowTime and releases it after propReleaseTime.
    /// </summary>
    public void AddProp(AnimationPropsSettings settings)
    {
        if (settings.propShowTime > 0 || settings.propReleaseTime > 0)
        {
            StartCoroutine(UpdatePropVisibility(settings));
        }
        else
        {
            AddPropInternal(settings);
        }
    }

    IEnumerator UpdatePropVisibility(AnimationPropsSettings settings)
    {
        if (settings.propShowTime > 0)
        {
            yield return new WaitForDurationInLevel(settings.propShowTime);
        }

        AddPropInternal(settings);

        if (settings.propReleaseTime > 0)
        {
            // The release time counts from the AddProp call, so the wait subtracts the show delay
            // already spent: show 1 and release 3 attach at 1 and release at 3.
            yield return new WaitForDurationInLevel(settings.propReleaseTime - settings.propShowTime);
            
            ReleaseProp(settings);
        }
    }

    void AddPropInternal(AnimationPropsSettings settings)
    {
        // characterShouldHaveIt reuses a prop this character already holds with the same prefab;
        // otherwise the prop manager supplies one, with pickupExistingOne passed through.
        var prop = settings.characterShouldHaveIt ? props.Find(p => p.prefab == settings.propPrefab) : AnimationsPropsManager.GetProp(settings.propPrefab, settings.pickupExistingOne);
            
        // A prop taken from another carrier is removed from that carrier's list, so each prop is
        // listed by one carrier.
        if (prop.carrier)
        {
            prop.carrier.props.Remove(prop);
        }

        prop.locked = settings.lockOnCharacter;
        prop.carrier = this;
        props = props ?? new List<AnimationProp>();
        props.Add(prop);
        // Parents to the chosen hand, or to the character's own transform when that hand is
        // missing, and resets the local transform.
        var handToUse = settings.rightHand ? rightHand : leftHand;
        if (!handToUse)
        {
            handToUse = transform;
        }
        prop.transform.SetParent(handToUse, worldPositionStays: false);
        prop.transform.Reset();
        if (settings.keepTransform)
        {
            prop.transform.localPosition = settings.propPrefab.transform.position;
            prop.transform.localRotation = settings.propPrefab.transform.localRotation;
        }

        // Particle props in the right hand are mirrored by a scale of -1 on every axis.
        if (settings.isParticleFXProp && settings.rightHand)
        {
            prop.transform.localScale = new Vector3(-1, -1, -1);
        }
        prop.gameObject.SetActive(true);
    }

    /// <summary>
    /// Walks the list from the end, so the most recently added prop with the matching prefab is
    /// released, and only that one. Dropped props stay in the scene; others go back to
    /// AnimationsPropsManager.
    /// </summary>
    public void ReleaseProp(AnimationPropsSettings settings)
    {
        for (int i = props.Count; --i >= 0;)
        {
            var prop = props[i];

            if (prop.prefab == settings.propPrefab)
            {
                if (settings.keepInSceneAfterRelease)
                {
                    prop.Drop();
                }
                else
                {
                    AnimationsPropsManager.ReleaseProp(prop);
                }

                props.RemoveAt(i);
                return;
            }
        }        
    }
}
