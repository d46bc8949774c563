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

    public void Dispose()
    {
        Engine.Logged -= Log.Add;
        Engine.Reset();
        Directory.Delete(folder, true);
    }
}
