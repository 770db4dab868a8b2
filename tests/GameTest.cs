using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts a fresh engine with its own save folder and loads a scene the way the example host does;
// the stand-in server runs in-process on a free port for the whole run.
public abstract class GameTest : IDisposable
{
    static StandInServer s_server;
    protected static StandInServer Server => s_server ??= new StandInServer(FreePort(), Path.Combine(AppContext.BaseDirectory, "Data"));
    readonly string _data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Directory.CreateDirectory(_data);
        Application.persistentDataPath = _data;
        EngineHost.Reset();
        UnityEngine.Random.InitState(1);   // the same enemy moves every run
        // A new play session starts with the game's statics fresh (Unity reloads the domain); the engine stand-in
        // restarts the clock per test, so the pad's connection check, the pill's hide time and the once-per-session
        // onboarding of an earlier test are put back.
        const BindingFlags S = BindingFlags.NonPublic | BindingFlags.Static;
        typeof(GamepadInput).GetField("_nextConnCheck", S).SetValue(null, 0f);
        typeof(MobileInteractionButton).GetField("_shown", S).SetValue(null, false);
        typeof(MobileInteractionButton).GetField("_hiddenAt", S).SetValue(null, -10f);
        typeof(MobileInteractionButton).GetField("_lastShownFrame", S).SetValue(null, -10);
        typeof(GameUISystem).GetField("_obSessionDone", S).SetValue(null, false);
    }

    static int FreePort()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // Loads a scene as `dotnet run --project example [--mobile] [--gamepad]` does.
    protected void Load(string scene = "Game", bool mobile = false, bool gamepad = false)
    {
        GameScenes.Mobile = mobile;
        GameScenes.Gamepad = gamepad;
        GameScenes.ServerUrl = Server.BaseUrl;
        GameScenes.Register();
        SceneManager.LoadScene(scene);
        EngineHost.Run(0.1f);
    }

    // Typed host commands, as on the example's stdin.
    protected void Do(params string[] commands)
    {
        foreach (var c in commands) Program.Run(c);
    }

    protected static List<string> ScreenText => UIHost.ScreenText();

    protected static bool OnScreen(string text) => ScreenText.Any(t => t.Contains(text));

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>(true);

    public void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(_data, true); } catch (IOException) { }
    }
}
