/// <summary>
/// Work parameter for a RestockButton that routes the hero into HeroRestockState.
/// </summary>
public class HeroRestockStateParam:WorkStateParam<RestockButton>
{
  public HeroRestockStateParam(RestockButton button):base(button)
  {
    stateType = typeof(HeroRestockState);
  }
}
