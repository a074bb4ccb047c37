/// <summary>
/// Empty preset type that gives the brush optional minigame its own preset class.
/// </summary>
public class BrushOptionalMinigamePreset : MiniGamePreset { }
