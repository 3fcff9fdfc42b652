using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new player process for each test: no objects, a fresh PlayerPrefs file.</summary>
public abstract class TestHost
{
    protected TestHost()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
        Engine.Reset();
        PlayerPrefs.DeleteAll();
    }

    /// <summary>Loads a scene made by the given builder and runs its first frame.</summary>
    protected static void Scene(string name, Action build)
    {
        Engine.RegisterScene(name, build);
        Engine.LoadScene(name);
        Engine.Frame();
    }
}
