using System.Linq;
using ELRENOR;
using SylaZo.Scripts.SRP;
using UnityEngine;
using Xunit;

// The start's boot path: splash, start scene, the first level played by the game's bot, the result saved,
// back on the world map, the walk achievement completed in the profile; then a second boot from that save.
public class PlayerTests : MetaTestBase
{
    [Fact]
    public void Boot_PlaysTheFirstShiftSavesItsResult_SecondBootStartsFromTheSave()
    {
        PlayerRun.Setup(PlayerRun.FindRepoRoot(), dataPath);

        Assert.True(PlayerRun.RunUntil(PlayerRun.BackOnWorldMap, 30 * 60 * 10));
        Assert.Equal("Ivy", PlayerData.CurrentProfileName);
        ScoreSystem.LevelResult result = ScoreSystem.GetLevelResult(GameData.Shift);
        Assert.NotNull(result);
        Assert.True(result.bestScore > 0);
        Assert.Equal(1, result.playedCount);
        Assert.Equal(100f, PlayerData.LoadFloat("_Walker"));

        EngineLoop.Reset();
        PlayerRun.Setup(PlayerRun.FindRepoRoot(), dataPath);

        Assert.True(PlayerRun.RunUntil(PlayerRun.BackOnWorldMap, 30 * 60 * 10));
        Assert.Equal(1, PlayerData.ProfilesCount);
        Assert.Equal(result.bestScore, ScoreSystem.GetLevelResult(GameData.Shift).bestScore);
        Assert.Null(Object.FindObjectOfType<LevelScheduler>());
    }

    // A second order at the station where the customer already sits is served there: the bot walks each customer
    // to the dig station once and sends the hero there once an order (two customers of two digs: 2 + 4 moves).
    [Fact]
    public void Autoplay_SecondOrderAtTheSameStation_OnlyTheHeroIsSentAgain()
    {
        PlayerRun.Setup(PlayerRun.FindRepoRoot(), dataPath);
        foreach (CustomerParameters customer in GameData.Customers)
            customer.orderList.Add(new CustomerParameters.Order(GameData.DigStation, GameData.Dig));

        Assert.True(PlayerRun.RunUntil(PlayerRun.BackOnWorldMap, 30 * 60 * 10));
        Assert.Equal(6, logs.Count(l => l.StartsWith("Init move to DigStation ")));
    }

    // Each frame renders the enabled cameras through the game's pipeline, whose screenshot pass the results
    // popup's blur asks for.
    [Fact]
    public void Render_TheLevelGoesThroughTheGamesPasses_TheResultsBlurGetsItsScreenshot()
    {
        SylaZoRenderPipeline.ScreenshotRenderTexture = null;
        PlayerRun.Setup(PlayerRun.FindRepoRoot(), dataPath);

        Assert.True(PlayerRun.RunUntil(() => Object.FindObjectOfType<BlurTransitionHandler>() != null, 30 * 60 * 10));
        EngineLoop.RunFrames(2);
        Assert.Equal(Camera.main.pixelWidth, SylaZoRenderPipeline.ScreenshotRenderTexture.width);
    }
}
