// Stand-in for the game's remote endpoints (the leaderboard relay, the feedback endpoint and the briefing
// script host), which cannot be had here: a small HTTP server on 127.0.0.1 that computes every answer from
// what it has stored, in memory, and serves the briefing data file and its images from a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class StandInServer : IDisposable
{
    class Entry { public string Id, Name; public int Score; public long Order; }

    readonly HttpListener _listener = new HttpListener();
    readonly Dictionary<string, Entry> _scores = new Dictionary<string, Entry>();
    readonly List<string> _feedback = new List<string>();
    readonly string _briefingFolder;
    long _order;

    public int Port { get; }
    public string BaseUrl => $"http://127.0.0.1:{Port}";
    public IReadOnlyList<string> Feedback { get { lock (_feedback) return _feedback.ToList(); } }

    // briefingFolder holds briefing.json and the images it names.
    public StandInServer(int port, string briefingFolder)
    {
        Port = port;
        _briefingFolder = briefingFolder;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
        Task.Run(Loop);
    }

    async Task Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            try { Handle(ctx); }
            catch (Exception e) { Reply(ctx, 500, Json(new JsonObject { ["success"] = false, ["error"] = e.Message })); }
        }
    }

    void Handle(HttpListenerContext ctx)
    {
        var req = ctx.Request;
        string path = req.Url.AbsolutePath.TrimEnd('/');
        string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
        Console.WriteLine($"[server] {req.HttpMethod} {req.Url.PathAndQuery} {body}");

        if (path.EndsWith("/leaderboard-relay") && req.HttpMethod == "POST")
        {
            if (string.IsNullOrEmpty(req.Headers["x-game-token"])) { Reply(ctx, 401, Json(new JsonObject { ["success"] = false, ["error"] = "missing x-game-token" })); return; }
            Reply(ctx, 200, Json(Submit(JsonNode.Parse(body))));
        }
        else if (path.EndsWith("/leaderboard") && req.HttpMethod == "GET")
        {
            int.TryParse(req.QueryString["limit"], out int limit);
            Reply(ctx, 200, Json(Top(limit > 0 ? limit : 10)));
        }
        else if (path.EndsWith("/feedback") && req.HttpMethod == "POST")
        {
            JsonNode.Parse(body);
            lock (_feedback) _feedback.Add(body);
            Reply(ctx, 200, Json(new JsonObject { ["success"] = true, ["stored"] = _feedback.Count }));
        }
        else if (path.EndsWith("/briefing") && req.HttpMethod == "GET")
        {
            var rows = JsonNode.Parse(File.ReadAllText(Path.Combine(_briefingFolder, "briefing.json")))["data"];
            foreach (var row in rows.AsArray())
            {
                string image = (string)row["briefingImage"];
                if (!string.IsNullOrEmpty(image) && !image.Contains("://")) row["briefingImage"] = $"{BaseUrl}/images/{image}";
            }
            Reply(ctx, 200, Json(new JsonObject { ["success"] = true, ["data"] = rows.DeepClone() }));
        }
        else if (path.Contains("/images/") && req.HttpMethod == "GET")
        {
            string file = Path.Combine(_briefingFolder, Path.GetFileName(path));
            if (!File.Exists(file)) { Reply(ctx, 404, "not found"); return; }
            Reply(ctx, 200, File.ReadAllBytes(file), "image/png");
        }
        else Reply(ctx, 404, Json(new JsonObject { ["success"] = false, ["error"] = "no such endpoint" }));
    }

    JsonObject Submit(JsonNode row)
    {
        string id = (string)row["player_id"];
        string name = (string)row["player_name"];
        int score = (int)row["score"];
        bool inserted = false, updated = false, ignored = false;
        lock (_scores)
        {
            if (!_scores.TryGetValue(id, out var e)) { _scores[id] = new Entry { Id = id, Name = name, Score = score, Order = _order++ }; inserted = true; }
            else if (score > e.Score) { e.Score = score; e.Name = name; e.Order = _order++; updated = true; }
            else ignored = true;
        }
        return new JsonObject { ["success"] = true, ["inserted"] = inserted, ["updated"] = updated, ["ignored"] = ignored };
    }

    JsonObject Top(int limit)
    {
        var entries = new JsonArray();
        lock (_scores)
        {
            int rank = 1;
            foreach (var e in _scores.Values.OrderByDescending(e => e.Score).ThenBy(e => e.Order).Take(limit))
                entries.Add(new JsonObject { ["rank"] = rank++, ["player_name"] = e.Name, ["score"] = e.Score });
        }
        return new JsonObject { ["success"] = true, ["entries"] = entries };
    }

    static string Json(JsonNode node) => node.ToJsonString();

    static void Reply(HttpListenerContext ctx, int status, string text) => Reply(ctx, status, Encoding.UTF8.GetBytes(text), "application/json");

    static void Reply(HttpListenerContext ctx, int status, byte[] data, string type)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = type;
        ctx.Response.ContentLength64 = data.Length;
        ctx.Response.OutputStream.Write(data, 0, data.Length);
        ctx.Response.Close();
    }

    public void Dispose() { _listener.Stop(); _listener.Close(); }
}
