/*
 * Shows the end-of-shift result with the stars earned, the level objective and its stamp reward.
 * Initialize counts stars, plays success or failure music and raises first-completion and
 * three-star events against the stored best. It then fills the objective text and icon and saves
 * the raised best. FillScore reveals the objective reward and, on a first completion with ranks
 * enabled, adds a rank stamp before the mouse reward.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ELRENOR;
using UnityEngine.Serialization;
using SylaZo.Scripts.UI.PastRankUI;

namespace UI.ResultScreen {
	/// <summary>
	/// Manages display of the number of stars obtained and the level objective result.
	/// </summary>
	public class EndOfShiftPastPopup : ResultScreenPopup {
		[SerializeField] private GameObject _challengeReward;
		[SerializeField] private ConcubineRankUI _concubineRankUI;
		
		[SerializeField] TextMeshProUGUI _objectiveDescription;
		[SerializeField] Image _objectiveIcon;

		private int _starsObtained;
		private bool _hasCompletedObjectiveBefore;

		public override void Initialize() {
			base.Initialize();
			
			_starsObtained = 0;
			// Stars equal the highest threshold index reached: with starScore {100, 200, 300} and
			// a score of 250, indices 0 and 1 pass and the result is 2.
			for (int i = 0; i < currentBalancing.starScore.Length; i++) {
				if (playerScore >= currentBalancing.starScore[i]) {
					_starsObtained = i + 1;
				}
			}
			
			// This is read before SaveLevelResult raises it, so the events below compare against
			// the previous best.
			bestPreviousStars = _result.starsReached;

			if (_starsObtained > 0) {
				MusicManager.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.dayEndSuccessMusic, true);
				if (bestPreviousStars == 0) {
					GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(currentBalancing);
				}
				if (_starsObtained == 3 && bestPreviousStars < 3) {
					GameEventSystem.Events.threeStarsReached.Invoke();
				}
			} else {
				MusicManager.Instance.Play(ScriptableObjectSingleton<GameParameters>.Instance.dayEndFailedMusic, true);
			}


			// Kept for FillScore, which adds a stamp only when the earlier result did not have the
			// objective completed.
			_hasCompletedObjectiveBefore = _result.objectiveCompleted;
			_objectiveDescription.text = Localization.Localize(currentBalancing.objectiveDescription);
			_objectiveIcon.sprite = currentBalancing.objectiveSprite;

			SaveLevelResult();
		}

		protected override IEnumerator FillScore() {
			yield return base.FillScore();

			var animator = _challengeReward.GetComponent<Animator>();
			if (ScoreSystem.Instance.HasCompletedObjective) {

				if (animator) {
					animator.enabled = ScoreSystem.Instance.HasCompletedObjective;
				}
				else {
					_challengeReward.GetComponent<Image>().color = Color.white;
				}
				
				if (!_hasCompletedObjectiveBefore && PastRankConfig.RanksEnabled)
				{
					StartCoroutine(_concubineRankUI.IncreaseStampsByOne()); 
					// The star position comes from the ScoreBarStar two levels above the reward
					// object, in canvas coordinates.
					GameEventSystem.Events.newStarEarned.Invoke(_challengeReward.transform.parent.parent.GetComponent<ScoreBarStar>().GetStarCenterInCoordinateSystem(CoordinateSystem.AsChildOfCanvas));
				}
				
				SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.resultObjectiveReached,
					ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
			}

			yield return new WaitForSeconds(0.7f);

			DoMouseReward();
		}

		protected override void SaveLevelResult() {
			// Math.Max keeps the best count, so a saved 3 followed by 1 star now stays 3.
			_result.starsReached = Math.Max(_starsObtained, _result.starsReached);
			base.SaveLevelResult();
		}
	}
}
