// Stand-in server's start: `dotnet run --project stubs/Server -- --port 5080` serves the game's remote endpoints on 127.0.0.1.
using System;
using System.IO;
using System.Threading;

public static class ServerMain
{
    public static void Main(string[] args)
    {
        int port = 5080;
        string data = Path.Combine(AppContext.BaseDirectory, "Data");
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            if (args[i] == "--data") data = args[i + 1];
        }
        using var server = new StandInServer(port, data);
        Console.WriteLine($"Stand-in server on {server.BaseUrl} (leaderboard: /api/leaderboard-relay, /api/leaderboard; feedback: /api/feedback; briefing: /api/briefing)");
        var quit = new ManualResetEvent(false);
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
        quit.WaitOne();
    }
}
