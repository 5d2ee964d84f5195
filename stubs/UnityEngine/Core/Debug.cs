// Stand-in for Unity's UnityEngine.Debug, UnityException and Time (not the real engine): log lines with their level on the console; time kept by the stand-in frame loop.
using System;
using System.Linq;

namespace UnityEngine {
    public class UnityException : Exception {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception innerException) : base(message, innerException) { }
    }

    public static class Debug {
        // A development build: the program was compiled without optimisation (a Debug configuration).
        public static bool isDebugBuild =>
            System.Reflection.Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(System.Diagnostics.DebuggableAttribute), false)
                .OfType<System.Diagnostics.DebuggableAttribute>().Any(d => d.IsJITOptimizerDisabled) ?? false;

        static void Write(string level, object message) { Console.WriteLine("[" + level + "] " + message); }

        public static void Log(object message) { Write("Log", message); }
        public static void Log(object message, Object context) { Write("Log", message); }
        public static void LogFormat(string format, params object[] args) { Write("Log", string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogWarning(object message, Object context) { Write("Warning", message); }
        public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogError(object message, Object context) { Write("Error", message); }
        public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
        public static void LogException(Exception exception, Object context) { Write("Exception", exception); }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f) { }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float levelLoadTime;
    }
}
