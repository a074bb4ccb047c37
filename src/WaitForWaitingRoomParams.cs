/*
 * Passes a fixed, read-only wait time to the WaitForWaitingRoom state.
 */
using ELRENOR.Core;

class WaitForWaitingRoomParams:ParamForState<WaitForWaitingRoom>
{
  public readonly int waitTime;

  public WaitForWaitingRoomParams(int waitTime)
  {
    this.waitTime = waitTime;
  }
}
