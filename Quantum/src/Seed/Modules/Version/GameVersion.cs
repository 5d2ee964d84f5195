using UnityEngine;

namespace Quantum.Seed.Modules.Version
{
    /// <summary>
    /// Reads the version and product name from the player settings.
    /// </summary>
    [CreateAssetMenu(fileName = "GameVersion", menuName = "Quantum/Seed/GameVersion", order = 0)]
    public class GameVersion : ScriptableObject
    {
        public string getVersion()
        {
            return Application.version;
        }

        public string getProductName()
        {
            return Application.productName;
        }
    }
}
