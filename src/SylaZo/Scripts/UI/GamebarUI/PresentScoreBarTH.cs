/*
 * Score bar split into equal segments, one per artifact piece. The fill is the share of pieces
 * already set, plus progress toward the next piece scaled to one segment. InitWithBalancing sizes
 * the piece array and spawns the segment markers, and it must run before SetForScore or either
 * animation. While enabled, the bar publishes itself as Instance and listens for dig finds, which
 * play the piece marker and add cash, and for score blocking, which recolours the bar. The
 * result-screen animation reveals newly found pieces and then treasures before releasing the
 * camera. The gameplay animation fills to the latest progress and blinks pieces that are unlocked
 * but not yet found.
 */
using System.Collections;
using ELRENOR;
using Sirenix.OdinInspector;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

namespace SylaZo.Scripts.UI.GamebarUI
{
    public class PresentScoreBarTH : AbstractScoreBarTH
    {
        [Header("InGame Scorebar")]
        
        [Header("ResultScreen Scorebar")]
        [SerializeField] private RectTransform _artifactHolder;
        [FormerlySerializedAs("_artefactPrefab")] [SerializeField] private GameObject _artifactPrefab;
        [SerializeField] [Required] private ScoreBarStar _completeArtifact;
        /// <summary>
        /// A single object stands for all optional treasures; UnlockOptional lights it the same way
        /// whatever index it is given.
        /// </summary>
        [SerializeField] private GameObject treasures;
        [SerializeField] private TextMeshProUGUI _treasuresCount;

        private ScoreBarStar[] _artifactStars;
        /// <summary>
        /// Set on enable and cleared on disable, so it points at the most recently enabled bar or
        /// is null.
        /// </summary>
        public static PresentScoreBarTH Instance { get; private set; }
        public RectTransform ArtifactHolder => _artifactHolder;

        private int _maxArtifactPieces;
        private float _previouslyFoundArtifacts;
        private int _previouslyFoundOptionals = 0;
        /// <summary>
        /// Starts from the saved PlayerMoney value in InitWithBalancing and grows with the currency
        /// of every dig find.
        /// </summary>
        private int _totalCashDisplayValue = 0;
        public int CurrentCashValue() => _totalCashDisplayValue;

        private int _artifactPiecesSet;

        /// <summary>
        /// Width of one piece segment as a fill fraction, 1 / _maxArtifactPieces.
        /// </summary>
        private float _currentDivisor;

        #region UnityMethods
        protected override void OnEnable()
        {
            base.OnEnable();
            using (GameEventSystem.Context(this))
            {
                var events = GameEventSystem.Events;
                events.digObjectFound.AddListener(OnDigObjectFound);
                events.toggleBlockScore.AddListener(OnNoMoreScore);
            }
            Instance = this;
        }

        private void OnDisable()
        {
            Instance = null;
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        #endregion
        public override void SetPreviousResults(ScoreSystem.LevelResult result)
        {
            base.SetPreviousResults(result);
            // Passes the stored result so SetForScore does not look up the current level result,
            // and uses the saved progress toward the next piece as the score.
            SetForScore(result.nextArtifactCumulativeFindScore, result);
            _previouslyFoundOptionals = result.optionalObjectsFound;
        }

        public override void SetForScore(int playerScore, ScoreSystem.LevelResult oldResult = null)
        {
            // A null result from the lookup counts as zero pieces and zero optionals.
            ScoreSystem.LevelResult result = oldResult != null ? oldResult : ScoreSystem.GetLevelResult(_currentBalancing);
            _artifactPiecesSet = result?.artifactPiecesFound ?? 0;
            int optionalFound = result?.optionalObjectsFound ?? 0;
            if (_treasuresCount != null) 
            {
                _treasuresCount.text = optionalFound + "/" + _currentBalancing.digFindConfig.OptionalsToFind;
            }
            
            
            // Called once per found optional, but any count above zero leaves the shared treasures
            // object lit.
            for (int i = 0; i < optionalFound; i++)
            {
                UnlockOptional(i);
            }

            // Marks the first N piece markers as set; N must not exceed the marker array length.
            for (int i = 0; i < _artifactPiecesSet; i++)
            {
                _artifactStars[i].ShowStar(true);
            }

            // The index is clamped to the last entry, so with every piece set the final cumulative
            // score is still used.
            float cumulativePiecesScore = _currentBalancing.digFindConfig.CumulativeArtifactScores[Mathf.Min(_artifactPiecesSet, _currentBalancing.digFindConfig.CumulativeArtifactScores.Length - 1)]; 
            
            float newArtifactFindScore = (float)playerScore / cumulativePiecesScore;
            // Example: 4 pieces with 1 set, a piece score of 200 and a player score of 100 give
            // 0.25 + 0.5 * 0.25 = 0.375 fill.
            _currentScoreDisplayValue = Mathf.Clamp01((_artifactPiecesSet/(float)_maxArtifactPieces) + newArtifactFindScore *_currentDivisor);
            FillScoreBarImage(_currentScoreDisplayValue);
            CheckSetMouseFromLevelResult(result);
        }

        public override IEnumerator FillWithAnimation(int playerScore, bool isResultScreen = false)
        {
            if (isResultScreen)
            {
                yield return FillWithAnimationResultScreen(playerScore);
            }
            else if (ScoreSystem.Instance.ArtifactPiecesFound != _maxArtifactPieces) //no need to add anything on complete navigation
            {
                yield return FillWithAnimationGameplay();
            }
        }

        public override void InitWithBalancing(LevelBalancing levelCompoBalancing, bool isResultScreen = false)
        {
            _maxArtifactPieces = levelCompoBalancing.digFindConfig.ArtifactPiecesToFind;
            _totalCashDisplayValue = PlayerData.LoadInt("PlayerMoney");
            base.InitWithBalancing(levelCompoBalancing, isResultScreen);            
            _currentScoreDisplayValue = 0;
            // One segment's share of the bar; SetForScore and both animations scale next-piece
            // progress by it.
            _currentDivisor = 1f / _maxArtifactPieces;
            // One slot per piece, filled by PlaceArtifactPieces.
            _artifactStars = new ScoreBarStar[levelCompoBalancing.digFindConfig.ArtifactPiecesToFind];
            PlaceArtifactPieces();
            FillScoreBarImage(0);
            Loaded = true;
        }

        private void OnNoMoreScore(bool blocks)
        {
            _scoreImage.color = blocks ? ScriptableObjectSingleton<GameParameters>.Instance.NoMoreScoreColor : ScriptableObjectSingleton<GameParameters>.Instance.DefaultScorebarColoer;
        }

        private void OnDigObjectFound(DigFindEventData digFind)
        {
            switch (digFind.Type)
            {
                case LevelBalancing.DigFindType.Artifact:
                    // NewDigFindAmount is the one-based count of pieces found, so the marker at
                    // count - 1 plays. Other find types only add their currency below.
                    _artifactStars[digFind.NewDigFindAmount - 1].Play(false);
                    break;
                case LevelBalancing.DigFindType.Optional:break;
                case LevelBalancing.DigFindType.Currency:break;
                case LevelBalancing.DigFindType.Mouse:break;
            }
            // Currency is added for every find type, not just Currency finds.
            _totalCashDisplayValue += digFind.CurrencyValueFound;
        }

        private IEnumerator FillWithAnimationResultScreen(int playerScore)
        {    
            yield return new WaitForSeconds(_scoreFillDelay);
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            int maximumArtifactsToFind = ScoreSystem.Instance.ArtifactPiecesFound;
            // One-based number of the next piece to reveal, starting just after the pieces already
            // set.
            int artifactIndex = _artifactPiecesSet + 1; // + 1 to adjust localIndex to globalIndex
            
            float newArtifactFindScore = (float)playerScore / (float)ScoreSystem.Instance.GetRelativeArtifactScore(maximumArtifactsToFind);
            // Example: 4 pieces with 2 found and half of the next piece's score give 0.5 + 0.5 *
            // 0.25 = 0.625.
            float potentiallyNewFillamount = ((float)maximumArtifactsToFind / (float)_maxArtifactPieces) + (newArtifactFindScore * _currentDivisor);
            potentiallyNewFillamount = Mathf.Clamp01(potentiallyNewFillamount);
            // Fill at which the next piece is reached, e.g. piece 2 of 4 at 0.5.
            float artifactFillAmount = (float)artifactIndex / (float)_maxArtifactPieces;
            
            while (_currentScoreDisplayValue < potentiallyNewFillamount)
            {
                _currentScoreDisplayValue += _scoreFillSpeed * Time.deltaTime;
                _currentScoreDisplayValue = Mathf.Clamp(_currentScoreDisplayValue, 0, potentiallyNewFillamount);
                FillScoreBarImage(_currentScoreDisplayValue);
                
                // At most one piece is revealed per frame, because the check is an if and not a
                // loop.
                if (_currentScoreDisplayValue >= artifactFillAmount)
                {
                    _artifactStars[artifactIndex - 1].ShowStar(true);
                    // The result screen's piece collection uses the zero-based index.
                    StartCoroutine(MiveRix.Singleton<global::UI.ResultScreen.UIArtifactPieceCollection>.Instance.ShowPieceWithIndex(artifactIndex - 1));
                    artifactIndex++;
                    artifactFillAmount = (float)artifactIndex / (float)_maxArtifactPieces;
                }
                
                yield return endOfFrame;
            }

            // Pause between the piece animation and the treasure count.
            yield return new WaitForSeconds(1f);

            int optionalIndex = _previouslyFoundOptionals;
            // The text starts at the count of treasures found before; earlier ones are
            // not animated again.
            _treasuresCount.text = optionalIndex + "/"+ _currentBalancing.digFindConfig.OptionalsToFind;

            // Each optional found beyond the earlier ones is animated and counted, 0.75 s apart.
            while (optionalIndex < ScoreSystem.Instance.OptionalsFound)
            {

                UnlockOptional(optionalIndex, true);
                _treasuresCount.text = (optionalIndex+1) + "/" + _currentBalancing.digFindConfig.OptionalsToFind;
                optionalIndex ++;

                yield return new WaitForSeconds(.75f);
            }
            endOfShiftCamera.ResultFinished();
        }

        private IEnumerator FillWithAnimationGameplay()
        {
            yield return new WaitForSeconds(_scoreFillDelay);//delay on score filling
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            int maximumArtifactsToUnlock = ScoreSystem.Instance.ArtifactPiecesUnlocked;
            
            // Progress toward the next piece, as the cumulative find score over that piece's
            // required score.
            float newArtifactFindScore = (float)ScoreSystem.Instance.NextArtifactCumulativeFindScore / ScoreSystem.Instance.GetNextRelativeArtifactScore();
            float potentiallyNewFillamount = ((float)maximumArtifactsToUnlock / (float)_maxArtifactPieces) + (newArtifactFindScore * _currentDivisor);
            potentiallyNewFillamount = Mathf.Clamp01(potentiallyNewFillamount);
            while (_currentScoreDisplayValue < potentiallyNewFillamount)
            {
                _currentScoreDisplayValue += _scoreFillSpeed * Time.deltaTime;
                _currentScoreDisplayValue = Mathf.Clamp(_currentScoreDisplayValue, 0, potentiallyNewFillamount);
                FillScoreBarImage(_currentScoreDisplayValue);
                yield return endOfFrame;
            }

            int maximumArtifactsToUnlock2 = ScoreSystem.Instance.ArtifactPiecesUnlocked;
            int maximumArtifactsToFind2 = ScoreSystem.Instance.ArtifactPiecesFound;

            // Blinks pieces that are unlocked but not yet found, from the highest down. Example:
            // unlocked 3 and found 1 checks indices 2 and 1. IsUnlocked stops a piece from
            // blinking twice.
            if (maximumArtifactsToUnlock2 > maximumArtifactsToFind2)
            {
                for (int i = maximumArtifactsToUnlock2; i > maximumArtifactsToFind2; i--)
                {
                    if (!_artifactStars[i - 1].IsUnlocked)
                    {
                        _artifactStars[i - 1].IsUnlocked = true;
                        StartCoroutine(_artifactStars[i - 1].PlayBlink());
                    }
                }
            }
        }

        /// <summary>
        /// Spawns one marker at each inner segment boundary (max - 1 of them), and the last slot
        /// takes the complete-artifact marker.
        /// </summary>
        private void PlaceArtifactPieces()
        {
            float artifactpieceFraction = 1f / _maxArtifactPieces;

            for (int i = 1; i < _maxArtifactPieces; i++)
            {
                RectTransform starObj = Instantiate(_artifactPrefab, _artifactHolder).GetComponent<RectTransform>();
                // Centres each marker on its boundary: for a holder 400 wide with 4 pieces, the
                // boundaries are at 100, 200 and 300, minus half the marker width.
                starObj.SetPositionX(_artifactHolder.sizeDelta.x * (artifactpieceFraction * i) - (starObj.sizeDelta.x / 2f), CoordinateSystem.IgnoreAnchors, false);
                _artifactStars[i-1] = starObj.GetComponent<ScoreBarStar>();
            }
            _artifactStars[_maxArtifactPieces - 1] = _completeArtifact;
        }

        private void UnlockOptional(int index, bool animate = false)
        {
            // Negative indices and a missing treasures object are ignored; otherwise the index
            // does not change the result.
            if(index < 0 || treasures == null)
                return;
            
            if (animate)
            {
                // Animating enables the Animator; a direct unlock just sets the image to white.
                treasures.GetComponent<Animator>().enabled = true;
            }
            else
            {
                treasures.GetComponent<Image>().color = Color.white;
            }
        }
    }
}
