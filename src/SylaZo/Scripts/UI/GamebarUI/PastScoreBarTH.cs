/*
 * Score bar that maps a score onto a fill amount through an AnimationCurve. The curve is keyed at
 * zero, at the three star thresholds of the level balancing and at 1.5 times the third threshold.
 * An inverse curve maps fill back to score, so the animation advances at a steady fill rate and
 * derives the displayed score from it. InitWithBalancing must run before SetForScore or
 * FillWithAnimation because it builds both curves. On the result screen, stars beyond the previous
 * best are counted, popped one by one into the rank UI, and the end-of-shift camera is then told
 * the result is finished.
 */
using System.Collections;
using ELRENOR;
using MiveRix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using SylaZo.Scripts.UI.PastRankUI;

namespace SylaZo.Scripts.UI.GamebarUI
{
    public class PastScoreBarTH : AbstractScoreBarTH
    {
        [Header("InGame Scorebar")]
        [SerializeField] private Image _concubineRankImage;
        /// <summary>
        /// Indexed by star index, so it needs at least as many entries as starScore.
        /// </summary>
        [SerializeField] private ScoreBarStar[] _stamps;
        /// <summary>
        /// Needs five entries: fill at score 0, at each of the three star scores, and at 1.5 times
        /// the third star score.
        /// </summary>
        [SerializeField] private float[] _fillForStamp;

        [Header("ResultScreen Scorebar")]
        [SerializeField] private GameObject _stampUnlockVFX;
        [FormerlySerializedAs("_timeBetweenStars")] [SerializeField] private float _timeBetweenPoppingStars = .5f;
        
        private AnimationCurve _fillCurve;
        private AnimationCurve _invertFillCurve;

        /// <summary>
        /// Star count of the earlier best result, set by SetPreviousResults; only the result screen
        /// uses it, to decide which stars are new.
        /// </summary>
        private int _previousBestStamps;

        public override void InitWithBalancing(LevelBalancing levelCompoBalancing, bool isResultScreen = false)
        {
            foreach (var s in _stamps)
            {
                s.gameObject.SetActive(true);
            }
            base.InitWithBalancing(levelCompoBalancing, isResultScreen);
            // Built after the base call because the curve keys read _currentBalancing.starScore.
            CreateFillCurve();

            // _scoreCurveEvaluation holds a fill amount, not a score; it starts at the fill for
            // score 0, which is _fillForStamp[0].
            _scoreCurveEvaluation = _fillCurve?.Evaluate(0) ?? 0;
            
            if (_concubineRankImage)
            {
                _concubineRankImage.sprite = PastRankManager.GetCurrentRank(0).RankIcon;
                _concubineRankImage.gameObject.SetActive(PastRankConfig.RanksEnabled);
            }
            FillScoreBarImage(_scoreCurveEvaluation);
        }

        public override IEnumerator FillWithAnimation(int playerScore, bool isResultScreen = false)
        {
            yield return new WaitForSeconds(_scoreFillDelay);
            
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            // With ascending _fillForStamp values, key 4 is the last key, so its value (1.5 times
            // the third star score) caps how high the displayed score can count.
            float maximumDisplayValue = _invertFillCurve[4].value;
            int newStars = 0;

            // Stops once the displayed score reaches the player's score or the cap, whichever
            // comes first.
            while (_currentScoreDisplayValue < playerScore && _currentScoreDisplayValue < maximumDisplayValue)
            {
                float oldvalue = _currentScoreDisplayValue;
                // Fill grows at a fixed rate, e.g. speed 0.5 at 0.02 s per frame adds 0.01 fill,
                // and the inverse curve turns that fill into a displayed score.
                _scoreCurveEvaluation += _scoreFillSpeed * Time.deltaTime;
                _currentScoreDisplayValue = _invertFillCurve.Evaluate(_scoreCurveEvaluation);
                _currentScoreDisplayValue = Mathf.Clamp(_currentScoreDisplayValue, 0, playerScore);

                // The drawn fill never passes the fill that belongs to the player's final score.
                float newFillAmount = Mathf.Min(_scoreCurveEvaluation, _fillCurve.Evaluate(playerScore));
                FillScoreBarImage(newFillAmount);
                
                for (int i = 0; i < _currentBalancing.starScore.Length; i++)
                {
                    // Comparing the previous and new displayed score means each stamp fires only
                    // on the frame its threshold is crossed.
                    if (_currentScoreDisplayValue >= _currentBalancing.starScore[i] && oldvalue < _currentBalancing.starScore[i] )
                    {
                        _stamps[i].Play(isResultScreen);
                        if (_stampUnlockVFX != null)
                        {
                            GameObject vfx = Instantiate(_stampUnlockVFX, _stamps[i].gameObject.transform, false);
                            vfx.GetComponent<RectTransform>().anchoredPosition = _stamps[i].GetStarCenter();
                            vfx.transform.localScale= Vector3.one;
                        }

                        // i + 1 is the star count just reached; with a previous best of 1,
                        // crossing stars at index 1 and 2 adds 2 new stars.
                        if (isResultScreen && i + 1 > _previousBestStamps) 
                        {
                            newStars++;
                        }

                        if (isResultScreen)
                        {
                            // Star index 0 and 1 play their own sounds, and every later index
                            // reuses the third sound.
                            if (i < 1)
                            {
                                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.resultStarReached[0],
                                    ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
                            }
                            else if (i == 1)
                            {
                                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.resultStarReached[1], ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
                            }
                            else
                            {
                                SFXSingletonPlayer.StaticPlay(ScriptableObjectSingleton<GameParameters>.Instance.resultStarReached[2], ScriptableObjectSingleton<GameParameters>.Instance.resultScreenAMG);
                            }
                        }
                    }
                }
                
                yield return endOfFrame;
            }
            
            if (isResultScreen)
            {
                if (PastRankConfig.RanksEnabled){
                    int i = 0;
                    
                    // With 2 new stars, the first callback runs at delay 0 with stars = 2 and uses
                    // _stamps[Length - 2]; the second runs 0.5 s later with stars = 1 and uses the
                    // last stamp. Each closure keeps its own copy of the per-iteration local.
                    while (newStars > 0)
                    {
                        int stars = newStars;
                        // go back and forth between ScoreBar and UI-Stars and trigger particles
                        this.DelayExec(_timeBetweenPoppingStars * i, () =>
                            {
                                StartCoroutine(ConcubineRankUI.Instance.IncreaseStampsByOne());
                                GameEventSystem.Events.newStarEarned.Invoke(_stamps[_stamps.Length - stars].GetStarCenterInCoordinateSystem(CoordinateSystem.AsChildOfCanvas));
                            });
                        i++;
                        newStars--;
                    }
                }
                // The camera is released on the result screen whether or not ranks are enabled.
                endOfShiftCamera.ResultFinished();
            }
        }

        public override void SetPreviousResults(ScoreSystem.LevelResult result)
        {
            base.SetPreviousResults(result);
            _previousBestStamps = result.starsReached;      
        }
        
        public override void SetForScore(int playerScore, ScoreSystem.LevelResult oldResult = null)
        {           
            // Jumps straight to a score without animation, and stores the matching fill so a later
            // FillWithAnimation continues from there.
            _currentScoreDisplayValue = playerScore;
            _scoreCurveEvaluation = _fillCurve.Evaluate(_currentScoreDisplayValue);
            float newFillAmount = _fillCurve.Evaluate(playerScore);
            
            FillScoreBarImage(newFillAmount);

            for (int i = 0; i < _currentBalancing.starScore.Length; i++)
            {
                // Each stamp is shown only when the score reaches that star's threshold.
                _stamps[i].ShowStar(playerScore >= _currentBalancing.starScore[i]);
            }
        }

        /// <summary>
        /// Example: with star scores 100, 200, 300 and fills 0, 0.3, 0.6, 0.9, 1, a score of 450
        /// maps to fill 1, and the inverse curve maps fill 0.6 back to 200.
        /// </summary>
        private void CreateFillCurve()
        {
            _fillCurve = new AnimationCurve();
            _invertFillCurve = new AnimationCurve();
            _fillCurve.AddKey(0, _fillForStamp[0]);
            _fillCurve.AddKey(_currentBalancing.starScore[0], _fillForStamp[1]);
            _fillCurve.AddKey(_currentBalancing.starScore[1], _fillForStamp[2]);
            _fillCurve.AddKey(_currentBalancing.starScore[2], _fillForStamp[3]);
            _fillCurve.AddKey(_currentBalancing.starScore[2] * 1.5f, _fillForStamp[4]);

            _invertFillCurve.AddKey(_fillForStamp[0], 0);
            _invertFillCurve.AddKey(_fillForStamp[1], _currentBalancing.starScore[0]);
            _invertFillCurve.AddKey(_fillForStamp[2], _currentBalancing.starScore[1]);
            _invertFillCurve.AddKey(_fillForStamp[3], _currentBalancing.starScore[2]);
            _invertFillCurve.AddKey(_fillForStamp[4], _currentBalancing.starScore[2] * 1.5f);
        }
    }
}
