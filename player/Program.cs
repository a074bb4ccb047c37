// Player (engine player's part): the console start. Boots the game from the splash scene, runs the frame
// loop while the game plays, and ends once the game is back on the world map with its loading screen closed.
using System;
using System.IO;
using ELRENOR;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string root = PlayerRun.FindRepoRoot();
        PlayerRun.Setup(root, Path.Combine(root, "player", "bin", "PersistentData"));

        bool done = PlayerRun.RunUntil(PlayerRun.BackOnWorldMap, 30 * 60 * 10);
        Application.Quit();
        ScoreSystem.LevelResult result = ScoreSystem.GetLevelResult(GameData.Shift);
        Console.WriteLine(done ? "[player] back on the world map" : "[player] the run did not reach the world map");
        Console.WriteLine("[player] profile \"" + PlayerData.CurrentProfileName + "\", saved " + ScoreSystem.KeyForLocationAndBalancing(GameData.Digsite, GameData.Shift) + ": "
            + (result == null ? "none" : "best score " + result.bestScore + ", played " + result.playedCount + " time(s), day " + result.dayCount));
        return done ? 0 : 1;
    }
}
