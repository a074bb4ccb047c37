using System;
using ELRENOR;

/// <summary>
/// This event is fired when a menu elemented should be highlighted
/// </summary>
public class MenuTutorialRequestEvent : GameEvent<MenuTutorialRequestEventData>
{
	
}

public class MenuTutorialRequestEventData
{
	/// <summary>
	/// Which menu element the tutorial should highlight.
	/// </summary>
	public MenuTutorialRequestType Type;
	/// <summary>
	/// Called by the handler when the highlight is finished.
	/// </summary>
	public Action OnDone;

	public MenuTutorialRequestEventData(MenuTutorialRequestType type, Action onDone)
	{
		Type = type;
		OnDone = onDone;
	}
}
