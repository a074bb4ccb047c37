/*
 * Describes a game to start; StartGameWithClient pairs it with a customer and runs it.
 */
using ELRENOR;
using UnityEngine;

[System.Serializable]
public class StartGame : ServiceResult
{
	public ResultGame gamePrefab;

	public override void Execute()
	{
		Debug.LogError("you can't Execute a StartGame on its own. Generate a StartGameWithClient");
	}

	public override int GetMaxMoodGain()
	{
		return gamePrefab.GetMaxMoodGain();
	}

	public override string ToString()
	{
		return "Start game" + gamePrefab.name;
	}
}

public class StartGameWithClient
{
	public StartGame gameToStart;
	public Customer customer;

	/// <summary>
	/// Runs the prefab as a MiniGame if it is one, otherwise as a SimpleGame, and does nothing for
	/// a missing prefab or any other type.
	/// </summary>
	public void Execute()
	{
		if (gameToStart.gamePrefab == null)
		{
			return;
		}

		MiniGame miniGame = gameToStart.gamePrefab as MiniGame;

		if (miniGame)
		{
			miniGame.Run(customer, false);
			return;
		}

		SimpleGame simpleGame = gameToStart.gamePrefab as SimpleGame;
		if (simpleGame)
		{
			simpleGame.Play(new CustomerSimpleGameDataProvider(customer));
		}
	}
}
