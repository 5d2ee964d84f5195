/*
 * Builds each slot's save-file location from the local application data folder, a per-user folder
 * and the normalized slot name. It always reports encryption as on, passing text through
 * Base64Encryption with the serialized salt.
 */
using System;
using System.IO;
using Quantum.Core.Objects;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Encryption;
using Quantum.Utils;
using UnityEngine;

namespace Quantum.Seed.Modules.SaveLoad {
    public class DefaultSaveLoadConfig : BaseSaveLoadConfig {
        [SerializeField] string gameName = "Quantum";
        [SerializeField] string saveFolderName = "Saves";

        [SerializeField] string encryptionSalt = "RandomSalt";

        [SerializeField] bool usePlayerSettingsProductNameForDirPath = true;

        public override bool isEncrypted() {
            return true;
        }

        public override string encrypt(string _saveData) {
            return Base64Encryption.encrypt(_saveData, encryptionSalt, 3);
        }

        public override string decrypt(string _saveData) {
            return Base64Encryption.decrypt(_saveData, encryptionSalt, 3);
        }

        /// <summary>
        /// The resulting path has the form LocalApplicationData/product or game name/Steam id or
        /// device name/saveFolderName/normalized slot/SaveData.qsf.
        /// </summary>
        public override string getSaveFilePath(string _slotName) {
            return Path.Combine(getSaveSlotPath(_slotName), getSaveFileName());
        }

        string getSaveSlotPath(string _slotName) {
            string normalizedSlotName = LocalFileUtil.normalizeFolderName(_slotName);
            string steamId = Facades.Seed.Steam.getSteamId();
            // When the Steam id is null or empty, the machine's device name takes its place as the
            // per-user folder.
            steamId = string.IsNullOrEmpty(steamId) ? SystemInfo.deviceName : steamId;
            return Path.Combine(getDirectoryPath(), steamId, saveFolderName, normalizedSlotName);
        }

        string getSaveFileName() {
            return "SaveData.qsf";
        }

        private string getDirectoryPath() {
            string gameDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The product name from the version facade is used unless the flag is cleared, in
            // which case the serialized gameName is used.
            string actualGameDataDirName = usePlayerSettingsProductNameForDirPath ? Facades.Seed.Version.getProductName() : gameName;
            return gameDataPath + Path.DirectorySeparatorChar + actualGameDataDirName;
        }
    }
}
