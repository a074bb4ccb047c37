/*
 * Runs one on-screen gesture step of a mini-game as a popup window. InitWithParams sets up the
 * cursor label, the tolerance, the ants and the gauge, then asks the subclass to create its nested
 * GestureAction. That action turns pointer drags into changes of the shared TotalProgress. Update
 * polls the action each frame and, once its completion rule holds, calls Complete, which closes
 * the popup and raises onGestureComplete, after a delay if one is set. TotalProgress is clamped to
 * 0..1 and hides the cursor at 1, and CountToGo forces progress to 1 when it reaches zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

[Serializable]
public abstract class BaseGesture : PopupBaseWindow
{
	#region Serialized Fields
	[SerializeField, LocalizedText] protected string dragText = "DRAG";
	[SerializeField, LocalizedText] protected string touchText = "TOUCH";
	[SerializeField, LocalizedText] protected string clickText = "CLICK";
	[SerializeField, LocalizedText] protected string rubText = "RUB";
	/// <summary>
	/// Distance in world space within which the finger must stay of the cursor for a drag to count;
	/// InitWithParams squares it into toleranceDistance2 so the check needs no square root.
	/// </summary>
	[FormerlySerializedAs("toleranceCursorRadius"), SerializeField] protected float toleranceCursorDistance = 0.25f;
	/// <summary>
	/// Ant cycles per second: antProgress advances by this times deltaTime and wraps to 0 past 1,
	/// so 10 gives roughly ten loops a second.
	/// </summary>
	[SerializeField] protected float antSpeed = 10f;
	[SerializeField] protected Image cursorImage;
	[SerializeField] protected TMPro.TextMeshProUGUI countText;
	[SerializeField] protected GameObject ant;
	[SerializeField] protected SimpleGameGauge simpleGameGauge;
	/// <summary>
	/// Number of ant objects along the path; children already under the ant's parent are reused
	/// first and the rest are cloned from ant.
	/// </summary>
	[SerializeField] protected int antCount;
	[SerializeField] protected Image arrowFill;
	[SerializeField] protected Animator gameplayAnimator;

    #endregion

    [HideInInspector] public TimedAnimation heroAnimation;
    [HideInInspector] public GestureParameters.AnimationProgressType animationProgressType;

    #region Members

    private int _delayAfter;
    /// <summary>
    /// Square of toleranceCursorDistance, e.g. 0.25 gives 0.0625, compared against the squared
    /// finger-to-cursor distance.
    /// </summary>
    private float toleranceDistance2;
    private bool paused;
	private TMPro.TextMeshProUGUI cursorText;
	protected GestureAction gestureAction;
    private int countToGo;
    private float totalProgress;

    /// <summary>
    /// Copy of CountToGo taken in BaseInit; later changes to CountToGo don't update it.
    /// </summary>
    public int wantedCount;

    public bool shouldUpdateAnts;
    private GameObject[] ants;
    /// <summary>
    /// Phase of the ant cycle in 0..1, reset to 0 by InitAnts.
    /// </summary>
    private float antProgress;
    private bool completed;

    #endregion

    /// <summary>
    /// Pointer handler a subclass implements per gesture kind; it reads and writes the owner's
    /// TotalProgress through Progress and moves the owner's cursor image through HandlePosition.
    /// BaseInit must run before any pointer event, since it sets owner and rectTransform.
    /// </summary>
    protected abstract class GestureAction : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
	    protected AnimationCurve increaseCurve;
	    protected Vector2 fingerPosition;
	    protected float gameTolerance;
	    private RectTransform rectTransform;
	    private Coroutine safetyClose;
	    protected BaseGesture owner;
	    private Transform moveThisTransform;
	    private bool cursorDragged;
	    private bool pointerOnCursor;
	    public bool transitionState;
	    private bool autoFinishWhenStuck;

	    protected abstract void ForceProgress(float delta);
	    protected abstract void OnDrag();
		/// <summary>
		/// Maps a path fraction to a world position; UpdateAnts passes values in 0..1.
		/// </summary>
		public abstract Vector3 GetAntPos(float f);

		public virtual float AnimProgress => owner.TotalProgress;

		/// <summary>
		/// Converts a screen point to a world point on this action's rect plane, with a null camera
		/// as used for screen-space overlay canvases.
		/// </summary>
		private void ComputeFingerPosition(Vector2 screenPos)
		{
			RectTransformUtility.ScreenPointToWorldPointInRectangle(
				rectTransform, 
				screenPos, 
				null, 
				out var result);

			// Only x and y are kept; the z of the world point is dropped.
			fingerPosition = result;
		}

		private void ComputeFingerPosition(PointerEventData eventData)
		{
			ComputeFingerPosition(eventData.position);
		}

		/// <summary>
		/// Lets progress decay while the gesture is unfinished: e.g. progress 0.5, decreaseSpeed
		/// 0.6 and a 0.1 s frame leave 0.44. It never goes below 0, and progress at 1 or 0 is left
		/// alone, so a finished gesture is not undone.
		/// </summary>
		protected void UpdateGauge(float decreaseSpeed)
		{
			if (Progress < 1f)
			{
				var p = Progress;
				if (p > 0f)
				{
					Progress = Mathf.Max(0f, p - decreaseSpeed * Time.deltaTime);
				}
			}
		}

        /// <summary>
        /// Called by the subclass when the action is created; it binds the owner, reads the
        /// tolerances and sets the repeat count.
        /// </summary>
        protected void BaseInit(BaseGesture gesture, GestureParameters parameters)
	    {
		    autoFinishWhenStuck = parameters.autoFinishWhenStuck;
		    rectTransform = GetComponent<RectTransform>();
		    owner = gesture;
			enabled = true;
			moveThisTransform = owner.cursorImage.transform;
			// Resets the owner's shared progress, which also re-enables the cursor through the
			// TotalProgress setter.
			Progress = 0;
			gameTolerance = parameters.gameTolerance;
			// A tolerance of 0 counts as unset, so completion falls back to 80% progress.
			if (gameTolerance == 0)
			{
				gameTolerance = 0.8f;
			}
			

			// countText is enabled before CountToGo is set because the setter only refreshes the
			// text while it is enabled; a loop with repeatCount 0 sets progress to 1 at once.
			if (parameters.IsLoop)
			{	
				owner.countText.enabled = true;
				owner.CountToGo = parameters.repeatCount;
			}
			else
			{
				owner.countText.enabled = false;
				owner.CountToGo = 1;
			}

            owner.wantedCount = owner.CountToGo;



            this.increaseCurve = parameters.increaseCurve;
	    }

		/// <summary>
		/// After 2 s without a drag, pushes progress by ForceProgress(0.5) each frame until it
		/// reaches 1, so a player who stops mid-gesture still has it finished; starting a drag
		/// stops it.
		/// </summary>
		private IEnumerator SafetyCloseTimer()
		{
			yield return new WaitForSeconds(2f);

			while (Progress < 1f)
			{
				ForceProgress(.5f);
				yield return null;
			}

			safetyClose = null;
		}

		protected float Progress
		{
			get => owner.TotalProgress;
			set => owner.TotalProgress = value;
		}

		protected Vector3 HandlePosition
		{
			get => moveThisTransform.position;
			set => moveThisTransform.position = value;
		}

		protected virtual bool IsFingerInPositionToDrag()
		{
			// Compares squared distances, e.g. a cursor 0.3 from the finger with tolerance 0.25
			// gives 0.09 against 0.0625, so no drag.
			return Vector2.SqrMagnitude((Vector2) HandlePosition - fingerPosition) < owner.toleranceDistance2;
		}

		public virtual bool CursorDraged
		{
			get => cursorDragged;
			// Besides storing the flag, it keeps the pointer block on while dragging or hovering.
			// With autoFinishWhenStuck, it starts the safety timer when a drag stops and cancels
			// it when one starts; a stop while a timer already runs keeps that timer.
			protected set
			{
				cursorDragged = value;
				PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, value || pointerOnCursor);
				if (autoFinishWhenStuck)
				{
					if (cursorDragged) 
					{
						if (safetyClose != null)
						{
							StopCoroutine(safetyClose);
							safetyClose = null;
						}
					}
					else if (safetyClose == null) 
						safetyClose = StartCoroutine(SafetyCloseTimer());
				}
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			// Clears transitionState, which Update sets when the gesture completes during a drag;
			// OnDrag ignores moves while it is set.
			transitionState = false;
			CursorDraged = true;
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (transitionState)
				return;
			// Once progress is full, further moves are ignored.
			if (Progress >= 1f)
				return;
			ComputeFingerPosition(eventData);
			// The subclass OnDrag runs only while the finger stays within tolerance of the cursor
			// handle.
			if (IsFingerInPositionToDrag())
			{
				OnDrag();
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			CursorDraged = false;
			transitionState = false;
			PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, pointerOnCursor);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			pointerOnCursor = false;
			PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, CursorDraged);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			PointerManager.Instance.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, true);
			pointerOnCursor = true;
		}

		/// <summary>
		/// Completion rule: progress at or above gameTolerance counts once the left mouse button is
		/// up, and progress 1 counts at once; e.g. with tolerance 0.8, progress 0.85 waits for
		/// release.
		/// </summary>
		public bool IsComplete(float f)
		{
			if (f >= gameTolerance)
			{
				if (!Input.GetMouseButton(0) || f >= 1f)
				{
					return true;
				}
			}
			return false;
		}
	}

	protected abstract void CreateGestureAction(GestureParameters parameters);
    public event Action onGestureComplete;

    #region Unity Callbacks
    
    /// <summary>
    /// Order matters: CreateGestureAction runs BaseInit, which uses countText and cursorImage, and
    /// the squared tolerance must exist before any drag is checked.
    /// </summary>
    public void InitWithParams(GestureParameters gestureParameters, SimpleGame simpleGame)
	{
        _simpleGame = simpleGame;
	    heroAnimation.SetClip(gestureParameters.heroAnimation);
	    _animLength = gestureParameters.animationLength;
	    _animOffset = gestureParameters.animationOffset;
	    if (gestureParameters.animationProgress == GestureParameters.AnimationProgressType.Time)
	    {
	        heroAnimation.ForceSetSpeed(1);
	    }
        animationProgressType = gestureParameters.animationProgress;
        // The cursor label is looked up once among the cursor image's children and then cached.
        cursorText = cursorText != null ? cursorText : cursorImage.GetComponentInChildren<TMPro.TextMeshProUGUI>();
		if (cursorText)
		{
			// Tap gestures say touch or click depending on touch support, gauge swipes say rub,
			// and everything else says drag.
			cursorText.SetText(gestureParameters.IsTouch ?
				(Input.touchSupported ?
					Localization.Localize(touchText) :
					Localization.Localize(clickText)) :
					(gestureParameters.IsGauge && gestureParameters.IsSwipe) ?
						Localization.Localize(rubText)
						: Localization.Localize(dragText));
		}

		toleranceDistance2 = toleranceCursorDistance * toleranceCursorDistance;

		_delayAfter = gestureParameters.delayAfter;

        InitAnts(gestureParameters);
        InitGauge(gestureParameters);
        CreateGestureAction(gestureParameters);

		// Cleared so Update resumes polling for this step.
		completed = false;

		_animAfter = gestureParameters.animationAfterGesture;

        GameEventSystem.Events.simpleGameNewGesture.Invoke(_simpleGame);
	}

	/// <summary>
	/// Marks the step done so Update stops polling, closes the popup, then raises onGestureComplete
	/// after _delayAfter milliseconds when positive (500 becomes a 0.5 s delay run by Hero), and
	/// plays the follow-up hero animation when it has a clip and a positive duration.
	/// </summary>
	private void Complete()
	{
		if (arrowFill) arrowFill.fillAmount = 1;

		GameEventSystem.Events.simpleGameGestureFinished.Invoke(_simpleGame);
		completed = true;
		Close();
		if (onGestureComplete != null)
		{
			if (_delayAfter > 0)
				Hero.Instance.DelayExec(_delayAfter / 1000f, () =>
				{
					onGestureComplete();
				});
			else
				onGestureComplete();
		}

		if (_animAfter.HasClip() && _animAfter.duration > 0)
		{
			Hero.Instance.StartCoroutine(_animAfter.PlayOn(Hero.Instance.Character));
		}
	}
	
    private void InitGauge(GestureParameters parameters)
	{

		if (!simpleGameGauge)
		{
			return;
		}
		simpleGameGauge.InitWithParams(parameters, this);
	}

	/// <summary>
	/// Resets progress before the base opening and subscribes to pause changes under this context;
	/// OnClosed removes the subscription with UnregisterFromAllEvents.
	/// </summary>
	public override void OnOpening()
	{
        totalProgress = 0f;
		base.OnOpening();
		using (GameEventSystem.Context(this))
		{
			GameEventSystem.Events.pauseChanged.AddListener(OnPause);
		}
	}

	public override void SetVisible(bool visible)
	{
		// Keeps the window hidden while paused, whatever the caller asks.
		base.SetVisible(visible && !paused);
	}

	private void OnPause(bool pause)
	{
		paused = pause;
        SetVisible(!pause);
	}

	public override void OnClosed()
	{
		base.OnClosed();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	private float _animLength;
	private float _animOffset;
	private SimpleGame _simpleGame;
	private TimedAnimation _animAfter;

	#endregion

	/// <summary>
	/// Builds the ant array once: children already under the ant's parent, the template among them,
	/// fill the first slots and clones of ant fill the rest; the error log fires when the parent's
	/// child count then differs from antCount.
	/// </summary>
	private void InstantiateAnts()
    {
        var parent = ant.transform.parent;

        if (ants == null)
        {
            ants = new GameObject[antCount];

            int childCount = parent.childCount;
            int i = 0;
            for (; i < childCount; i++)
            {
                ants[i] = parent.GetChild(i).gameObject;
            }

            for (; i < antCount; i++)
            {
                ants[i] = Instantiate(ant.gameObject, parent);

            }

            if (parent.childCount != antCount)
            {
                Debug.LogError("What ? wrong ants count");
            }
        }
    }

    public int CountToGo
    {
        get { return countToGo;}
        // Updates and punch-animates the "x" counter only while it is shown and hides it at 0; at
        // 0 it also forces progress to 1 so the completion check passes.
        set
        {
            countToGo = value;
            if (countText && countText.enabled)
            {
                countText.SetText("x" + value);
                countText.enabled = value > 0;
                countText.transform.DOPunchScale(new Vector3(.5f, .5f, .5f), .5f, 1, .5f);
            }
            if (countToGo == 0)
                TotalProgress = 1;
        }
    }

    public float TotalProgress
    {
        get { return totalProgress; }
        // Clamps to 0..1, so 1.3 is stored as 1. The progress event fires only on a real change,
        // but cursor visibility is reapplied on every set and turns off once progress reaches 1.
        protected set
        {
            value = Mathf.Clamp01(value);

            bool change = Math.Abs(totalProgress - value) > float.Epsilon;
            totalProgress = value;
            if (change)
				GameEventSystem.Events.onGestureProgress.Invoke(this);
			CursorEnabled = totalProgress < 1;
        }
    }

    private bool CursorEnabled
    {
	    set
	    {
		cursorImage.enabled = value;
			if (cursorText)
		    {
				cursorText.enabled = value;
			}
	    }
    }

	/// <summary>
	/// Maps progress 0..1 onto the clip range from _animOffset to _animOffset + _animLength; e.g.
	/// offset 0.2, length 0.5 and progress 0.5 give 0.45. The action's AnimProgress is used when an
	/// action exists.
	/// </summary>
	public virtual float AnimProgess
	{
		get
		{
			return UnityUtils.Map(gestureAction == null ? TotalProgress : gestureAction.AnimProgress,
				0, 1, _animOffset, _animOffset + _animLength);
		}
	}

    private void InitAnts(GestureParameters parameters)
    {
        antProgress = 0;
        if (!ant)
        {
            return;
        }
	    if (antCount <= 0)
		{
			return;
		}
		// Ants are shown only for non-touch gestures; otherwise their parent is deactivated.
		shouldUpdateAnts = !parameters.IsTouch;
		ant.transform.parent.gameObject.SetActive(shouldUpdateAnts);
		if (shouldUpdateAnts)
        {    
			InstantiateAnts();
		}
    }

    private void UpdateAnts()
    {
        if (ants == null)
        {
            return;
        }
        
        int count = ants.Length;
	    // Once progress is full, the ants' parent is hidden and no ant moves.
	    if (TotalProgress >= 1)
	    {
		    var antsParent = ants[0].transform.parent.gameObject;
		    if (antsParent.activeSelf)
		    {
			    antsParent.SetActive(false);
		    }
		    return;
	    }
        antProgress += antSpeed * Time.deltaTime;
        if (antProgress > 1f)
        {
            antProgress = 0f;
        }
        // Ants sit 1/count apart, all shifted by antProgress/count; e.g. 4 ants at antProgress 0.5
        // sit at 0.125, 0.375, 0.625 and 0.875, with the last array entry at the start.
        float pos = antProgress / count;
        
        float localProgress = 0;
        float localSize = 1f / count;
        for (int iant = count - 1; iant >= 0; iant--)
        {
            ants[iant].transform.position = gestureAction.GetAntPos(localProgress + pos);
            localProgress += localSize;
        }

    }

    public bool isComplete => completed;

    /// <summary>
    /// Each frame until completion, asks the action whether progress meets its rule; on success it
    /// records whether a drag was under way, then completes.
    /// </summary>
    private void Update()
	{
		if (completed) 
			return;
		if (gestureAction.IsComplete(TotalProgress))
		{
			gestureAction.transitionState = gestureAction.CursorDraged;
			Complete();
		}
		if (gestureAction && shouldUpdateAnts)
		{
			UpdateAnts();
		}
	}

	/// <summary>
	/// Drops this gesture's pointer block when disabled, if PointerManager still exists.
	/// </summary>
	private void OnDisable()
	{
		var pointerManager = PointerManager.Instance;
		if (pointerManager)
		{
			pointerManager.SetBlockTo((int)PointerManager.eBlockedBy.BaseGesture, false);
		}
	}

	/// <summary>
	/// Forces full progress and completes at once, skipping the action's rule.
	/// </summary>
	public void CheatFinish()
	{
		TotalProgress = 1;
		Complete();
	}
}
