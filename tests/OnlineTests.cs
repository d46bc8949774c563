/*
 * Runs the online features against a local GameServer: each test starts one on port 0, reads back
 * the port it got, points http_proxy at it in place of GameTest's closed port and SSL_CERT_FILE at
 * its authority file, and Dispose stops it before GameTest's cleanup. Send posts scores as other
 * players, Restart runs the game again in a separate process on the same save, and server.Received
 * lists the commands the server got.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game against the server stand-in, reached through the http_proxy setting, its authority trusted.</summary>
public class OnlineTests : GameTest
{
    readonly GameServer server = GameServer.Start(0);

    public OnlineTests()
    {
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.Port);
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", GameServer.AuthorityFile);
    }

    public override void Dispose()
    {
        server.App.StopAsync().Wait();
        base.Dispose();
    }

    /// <summary>Another player's score, sent as the game sends it from a device of its own.</summary>
    static GALLERA.HttpResponse Send(string cmd, object score)
    {
        var own = PlayerPrefs.GetString("GX.HttpClient.Uid");
        // Without the stored uid the client logs in as a new player; the uid is put back after the
        // reply so the test's own player keeps it.
        PlayerPrefs.DeleteKey("GX.HttpClient.Uid");
        var client = new GX.HttpClient { LoginUrl = Global.HTTP.LoginUrl, GameID = 306, ZoneID = 301 };
        var request = new HttpRequest(cmd, null);
        request["score"] = score;
        GALLERA.HttpResponse reply = null;
        IEnumerator send = client.Send(request, r => reply = r);
        // The coroutine is stepped by hand: once to send, then, after waiting up to 10 s for
        // pending requests, once more so the reply reaches the callback.
        send.MoveNext();
        Engine.AwaitRequests(TimeSpan.FromSeconds(10));
        send.MoveNext();
        PlayerPrefs.SetString("GX.HttpClient.Uid", own);
        return reply;
    }

    [Fact]
    public void LeaderboardShowsTopFiveAndTheRowsAroundThePlayer()
    {
        // Six other players; the own 4200 ranks fourth, so 1000 and 500 fall outside the top five.
        foreach (var score in new[] { 9000, 7000, 5000, 3000, 1000, 500 }) Send("order-score", score);
        UserData.Instance.HighScore = 4200;
        Play();
        Run("click buttonRanking", "wait 1");
        Assert.Equal(Vector3.zero, RankingWindow.RankingUI.transform.localPosition);
        var top = Enumerable.Range(0, 5).Select(i => Text("TopFiveList/Item" + i + "/Score"));
        Assert.Equal(new[] { "9000", "7000", "5000", "4200", "3000" }, top);
        Assert.Equal("player1", Text("TopFiveList/Item0/Name"));
        var around = Enumerable.Range(0, 3).Select(i => Text("MainRolesList/Item" + i + "/position") + " " + Text("MainRolesList/Item" + i + "/Score"));
        // The rows around the player are ranks 3 to 5, the player's own in the middle with the
        // special background.
        Assert.Equal(new[] { "3 5000", "4 4200", "5 3000" }, around);
        Assert.Equal(Global.HTTP.Uid, Text("MainRolesList/Item1/Name"));
        var backgrounds = Enumerable.Range(0, 3).Select(i => GameObject.Find("MainRolesList/Item" + i + "/uiBlack").GetComponent<UITexture>().mainTexture.name);
        Assert.Equal(new[] { "NormalBackGround", "SpecialBackGround", "NormalBackGround" }, backgrounds);
        Assert.False(Active("ShowInternetBox"));

        // Started again on the same saved data, the player keeps its uid and is listed once.
        var shown = Restart("click buttonRanking", "wait 1", "show");
        Assert.Contains("MainRolesList/Item1/Name = " + Global.HTTP.Uid + "\n", shown);
        // Had the restart made a second uid, 4200 would fill two places and push 3000 off fifth.
        Assert.Contains("TopFiveList/Item4/Score = 3000\n", shown);
    }

    /// <summary>Starts the program anew in a process of its own, in the saved data's folder, and types the commands.</summary>
    static string Restart(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            WorkingDirectory = Path.GetDirectoryName(PlayerPrefs.FilePath),
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using (var host = Process.Start(start))
        {
            // All commands go in at once, ended by quit, and input is closed before the output is
            // read to its end.
            host.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            host.StandardInput.Close();
            var output = host.StandardOutput.ReadToEnd();
            host.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void LeaderboardOfflineShowsOnlyTheLocalHighScore()
    {
        UserData.Instance.HighScore = 4200;
        Play();
        Run("network none", "click buttonRanking", "wait 0.5");
        // With the network off nothing is requested and only the local row is shown.
        Assert.Empty(server.Received);
        Assert.False(Active("TopFiveList") || Active("MainRolesList"));
        Assert.Equal("我", Text("NonRolesList/RankingItem/Name"));
        Assert.Equal("4200", Text("NonRolesList/RankingItem/Score"));
        Assert.True(Active("ShowNonInternet"));
        Assert.Equal(Vector3.zero, RankingWindow.RankingUI.transform.localPosition);
    }

    [Fact]
    public void LeaderboardStaysClosedWithoutAnAnswerOrAfterItsNoticeIsClosed()
    {
        // Requests go over https: a server whose certificate is not trusted gets nothing.
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", null);
        Assert.True(Send("echo", 0).IsError);
        Assert.Empty(server.Received);
        Environment.SetEnvironmentVariable("SSL_CERT_FILE", GameServer.AuthorityFile);
        // An unknown command also comes back as an error.
        Assert.True(Send("no-such-command", 0).IsError);
        Play();
        // Closing the notice before the answer still sends the request but keeps the leaderboard
        // off screen with empty rows.
        Run("click buttonRanking", "click NetworkingShow/buttonExit", "wait 1");
        Assert.Contains("order-score", server.Received);
        Assert.True(NetworkingShow.isQuit);
        Assert.NotEqual(Vector3.zero, RankingWindow.RankingUI.transform.localPosition);
        Assert.Equal("", Text("TopFiveList/Item0/Score"));

        server.App.StopAsync().Wait();
        // With the server stopped the request fails: a network error is logged and the menu still
        // works.
        Run("click buttonRanking", "wait 1");
        Assert.Contains("网络连接有问题", Log);
        Assert.NotEqual(Vector3.zero, RankingWindow.RankingUI.transform.localPosition);
        Assert.False(Active("ShowInternetBox"));
        Run("click button_Start", "wait 0.1");
        Assert.Equal("LoadingScene", Application.loadedLevelName);
    }

    [Fact]
    public void FailWindowCancelSendsOnlyANewHighScore()
    {
        UserData.Instance.HighScore = 9999;
        FailLevelThree();
        Run("click FailShow/buttonCancel", "wait 0.5");
        Assert.Equal("MenuScene", Application.loadedLevelName);
        // 9999 beats the round's 2000, so nothing is sent.
        Assert.Empty(server.Received);

        UserData.Instance.HighScore = 0;
        FailLevelThree();
        Run("click FailShow/buttonCancel", "wait 0.5");
        // From a high score of 0 the 2000 is new and is sent once; a later query shows it in the
        // first userlist entry.
        Assert.Equal(new[] { "order-score" }, server.Received);
        var best = (Dictionary<string, object>)Send("order-score", 0).Data<Dictionary<string, object>>("userlist")["1"];
        Assert.Equal(2000, best["score"]);
    }

    [Fact]
    public void HttpTestEchoesTwiceInTurn()
    {
        Play();
        // The test scene's TEST button sends two echoes, each answered with errno 0.
        Run("load HttpTest", "wait 0.1", "gui TEST", "wait 1");
        Assert.Contains(Log, l => l.StartsWith("1st return: {\"errno\":0"));
        Assert.Contains(Log, l => l.StartsWith("2nd return: {\"errno\":0"));
        Assert.Contains("Error=False: hello world", Log);
        Assert.Equal(new[] { "echo", "echo" }, server.Received);
    }
}
