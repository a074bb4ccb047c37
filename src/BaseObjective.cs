/*
 * Base for a clickable level objective that shows a progress gauge, reports progress and
 * completion through game events, and plays progress, success and failure sounds. Subclasses call
 * Initialize when a shift starts, which pops a gauge and, if configured, hooks the level-end
 * event. They then report progress as a value in 0..1 through SetProgress, which updates the
 * gauge, plays a sound, raises objectiveProgress and fires the matching ProgressEvents. End
 * settles the outcome, unhooks the level-end listener and closes the gauge, and IsFinished makes a
 * second End a logged no-op.
 */
using System.Collections;
using ELRENOR;
using ELRENOR.Core;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseObjective : GameButton
{
	[Header("Base Objective")]
	[Space(5)]
	[SerializeField] public int scoreForObjective = 50;
	[SerializeField] public int scoreForProgress;
	[SerializeField] public int heartForProgress;
	[SerializeField] public bool useCustomMessagePosition;
	[SerializeField] public bool reverseGauge;
	public enum AtLevelEnd { DoNothing, Succeed, Fail }
	/// <summary>
	/// Chooses what ExecuteAtLevelEnd does when the level finishes before the objective has ended;
	/// DoNothing registers no listener at all.
	/// </summary>
	[SerializeField, ContextMenuItem("fix obsolete boolean", "FixObsoleteFailAtLevelEnd")] AtLevelEnd atLevelEnd;
	
	public readonly string successMessage = "GUI_Bonus_ObjectiveCompleted";
	[Space(6)]
	[SerializeField, LocalizedText] public string progressMessage = "";
	[SerializeField] public int showEndMessageDelay = 850;
	[SerializeField] public bool showProgress = true;
	[SerializeField] protected bool playSoundOnProgress = true;

	[SerializeField] public TimedAnimation workAnimation;

	[AnchorRef("UsingCustomMessagePosition", iconName = "score")] 
	public AnchorReference customMessagePosition;

	protected ObjectiveGauge gauge;
	public abstract int MaxCount { get; }

	public ObjectiveGauge Gauge { get { return gauge; } }


	[Space(6)] public ProgressType progressType;
	public ProgressEvent[] progressEvents;

	/// <summary>
	/// Progress passed to the previous RatioProgressEvents call, reset to 0 by Initialize so
	/// crossings are measured from the start of the shift.
	/// </summary>
	protected float previousProgress;
	
	public bool UsingCustomMessagePosition()
	{
		return useCustomMessagePosition;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEventSystem.UnregisterFromAllEvents(this);
	}

	protected override UnityEngine.Audio.AudioMixerGroup audioMixerGroup => ScriptableObjectSingleton<GameParameters>.Instance.productsAMG;
	public override SFX onClickedSFX => ScriptableObjectSingleton<GameParameters>.Instance.productsClickSFX;

	[System.Serializable]
	public class ProgressEvent
	{
		[Tooltip("When the objective reaches this percentage, all functions associated will be called."), Range(0, 1f)]
		public float percentage;
		[Tooltip("Functions to call when the percentage is reached.")]
		public UnityEvent OnReachedPercentage;

		[Tooltip("Optional")]
		public string name = "Progress Event";
	}

	public enum ProgressType
	{
		Ratio, Sequential
	}

	public virtual IEnumerator Work(CharacterBehaviour characterBehaviour)
	{
		yield break;
	}

	public virtual Vector3 MessagePosition
	{
		get
		{
			if (useCustomMessagePosition == false)
				return transformCached.position;

			return customMessagePosition.WorldPosition;
		}
	}

	public bool IsSuccessfull { get; private set; }
	public bool IsFinished { get; private set; }

	protected virtual void Initialize()
	{
        // When the level scheduler is stopped, setup is skipped entirely: no gauge, no level-end
        // listener, and IsFinished and previousProgress keep their old values.
        if (LevelScheduler.Instance.Stopped == true)
        {          
            return;
        }

		IsFinished = false;

		// A gauge is created only when both the past and present gauge prefabs are set; otherwise
		// gauge stays null and each gauge use in this class is guarded.
		if (ScriptableObjectSingleton<GameParameters>.Instance.PastObjectiveGauge &&
		    ScriptableObjectSingleton<GameParameters>.Instance.PresentObjectiveGauge)
		{
			if (LevelScheduler.Instance.CurrentLevel.IsPastLevel())
			{
				gauge = PopupManager.PopWindow(ScriptableObjectSingleton<GameParameters>.Instance.PastObjectiveGauge);
				gauge.Init(this);

				// A reversed gauge starts full and SetGaugeProgess then drains it, mapping
				// progress p to 1 - p.
				if (reverseGauge)
					gauge.SetProgress(1f);
			}
			else
			{
				gauge = PopupManager.PopWindow(ScriptableObjectSingleton<GameParameters>.Instance.PresentObjectiveGauge);
				// For a present level, Init runs through DelayExec with a zero delay instead of
				// immediately as in the past branch.
				gauge.DelayExec(0f, () =>
				{
					gauge.Init(this);
				});

				if (reverseGauge)
					gauge.SetProgress(1f);
			}
		}

		if (atLevelEnd != AtLevelEnd.DoNothing)
			GameEventSystem.Events.levelFinished.AddListener(ExecuteAtLevelEnd, this);

		previousProgress = 0f;
	}

	private void ExecuteAtLevelEnd()
	{
		End(atLevelEnd == AtLevelEnd.Succeed);
	}

	/// <summary>
	/// The gauge is updated before objectiveProgress is raised, so listeners of that event see the
	/// gauge already moved.
	/// </summary>
	public virtual void SetProgress(float progress)
	{
		SetGaugeProgess(progress);

		PlaySFXProgress(progress);

		GameEventSystem.Events.objectiveProgress.Invoke(this);

		InvokeProgressEvents(progress);
	}

	/// <summary>
	/// Uses the Unity object bool check, so objectives without a gauge skip the display.
	/// </summary>
	protected virtual void SetGaugeProgess(float progress)
	{
		if(gauge)
			gauge.SetProgress(reverseGauge ? 1f - progress : progress);
	}

	protected virtual void PlaySFXProgress(float progress)
	{
		// Plays the sound for progress above zero and animates the gauge only when one exists.
		if (playSoundOnProgress && progress > 0f)
		{
			var gameParams = ScriptableObjectSingleton<GameParameters>.Instance;
			SFXSingletonPlayer.StaticPlay(gameParams.objectiveProgressSFX, gameParams.objectiveAMG);
			if (gauge)
				gauge.PlayProgressAnimation();
		}
	}

	/// <summary>
	/// A null progressEvents means nothing fires; an unknown ProgressType value throws.
	/// </summary>
	protected virtual void InvokeProgressEvents(float progress)
	{
		if (progressEvents == null)
			return;

		switch (progressType)
		{
			case ProgressType.Ratio:
				RatioProgressEvents(progress);
				break;
			case ProgressType.Sequential:
				SequencialProgressEvents();
				break;
			default:
				throw new System.ArgumentOutOfRangeException();
		}
	}

	private int curSequencialEvent = 0;
	
	/// <summary>
	/// Ignores the progress value: each call fires the next event in array order and wraps, so with
	/// three events the fourth call fires the first again. The array must not be empty, since the
	/// modulo would divide by zero.
	/// </summary>
	private void SequencialProgressEvents()
	{
		curSequencialEvent %= progressEvents.Length;
		progressEvents[curSequencialEvent].OnReachedPercentage.Invoke();
		curSequencialEvent++;
	}
	
	/// <summary>
	/// Fires an event when progress crosses its percentage between the previous call and this one,
	/// detected by the two differences having opposite signs.
	/// </summary>
	private void RatioProgressEvents(float progress)
	{
		int eventsCount = progressEvents.Length;

		while (--eventsCount >= 0)
		{
			var eventPercent = progressEvents[eventsCount].percentage;
			float previousRemaining = eventPercent - previousProgress;
			float remaining = eventPercent - progress;
			// Example: event at 0.5, previous 0.4, new 0.6 gives 0.1 * -0.1 < 0 and fires. Landing
			// exactly on 0.5 makes the product zero, so the second branch fires it only if
			// previous progress is not 0. Moving on from 0.5 later also gives a zero product, so
			// it does not fire twice.
			if (previousRemaining * remaining < 0)
			{
				progressEvents[eventsCount].OnReachedPercentage.Invoke();
			}
			else if(remaining == 0 && previousProgress != 0)
			{
				progressEvents[eventsCount].OnReachedPercentage.Invoke();
			}
		}

		previousProgress = progress;
	}

	/// <summary>
	/// With loadedProgress only IsFinished is set: no sound, no objectiveEnded event, no gauge
	/// update, IsSuccessfull keeps its value and the level-end listener stays registered.
	/// </summary>
	public virtual void End(bool success, bool loadedProgress = false)
	{
		if (loadedProgress)
		{
			IsFinished = true;
			return;
		}
		
		// A second real End is logged and ignored, so the outcome sound and objectiveEnded are not
		// repeated until Initialize clears IsFinished.
		if (IsFinished)
		{
			Debug.LogError("Objective " + this.name + " is already finished. Don't call End multiple times!");
			return;
		}

		// Removing the listener keeps ExecuteAtLevelEnd from calling End again after the objective
		// has already ended.
		if (atLevelEnd != AtLevelEnd.DoNothing)
			GameEventSystem.Events.levelFinished.RemoveListener(ExecuteAtLevelEnd);

		IsSuccessfull = success;
		IsFinished = true;

		if (success)
		{
			Debug.Log("Objective " + this.name + " success".InColor(Color.green));
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.objectiveCompletedSFX, ScriptableObjectSingleton<GameParameters>.Instance.objectiveAMG);
		}
		else
		{
			Debug.Log("Objective " + this.name + " failure".InColor(Color.red));
			SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.objectiveFailedSFX, ScriptableObjectSingleton<GameParameters>.Instance.objectiveAMG);
		}
		
		GameEventSystem.Events.objectiveEnded.Invoke(this);
		
		if (gauge)
		{
			gauge.End(success);
		}
	}

	
}
