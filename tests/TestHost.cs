using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide player, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A new player process for each test: no objects, a fresh PlayerPrefs file, the
/// example's scene builders registered.</summary>
public abstract class TestHost
{
    protected TestHost()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
        // A closed local port: the remote settings fail at once and keep their defaults.
        Environment.SetEnvironmentVariable("FIREBASE_URL", "http://127.0.0.1:9");
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        Scenes.Register();
    }

    /// <summary>Loads a scene made by the given builder and runs its first frame.</summary>
    protected static void Scene(string name, Action build)
    {
        Engine.RegisterScene(name, build);
        Engine.LoadScene(name);
        Engine.Frame();
    }

    /// <summary>Starts as the player does (the splash and its managers), then opens the scene.</summary>
    protected static void Boot(string scene)
    {
        Engine.LoadScene("Splash");
        Engine.Frame();
        Engine.LoadScene(scene);
        Engine.Frame();
    }

    protected static GameManager Game => GameManager.instance;
    protected static int Health => Kit.Get<int>(Game, "playerHealth");

    /// <summary>The name of the active scene.</summary>
    protected static string Active => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>Runs one typed command, as the example takes it.</summary>
    protected static void Do(string command) => Commands.Execute(command);

    /// <summary>What the console prints while the action runs.</summary>
    protected static string Output(Action action)
    {
        TextWriter old = Console.Out;
        StringWriter captured = new StringWriter();
        Console.SetOut(captured);
        try { action(); }
        finally { Console.SetOut(old); }
        return captured.ToString();
    }
}
