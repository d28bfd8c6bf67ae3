// Stand-in for the engine's UnityEngine.Screen: the size of a window that is never opened (1280x720 unless set).
namespace UnityEngine
{
    public static class Screen
    {
        private static int s_Width = 1280;
        private static int s_Height = 720;

        public static int width { get => s_Width; set => s_Width = value > 0 ? value : 1; }
        public static int height { get => s_Height; set => s_Height = value > 0 ? value : 1; }

        /// <summary>Dots per inch of the (imagined) display.</summary>
        public static float dpi { get; set; } = 96f;

        public static bool fullScreen { get; set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
