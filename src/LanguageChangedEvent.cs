using ELRENOR;

/// <summary>
/// Event raised when the language gets changed.
/// </summary>
public class LanguageChangedEvent : GameEvent<LanguageChangedData> {
}

/// <summary>
/// The class containing all the relevant data for the LanguageChangedEvent.
/// </summary>
public class LanguageChangedData {

	/// <summary>
	/// Holds the previous and the new language name.
	/// </summary>
	public LanguageChangedData(string old, string @new) {
		Old = old;
		New = @new;
	}

	public string Old;
	public string New;
}
