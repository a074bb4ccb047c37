/*
 * Runs an attention meter that drains from full to empty over emptyTime milliseconds of level
 * time, after a delay of looseAgainDelay. A click stops the drain and asks for a worker; the
 * worker's Work plays its animation and restarts the drain, which refills attention to full. An
 * empty meter ends the objective as a failure, and a level that ends with attention left ends it
 * as a success. Each Attention change is passed to the receiver, the objective progress and the
 * work gauge.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using Sirenix.OdinInspector;
using UnityEngine;

public class RequestAttentionObjective : BaseObjective, ISimpleGamePointProvider
{
	[Header("RequestAttentionObjective")]
	[SerializeField][AnchorRef(iconName = "gauge")]
	public AnchorReference gaugePoint;

	[SerializeField]
	private int emptyTime = 10000;
	[SerializeField]
	private int looseAgainDelay = 1000;

	[SerializeField]
	[SuffixLabel("optional")]
	private StartGame _simpleGame;

	[AnchorRef("CanHostSimpleGames", iconName = "simpleGame")]
	public AnchorReference simpleGamePoint;
	public bool startSimpleGameAfterWork;
	
	[NotNull("Missing object reference for property.")]
	[SerializeField]
	protected CinematicCharacter receiver;
	[SerializeField]
	private Vector3 _lookAtTarget = new Vector3(0, 0, -100);
	
	private WorkGauge workGauge;
	private Coroutine looseCoroutine;
	/// <summary>
	/// No count-based progress; completion is driven by the attention meter.
	/// </summary>
	public override int MaxCount => 0;

	private float _attention;

	private WaitForEndOfFrame wait;


	protected override void OnEnable()
	{
		base.OnEnable();

		GameEventSystem.Events.startOfShift.AddListener(OnStartOfShift, this);
		GameEventSystem.Events.levelFinished.AddListener(EndOfLevel, this);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		GameEventSystem.UnregisterFromAllEvents(this);

	}

	void EndOfLevel()
	{
		StopLoosing();
		if(Attention > 0f)
			End(true);
	}

	public override void End(bool success, bool loadedProgress = false)
	{
		// loadedProgress is always passed on as false, and the work gauge is hidden on any end.
		base.End(success, false);
		workGauge.Hide(false);
	}

	private float Attention 
	{ 
		get => _attention;
		set
		{
			// Stops repeat values from re-sending the same update to the receiver and the gauges.
			if(_attention == value)
				return;

			_attention = value;

			// Change reaction
			if (_attention < 0)
				_attention = 0;
			receiver.SetAttention(_attention);
			SetProgress(_attention);
		}
	}

	public StartGame SimpleGame => _simpleGame;

	public override void SetProgress(float progress)
	{
		SetGaugeProgess(progress);
		PlaySFXProgress(progress);
		InvokeProgressEvents(progress);
		if (workGauge)
			workGauge.SetProgress(_attention);
	}

	protected void OnStartOfShift(LevelComposition levelCompo)
	{
		Initialize();
	}

	protected override void Initialize()
	{
		base.Initialize();
		
		// One WaitForEndOfFrame is cached and reused by each step of the drain loop.
		wait = new WaitForEndOfFrame();

		// Gauge
		workGauge = WorkGauge.Create(gaugePoint.WorldPosition);
		// The gauge's parent is moved under this objective and keeps its world position.
		workGauge.transform.parent.SetParent(transform, true);
		workGauge.Hide(true);

		// Set initial values to 100%
		previousProgress = 1f;
		Attention = 1f;
		receiver.SetLookAt(_lookAtTarget, true);

		StartLoosing();
	}

	private void StartLoosing()
	{
		// Only one drain coroutine may run; a leftover one is logged and stopped before a new one
		// starts.
		if (looseCoroutine != null)
		{
			Debug.LogError("Error coroutine not stopped!");
			StopLoosing();
		}

		looseCoroutine = StartCoroutine(LooseAttention());
	}
	
	public override void OnPointerEnter()
	{
		if (IsFinished)
			return;

		receiver.OnPointerEnter();
		base.OnPointerEnter();
	}

	public override void OnPointerExit()
	{
		if (IsFinished)
			return;

		receiver.OnPointerExit();
		base.OnPointerExit();
	}

	public override void OnClicked()
	{
		// Only reacts while the drain is running, so a second click before the worker arrives does
		// nothing.
		if (!IsFinished && looseCoroutine != null)
		{
			base.OnClicked();
			StopLoosing();

			GameEventSystem.Events.objectiveClicked.Invoke(this);

			receiver.HighlightBlink();
		}
	}

	public override BaseParam[] CreateStateParams()
	{
		return new BaseParam[]
		{
			new WorkOnObjectiveStateParam(this)
		};
	}
	
	public override IEnumerator Work(CharacterBehaviour worker)
	{
		// A finished objective skips the work and only clears the worker's work flag.
		if (!IsFinished)
		{
			workGauge.Hide(false);

			worker.Character.work = true;
			receiver.StopHighlightBlink();

			yield return new WaitForDurationInLevel(workAnimation.duration);

			StartLoosing();
		}

		worker.Character.work = false;
	}

	private void StopLoosing()
	{
		if (looseCoroutine != null)
			StopCoroutine(looseCoroutine);
		looseCoroutine = null;
	}

	private IEnumerator LooseAttention()
	{
		// Each drain starts from full attention, which is how finished work refills the meter.
		previousProgress = 1f;
		Attention = 1f;

		yield return new WaitForDurationInLevel(looseAgainDelay);

		workGauge.Show();
		var startTime = LevelScheduler.levelTime;
		// Example: emptyTime 10000 with 2500 elapsed gives 1 - 0.25 = 0.75; the loop stops at or
		// below 0.01 and then snaps to 0.
		while (Attention > 0.01f)
		{
			yield return wait;

			var currentTime = LevelScheduler.levelTime;

			Attention = 1 - ((currentTime - startTime) / (float)emptyTime);
		}

		Attention = 0;
		// The handle is cleared before End(false) so StopLoosing and OnClicked see no running
		// drain.
		looseCoroutine = null;
		End(false);
	}

	public AnchorReference GetSimpleGamePoint()
	{
		return simpleGamePoint;
	}
}
