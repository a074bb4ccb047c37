// Game class (was missing from the tree): the list of all achievement definitions, in book order
// (the position of a definition is its page and badge index).
using UnityEngine;

namespace Achievements
{
    [CreateAssetMenu(menuName = "Achievements/AchievementsDirectory")]
    public class AchievementsDirectory : ScriptableObject
    {
        public AchievementDefinition[] achievementsDefinitions = new AchievementDefinition[0];
    }
}
