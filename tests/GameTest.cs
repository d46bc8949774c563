using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        // No server unless a test starts one: requests go to a closed port on this machine.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:1");
        BlockMatrix.ifGoldWindow = BlockMatrix.ifshock = GameManager.ifUploadData = NetworkingShow.isQuit = false;
        BottomBar.CountClick = 0;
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

    protected static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

    /// <summary>Saves a game as the pause window does; rows are given top first, one letter a tile.</summary>
    protected static void SaveBoard(int level, int score, params string[] rows)
    {
        var tiles = new List<BlockItemInfo>();
        for (int i = 0; i < rows.Length; i++)
            for (int col = 0; col < rows[i].Length; col++)
                if (rows[i][col] != '.')
                    tiles.Add(new BlockItemInfo { tag = Array.Find(Scenes.Kinds, k => k[0] == rows[i][col]), x = rows.Length - 1 - i, y = col });
        UserData.Instance.BlockMatrix = tiles;
        UserData.Instance.Level = level;
        UserData.Instance.GetScoreObj = score;
    }

    /// <summary>The board as `show` prints it, top row first.</summary>
    protected static string[] Board()
    {
        var lines = Host.Show().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        return lines.Skip(lines.Length - 9).ToArray();
    }

    /// <summary>Starts the program and continues the saved game up to the board.</summary>
    protected void Continue()
    {
        Play();
        Run("click button_Continue", "wait 2");
    }

    /// <summary>Plays level 3 from a saved board to a score of 2000, short of its target.</summary>
    protected void FailLevelThree()
    {
        SaveBoard(3, 0, "aap");
        Continue();
        Run("tap 0 0", "tap 0 0", "wait 7");
        Assert.True(Active("FailShow"));
    }

    public virtual void Dispose()
    {
        Engine.Logged -= Log.Add;
        Engine.Reset();
        Directory.Delete(folder, true);
    }
}
