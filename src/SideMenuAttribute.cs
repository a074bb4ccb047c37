/// <summary>
/// Property attribute with no members; it can only mark fields.
/// </summary>
public class SideMenuAttribute : UnityEngine.PropertyAttribute {}
