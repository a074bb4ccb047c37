/*
 * Pairs two scene compositions, background levels and foreground characters, and creates both
 * empty.
 */
using System;
using UnityEngine;

[Serializable]
public class CinematicComposition
{
	public Composition levels;// BACKGROUND
	public Composition characters;// FOREGROUND

	public int spacingBetweenLocations {
		get {
			return 50;
		}
	}

	public CinematicComposition() {
		levels = new Composition();
		characters = new Composition();
	}
	/// <summary>
	/// True when at least one background scene path is set.
	/// </summary>
	protected bool ConditionnalHideHasSideLocations()
	{
		return levels.scenePaths != null && (levels.scenePaths.Count >= 1);
	}
}
