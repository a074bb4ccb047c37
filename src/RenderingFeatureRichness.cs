/// <summary>
/// Four rendering levels from White to FullLighting, numbered 0 to 3.
/// </summary>
public enum RenderingFeatureRichness
{
    White,
    NoLighting,
    PlainColor,
    FullLighting
}
