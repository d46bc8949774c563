using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh player for each test: empty saved data in a temp folder, no scene loaded.</summary>
public abstract class GameTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        PlayerPrefs.FilePath = Path.Combine(folder, "PlayerPrefs.json");
        Engine.Reset();
        Engine.Logged += Log.Add;
    }

    /// <summary>Starts the program as a player does: MenuScene loaded, its first frame run.</summary>
    protected void Play() { Host.Start(); }

    /// <summary>Types the commands into the host; returns what they print.</summary>
    protected string Run(params string[] commands)
    {
        var output = "";
        foreach (var command in commands) output += Host.Run(command);
        return output;
    }

    protected static bool Active(string name) { return GameObject.Find(name) != null; }

    public void Dispose()
    {
        Engine.Logged -= Log.Add;
        Engine.Reset();
        Directory.Delete(folder, true);
    }
}
