using System;
using System.IO;
using ELRENOR;
using UnityEngine;

// Base of every test: a fresh engine world and game state, PlayerPrefs in a folder of its own, fixed random seed.
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(dataPath);
        Application.SetPersistentDataPath(dataPath);
        UnityEngine.Random.InitState(1);
        // The game's own static state that outlives a scene.
        PopupManager.stack = null;
        PauseManager.IsPaused = false;
        PauseMenu.IsOpen = false;
        BaseCheatManager.keysActive = true;
    }

    public virtual void Dispose()
    {
        GameEventSystem.UnregisterFromAllEvents(PlayerRun.Context);
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
