/// <summary>
/// Starts a button's game (a MiniGame or a SimpleGame) for the hero, the way StartGameWithClient
/// does it for a customer.
/// </summary>
public class StartGameWithButton
{
    public StartGame gameToStart;
    public ISimpleGamePointProvider button;

    public void Execute()
    {
        if (gameToStart == null || gameToStart.gamePrefab == null)
        {
            return;
        }

        MiniGame miniGame = gameToStart.gamePrefab as MiniGame;
        if (miniGame)
        {
            miniGame.Run(null, false);
            return;
        }

        SimpleGame simpleGame = gameToStart.gamePrefab as SimpleGame;
        if (simpleGame)
        {
            simpleGame.Play(new GameButtonSimpleGameDataProvider(button));
        }
    }
}
