using System;
using ELRENOR;
using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// One achievement: its texts, picture and tracking id, and how many occurrences complete it.
    /// Subclasses listen to the game events they count and call Progress; the tracker registers
    /// them and reports progress to the platform.
    /// </summary>
    public abstract class AchievementDefinition : ScriptableObject
    {
        [LocalizedText] public string titleLocaId;
        [LocalizedText] public string achievedDescription;
        [LocalizedText] public string unachievedDescription;
        public Sprite image;
        public string trackingId;
        [Tooltip("Occurrences needed to complete the achievement.")]
        public int occurenceCount = 1;

        [NonSerialized] private int count;

        public int Count => count;

        // Percentage, 0 to 100.
        public float Completion => occurenceCount <= 0 ? (count > 0 ? 100f : 0f) : Mathf.Min(100f, count * 100f / occurenceCount);

        public bool Completed => Completion >= 100f;

        protected abstract void RegisterToEvent(EventHolder events);

        // True when the counted events also fire for unrelated things; progress of such an
        // achievement is only reported to the platform once it is complete.
        public abstract bool UsesNonSpecificEvent();

        public void Progress(int amount)
        {
            if (amount <= 0 || Completed)
            {
                return;
            }
            bool wasCompleted = Completed;
            count = occurenceCount > 0 ? Math.Min(count + amount, occurenceCount) : count + amount;
            AchievementsTracker.GetInstance().ReportProgress(this, wasCompleted);
        }

        internal void Register(EventHolder events)
        {
            RegisterToEvent(events);
        }

        internal void SetCompletion(double percent)
        {
            count = occurenceCount > 0 ? (int)Math.Round(percent * occurenceCount / 100d) : (percent >= 100d ? 1 : 0);
        }

        internal void ResetProgress()
        {
            count = 0;
        }

        public override string ToString()
        {
            return name + " (" + count + "/" + occurenceCount + ")";
        }
    }
}
