// Stand-in for UnityEngine.Application (Unity engine): data path, platform flags set by the host, Quit, OpenURL.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);

        static string s_DataPath;
        // Host: set it, or set the GAME_DATA_PATH environment variable; default ~/.local/share/GameStandIn.
        public static string persistentDataPath
        {
            get
            {
                string p = s_DataPath;
                if (string.IsNullOrEmpty(p)) p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "GameStandIn");
                Directory.CreateDirectory(p);
                return p;
            }
            set { s_DataPath = value; }
        }

        public static bool isMobilePlatform { get; set; }
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static event Action quitting;

        public static void Quit() { Quit(0); }
        /// <summary>
        /// Only raises quitting once and sets a flag, whereas Unity ends the player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (!EngineHost.QuitRequested) quitting?.Invoke();
            EngineHost.QuitRequested = true;
        }

        /// <summary>
        /// Prints the URL instead of opening it as Unity does.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }
}
