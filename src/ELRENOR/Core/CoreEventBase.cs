/*
 * Base for event classes that keep the CoreEventSystem handed to their constructor.
 */
namespace ELRENOR.Core {
    public abstract class CoreEventBase {
        protected CoreEventSystem coreEventSystem;
        
        public CoreEventBase(CoreEventSystem coreEventSystem) {
            this.coreEventSystem = coreEventSystem;
        }
    }
}
