/*
 * Runs a story sequence and, one frame after it finishes, ends the running level and opens the
 * results popup. It keeps a static reference to the most recently enabled instance, and reports
 * whether the attached director holds a timeline.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Timeline;
using ELRENOR;
using ELRENOR.Cinematics;

namespace SylaZo.Scripts
{
    public class EveryDigFindFoundTellStory : TellStoryEvent
    {
        public static EveryDigFindFoundTellStory Instance { get; private set; }

        private void OnEnable()
        {
            Instance = this;
        }
        
        private void OnDisable()
        {
            // This runs whenever any instance is disabled, even if another instance set Instance
            // later.
            Instance = null;
        }

        protected override IEnumerator Work()
        {
            yield return base.Work();
            // The extra frame comes after the base story finishes and before the level is forced
            // to end.
            yield return null;
            ForceEndLevel();
        }

        private void ForceEndLevel(){
            // Skips when there is no scheduler or the current level reports IsPastLevel.
            if (!Singleton<LevelScheduler>.Instance || Singleton<LevelScheduler>.Instance.CurrentLevel.IsPastLevel()) 
                return;
            
            Singleton<LevelScheduler>.Instance.Stop();
            
            BalloonManager.ClearAllBalloons();
                    
            GameEventSystem.Events.levelFinished.Invoke();
            PopupManager.PopWindow<ResultScreenPopup>(PopupManager.popupList.GetResultsPopupForTime(false)).Initialize();
        }
        
        public bool HasCinematics()
        {
            return (GetComponent<TellStoryDirectorController>().Director.playableAsset != null);
        }

        public TimelineAsset GetCinematic()
        {
            // Returns null when HasCinematics is false; a playable asset that is not a
            // TimelineAsset makes the cast throw.
            return (TimelineAsset)GetComponent<TellStoryDirectorController>().Director.playableAsset;
        }
    }
}
