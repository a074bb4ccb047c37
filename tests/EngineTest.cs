using System;
using System.IO;
using UnityEngine;

// Base of every test: a fresh engine world, PlayerPrefs in a folder of its own, fixed random seed.
public abstract class EngineTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        EngineLoop.Reset();
        Directory.CreateDirectory(dataPath);
        Application.SetPersistentDataPath(dataPath);
        UnityEngine.Random.InitState(1);
    }

    public virtual void Dispose()
    {
        EngineLoop.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}
