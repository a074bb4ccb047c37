/*
 * World map popup for a present-era level that adds the score bar and an artifact piece collection
 * to the base popup setup, and asks for confirmation before replaying a level whose
 * everything-found story was already played. A missing level result counts as a score of zero and
 * zero pieces found.
 */
using UI.ResultScreen;
using UnityEngine;
using UnityEngine.Serialization;

namespace SylaZo.Scripts.UI.WorldMap {
    using ELRENOR;
    using MiveRix;

    public class WorldMapPresentLevelPopup : WorldMapBaseLevelPopup {
        [FormerlySerializedAs("_artifactPiecesCollectionParrent")]
        [SerializeField]
        private Transform _artifactPiecesCollectionParent;

        public override void InitWithBalancing(LevelBalancing balancing, ScoreSystem.LevelResult result) {
            base.InitWithBalancing(balancing, result);
            _scoreBar.SetForScore(result != null ? result.nextArtifactCumulativeFindScore : 0);

            var uiPrefab = balancing.Artifact.UIArtifactPieceCollectionPrefab;
            // The piece collection is optional per artifact; the instance is parented under the
            // anchor transform and placed at its position and rotation.
            if (uiPrefab != null) {
                var uiCollection = Instantiate(
                    uiPrefab,
                    _artifactPiecesCollectionParent.position,
                    _artifactPiecesCollectionParent.rotation,
                    _artifactPiecesCollectionParent
                );

                uiCollection.Setup(balancing.Artifact, result != null ? result.artifactPiecesFound : 0);
            }
        }

        protected override void OnContinueButtonPressed() {
            // Does nothing when no balancing has been set.
            if (_balancing != null) {
                var levelResult = ScoreSystem.GetLevelResult(_balancing);
                // A null result or a null flag counts as not everything found, so the level starts
                // without asking.
                var prevWasEverythingFound = levelResult?.everythingFoundTellStoryPlayed ?? false;
                if (prevWasEverythingFound) {
                    var dialog = PopupManager.PopWindow<TMPPopupDialog>(PopupManager.popupList.dialogPopup);
                    dialog.Init(
                        answerIndex => {
                            // Answer 0 is the first button, yes: the dialog is force closed and
                            // the level starts after any required ad; any other answer closes both
                            // the dialog and this popup.
                            if (answerIndex == 0) {
                                dialog.ForceClose();
                                BeforeLevelAdManager.Instance.ExecuteAfterAdIfRequired(_balancing, StartLevel, 0);
                            } else {
                                dialog.Close();
                                this.Close();
                            }
                        },
                        "GUI_EverythingFoundReplay_Title",
                        "GUI_EverythingFoundReplay_Content",
                        new[] { "GUI_Global_Yes", "GUI_Global_No" }
                    );
                } else {
                    BeforeLevelAdManager.Instance.ExecuteAfterAdIfRequired(_balancing, StartLevel, 0);
                }
            }
        }
    }
}
