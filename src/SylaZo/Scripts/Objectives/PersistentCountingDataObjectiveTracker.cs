/*
 * Base for counting objectives whose progress is restored from the saved level result. The target
 * count is the current level's number of optionals to find. Subclasses supply
 * LoadObjectiveProgress, which runs only at init and only when a saved result exists.
 */
using ELRENOR;

namespace SylaZo.Scripts.Objectives
{
    /// <summary>
    /// Objectives for which the current progress is persistent across retries and exits and loads.
    /// </summary>
    public abstract class PersistentCountingDataObjectiveTracker : CountingDataObjectiveTracker
    {
        // Persistent loaded status
        protected ScoreSystem.LevelResult _currentLevelResult;
        public override int MaxCount => Singleton<LevelScheduler>.Instance.CurrentLevel.digFindConfig.OptionalsToFind;

        protected override void InitInternal()
        {
            base.InitInternal();
            LevelBalancing currentLevel = Singleton<LevelScheduler>.Instance.CurrentLevel;

            maxCount = MaxCount;

            // Past levels log an error and return before any saved result is read, so
            // LoadObjectiveProgress is never called there.
            if (currentLevel.IsPastLevel())
            {
                UnityEngine.Debug.LogError("Trying to load a persistentObjective in PastLevel. This is not intended - check if objectives are correctly set up");
                return;
            }

            _currentLevelResult = ScoreSystem.GetLevelResult(currentLevel);
            
            if (_currentLevelResult != null)
            {
                LoadObjectiveProgress();
            }
        }

        protected abstract void LoadObjectiveProgress();
    }
}
