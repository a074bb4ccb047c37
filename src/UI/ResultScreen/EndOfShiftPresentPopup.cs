/*
 * Runs the end-of-day result popup and its artifact-piece display. Initialize reads the day's
 * counts from ScoreSystem, chooses the stars and music, hides map, mouse or optional UI depending
 * on the level, spawns the artifact collection prefab and saves the result last, so every check
 * against _result sees the old values before SaveLevelResult overwrites them. A rewarded ad for
 * double coins reports back through OnAdResult, which only raises a flag that Update then
 * consumes. UIArtifactPieceCollection shows the pieces up to the found count in Setup, then
 * reveals and animates single pieces by index.
 */
using System.Collections;
using System.Linq;
using ghsdk;
using obrario;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.ResultScreen {
    public class EndOfShiftPresentPopup : ResultScreenPopup {
        [SerializeField]
        private TextMeshProUGUI _dayText;

        [SerializeField, Required]
        private Transform _artifactPiecesCollectionParrent;

        [SerializeField]
        private GameObject _optionalHolder;

        [SerializeField]
        private Button _doubleCoinsButton;

        [SerializeField]
        private GameObject[] _mouseRelatedObjects;

        [SerializeField]
        private LevelBalancing[] _hideMouseStuffIn;

        /// <summary>
        /// Copied from ScoreSystem in Initialize and written into _result by SaveLevelResult.
        /// </summary>
        int _artifactPiecesFound;
        int _optionalsFound;
        UIArtifactPieceCollection _UIArtifactPieceCollection;
        /// <summary>
        /// Set by OnAdResult after a successful ad and consumed once by Update.
        /// </summary>
        bool _doubleCoinSuccess;

        public override void Initialize() {
            base.Initialize();

            // Shows the day count as read before SaveLevelResult increments it.
            _dayText.text = "D " + _result.dayCount;
            _artifactPiecesFound = ScoreSystem.Instance.ArtifactPiecesFound;
            _optionalsFound = ScoreSystem.Instance.OptionalsFound;

            _doubleCoinsButton.onClick.AddListener(OnDoubleCoinClicked);
            _doubleCoinsButton.gameObject.SetActive(false);

            // Finding any artifact piece or optional this day gives one star and the success
            // music; finding nothing gives zero stars and the failure music.
            if ( _artifactPiecesFound > 0 || _optionalsFound > 0 ) {
                starsObtained = 1;

                MusicManager.Instance.Play(GameParameters.Instance.dayEndSuccessMusic, true);
                // Check to see if this is the level's first clear.
                if ( _result.artifactPiecesFoundPreviously == 0 ) {
                    GameEventSystem.Events.levelCompletedForTheFirstTime.Invoke(currentBalancing);
                }
            } else {
                starsObtained = 0;
                MusicManager.Instance.Play(GameParameters.Instance.dayEndFailedMusic, true);
            }

            // Three stars come only when this day first reaches the required piece count: with 5
            // required, 3 found before and 5 now, the result is 3 stars; if 5 were already found
            // before, it stays at 1.
            int req = currentBalancing.digFindConfig.ArtifactPiecesToFind;
            if ( _artifactPiecesFound == req && _result.artifactPiecesFoundPreviously < req ) {
                starsObtained = 3;

                // Finishing the artifact hides the map button and turns restart into continue.
                _mapButton.gameObject.SetActive(false);
                RebindRestartButton();
            }

            // The tutorial level hides the optional-object and mouse reward UI.
            if ( LevelScheduler.Instance.CurrentLevel ==
                 GameParameters.Instance.TutorialLevel ) {
                _optionalHolder.SetActive(false);
                _mouseReward.SetActive(false);
            }

            // The score to fill toward is the cumulative find score for the next artifact.
            playerScore = ScoreSystem.Instance.NextArtifactCumulativeFindScore;

            UIArtifactPieceCollection prefab =
                currentBalancing.Artifact.UIArtifactPieceCollectionPrefab;
            // If this artifact has no prefab, no collection display is created and
            // _UIArtifactPieceCollection stays null.
            if ( prefab != null ) {
                _UIArtifactPieceCollection = Instantiate(prefab,
                    _artifactPiecesCollectionParrent.position,
                    _artifactPiecesCollectionParrent.rotation,
                    _artifactPiecesCollectionParrent);

                // At this point _result still holds the piece count saved earlier, because
                // SaveLevelResult runs only at the end of Initialize.
                _UIArtifactPieceCollection.Setup(
                    currentBalancing.Artifact, _result?.artifactPiecesFound ?? 0);
            }

            if ( _hideMouseStuffIn.Contains(currentBalancing) ) {
                _mouseRelatedObjects.SetActiveAll(false);
            }

            // This must stay last, because the optional-object comparison in SaveLevelResult and
            // the checks above all need the old _result values.
            SaveLevelResult();
        }

        /// <summary>
        /// Starts a rewarded video for doubling coins; the switch handles the immediate return
        /// code, and the ad's outcome arrives later in OnAdResult.
        /// </summary>
        void OnDoubleCoinClicked() {
            switch ( AdManager.showRewardedVideo(AppsflyerManager.BaseAdEventDictionary(),
                        OnAdResult) ) {
                case AdResult.kOK: {
                    // Hiding the button once the ad starts stops a second request for the same
                    // reward.
                    _doubleCoinsButton.gameObject.SetActive(false);
                    GameEventSystem.Events.OnAdStarted.Invoke();
                    break;
                }
                case AdResult.kAlreadyShowing: {
                    // kAlreadyShowing is shown to the player with the network-error texts; the
                    // dialog's single button only closes it.
                    TMPPopupDialog popupDialog = PopupManager.PopWindow<TMPPopupDialog>
                        (PopupManager.popupList.dialogPopup);
                    popupDialog.Init(index => {
                        popupDialog.Close();
                    }, "GUI_DoubleCoinAddNetWorkError_Title",
                        "GUI_DoubleCoinAddNetWorkError_Message", new[] {
                            "GUI_Global_Ok",
                        });
                    GameEventSystem.Events.OnAdUnavailable.Invoke();
                    break;
                }
                // Any other return code shows the generic unavailable dialog, and both failure
                // paths raise OnAdUnavailable.
                default: {
                    TMPPopupDialog popupDialog = PopupManager.PopWindow<TMPPopupDialog>
                        (PopupManager.popupList.dialogPopup);
                    popupDialog.Init(index => {
                        popupDialog.Close();
                    }, "GUI_DoubleCoinAddUnavailable_Title",
                        "GUI_DoubleCoinAddUnavailable_Message", new[] {
                            "GUI_Global_Ok",
                        });

                    GameEventSystem.Events.OnAdUnavailable.Invoke();
                    break;
                }
            }
        }

        /// <summary>
        /// Only records the outcome; the coin doubling itself is left to Update.
        /// </summary>
        void OnAdResult(AdPresentationState state) {
            if ( AdPresentationState.kSuccess == state ) {
                _doubleCoinSuccess = true;
                GameEventSystem.Events.OnAdWatched.Invoke();
            } else {
                GameEventSystem.Events.OnAdSkipped.Invoke();
            }
        }

        void Update() {
            // Clearing the flag before awarding means each successful ad doubles the coins once.
            if ( _doubleCoinSuccess ) {
                _doubleCoinSuccess = false;
                ScoreSystem.Instance.DoubleCoins();
                GameEventSystem.Events.doubleCoinsAwarded.Invoke();
            }
        }

        /// <summary>
        /// The mouse reward starts only after the base score fill has finished.
        /// </summary>
        protected override IEnumerator FillScore() {
            yield return base.FillScore();

            DoMouseReward();
        }

        protected override void SaveLevelResult() {
            // Only an optional count above the saved one counts as a new find, which relies on
            // _result not yet being overwritten below.
            if ( ScoreSystem.Instance.OptionalsFound >
                 _result.optionalObjectsFound ) {
                PlayerData.SaveInt("NewOptionalFound", 1);

                string displayName =
                    LevelScheduler.Instance.CurrentLevel.displayName;
                // The per-level AllOptionalsFoundIn_ key makes findAllOptionals fire at most once
                // per level display name, and only when the found count equals the required
                // optionals.
                if ( PlayerData.LoadInt("AllOptionalsFoundIn_" +
                                        displayName, 0) <= 0 &&
                     ScoreSystem.Instance.OptionalsFound ==
                     currentBalancing.digFindConfig.OptionalsToFind ) {
                    PlayerData.SaveInt("AllOptionalsFoundIn_" +
                                       displayName, 1);
                    GameEventSystem.Events.findAllOptionals.Invoke();
                }
            }

            // The day counter advances on every save, and the fields after it record ScoreSystem's
            // progress before the base class saves it.
            _result.dayCount++;
            _result.artifactPiecesFound = _artifactPiecesFound;
            _result.optionalObjectsFound = _optionalsFound;
            _result.nextFindScore = ScoreSystem.Instance.NextFindScore;
            _result.nextFindIndex = ScoreSystem.Instance.NextFindIndex;
            _result.nextArtifactCumulativeFindScore =
                ScoreSystem.Instance.NextArtifactCumulativeFindScore;
            _result.everythingFoundTellStoryPlayed =
                ScoreSystem.Instance.EverythingFoundTellStoryPlayed;

            base.SaveLevelResult();
        }

        void RebindRestartButton() {
            // Removing every existing listener makes restart drop its previous action and act only
            // as continue.
            _restartButton.onClick.RemoveAllListeners();
            _restartButton.onClick.AddListener(OnContinueButtonPressed);
        }

        public override void OnContinueButtonPressed() {
            SFXSingletonPlayer.Instance.StopAll();

            MusicManager.Instance.Stop(true);

            // The continue event is attached before Close() so it runs with the other close-time
            // actions.
            extraStuffOnClosed += () => {
                GameEventSystem.Events.endOfShiftContinuePressed.Invoke();
            };

            Close();
        }

    }

    /// <summary>
    /// Shows an artifact's pieces as child meshes; MeshFilter children and
    /// ArtifactPieceCollectionTag children are paired by index, so each piece needs a tag at the
    /// same position.
    /// </summary>
    public class UIArtifactPieceCollection : MiveRix.Singleton<UIArtifactPieceCollection> {
        [SerializeField]
        private float _animationDuration = 3f;

        [SerializeField]
        ParticleSystem _artifactAppearsFX;

        [SerializeField]
        private AnimationCurve _sizeAnimationCurve;

        [SerializeField]
        private AnimationCurve _heightAnimationCurve;

        ArtifactSetup _setup;
        MeshFilter[] _pieces;
        ArtifactPieceCollectionTag[] _artifactPieceCollectionTags;

        public void Setup( ArtifactSetup setup, int piecesFound ) {
            _pieces = GetComponentsInChildren<MeshFilter>();
            _artifactPieceCollectionTags =
                GetComponentsInChildren<ArtifactPieceCollectionTag>();

            // Preassembled pieces always show: with 2 preassembled and 3 found, children 0 to 4
            // are active and the rest are hidden.
            piecesFound += setup.PreassembledArtifactPieces;
            for ( int i = 0; i < _pieces.Length; i++ ) {
                _pieces[i].gameObject.SetActive(i < piecesFound);
                _artifactPieceCollectionTags[i].gameObject.SetActive(
                    i < piecesFound);
            }

            // Kept for ShowPieceWithIndex, which therefore must run after Setup.
            _setup = setup;
        }

        public IEnumerator ShowPieceWithIndex( int index ) {
            // The index counts only found pieces, so index 0 with 2 preassembled reveals child 2;
            // it is then capped at the setup's Pieces.Count.
            index += _setup.PreassembledArtifactPieces;
            index = Mathf.Min(index, _setup.Pieces.Count);

            _pieces[index].gameObject.SetActive(true);
            _artifactPieceCollectionTags[index].gameObject.SetActive(true);


            yield return AnimateArtifactPiece(_pieces[index].gameObject);
        }

        /// <summary>
        /// Grows and lifts one piece over _animationDuration seconds and spawns a particle effect
        /// at the centre of its renderer bounds.
        /// </summary>
        IEnumerator AnimateArtifactPiece( GameObject pieceToAnimate ) {
            float animationTime = 0f;

            var originalScale = pieceToAnimate.transform.localScale;
            var originalPos = pieceToAnimate.transform.localPosition;

            var fx = Instantiate(_artifactAppearsFX, transform);
            fx.transform.position = pieceToAnimate.GetComponent<MeshRenderer>()
                                                  .bounds.center;

            while ( animationTime <= _animationDuration ) {
                // t goes from 0 toward 1 over the animation.
                float t = animationTime / _animationDuration;

                // The scale follows the size curve times the original x scale.
                pieceToAnimate.transform.localScale =
                    _sizeAnimationCurve.Evaluate(t).ToVector3() * originalScale.x;

                // The piece is raised by the absolute value of the height-curve sample times the
                // original y, so it never drops below its starting height.
                pieceToAnimate.transform.localPosition = pieceToAnimate.transform.localPosition
                    .WithY(originalPos.y +
                           Mathf.Abs(_heightAnimationCurve.Evaluate(t) *
                                     originalPos.y));

                animationTime += Time.deltaTime;
                yield return null;
            }

            // The loop usually stops short of t = 1: with a 3 s duration and 0.7 s frames, the
            // last sample is at 2.8 s (t ≈ 0.93), so the end pose is set here explicitly.
            pieceToAnimate.transform.localScale =
                _sizeAnimationCurve.Evaluate(1f).ToVector3() * originalScale.x;

            pieceToAnimate.transform.localPosition = pieceToAnimate.transform.localPosition
                .WithY(originalPos.y +
                       Mathf.Abs(_heightAnimationCurve.Evaluate(1f) *
                                 originalPos.y));
        }
    }
}
