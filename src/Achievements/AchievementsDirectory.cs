using UnityEngine;

namespace Achievements
{
    /// <summary>
    /// The list of all achievement definitions, in book order (the position of a definition is its
    /// page and badge index).
    /// </summary>
    [CreateAssetMenu(menuName = "Achievements/AchievementsDirectory")]
    public class AchievementsDirectory : ScriptableObject
    {
        public AchievementDefinition[] achievementsDefinitions = new AchievementDefinition[0];
    }
}
