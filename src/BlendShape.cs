/// <summary>
/// Blend shape indices of the characters' head mesh.
/// </summary>
public enum BlendShape
{
    Head_EyesClosed = 0,
    Head_EyesOpened = 1,
    Head_MouthOpen = 2
}
