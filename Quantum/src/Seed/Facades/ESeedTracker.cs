/*
 * Internal list of tracked lifecycle events: game initialisation and application quit.
 */
namespace Quantum.Seed.Facades {
    internal enum ESeedTracker {
        INIT_GAME,
        ON_APPLICATION_QUIT,
    }
}
