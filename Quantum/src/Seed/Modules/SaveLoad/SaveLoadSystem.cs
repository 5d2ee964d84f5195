/*
 * Turns the live transient objects into one JSON save per slot and rebuilds them on load, taking
 * file location and encryption from an ISaveLoadConfig. Saving groups live instances by type, lets
 * each type's ISaveLoadHandler shape its entry, and wraps the entries with version, timestamp and
 * game version. Loading reads the file, resolves each entry's handler from stored type metadata
 * and recreates instances through the transient factory. On a client, some entries are copied from
 * the previous file and the new data is merged over it. A config must be set, by Awake or
 * setConfig, before any other call.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;
using System;
using System.Linq;
using System.Collections.Generic;
using Quantum.Core.Objects;
using Quantum.Core.Processes;
using Quantum.Seed.Facades;
using Quantum.Seed.Modules.Encryption;
using Quantum.Utils;
using UnityEngine;
using UnityEngine.Networking;

namespace Quantum.Seed.Modules.SaveLoad {
    public class SaveLoadSystem : MonoObject, ISaveLoadSystem {
        /// <summary>
        /// Found on the same GameObject in Awake; if none is there it stays null until setConfig,
        /// and every path-based method dereferences it.
        /// </summary>
        private ISaveLoadConfig config;
        /// <summary>
        /// Stays DateTime.MinValue until a load finds an updated_at value.
        /// </summary>
        private DateTime lastUpdatedAtSaveData;
        /// <summary>
        /// Checked in insertion order by isSaveDataDeprecated.
        /// </summary>
        private readonly List<DeprecationConfig> deprecationConfigs = new();

        private const byte Version = 3;

        private const string MetadataKey = "metadata";
        private const string MetadataInstanceTypeKey = "instance_type";
        private const string MetadataInstanceAssemblyNameKey = "instance_assembly_name";

        private const string DataKey = "data";

        private const string VersionKey = "version";
        private const string GameVersionKey = "game_version";
        private const string UpdatedAtKey = "updated_at";

        public event Action<JObject> OnBeforeSave;
        public event Action<JObject> OnAfterSave;
        public event Action<JObject> OnBeforeLoad;
        public event Action<JObject> OnAfterLoad;

        protected override void Awake() {
            base.Awake();

            config = GetComponent<ISaveLoadConfig>();
        }

        public void setConfig(ISaveLoadConfig _config) {
            config = _config;
        }

        public void addDeprecationConfig(DeprecationConfig _deprecationConfig) {
            deprecationConfigs.Add(_deprecationConfig);
        }

        public DateTime getLastUpdatedAt() {
            return lastUpdatedAtSaveData;
        }

        /// <summary>
        /// A missing file makes this a silent no-op. Every step gets the same JObject, so an
        /// OnBeforeLoad handler can alter the data before transients are rebuilt.
        /// </summary>
        public void load(string _slotName) {
            JObject _saveData = getSaveDataFromFile(_slotName);
            if (_saveData == null)
                return;

            OnBeforeLoad?.Invoke(_saveData);
            extractUpdatedAt(_saveData);
            generateTransients(_saveData);
            OnAfterLoad?.Invoke(_saveData);
        }

        public bool isSaveDataExists(string _slotName) {
            return LocalFileUtil.isExist(config.getSaveFilePath(_slotName));
        }

        /// <summary>
        /// Throws when the file is absent instead of returning false. Otherwise the file is read
        /// and parsed again; the result is true as soon as one config flags it, and false when
        /// there are no configs.
        /// </summary>
        public bool isSaveDataDeprecated(string _slotName) {
            string _filePath = config.getSaveFilePath(_slotName);
            if (!LocalFileUtil.isExist(_filePath)) {
                throw new System.Exception($"Save file {_filePath} does not exist. Please check with isSaveDataExists() first.");
            }
            
            var _saveData = getSaveDataFromFile(_slotName);
            return deprecationConfigs.Any(_deprecationConfig => _deprecationConfig.isDeprecated(_saveData));
        }

        /// <summary>
        /// Returns null when the file does not exist and decrypts only when the config asks for it.
        /// A malformed or wrongly decrypted file makes JObject.Parse throw.
        /// </summary>
        private JObject getSaveDataFromFile(string _slotName) {
            string _saveDataPath = config.getSaveFilePath(_slotName);
            if (!LocalFileUtil.isExist(_saveDataPath)) 
                return null;
            
            string _fileData = LocalFileUtil.readText(_saveDataPath);
            if (config.isEncrypted()) {
                _fileData = config.decrypt(_fileData);
            }

            return JObject.Parse(_fileData);
        }

        /// <summary>
        /// Expects data to be an object keyed by saveDataKey, each value holding a data array and a
        /// metadata object. Entries that are not objects, have no resolvable handler, are flagged
        /// skipSaveLoad or lack the array are skipped, as are non-object array elements.
        /// </summary>
        private void generateTransients(JObject _saveData) {
            JObject _saveDataItems = _saveData[DataKey]?.ToObject<JObject>();
            if (_saveDataItems == null)
                return;
            
            foreach (JProperty _item in _saveDataItems.Properties()) {
                if (_item.Value is not JObject _value) 
                    continue;
                
                ISaveLoadHandler _saveLoadHandler = getHandler(_value);
                if (_saveLoadHandler == null || _saveLoadHandler.skipSaveLoad) 
                    continue;
                
                JArray _transientDataArray = _value[DataKey]?.ToObject<JArray>();
                if (_transientDataArray == null) 
                    continue;

                // Each element is reshaped by mutateDataBeforeLoad and built by the factory. It is
                // then passed with the whole data object to mutateDataAfterLoad, so the handler
                // can read other entries.
                foreach (JObject _transientData in _transientDataArray.Children<JObject>()) {
                    ITransient _transientInstance = Transient<TransientFactory>.fromMultiplayerData(
                        _saveLoadHandler.mutateDataBeforeLoad(_transientData));
                    _saveLoadHandler.mutateDataAfterLoad(_transientInstance, _saveDataItems);
                }
            }
        }

        /// <summary>
        /// The handler type comes from the string type,assembly in metadata. A missing name gives
        /// null, and any exception during creation is logged and also gives null, so
        /// generateTransients skips that entry and the load continues.
        /// </summary>
        private ISaveLoadHandler getHandler(JObject _value) {
            string _instanceTypeString = _value[MetadataKey]?[MetadataInstanceTypeKey]?.ToObject<string>();
            if (_instanceTypeString == null) {
                return null;
            }
                
            string _instanceAssemblyName = _value[MetadataKey]?[MetadataInstanceAssemblyNameKey]?.ToObject<string>();
            if (_instanceAssemblyName == null) {
                return null;
            }

            try {
                return (ISaveLoadHandler) Transient<TransientFactory>.make(
                    System.Type.GetType($"{_instanceTypeString},{_instanceAssemblyName}"), null, false
                );
            } catch (System.Exception _exception) {
                Debug.LogException(_exception);
                return null;
            }
        }

        private void extractUpdatedAt(JObject _saveData) {
            JToken _updatedAt = _saveData[UpdatedAtKey];
            if (_updatedAt != null)
                lastUpdatedAtSaveData = DateTime.Parse(_updatedAt.ToObject<string>());
        }

        public void save(string _slotName) {
            // A client reads the existing file first, because it reuses parts of its earlier save.
            JObject _saveData = getSaveData(_slotName);
            // Serialization happens after this event, so changes made in OnBeforeSave end up in
            // the file.
            OnBeforeSave?.Invoke(_saveData);
            string _saveDataPath = config.getSaveFilePath(_slotName);
            // Compact JSON, encrypted when the config enables it, then written over the slot file.
            string _fileData = _saveData.ToString(Formatting.None);
            if (config.isEncrypted()) {
                _fileData = config.encrypt(_fileData);
            }

            LocalFileUtil.saveText(_saveDataPath, _fileData);
            OnAfterSave?.Invoke(_saveData);
        }

        /// <summary>
        /// Builds one entry per transient type. Each type key is instantiated through the factory
        /// and cast to ISaveLoadHandler, so every type in the table must implement it or the cast
        /// throws.
        /// </summary>
        private JObject getSaveData(string _slotName) {
            bool _isClient = !Facades.Seed.NetworkManager.isHostOrSinglePlayer();
            JObject _standardSaveData = _isClient ? getSaveDataFromFile(_slotName) : null;
            Dictionary<Type, Dictionary<int, ITransient>> _transientTable =
                BaseTransient.getAllTransientInstances();
            JObject _saveDataItems = new();

            foreach (KeyValuePair<Type, Dictionary<int, ITransient>> _item in _transientTable) {
                ISaveLoadHandler _saveLoadHandler = (ISaveLoadHandler) Transient<TransientFactory>.make(_item.Key, null, false);
                if (_saveLoadHandler.skipSaveLoad)
                    continue;

                // For a client whose handler has skipSaveLoadIfConnectAsClient set, the entry is
                // copied unchanged from the previous file. With no file, or no entry under that
                // key, the result is null and the type is left out.
                JObject _saveDataItem =
                    _isClient && _saveLoadHandler.skipSaveLoadIfConnectAsClient
                        ? getSaveDataItemFromExistingSaveData(_standardSaveData, _saveLoadHandler)
                        : getSaveDataItem(_item.Value, _saveLoadHandler);

                if (_saveDataItem == null)
                    continue;

                // Types that share a saveDataKey overwrite each other, and the one enumerated last
                // wins.
                _saveDataItems[_saveLoadHandler.saveDataKey] = _saveDataItem;
            }

            if (_isClient) {
                _saveDataItems = mergeSaveDataWithExistingSaveData(_saveDataItems, _standardSaveData);
            }

            // The timestamp is UTC text in the fixed yyyy-MM-dd HH:mm:ss pattern, which
            // extractUpdatedAt parses back on load.
            return new JObject {
                [VersionKey] = Version,
                [UpdatedAtKey] = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"),
                [GameVersionKey] = Facades.Seed.Version.getVersion(),
                [DataKey] = _saveDataItems
            };
        }

        // Save Data from Host is JSON String - Save Data client is JObject Serialized. When parse with ToObject<JObject>(),
        // all number that is long, it will be converted to Double by default. It will make problem when user add new
        // item in payload because it will send from  client. For workaround, Client Save Data will merge with
        // their latest existing save. Host save data will be prioritize.
        private JObject mergeSaveDataWithExistingSaveData(JObject _saveData, JObject _existingSaveData) {
            // With no previous file or data object, the new items are returned as they are.
            JObject _existingDataItems = _existingSaveData?[DataKey]?.ToObject<JObject>();
            if (_existingDataItems == null)
                return _saveData;

            JsonMergeSettings _mergeSettings = new() {
                MergeArrayHandling = MergeArrayHandling.Replace,
                MergeNullValueHandling = MergeNullValueHandling.Merge
            };

            // The previous items are the base and the new items are merged over them, with arrays
            // replaced whole and nulls overwriting. For previous keys a and b and new key a, a
            // takes the new content and b survives unchanged.
            _existingDataItems.Merge(_saveData, _mergeSettings);
            return _existingDataItems;
        }

        private JObject getSaveDataItemFromExistingSaveData(JObject _existingSaveData,
            ISaveLoadHandler _saveLoadHandler) {
            // Null when there is no previous save or no entry under this handler's key.
            return _existingSaveData?[DataKey]?[_saveLoadHandler.saveDataKey]?.ToObject<JObject>();
        }

        /// <summary>
        /// Produces the data-plus-metadata shape that generateTransients and getHandler read back.
        /// The instance dictionary's int keys are dropped, and array order follows the dictionary's
        /// enumeration.
        /// </summary>
        private JObject getSaveDataItem(Dictionary<int, ITransient> _transientInstances,
            ISaveLoadHandler _saveLoadHandler) {
            JArray _dataArray = new();

            foreach (var _item in _transientInstances) {
                var _transientData = _item.Value.toJson();
                _transientData = _saveLoadHandler.mutateDataBeforeSave(_item.Value, _transientData);
                _dataArray.Add(_transientData);
            }

            return new JObject {
                [DataKey] = _dataArray,
                [MetadataKey] = _saveLoadHandler.getSaveDataMetadata()
            };
        }
    }
}
