/// <summary>
/// Registers with the pipeline for the past-level transition pass.
/// </summary>
public class PastTransitionImage : SpecialRenderPassObject {
    public override RenderPassType RequiredType => RenderPassType.PastLevelTransition;
}
