// Parameters of one character state change: stateType names the state class that the state machine
// switches to; subclasses carry that state's data.
using System;

namespace ELRENOR.Core
{
    public class BaseParam
    {
        public Type stateType;
    }
}
