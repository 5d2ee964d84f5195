/*
 * Collects a snapshot of the device from Unity's SystemInfo into a nested JSON object and merges
 * it into its own attributes when the transient is set up. getDeviceInformation assembles the top
 * level from the graphics, OS and processor sections. Each section is built by its own virtual
 * method, so a subclass can replace one section without touching the others.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;
using UnityEngine.Device;

namespace Quantum.Seed.Modules.Player.Data {

    public class PlayerDeviceInfo : Transient<PlayerDeviceInfo> {

        protected override void setup() {
            base.setup();
            mergeAttributes(getDeviceInformation());
        }

        protected virtual JObject getDeviceInformation() {
            JObject graphics = getGraphics();
            JObject os = getOS();
            JObject processor = getProcessor();

            // Device type goes through ToString, so it is stored as the enum's name; the OS family
            // and graphics device type are instead converted with JToken.FromObject.
            return new JObject {
                { "name", SystemInfo.deviceName },
                { "model", SystemInfo.deviceModel },
                { "type", SystemInfo.deviceType.ToString() },
                { "graphics", graphics },
                { "os", os },
                { "processor", processor },
                { "system_memory_size", SystemInfo.systemMemorySize }
            };
        }

        protected virtual JObject getProcessor() {
            return new JObject {
                { "count", SystemInfo.processorCount },
                { "type", SystemInfo.processorType },
                { "frequency", SystemInfo.processorFrequency },
            };
        }

        protected virtual JObject getOS() {
            return new JObject {
                { "name", SystemInfo.operatingSystem },
                { "family", JToken.FromObject(SystemInfo.operatingSystemFamily)}
            };
        }

        protected virtual JObject getGraphics() {
            return new JObject {
                { "id", SystemInfo.graphicsDeviceID },
                { "name", SystemInfo.graphicsDeviceName },
                { "type", JToken.FromObject(SystemInfo.graphicsDeviceType)},
                { "vendor_id", SystemInfo.graphicsDeviceVendorID },
                { "vendor", SystemInfo.graphicsDeviceVendor },
                { "version", SystemInfo.graphicsDeviceVersion },
                { "memory_size", SystemInfo.graphicsMemorySize },
                { "multi_threading", SystemInfo.graphicsMultiThreaded },
            };
        }
    }
}
