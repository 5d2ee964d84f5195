using Quantum.Core.Objects;

namespace Quantum.Seed.Modules.Player {
    /// <summary>
    /// Networked character controller that keeps the player's camera perspective.
    /// </summary>
    public class OnlineThirdPersonControllerLogic : QuantumNetworkBehaviour {
        public ECameraMode cameraMode = ECameraMode.ThirdPerson;

        /// <summary>
        /// Switches between first and third person.
        /// </summary>
        public virtual void toggleCameraMode() {
            cameraMode = cameraMode == ECameraMode.FirstPerson ? ECameraMode.ThirdPerson : ECameraMode.FirstPerson;
        }
    }
}
