
/// <summary>
/// Serializable reorderable list whose items are UIEventDelegate.EventDelegate entries.
/// </summary>
[System.Serializable]
public class ReorderableEventList : ReorderableList<UIEventDelegate.EventDelegate>
{
    
}
