// Stand-in for the game's HTTP server: takes the game's POSTs on any path (also in the form a
// proxy receives them), bound to 127.0.0.1 only. Commands: "echo" returns its data;
// "order-score" keeps each uid's best score in memory and answers the top five, the ranks around
// the player and the player's rank; anything else answers errno 1. A request with no uid is
// given a new one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;

public class GameServer
{
    readonly Dictionary<string, int> best = new Dictionary<string, int>();
    readonly List<string> uids = new List<string>();
    /// <summary>The commands received, in order.</summary>
    public readonly List<string> Received = new List<string>();
    public WebApplication App { get; private set; }

    public static void Main(string[] args)
    {
        var server = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("game server on http://127.0.0.1:" + server.App.Urls.First().Split(':').Last());
        server.App.WaitForShutdownAsync().Wait();
    }

    /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port).</summary>
    public static GameServer Start(int port)
    {
        var server = new GameServer();
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        server.App = builder.Build();
        server.App.Run(server.Handle);
        server.App.StartAsync().Wait();
        return server;
    }

    public int Port { get { return new Uri(App.Urls.First()).Port; } }

    async Task Handle(HttpContext context)
    {
        if (context.Request.Method != "POST")
        {
            context.Response.StatusCode = 405;
            return;
        }
        var request = JsonNode.Parse(await new StreamReader(context.Request.Body).ReadToEndAsync()).AsObject();
        var reply = Answer(request);
        context.Response.ContentType = "application/json";
        await context.Response.WriteAsync(reply.ToJsonString());
    }

    JsonObject Answer(JsonObject request)
    {
        lock (best)
        {
            var cmd = (string)request["cmd"];
            var uid = (string)request["uid"];
            if (string.IsNullOrEmpty(uid))
            {
                uid = "player" + (uids.Count + 1);
                uids.Add(uid);
            }
            Received.Add(cmd);
            var data = request["data"] as JsonObject ?? new JsonObject();
            if (cmd == "echo") return Reply(0, uid, data.DeepClone());
            if (cmd != "order-score") return Reply(1, uid, new JsonObject());

            int score = (int)data["score"], old;
            best[uid] = best.TryGetValue(uid, out old) ? Math.Max(old, score) : score;
            var ranking = best.OrderByDescending(p => p.Value).ThenBy(p => uids.IndexOf(p.Key)).Select(p => p.Key).ToList();
            int order = ranking.IndexOf(uid) + 1;
            var top = new JsonObject();
            for (int rank = 1; rank <= Math.Min(5, ranking.Count); rank++) top[rank.ToString()] = Entry(ranking[rank - 1]);
            var around = new JsonObject();
            for (int rank = Math.Max(1, order - 1); rank <= Math.Min(ranking.Count, order + 1); rank++) around[rank.ToString()] = Entry(ranking[rank - 1]);
            return Reply(0, uid, new JsonObject { ["userlist"] = top, ["around"] = new JsonObject { ["data"] = around }, ["order"] = order });
        }
    }

    JsonObject Entry(string uid) { return new JsonObject { ["uid"] = uid, ["score"] = best[uid] }; }

    static JsonObject Reply(int errno, string uid, JsonNode data)
    {
        return new JsonObject { ["errno"] = errno, ["uid"] = uid, ["data"] = data };
    }
}
