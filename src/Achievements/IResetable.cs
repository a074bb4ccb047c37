/*
 * Declares a contract with a single parameterless Reset method that any implementer can be asked
 * to run.
 */
namespace Achievements
{
    public interface IResetable
    {
        void Reset();
    }
}
