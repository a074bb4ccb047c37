/// <summary>
/// Contract returning one AnchorReference through a single parameterless method.
/// </summary>
public interface ISimpleGamePointProvider
{
    AnchorReference GetSimpleGamePoint();
}
