/*
 * Loads ApplicationParameters from Resources at Parameters/ApplicationParameters on first access
 * and caches it in a static field.
 */
using UnityEngine;

public class ApplicationParametersManager : ELRENOR.ELRENORMono
{
	private static ApplicationParameters _parameters;
	public static ApplicationParameters Parameters
    {
		get { return _parameters ?? (_parameters = Resources.Load("Parameters/ApplicationParameters") as ApplicationParameters); }
	}
}
