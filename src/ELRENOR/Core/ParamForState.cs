// Parameters for state T: stateType starts as typeof(T) (a subclass may point it at another state).
namespace ELRENOR.Core
{
    public class ParamForState<T> : BaseParam
    {
        public ParamForState()
        {
            stateType = typeof(T);
        }
    }
}
