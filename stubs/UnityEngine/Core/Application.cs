// Stand-in for Unity's UnityEngine.Application, PlayerPrefs, Cursor and SystemInfo (not the real engine): paths beside the program, values read from this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine {
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        static Assembly Entry => Assembly.GetEntryAssembly() ?? typeof(Application).Assembly;

        public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Assets");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "unity-standin", productName);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string productName => Entry.GetCustomAttribute<AssemblyProductAttribute>()?.Product ?? Entry.GetName().Name;
        public static string companyName => Entry.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company ?? "";

        // The program's informational version, without a source revision suffix.
        public static string version {
            get {
                string v = Entry.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? Entry.GetName().Version?.ToString() ?? "";
                int plus = v.IndexOf('+');
                return plus >= 0 ? v.Substring(0, plus) : v;
            }
        }

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused { get; internal set; } = true;

        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        public static NetworkReachability internetReachability =>
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static event Action quitting;

        // Sends OnApplicationQuit to the active behaviours and raises quitting; the host program itself keeps running.
        public static void Quit() {
            StandInHost.Broadcast("OnApplicationQuit");
            quitting?.Invoke();
        }

        public static void Quit(int exitCode) { Quit(); }

        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    // Kept in memory for the life of the program (Reset clears it).
    public static class PlayerPrefs {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetFloat(string key, float value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        public static void DeleteAll() { values.Clear(); }
        public static void Save() { }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor {
        public static CursorLockMode lockState { get; set; } = CursorLockMode.None;
        public static bool visible { get; set; } = true;
    }

    public enum OperatingSystemFamily { Other, MacOSX, Windows, Linux }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum GraphicsDeviceType { Null = 4, Vulkan = 21, OpenGLCore = 17, Direct3D11 = 2, Metal = 16 }

    // Read from this machine; no graphics device exists, so the graphics fields describe none.
    public class SystemInfo {
        public const string unsupportedIdentifier = "n/a";

        // Stable per machine: a hash of the machine id (or host name).
        public static string deviceUniqueIdentifier {
            get {
                string seed = Environment.MachineName;
                foreach (var file in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }) {
                    if (File.Exists(file)) { seed = File.ReadAllText(file).Trim(); break; }
                }
                using var sha = SHA1.Create();
                return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
            }
        }

        public static string deviceName => Environment.MachineName;
        public static string deviceModel => System.Runtime.InteropServices.RuntimeInformation.OSArchitecture + " PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily => OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows
            : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;

        public static string processorType {
            get {
                string model = CpuInfo("model name");
                return model ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
            }
        }

        // MHz, from /proc/cpuinfo where there is one, else 0.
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
