using UnityEngine.UI;

/// <summary>
/// A graphic with no mesh: it catches raycasts over its rect without drawing anything.
/// </summary>
public class NonDrawingGraphic : Graphic
{
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
