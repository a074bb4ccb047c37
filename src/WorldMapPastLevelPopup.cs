/*
 * Extends the base popup for levels already played. Gameplay levels, but not cutscenes, also show
 * the objective text and icon, a stamp if the objective was completed, and the best saved score.
 */
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup shown for levels that were once won, so the user has an opportunity to replay.
/// </summary>
public class WorldMapPastLevelPopup : WorldMapBaseLevelPopup {
	
	[SerializeField, Required] private TextMeshProUGUI _descriptionText;
	[SerializeField, Required] private Image _bonusStamp;
	[SerializeField, Required] private Image _objectiveIcon;

	public override void InitWithBalancing(LevelBalancing balancing, ScoreSystem.LevelResult result) {
		base.InitWithBalancing(balancing, result);
		if(!balancing.IsCutscene)
			SetupForGameplayLevel();
	}

	private void SetupForGameplayLevel() {
		_descriptionText.text = ELRENOR.Localization.Localize(_balancing.objectiveDescription);
		_objectiveIcon.sprite = _balancing.objectiveSprite;
		
		var result = ScoreSystem.GetLevelResult(_balancing);
		
		// The property pattern is false for a null result, so a level without a saved result hides
		// the stamp and shows a score of 0.
		_bonusStamp.gameObject.SetActive(result is { objectiveCompleted: true });
		
		if(_bonusStamp.isActiveAndEnabled) {
			_bonusStamp.color = Color.white;
		}

		_scoreBar.SetForScore(result?.bestScore ?? 0);
	}

}
