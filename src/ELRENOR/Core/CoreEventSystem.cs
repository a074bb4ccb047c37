// Event system handle given to ELRENOR.Core.CoreEventBase subclasses; they reach the game events through it.
namespace ELRENOR.Core
{
    public class CoreEventSystem
    {
        public EventHolder Events
        {
            get { return GameEventSystem.Events; }
        }
    }
}
