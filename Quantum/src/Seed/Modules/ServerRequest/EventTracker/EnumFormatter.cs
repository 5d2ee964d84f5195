/*
 * Two naming styles for formatting enum names: screaming snake case and Pascal case.
 */
namespace Quantum.Seed.Modules.ServerRequest.EventTracker {
    public enum EnumFormatter {
        ScreamingSnakeCase,
        PascalCase,
    }
}
