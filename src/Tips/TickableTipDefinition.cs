/*
 * Base for tips that need polling: TipsTracker calls Tick once per frame on each active one.
 */
namespace Tips
{
    public abstract class TickableTipDefinition : TipDefinition
    {
        public abstract void Tick();
    }
}
