// Stand-in for UnityEngine.Screen (Unity engine): screen size (1920x1080 unless the host sets it) and safe area.
namespace UnityEngine
{
    public static class Screen
    {
        static int s_Width = 1920, s_Height = 1080;
        static Rect? s_SafeArea;

        public static int width { get => s_Width; set => s_Width = value; }
        public static int height { get => s_Height; set => s_Height = value; }
        // Host may set it; by default the whole screen.
        public static Rect safeArea { get => s_SafeArea ?? new Rect(0, 0, s_Width, s_Height); set => s_SafeArea = value; }
        public static float dpi => 96f;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int w, int h, bool fullscreen) { s_Width = w; s_Height = h; fullScreen = fullscreen; }
    }
}
