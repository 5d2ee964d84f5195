/*
 * Looks up a persistent record by id in both stores of a database and merges it into a transient.
 * The scriptable-object record's Unity object references and JSON attributes go in first, then the
 * TSV row's JSON attributes, so TSV values are applied last. setPersistentDatabase must be called
 * before mergeAttributes.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Quantum.Core.Data.Attribute;
using Quantum.Core.Data.Transient;

namespace Quantum.Core.Data.Persistent
{
    public class DefaultDataMerger : IPersistentDataMerger
    {
        private IPersistentDatabase persistentDatabase;

        public void mergeAttributes(ITransient _transient, int _persistentId)
        {
            mergeScriptableObjectAttributes(_transient, _persistentId);
            mergeTsvAttributes(_transient, _persistentId);
        }

        private void mergeTsvAttributes(ITransient _transient, int _persistentId)
        {
            // A null TSV list skips this step, and only the first row with a matching id is used.
            var foundPersistent = persistentDatabase.getTsvData()?.FirstOrDefault(_rowData => _rowData.getId() == _persistentId);
            
            if (foundPersistent != null)
            {
                _transient.mergeAttributes(foundPersistent.getAttributes(), false);
            }
        }

        private void mergeScriptableObjectAttributes(ITransient _transient, int _persistentId)
        {
            ISerializableObjectPersistent foundPersistent = persistentDatabase.getScriptableObjectData()?.FirstOrDefault(_rowData => _rowData.getId() == _persistentId);

            if (foundPersistent != null)
            {
                _transient.mergeAttributes(foundPersistent.getUnityObjectAttributes());
                _transient.mergeAttributes(foundPersistent.getAttributes(), false);
            }
        }

        public void setPersistentDatabase(IPersistentDatabase _persistentDatabase)
        {
            persistentDatabase = _persistentDatabase;
        }
    }
}
