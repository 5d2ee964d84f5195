/*
 * Declares what a save configuration must supply: where a slot's file lives, whether saved text is
 * encrypted, and the two-way text transform.
 */
using Quantum.Core.Objects;
using Quantum.Seed.Facades;

namespace Quantum.Seed.Modules.SaveLoad {
    public abstract class BaseSaveLoadConfig : MonoObject, ISaveLoadConfig {
        public abstract string getSaveFilePath(string _slotName);

        public abstract bool isEncrypted();

        public abstract string encrypt(string _saveData);

        public abstract string decrypt(string _saveData);
    }
}
