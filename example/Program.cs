// The example host: does Unity's part for the game's scripts on the stand-in engine. It registers the scenes
// (GameScenes), loads the first, runs the frame loop and reads typed commands from stdin:
//   wait S | press KEY | hold KEY S | axis NAME V | scroll N | tap X Y | click TEXT | type TEXT | drag NAME DX DY |
//   screen | sounds | where NAME | scene NAME | quit
// Options: --mobile (mobile platform), --gamepad (a pad connected), --server URL (the stand-in server; default
// GAME_SERVER_URL or http://127.0.0.1:5080).
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float Frame = 1f / 60f;

    public static int Main(string[] args)
    {
        GameScenes.Mobile = args.Contains("--mobile");
        GameScenes.Gamepad = args.Contains("--gamepad");
        int s = Array.IndexOf(args, "--server");
        if (s >= 0 && s + 1 < args.Length) GameScenes.ServerUrl = args[s + 1];
        GameScenes.Register();
        SceneManager.LoadScene(0);
        EngineHost.Run(0.1f);

        string line;
        while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (line == "quit") break;
            try { Run(line); }
            catch (Exception e) { Console.WriteLine($"! {line}: {e.Message}"); }
        }
        return 0;
    }

    static float F(string v) => float.Parse(v, CultureInfo.InvariantCulture);

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    public static void Run(string line)
    {
        string[] p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(p[0].Length).Trim();
        switch (p[0])
        {
            case "wait": EngineHost.Run(F(p[1])); return;
            case "press": InputDevice.Press(Key(p[1])); break;
            case "hold": InputDevice.Hold(Key(p[1]), F(p[2])); EngineHost.Run(F(p[2])); break;
            case "axis": InputDevice.SetAxis(p[1], F(p[2])); break;
            case "scroll": InputDevice.Scroll(F(p[1])); break;
            case "tap": UIHost.Tap(new Vector2(F(p[1]), F(p[2]))); break;
            case "click": if (!UIHost.Click(rest)) Console.WriteLine($"! no visible button '{rest}'"); break;
            case "type": UIHost.Type(rest); break;
            case "drag": UIHost.Drag(p[1], F(p[2]), F(p[3])); break;
            case "scene": SceneManager.LoadScene(rest); break;
            case "screen":
                Console.WriteLine("--- screen ---");
                foreach (var t in UIHost.ScreenText()) Console.WriteLine(t);
                Console.WriteLine("--------------");
                return;
            case "sounds":   // what the speakers give out: each playing source, its clip, volume through the listener, pitch
                Console.WriteLine("--- sounds ---");
                if (AudioListener.pause) Console.WriteLine("(listener paused: silent)");
                else foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>())
                    if (a.isPlaying) Console.WriteLine($"{a.name}: {(a.lastClipPlayed != null ? a.lastClipPlayed.name : "-")} vol {a.volume * AudioListener.volume:0.00} pitch {a.pitch:0.00}");
                Console.WriteLine("--------------");
                return;
            case "where":    // the world's stand-in read-out: position, scale, point on the screen and health
                foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                {
                    if (!t.name.Contains(rest)) continue;
                    bool overlay = t is RectTransform && t.GetComponentInParent<Canvas>() is Canvas c && c.renderMode == RenderMode.ScreenSpaceOverlay;
                    var scr = overlay || Camera.main == null ? t.position : Camera.main.WorldToScreenPoint(t.position);
                    string hp = t.GetComponent<DroneHealth>() is DroneHealth d ? $" health {d.GetCurrentHealth():0.#}"
                        : t.GetComponent<PlayerHitPoint>() is PlayerHitPoint ph ? $" health {ph.CurrentHealth:0.#}"
                        : t.GetComponent<TowerHitPoint>() is TowerHitPoint th ? $" health {th.CurrentHealth:0.#}"
                        : t.GetComponent<HitPoint>() is HitPoint h ? $" health {h.CurrentHealth:0.#}" : "";
                    Console.WriteLine(FormattableString.Invariant($"{t.name}: at {t.position} scale {t.lossyScale} screen ({scr.x:0}, {scr.y:0}){hp}"));
                }
                return;
            default: Console.WriteLine($"! unknown command '{p[0]}'"); return;
        }
        EngineHost.Run(4 * Frame);
    }
}
