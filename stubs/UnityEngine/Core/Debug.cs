// Stand-in for Unity's UnityEngine.Debug and Time (not the real engine): log lines with their level on the console; time kept by the stand-in frame loop.
using System;
using System.Linq;

namespace UnityEngine {
    public static class Debug {
        // A development build: the program was compiled without optimisation (a Debug configuration).
        public static bool isDebugBuild =>
            System.Reflection.Assembly.GetEntryAssembly()?.GetCustomAttributes(typeof(System.Diagnostics.DebuggableAttribute), false)
                .OfType<System.Diagnostics.DebuggableAttribute>().Any(d => d.IsJITOptimizerDisabled) ?? false;

        static void Write(string level, object message) { Console.WriteLine("[" + level + "] " + message); }

        public static void Log(object message) { Write("Log", message); }
        public static void LogWarning(object message) { Write("Warning", message); }
        public static void LogError(object message) { Write("Error", message); }
        public static void LogException(Exception exception) { Write("Exception", exception); }
    }

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        internal static int frameCount { get; set; }
    }
}
