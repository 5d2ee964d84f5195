/*
 * String keys for the position and rotation entries of sandbox data.
 */
namespace Quantum.Seed.Modules.FSandbox.Data {
    public static class SandboxDataAttribute {
        public const string POSITION = "position";
        public const string ROTATION = "rotation";
    }
}
