// Stands in for UnityEngine.Screen: a fixed portrait phone screen whose size and orientation the host may set.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 1080;

        public static int height { get; set; } = 1920;

        public static float dpi { get; set; } = 420f;

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
    }
}
