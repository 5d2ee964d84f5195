// Stand-in for Unity's UnityEngine.Application, PlayerPrefs, Cursor and SystemInfo (not the real engine): paths beside the program, values read from this machine.
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace UnityEngine {
    public static class Application {
        static Assembly Entry => Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        // The running program's product name and version, as the player settings give them to a built game.
        public static string productName => Entry.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Entry.GetName().Name;

        public static string version {
            get {
                string v = Entry.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Entry.GetName().Version?.ToString() ?? "";
                int plus = v.IndexOf('+');
                return plus >= 0 ? v.Substring(0, plus) : v;
            }
        }

        // A built player; env var UNITY_STANDIN_EDITOR=1 runs it as inside the editor.
        public static bool isEditor => Environment.GetEnvironmentVariable("UNITY_STANDIN_EDITOR") == "1";
    }

    // Kept in memory for the life of the program (StandInHost.Reset clears it).
    public static class PlayerPrefs {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        public static void SetFloat(string key, float value) { floats[key] = value; }
        public static float GetFloat(string key, float defaultValue) { return floats.TryGetValue(key, out float v) ? v : defaultValue; }
        public static void DeleteAll() { floats.Clear(); }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public enum DeviceType { Desktop }

    public enum GraphicsDeviceType { Null = 4 }

    // Read from this machine; it has no graphics device, so the graphics values describe none (as a headless player reports).
    public class SystemInfo {
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => RuntimeInformation.OSArchitecture + " PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;
        public static string processorType => CpuInfo("model name") ?? RuntimeInformation.ProcessArchitecture.ToString();

        // MHz, from /proc/cpuinfo where it says, else 0.
        public static int processorFrequency => double.TryParse(CpuInfo("cpu MHz"), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double mhz) ? (int)mhz : 0;

        // Megabytes.
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;

        static string CpuInfo(string key) {
            try {
                if (!File.Exists("/proc/cpuinfo")) return null;
                foreach (var line in File.ReadLines("/proc/cpuinfo")) {
                    int colon = line.IndexOf(':');
                    if (colon > 0 && line.Substring(0, colon).Trim() == key) return line.Substring(colon + 1).Trim();
                }
            } catch (IOException) { }
            return null;
        }
    }
}

namespace UnityEngine.Device {
    // The device-side view of SystemInfo: the same values.
    public class SystemInfo : UnityEngine.SystemInfo { }
}
