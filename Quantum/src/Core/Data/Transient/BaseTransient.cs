/*
 * Declares the abstract contract for transient data models: attributes held as JSON or as engine
 * objects, metadata, relations to other models, snapshots, instance tracking, multiplayer
 * serialization and save/load hooks. Subclasses implement all of it except a static instance
 * registry and ToString, which the base supplies. ToString delegates to the subclass's
 * toJsonString.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Quantum.Core.Converters;
using Quantum.Core.Loaders;
using RestSharp.Extensions;
using UnityEngine;
using UnityEngine.Events;
using Mirror;
using Newtonsoft.Json;

namespace Quantum.Core.Data.Transient
{
    public abstract class BaseTransient : ITransient, ISaveLoadHandler
{
        /// <summary>
        /// Static, so one registry is shared by every subclass for the life of the app domain; it
        /// is keyed first by concrete type and then by an int key.
        /// </summary>
        protected static readonly Dictionary<Type, Dictionary<int, ITransient>> instances = new Dictionary<Type, Dictionary<int, ITransient>>();
        public abstract JObject toJson();
        public abstract void onCreated();

        /// <summary>
        /// JSON attributes and engine-object attributes have separate overloads, matching the two
        /// kinds of value that AttributeEventData carries.
        /// </summary>
        public abstract void setAttributes(JObject _attributes, bool _forceSetPrimaryKey = false);
        public abstract void setAttributes(Dictionary<string, UnityEngine.Object> _attributes);
        public abstract void mergeAttributes(JObject _attributes, bool _forceSetPrimaryKey = false);
        public abstract void mergeAttributes(Dictionary<string, UnityEngine.Object> _attributes);
        public abstract void mergeAttributes(ITransient _transient);
        public abstract JObject getAttributes();
        public abstract void setMetadata<T>(string _key, T _value);
        public abstract T? getMetadata<T>(string _key);
        public abstract void removeMetadata(string _key);
        public abstract void removeAllMetadata();
        /// <summary>
        /// The multiplayer state is offered in three forms, as a JObject, a byte array and a JSON
        /// string.
        /// </summary>
        public abstract JObject toMultiplayerJson();
        public abstract byte[] toMultiplayerByteArray();
        public abstract string toMultiplayerJsonString();
        public abstract void setMultiplayerSendRelations(bool _status);
        public abstract Dictionary<string, UnityEngine.Object> getUnityObjectAttributes();

        public abstract T? getAttribute<T>(string _id);
        public abstract void setAttribute<T>(string _id, T? _value);
        public abstract void removeAttribute(string _id);
        public abstract bool hasAttribute(string _id);
        /// <summary>
        /// Listeners are handed AttributeEventData, which carries the new and previous value either
        /// as JSON tokens or as engine objects.
        /// </summary>
        public abstract void addAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action);
        public abstract void removeAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action);

        /// <summary>
        /// The constraint requires the target type to be a transient itself, and _trackInstance
        /// defaults to true.
        /// </summary>
        public abstract TTargetModel transform<TTargetModel>(bool _trackInstance = true) where TTargetModel : ITransient;

        public abstract ITransient clone();
        public abstract ITransient snapshot(string _key);
        public abstract ITransient getSnapshot(string _key);
        public abstract bool restoreSnapshot(string _snapshotKey);

        public abstract void setRelation(string _relationName, ITransient? _model);
        /// <summary>
        /// The nullable return marks that a named relation may be absent; the list form below is
        /// nullable for the same reason.
        /// </summary>
        public abstract ITransient? getRelation(string _relationName);
        public abstract void setListRelation(string _relationName, List<ITransient> _models);
        public abstract void appendListRelation(string _relationName, ITransient _transient);
        public abstract void removeTransientInListRelation(string _relationName, ITransient _relationTransient);
        /// <summary>
        /// Looks up a member of a list relation by its int id.
        /// </summary>
        public abstract ITransient? findTransientInListRelation(string _relationName, int _id);
        public abstract List<ITransient>? getListRelation(string _relationName);
        public abstract void removeRelation(string _relationName);
        public abstract bool hasRelation(string _relationName);

        // Binary hack
        public abstract void setPersistentId(int _persistentId);
        public abstract int getPersistentId();
        public abstract int getId();

        // Instance management
        public static Dictionary<Type, Dictionary<int, ITransient>> getAllTransientInstances()
        {
            // Returns the live dictionary rather than a copy, so a caller that changes it changes
            // the registry for every subclass.
            return instances;
        }
        public abstract void trackInstance();
        public abstract bool isInstanceTracked();
        public abstract void removeTrackedInstance();
        public abstract string toJsonString();
        public abstract ITransient changeInstanceReference();
        /// <summary>
        /// _destroyRelations defaults to false.
        /// </summary>
        public abstract void destroy(bool _destroyRelations = false);

        // SaveLoad
        public abstract bool skipSaveLoad { get; }
        public abstract string saveDataKey { get; }
        public abstract bool saveRelations { get; }
        public abstract bool skipSaveLoadIfConnectAsClient { get; }

        /// <summary>
        /// Both pre-hooks take and return a JObject, and the after-load hook also receives the
        /// transient that was loaded.
        /// </summary>
        public abstract JObject mutateDataBeforeSave(ITransient _transient, JObject _data);
        public abstract JObject mutateDataBeforeLoad(JObject _data);
        public abstract void mutateDataAfterLoad(ITransient _transient, JObject _data);
        public abstract JObject getSaveDataMetadata();

        // Main Method
        public override string ToString()
        {
            // Logging a transient or concatenating it into a string therefore shows the subclass's
            // JSON text.
            return this.toJsonString();
        }
    }
}
