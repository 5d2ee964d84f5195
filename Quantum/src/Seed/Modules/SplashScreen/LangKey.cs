/*
 * Internal language key for the splash screen skip label.
 */
namespace Quantum.Seed.Modules.SplashScreen {
    internal static class LangKey {
        public const string SKIP = "Skip";       
    }
}
