// Stand-in for the game's HTTP server: takes the game's POSTs on any path (also in the form a
// proxy receives them), bound to 127.0.0.1 only. As a proxy it answers CONNECT, so an https
// request reaches it too: it shows a certificate for the host asked for, signed by an authority
// of its own that it writes to GameServer.crt in the working folder. Commands: "echo" returns its data;
// "order-score" keeps each uid's best score in memory and answers the top five, the ranks around
// the player and the player's rank; anything else answers errno 1. A request with no uid is
// given a new one.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Server.Kestrel.Https;
using Microsoft.Extensions.Hosting;

public class GameServer
{
    readonly Dictionary<string, int> best = new Dictionary<string, int>();
    readonly List<string> uids = new List<string>();
    /// <summary>The commands received, in order.</summary>
    public readonly List<string> Received = new List<string>();
    public WebApplication App { get; private set; }

    /// <summary>The authority that signs the certificates the server shows; the game trusts it through SSL_CERT_FILE.</summary>
    static readonly X509Certificate2 Authority = NewCertificate("CN=Game server stand-in", null);
    public static readonly string AuthorityFile = Path.GetFullPath("GameServer.crt");

    public static void Main(string[] args)
    {
        var server = Start(args.Length > 0 ? int.Parse(args[0]) : 8080);
        Console.WriteLine("game server on http://127.0.0.1:" + server.Port + ", its certificates signed by " + AuthorityFile);
        server.App.WaitForShutdownAsync().Wait();
    }

    /// <summary>Starts listening on 127.0.0.1:port (0 picks a free port), and on a free port for the https that CONNECT carries.</summary>
    public static GameServer Start(int port)
    {
        var server = new GameServer();
        File.WriteAllText(AuthorityFile, Authority.ExportCertificatePem());
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(kestrel =>
        {
            kestrel.Listen(IPAddress.Loopback, port, listen => listen.Use(next => connection => server.Connect(connection, next)));
            kestrel.Listen(IPAddress.Loopback, 0, listen => listen.UseHttps(new HttpsConnectionAdapterOptions
            {
                ServerCertificateSelector = (connection, host) => NewCertificate("CN=" + host, host),
            }));
        });
        server.App = builder.Build();
        server.App.Run(server.Handle);
        server.App.StartAsync().Wait();
        return server;
    }

    public int Port { get { return new Uri(App.Urls.First(u => u.StartsWith("http:"))).Port; } }

    /// <summary>
    /// A proxy's CONNECT is answered and the connection carried on to the https port; anything
    /// else is read as plain HTTP.
    /// </summary>
    async Task Connect(ConnectionContext connection, ConnectionDelegate next)
    {
        var input = connection.Transport.Input;
        var read = await input.ReadAsync();
        var head = Encoding.ASCII.GetString(read.Buffer.ToArray());
        while (head.StartsWith("CONNECT ") && !head.Contains("\r\n\r\n") && !read.IsCompleted)
        {
            input.AdvanceTo(read.Buffer.Start, read.Buffer.End);
            read = await input.ReadAsync();
            head = Encoding.ASCII.GetString(read.Buffer.ToArray());
        }
        if (!head.StartsWith("CONNECT "))
        {
            input.AdvanceTo(read.Buffer.Start);
            await next(connection);
            return;
        }
        input.AdvanceTo(read.Buffer.GetPosition(head.IndexOf("\r\n\r\n") + 4));
        await connection.Transport.Output.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
        using (var tunnel = new TcpClient())
        {
            await tunnel.ConnectAsync(IPAddress.Loopback, new Uri(App.Urls.First(u => u.StartsWith("https:"))).Port);
            var stream = tunnel.GetStream();
            await Task.WhenAny(input.CopyToAsync(stream), stream.CopyToAsync(connection.Transport.Output.AsStream()));
        }
    }

    /// <summary>A certificate for host signed by the authority, or, with no host, the authority itself.</summary>
    static X509Certificate2 NewCertificate(string subject, string host)
    {
        var key = ECDsa.Create();
        var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256);
        var from = DateTimeOffset.UtcNow.AddDays(-1);
        if (host == null)
        {
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            return request.CreateSelfSigned(from, from.AddYears(1));
        }
        var names = new SubjectAlternativeNameBuilder();
        names.AddDnsName(host);
        request.CertificateExtensions.Add(names.Build());
        return request.Create(Authority, from, from.AddDays(30), Guid.NewGuid().ToByteArray()).CopyWithPrivateKey(key);
    }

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
