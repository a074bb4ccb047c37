/*
 * Runs the cheat menu. Every category is shown except in-game cheats, which appear only while a
 * LevelScheduler singleton exists. Calls are built with TakeOffCallBuilder, and a lazy static
 * accessor creates the manager on a persistent "Cheat" object.
 */
using ELRENOR;
using System;
using UnityEngine;

public class CheatManager : BaseCheatManager
{
	private static CheatManager instance;
	
	protected override bool ShouldShowCategory(CheatCategory category)
	{
		switch (category)
		{
			case CheatCategory.Time:
            case CheatCategory.Global:
            case CheatCategory.Perf:
            case CheatCategory.Data:
                return true;
            case CheatCategory.InGame:
                return Singleton<LevelScheduler>.Instance != null;
            default:
				// An enum value not handled above throws instead of being hidden.
				throw new ArgumentOutOfRangeException(nameof(category), category, null);
		}
	}
	
	private void Start()
	{
		if (instance && instance != this)
		{
			throw new Exception("instance already existing");
		}
	}
	
	protected override CallBuilder GetBuilder(CheatInfo cheatInfo)
	{
		return new TakeOffCallBuilder(cheatInfo);
	}
	
	public static CheatManager Instance
	{
		get {
			// Unity's overloaded bool check also treats a destroyed instance as missing, so a
			// fresh one is created.
			if (!instance)
			{
				var go = new GameObject("Cheat");
				instance = go.AddComponent<CheatManager>();
				DontDestroyOnLoad(go);
			}
			return instance;
		}
	}
}
