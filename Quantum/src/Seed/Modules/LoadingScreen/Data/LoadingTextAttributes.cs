/*
 * Attribute keys for a loading text record: id and text.
 */
namespace Quantum.Seed.Modules.LoadingScreen.Data {
    public static class LoadingTextAttributes {
        public const string ID = "id";
        public const string TEXT = "text";
    }
}
