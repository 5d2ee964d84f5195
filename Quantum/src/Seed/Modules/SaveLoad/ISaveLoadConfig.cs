/*
 * Per-slot save file path, an encryption flag, and string encrypt and decrypt functions.
 */
namespace Quantum.Seed.Modules.SaveLoad {
    public interface ISaveLoadConfig {
        string getSaveFilePath(string _slotName);

        bool isEncrypted();
        
        string encrypt(string _saveData);
        
        string decrypt(string _saveData);
    }
}
