// Game enum (was missing from the tree): blend shape indices of the characters' head mesh.
public enum BlendShape
{
    Head_EyesClosed = 0,
    Head_EyesOpened = 1,
    Head_MouthOpen = 2
}
