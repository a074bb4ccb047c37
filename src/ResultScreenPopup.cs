/*
 * End-of-level results popup. Initialize clears leftover Customer objects, reads the score and
 * current level, counts stars, picks success or failure music and loads the saved LevelResult
 * shown by the score bar and mouse icon. OnOpening blurs the end-of-shift camera, shows its
 * character animated by starsObtained as Initialize left it, and disables both buttons. OnOpened
 * re-enables them and starts FillScore. The map and restart buttons close the popup, and OnClosed
 * hides the character and then runs any queued extraStuffOnClosed action.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using ELRENOR;
using MiveRix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using SylaZo.Scripts;
using SylaZo.Scripts.UI;
using TMPro;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

public class ResultScreenPopup : PopupBaseWindow
{
	[Header("ResultScreen")]
	[FormerlySerializedAs("_levelText")]
	[SerializeField] private TextMeshProUGUI _locationName;
	[SerializeField] private TextMeshProUGUI _levelName;
	[FormerlySerializedAs("_continueButton")]
	[SerializeField] protected Button _mapButton;
	[SerializeField] protected Button _restartButton;
	[SerializeField] protected AbstractScoreBarTH scoreBar;

	/// <summary>
	/// When none is assigned, searches the main canvas for a ResultScreenPopup and its score bar,
	/// and caches the result.
	/// </summary>
	public AbstractScoreBarTH ScoreBar
	{
		get
		{
			if(scoreBar != null)
				return scoreBar;
			return scoreBar = PopupManager.FindMainCanvas().GetComponentInChildren<ResultScreenPopup>().GetComponentInChildren<AbstractScoreBarTH>();
		}
	}
	[SerializeField] private Transform _endOfShiftCharacterPosition;
	[SerializeField] protected GameObject _mouseReward;
	
	protected ScoreSystem _currentScore;
	protected LevelBalancing currentBalancing;

	/// <summary>
	/// Run by OnClosed after the base close; the continue button adds to it.
	/// </summary>
	protected System.Action extraStuffOnClosed;

	protected ScoreSystem.LevelResult _result;
	protected int bestPreviousStars;

	private bool _mouseFoundBefore;
	protected int playerScore;
	protected int starsObtained;

	protected override void Awake()
	{
		base.Awake();
		_restartButton.onClick.AddListener(OnTryAgainButtonClicked);
		_mapButton.onClick.AddListener(OnContinueButtonPressed);
	}

	void OnDestroy()
	{
		// The handler is added to the camera's GameObject, not this one, so it has to be removed
		// here or it stays behind.
		if (_blurTransitionHandler != null)
		{
			Destroy(_blurTransitionHandler);
		}
	}
	

	BlurTransitionHandler _blurTransitionHandler;
	protected EndOfShiftCamera endOfShiftCamera;
	public override void OnOpening() {
		// Skipped outside play mode. The button components are disabled so no click lands until
		// OnOpened turns them back on.
		if (Application.isPlaying)
		{
			endOfShiftCamera = FindObjectOfType<EndOfShiftCamera>();
			_blurTransitionHandler = endOfShiftCamera.gameObject.AddComponent<BlurTransitionHandler>();
			_blurTransitionHandler.DoBlur(endOfShiftCamera.selfCamera, true);
			endOfShiftCamera.selfCamera.enabled = true;
			endOfShiftCamera.ShowCharacter(true, _endOfShiftCharacterPosition.position.z,
				_endOfShiftCharacterPosition.localScale, Camera.main.WorldToScreenPoint(_endOfShiftCharacterPosition.position));

			endOfShiftCamera.SetCharacterAnimator(starsObtained);
			_restartButton.enabled = false;
			_mapButton.enabled = false;
		}
		base.OnOpening();
	}

	public override void OnOpened() {
		endOfShiftCamera = FindObjectOfType<EndOfShiftCamera>();
		if(!endOfShiftCamera)
		{
			Debug.LogError("Could not find an EndOfShiftCamera");
		}
		scoreBar.endOfShiftCamera = endOfShiftCamera;
		_restartButton.enabled = true;
		_mapButton.enabled = true;
		StartCoroutine(FillScore());
		base.OnOpened();
	}

	public virtual void Initialize()
	{
		LevelScheduler levelScheduler = ELRENOR.Singleton<LevelScheduler>.Instance;

		// Without a running level the fields stay unset.
		if (!levelScheduler)
			return;
		
		// destroy all leftover animated customers on the stage to make sure they don't interfere with the camera animation
		Customer[] activeCustomers = FindObjectsOfType<Customer>();

		foreach (Customer customer in activeCustomers)
		{
			Destroy(customer.gameObject);
		}

		_currentScore = ELRENOR.Singleton<ScoreSystem>.Instance;
		playerScore = _currentScore.GetScore();
		currentBalancing = levelScheduler.CurrentLevel;
		ScoreBar.InitWithBalancing(currentBalancing, true);

		if(currentBalancing.IsPastLevel()) {
			starsObtained = 0;
			bestPreviousStars = 0;
			var previousBestScore = ScoreSystem.HasLevelResult(currentBalancing) ? ScoreSystem.GetLevelResult(currentBalancing).bestScore : 0;
			// Each threshold met overwrites the count with its position, so thresholds 100, 200,
			// 300 and a score of 250 give 2; the previous best counts the same way only when a
			// saved result exists.
			for (int i = 0; i < currentBalancing.starScore.Length; i++) {
				if (playerScore >= currentBalancing.starScore[i]) {
					starsObtained = i + 1;
				}
				if (ScoreSystem.HasLevelResult(currentBalancing) && previousBestScore >= currentBalancing.starScore[i]) {
					bestPreviousStars = i + 1;
				}
			}
			if (starsObtained > 0) {
				ELRENOR.Singleton<MusicManager>.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.dayEndSuccessMusic, true);
				// Zero previous stars, from no saved result or one below the first threshold,
				// marks a first completion.
				if (bestPreviousStars == 0) {
					GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(currentBalancing);
				}
			} else {
				ELRENOR.Singleton<MusicManager>.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.dayEndFailedMusic, true);
			}
		} else {
			ELRENOR.Singleton<MusicManager>.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.dayEndSuccessMusic, true);
		}

		// The score bar gets the saved result before bestScore is raised, so it still sees the old
		// best; the raised value stays in memory until SaveLevelResult stores it.
		_result = ScoreSystem.HasLevelResult(currentBalancing) ? ScoreSystem.GetLevelResult(currentBalancing) : new ScoreSystem.LevelResult();
		if (ScoreBar != null)
		{
			ScoreBar.SetPreviousResults(_result);
		}
		_result.bestScore = Math.Max(playerScore, _result.bestScore);


		_locationName.text = Localization.Localize(currentBalancing.location.displayName);
		_levelName.text = Localization.Localize(currentBalancing.displayName);

		// Opaque when found on an earlier play, transparent otherwise; _mouseFoundBefore keeps
		// DoMouseReward from animating an old find.
		if (_result.mouseFound)
		{
			_mouseReward.GetComponent<Image>().color = Color.white;
			_mouseFoundBefore = true;
		}
		else
		{
			_mouseReward.GetComponent<Image>().color = Color.white.WithA(0);
		}
		
		GameEventSystem.Events.onResultScreen.Invoke(currentBalancing);
	}


	public virtual void OnContinueButtonPressed()
	{
		ELRENOR.SFXSingletonPlayer.Instance.StopAll();
		ELRENOR.Singleton<ELRENOR.MusicManager>.Instance.Stop(true);
		// Stars reached in this run choose the event: any star raises the continue event, none
		// raises the outro event, both after the close.
		if (ELRENOR.Singleton<ScoreSystem>.Instance.GetStarsReached() > 0)
		{
			extraStuffOnClosed += () =>{GameEventSystem.Events.endOfShiftContinuePressed.Invoke();};
		}
		else
		{
			extraStuffOnClosed += () => {GameEventSystem.Events.outroFinished.Invoke();};
		}
		Close();
	}
		
	public virtual void OnTryAgainButtonClicked()
	{
		Close(LevelScheduler.RestartLevel);
	}

	public override void OnClosed() {
		base.OnClosed();
		endOfShiftCamera.ShowCharacter(false,0,Vector3.one, default(Vector3));
		if (extraStuffOnClosed != null) { extraStuffOnClosed.Invoke(); }
	}
	
	protected virtual void SaveLevelResult()
	{
		// Mouse found and objective completed only ever turn on; playedCount grows by one per
		// call.
		_result.mouseFound = _result.mouseFound || _currentScore.HasFoundMouse;
		_result.objectiveCompleted |= _currentScore.HasCompletedObjective;
		++_result.playedCount;

		ScoreSystem.SaveLevelResult(currentBalancing, _result);
	}

	protected virtual IEnumerator FillScore() {
		
		yield return scoreBar.FillWithAnimation(playerScore, true);

	}

	protected void DoMouseReward()
	{
		var animator = _mouseReward.GetComponent<Animator>();


		// Animates and plays the sound only for a mouse found this run and not saved before.
		if (ELRENOR.Singleton<ScoreSystem>.Instance.HasFoundMouse && !_mouseFoundBefore)
		{
			if (animator)
			{
				animator.enabled = ELRENOR.Singleton<ScoreSystem>.Instance.HasFoundMouse;
			}
			ELRENOR.SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.mousePopsSFX, ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
			
		}
	}
}
