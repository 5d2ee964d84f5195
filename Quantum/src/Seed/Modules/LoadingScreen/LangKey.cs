/*
 * Internal language key for the loading label.
 */
namespace Quantum.Seed.Modules.LoadingScreen {
    internal static class LangKey {
        public const string LOADING = "Loading";
    }
}
