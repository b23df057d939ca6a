// Stand-in for Unity's Screen, SystemInfo, Application and Debug: a plain replacement so the game's scripts run outside the engine.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; set; } = 480;
        public static int height { get; set; } = 800;
        public static float dpi { get; set; } = 160;
    }

    public static class SystemInfo
    {
        public static string deviceModel => "Stand-in device";
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url) => Host.Out.WriteLine("open " + url);
    }

    public static class Debug
    {
        public static void LogWarning(object message) => Host.Out.WriteLine("warning: " + message);
        public static void LogError(object message) => Host.Out.WriteLine("error: " + message);
    }
}
