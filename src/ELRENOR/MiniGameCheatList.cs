/*
 * Singleton ScriptableObject asset that holds a serialized array of MiniGame objects.
 */
namespace ELRENOR {
    public class MiniGameCheatList : ScriptableObjectSingleton<MiniGameCheatList>
    {
        public MiniGame[] games;
    }
}
