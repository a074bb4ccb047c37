/*
 * Generic work parameter holding the target button and a settable animation, targeting WorkState.
 */
using ELRENOR.Core;

public class WorkStateParam<T>:ParamForState<WorkState<T>> where T:GameButton
{
  public readonly T button;
  public TimedAnimation timedAnimation;

  public WorkStateParam(T gButton)
  {
    button = gButton;
  }
}
