/*
 * Contract for a runtime model whose attributes are exchanged as a JObject, extending IData, with
 * a parallel name-keyed map of UnityEngine.Object attributes; both kinds can be replaced or
 * merged, and single keys can be watched through UnityAction listeners. Besides attributes a model
 * carries typed metadata, named single and list relations to other transients, snapshots
 * restorable by key, a persistent id next to its own id, and instance tracking. Serialization
 * comes as plain JSON and as multiplayer JSON, string and byte forms, alongside a
 * setMultiplayerSendRelations switch.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;


namespace Quantum.Core.Data.Transient {
    public interface ITransient : IData {
        void onCreated();
        /// <summary>
        /// _forceSetPrimaryKey defaults to false; the JObject overload of mergeAttributes takes the
        /// same optional flag.
        /// </summary>
        void setAttributes(JObject _attributes, bool _forceSetPrimaryKey = false);
        void setAttributes(Dictionary<string, UnityEngine.Object> _attributes);

        void mergeAttributes(JObject _attributes, bool _forceSetPrimaryKey = false);
        void mergeAttributes(Dictionary<string, UnityEngine.Object> _attributes);
        void mergeAttributes(ITransient _transient);
        JObject getAttributes();

        void setMetadata<T>(string _key, T _value);
        T getMetadata<T>(string _key);
        void removeMetadata(string _key);
        void removeAllMetadata();
        JObject toMultiplayerJson();
        byte[] toMultiplayerByteArray();
        string toMultiplayerJsonString();
        void setMultiplayerSendRelations(bool _status);

        Dictionary<string, UnityEngine.Object> getUnityObjectAttributes();
        T getAttribute<T>(string _id);
        void setAttribute<T>(string _id, T _value);
        void removeAttribute(string _id);
        bool hasAttribute(string _id);
        void addAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action);
        void removeAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action);

        /// <summary>
        /// The constraint limits the target type to ITransient implementations; _trackInstance
        /// defaults to true, unlike the other optional booleans here, which default to false.
        /// </summary>
        TTargetModel transform<TTargetModel>(bool _trackInstance = true) where TTargetModel : ITransient;
        ITransient clone();
        ITransient snapshot(string _key);
        ITransient getSnapshot(string _key);
        /// <summary>
        /// The bool result lets a caller see the outcome of restoring the snapshot stored under
        /// that key.
        /// </summary>
        bool restoreSnapshot(string _snapshotKey);
        
        void setRelation(string _relationName, ITransient _model);
        ITransient getRelation(string _relationName);
        void setListRelation(string _relationName, List<ITransient> _models);
        void appendListRelation(string _relationName, ITransient _transient);
        void removeTransientInListRelation(string _relationName, ITransient _relationTransient);
        ITransient findTransientInListRelation(string _relationName, int _id);
        List<ITransient> getListRelation(string _relationName);
        void removeRelation(string _relationName);
        bool hasRelation(string _relationName);

        void setPersistentId(int _persistentId);
        int getPersistentId();
        int getId();

        void trackInstance();
        bool isInstanceTracked();
        void removeTrackedInstance();

        string toJsonString();
        ITransient changeInstanceReference();
        void destroy(bool _destroyRelations = false);
    }
}
