/// <summary>
/// Station work parameter whose state type is switched to HeroSimpleGameState.
/// </summary>
public class HeroSimpleGameStateParam:StationWorkStateParam
{
  public HeroSimpleGameStateParam(Station station) : base(station)
  {
    stateType = typeof(HeroSimpleGameState);
  }
}
