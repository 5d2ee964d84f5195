/*
 * A ScriptableObject database that holds persistent records from two sources, an
 * inspector-serialized list and optional TSV rows, and builds transients from them. load must run
 * first. It calls the setup hook, where a subclass can set the TSV path or a custom merger, and
 * installs DefaultDataMerger if no merger was set. It then points the merger at this database, has
 * each serialized record extract its attributes and, when a TSV path is set, parses the file into
 * GenericPersistent rows. createTransient, mergeAttributes and generateTransients all go through
 * the merger.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Transient;
using Quantum.Core.Loaders;
using UnityEngine;

namespace Quantum.Core.Data.Persistent
{
    public class PersistentDatabase<TSerializableObjectPersistent> : ScriptableObject, IPersistentDatabase where TSerializableObjectPersistent : ISerializableObjectPersistent
    {
        [SerializeField] public List<TSerializableObjectPersistent> scriptableObjectData = new List<TSerializableObjectPersistent>();
        private string tsvPath;
        protected List<IGenericPersistent> tsvData;

        private IPersistentDataMerger dataMerger;

        public async Task load()
        {
            // setup runs before setupDataMerger, so a merger passed to setDataMerger inside setup
            // is kept rather than replaced by the default.
            setup();
            setupDataMerger();
            await loadData();
        }

        protected virtual void setup()
        {
        }

        private void setupDataMerger()
        {
            if (dataMerger == null)
            {
                dataMerger = new DefaultDataMerger();
            }

            dataMerger.setPersistentDatabase(this);
        }

        protected virtual async Task loadData()
        {
            loadScriptableObjectData();
            await loadTsvData();
        }

        private void loadScriptableObjectData()
        {
            if (scriptableObjectData == null)
            {
                return;
            }

            foreach (TSerializableObjectPersistent scriptableData in scriptableObjectData)
            {
                scriptableData.load();
            }
        }

        public T createTransient<T>(int _persistentId, bool? _trackInstance = true) where T : ITransient
        {
            // The transient is built first and the merger fills in its attributes afterwards, so
            // the returned object already carries the record's data.
            T transient = (T) Transient<TransientFactory>.make(typeof(T), null, _trackInstance, _persistentId);
            
            dataMerger.mergeAttributes(transient, _persistentId);

            return transient;
        }

        public void mergeAttributes(ITransient _transient, int _persistentId)
        {
            dataMerger.mergeAttributes(_transient, _persistentId);
        }

        public void generateTransients<T>() where T : ITransient
        {
            // TSV rows drive generation only when there are more of them than serialized records.
            // For example, 10 rows and 4 records create 10 transients, while 4 rows and 4 records
            // use the 4 records.
            if (tsvData != null && tsvData.Count > scriptableObjectData.Count) { 
                foreach (IGenericPersistent genericPersistent in tsvData)
                {
                    createTransient<T>(genericPersistent.getId());
                }
                return;
            }
            
            foreach (TSerializableObjectPersistent serializableObjectPersistent in scriptableObjectData)
            {
                createTransient<T>(serializableObjectPersistent.getId());
            }
        }

        private async Task loadTsvData()
        {
            if (string.IsNullOrWhiteSpace(tsvPath))
            {
                return;
            }

            // The list is replaced on every load, so rows from an earlier load are dropped.
            tsvData = new List<IGenericPersistent>();

            TsvLoader loadFromTsv = new TsvLoader();
            var jsonDatas = await loadFromTsv.toJArrayAsync(tsvPath, false);

            // Only object elements of the parsed array become rows, and each row's getId later
            // requires an "id" key.
            foreach (var jsonData in jsonDatas.Children<JObject>())
            {
                tsvData.Add(new GenericPersistent(jsonData));
            }
        }

        protected void setTsvFilePath(string _path)
        {
            tsvPath = _path;
        }

        protected void setDataMerger(IPersistentDataMerger _dataMerger)
        {
            dataMerger = _dataMerger;
        }

        public List<ISerializableObjectPersistent> getScriptableObjectData()
        {
            // Builds a new list typed to the interface, so adding to the result does not change
            // scriptableObjectData.
            List<ISerializableObjectPersistent> serializableObjectPersistents = new List<ISerializableObjectPersistent>();
            foreach (var scriptableObjectPersistent in scriptableObjectData)
            {
                serializableObjectPersistents.Add(scriptableObjectPersistent);
            }
            return serializableObjectPersistents;
        }

        public List<IGenericPersistent> getTsvData()
        {
            return tsvData;
        }

        public List<TSerializableObjectPersistent> getSerializableObjectPersistents()
        {
            return scriptableObjectData;
        }
    }
}
