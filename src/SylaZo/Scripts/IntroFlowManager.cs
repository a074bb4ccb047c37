/*
 * Tracks the player's progress through an ordered list of intro levels, stored in PlayerData. Each
 * time the end-of-shift continue button is pressed, progress advances if the level that was played
 * is the current step. Finishing the last step marks the tutorial artifact as found. On the
 * tutorial level, an Update state machine makes sure the second and third artifact pieces are
 * reached by set level times. It does this either at the next checkout after a trigger time or
 * directly at a fallback time. Start seeds a saved tutorial result so the tutorial counts as
 * played with its first piece found.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ELRENOR;
using Sirenix.OdinInspector;

namespace SylaZo.Scripts
{
    public class IntroFlowManager : MiveRix.Singleton<IntroFlowManager>
    {
        /// <summary>
        /// This PlayerData key holds the saved step index, which runs from 0 to _introSteps.Count.
        /// </summary>
        private const string IntroStepKey = "CurrentIntroStep";
        
        /// <summary>
        /// These are the intro levels in play order. _currentIntroStep indexes this list, and a
        /// value equal to Count means the intro is done.
        /// </summary>
        [SerializeField]
        private List<LevelBalancing> _introSteps;
        
        /// <summary>
        /// Levels at indices below this value block cutscene skipping. It must not exceed
        /// _introSteps.Count, or PreventCutsceneSkip throws.
        /// </summary>
        [SerializeField] private int _preventSkipUntilIndex = 3;

        /// <summary>
        /// All four values are compared against LevelScheduler.levelTime. A trigger time arms the
        /// next checkout to grant a piece, and the matching fallback time grants it directly.
        /// </summary>
        [SerializeField] private int _piece1TriggerOnCheckoutTime;
        [SerializeField] private int _piece1FallbackTime;
        [SerializeField] private int _piece2TriggerOnCheckoutTime;
        [SerializeField] private int _piece2FallbackTime;

        /// <summary>
        /// Editing this in the inspector writes PlayerData only. _currentIntroStep keeps its old
        /// value until Start or a profile selection reloads it.
        /// </summary>
        [ShowInInspector]
        private int DebugSetCurrentIntroStep
        {
            get => PlayerData.LoadInt(IntroStepKey, 0);
            set => PlayerData.SaveInt(IntroStepKey, value);
        }

        /// <summary>
        /// Returns true if this is an intro level and it's too early to skip cutscenes.
        /// </summary>
        public bool PreventCutsceneSkip
        {
            get
            {
                // With no scheduler there is no current level, so skipping is allowed.
                if (Singleton<LevelScheduler>.Instance == null) return false;
                
                for (var i = 0; i < _preventSkipUntilIndex; i++)
                {
                    // Levels are compared by reference against the configured intro assets.
                    if (Singleton<LevelScheduler>.Instance.CurrentLevel == _introSteps[i]) return true;
                }
                return false;
            }
        }


        private int _currentIntroStep;
        private LevelBalancing _currentLevelBalancing;

        private void OnEnable()
        {
            // Registering under this context lets UnregisterFromAllEvents in OnDisable remove all
            // three listeners.
            using (GameEventSystem.Context(this))
            {
                var events = GameEventSystem.Events;
                events.levelReady.AddListener(CacheCurrentBalancing);
                events.endOfShiftContinuePressed.AddListener(IntroStepCompleted);
                events.onProfileSelected.AddListener(OnProfileSelected);
            }
        }

        /// <summary>
        /// Reloads the step for the newly selected profile; the argument is ignored.
        /// </summary>
        private void OnProfileSelected(int arg0)
        {
            _currentIntroStep = PlayerData.LoadInt(IntroStepKey, 0);
        }

        private void OnDisable()
        {
            GameEventSystem.UnregisterFromAllEvents(this);
        }

        private void Start()
        {
            _currentIntroStep = PlayerData.LoadInt(IntroStepKey, 0);

            // The seeded tutorial result has one piece found and a best score equal to the first
            // find's threshold. It is written only once, because any existing result is left
            // untouched.
            if (!ScoreSystem.HasLevelResult(ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel))
            {
                var tutorialResult = new ScoreSystem.LevelResult();
                tutorialResult.artifactPiecesFound = 1;
                tutorialResult.artifactPiecesFoundPreviously = 1;
                tutorialResult.bestScore = ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel
                    .digFindConfig.DigFindRelativeScores[0].ScoreNeeded;
                tutorialResult.nextFindIndex = 1;
                tutorialResult.nextFindScore = 0;
                ScoreSystem.SaveLevelResult(ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel, tutorialResult);
            }
        }

        public bool IntroCompleted()
        {
            // The step only grows while it is below Count, so this equality marks completion.
            return _currentIntroStep == _introSteps.Count;
        }
        public LevelBalancing BalancingForCurrentStep()
        {
            // The index equals Count once the intro is complete, so callers must check
            // IntroCompleted first. The lookup returns the manifest's level with the same name,
            // not the list entry itself.
            return ScriptableObjectSingleton<LevelsManifest>.Instance.GetLevelByName(_introSteps[_currentIntroStep].name);
        }

        private void CacheCurrentBalancing(LevelComposition arg0)
        {
            _currentLevelBalancing = arg0.balancing;
            
            // Only the tutorial level turns on Update's score checks and the checkout listener.
            // The listener is added with this context, so OnDisable also removes it.
            if (_currentLevelBalancing == ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel)
            {
                _checkTutorialScore = true;
                GameEventSystem.Events.checkoutHeartReachedScore.AddListener(OnCheckoutScore, this);
            }
        }

        #region Tutorial Level

        private bool _checkTutorialScore;
        
        private TutorialScoreState _tutorialScoreState;
        private bool _triggerOnCheckout;

        enum TutorialScoreState
        {
            WaitFor1,
            TriggerOnCheckout1,
            ForceOnTime1,
            WaitFor2,
            TriggerOnCheckout2,
            ForceOnTime2,
            Done
        }

        private void Update()
        {
            // Outside the tutorial, or once the state machine reaches Done, Update does nothing.
            if (!_checkTutorialScore)return;

            switch (_tutorialScoreState)
            {
                case TutorialScoreState.WaitFor1:
                    // Once the trigger time passes, checkout is armed only if exactly one piece is
                    // unlocked. The state advances either way, so the fallback still applies.
                    if (LevelScheduler.levelTime >= _piece1TriggerOnCheckoutTime)
                    {
                        if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 1)
                            _triggerOnCheckout = true;
                        _tutorialScoreState = TutorialScoreState.TriggerOnCheckout1;
                    }
                    break;
                
                case TutorialScoreState.TriggerOnCheckout1:
                    if (LevelScheduler.levelTime >= _piece1FallbackTime)
                    {
                        // Tops the score up to the second find's threshold. For example, a
                        // ScoreNeeded of 500 and a NextFindScore of 320 give IncreaseScore(180).
                        // If checkout already granted the piece, the unlocked count is no longer 1
                        // and nothing is added.
                        if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 1)
                            Singleton<ScoreSystem>.Instance.IncreaseScore(_currentLevelBalancing.digFindConfig.DigFindRelativeScores[1].ScoreNeeded - Singleton<ScoreSystem>.Instance.NextFindScore);
                        _tutorialScoreState = TutorialScoreState.WaitFor2;
                    }
                    break;
                
                case TutorialScoreState.WaitFor2:
                    if (LevelScheduler.levelTime >= _piece2TriggerOnCheckoutTime)
                    {
                        if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 2)
                            _triggerOnCheckout = true;
                        _tutorialScoreState = TutorialScoreState.TriggerOnCheckout2;
                    }
                    break;
                
                case TutorialScoreState.TriggerOnCheckout2:
                    if (LevelScheduler.levelTime >= _piece2FallbackTime)
                    {
                        // The same top-up as for piece one, aimed at the third find's threshold;
                        // afterwards the checks stop for good.
                        if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 2)
                            Singleton<ScoreSystem>.Instance.IncreaseScore(_currentLevelBalancing.digFindConfig.DigFindRelativeScores[2].ScoreNeeded - Singleton<ScoreSystem>.Instance.NextFindScore);
                        _tutorialScoreState = TutorialScoreState.Done;
                        _checkTutorialScore = false;
                    }
                    break;
            }
        }
        
        private void OnCheckoutScore()
        {
            // Acts only when Update has armed it. The first branch moves the state to WaitFor2, so
            // both pieces can never be granted in one call.
            if (_triggerOnCheckout)
            {
                if (_tutorialScoreState == TutorialScoreState.TriggerOnCheckout1)
                {
                    if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 1)
                        Singleton<ScoreSystem>.Instance.IncreaseScore(_currentLevelBalancing.digFindConfig.DigFindRelativeScores[1].ScoreNeeded - Singleton<ScoreSystem>.Instance.NextFindScore);
                    _tutorialScoreState = TutorialScoreState.WaitFor2;
                }
        
                if (_tutorialScoreState == TutorialScoreState.TriggerOnCheckout2)
                {
                    if (Singleton<ScoreSystem>.Instance.ArtifactPiecesUnlocked == 2)
                        Singleton<ScoreSystem>.Instance.IncreaseScore(_currentLevelBalancing.digFindConfig.DigFindRelativeScores[2].ScoreNeeded - Singleton<ScoreSystem>.Instance.NextFindScore);
                    _tutorialScoreState = TutorialScoreState.Done;
                    _checkTutorialScore = false;
                }
                // A checkout always disarms, even one that granted nothing, so each trigger window
                // pays out at most once.
                _triggerOnCheckout = false;
            }
        }

        #endregion
        
        private void IntroStepCompleted()
        {
            //remove tutorial checkout listener
            if (_currentLevelBalancing == ScriptableObjectSingleton<GameParameters>.Instance.TutorialLevel)
            {
                _checkTutorialScore = false;
                GameEventSystem.Events.checkoutHeartReachedScore.RemoveListener(OnCheckoutScore);
            }
            
            if (IntroCompleted()) return;

            // Progress advances only when the finished level is the current step. Replaying an
            // earlier intro level leaves the step unchanged.
            if (_currentLevelBalancing == _introSteps[_currentIntroStep])
            {
                _currentIntroStep++;
                PlayerData.SaveInt(IntroStepKey, _currentIntroStep);
                
                if (IntroCompleted())
                {
                    // On the final step, the first artifact flagged as the tutorial artifact gets
                    // its puzzle-done key and found state. Each is written only if not already
                    // set.
                    var tutorialArtifact = ScriptableObjectSingleton<GameParameters>.Instance.AllArtifacts.FirstOrDefault(a => a.IsTutorialArtifact); 
                    if (tutorialArtifact != null && !ELRENOR.PlayerData.HasKey($"ArtifactPuzzleDone_{tutorialArtifact.name}"))
                    {
                        ELRENOR.PlayerData.SaveInt($"ArtifactPuzzleDone_{tutorialArtifact.name}", 1);
                    }
                    
                    if (tutorialArtifact != null && !tutorialArtifact.IsFound())
                    {
                        tutorialArtifact.SaveFound();
                    }
                }
            }
        }
        
        /// <summary>
        /// This cheat writes a result for every intro step. Past levels get a very high best score
        /// and three stars, other non-intro levels get all artifact pieces, and game-intro steps
        /// keep their existing or empty result. Progress is then set to complete.
        /// </summary>
        [CheatFunction(CheatCategory.Global, autoCompleteUsingProperty: true)]
        private static void SkipIntroflow()
        {
            //add intro levels to score system with max score 
            foreach (var introStep in Instance._introSteps)
            {
                var levelResult = ScoreSystem.GetLevelResult(introStep);
                if (levelResult == null)
                    levelResult = new ScoreSystem.LevelResult();

                if (!introStep.isGameIntro)
                {
                    if (introStep.IsPastLevel())
                    {
                        levelResult.bestScore = 9999999;
                        levelResult.starsReached = 3;
                    }
                    else
                    {
                        levelResult.artifactPiecesFound = introStep.Artifact.ArtifactPieceAmount;
                    }
                }
                    
                ScoreSystem.SaveLevelResult(introStep, levelResult);
            }

            Instance._currentIntroStep = Instance._introSteps.Count;
            PlayerData.SaveInt(IntroStepKey, Instance._currentIntroStep);
        }
    }
}
