// Stand-in for the Unity engine: Debug (Log prints a line, DrawLine draws nothing), Time and Application, kept plain.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Host.Print("log: " + message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }

    public static class Time
    {
        public const float step = 0.02f;

        public static float deltaTime { get { return step; } }
        public static float fixedDeltaTime { get { return step; } }
        public static float time { get { return (float)(Host.frameCount * (double)step); } }
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer,
    }

    public static class Application
    {
        /// <summary>WindowsPlayer unless the host sets another.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        /// <summary>The scene swaps at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Host.pendingScene = name;
        }

        public static void Quit()
        {
            Host.Quit();
        }
    }
}
