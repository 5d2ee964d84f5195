/*
 * Splash intro video events to track: start, end and skip.
 */
namespace Quantum.Seed.Modules.SplashScreen {
    public enum ESplashScreenEventTracker {
        SKIP_VIDEO_INTRO,
        START_VIDEO_INTRO,
        END_VIDEO_INTRO
    }
}
