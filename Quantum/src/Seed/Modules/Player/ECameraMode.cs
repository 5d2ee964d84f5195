/*
 * Two camera modes: first person and third person.
 */
namespace Quantum.Seed.Modules.Player {
    public enum ECameraMode {
        FirstPerson,
        ThirdPerson
    }
}
