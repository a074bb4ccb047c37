/// <summary>
/// Marks an object for the pipeline's past-level transition pass through its RequiredType.
/// </summary>
public class PastTransitionImage : SpecialRenderPassObject {
    public override SylaZo.Scripts.SRP.RenderPassType RequiredType => SylaZo.Scripts.SRP.RenderPassType.PastLevelTransition;
}
