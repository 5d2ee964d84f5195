/*
 * Keeps a record's data as a JSON object of attributes plus a separate map of Unity engine
 * objects, with per-key change listeners, named snapshots and named lists of related records.
 * Static members create records: initTransient assigns an auto-incremented "id", merges the
 * attributes, decides tracking and then calls onCreated. They also look records up in the shared
 * instances registry, keyed by concrete type and then by id. Metadata lives under the "metadata"
 * attribute and carries the tracked flag, type name, assembly name and persistent id. toJson and
 * toMultiplayerJson regenerate that metadata, and fromMultiplayerData reads the type and assembly
 * names back to rebuild the right class, recursing through relations. Warning 618, raised on use
 * of members marked Obsolete, is silenced for the whole file.
 */
#pragma warning disable 618

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Quantum.Core.Converters;
using Quantum.Core.Data.Attribute;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using StringConverter = Quantum.Core.Converters.StringConverter;

namespace Quantum.Core.Data.Transient
{
    /// <summary>
    /// TTransient is the concrete record type. The new() constraint lets the static make create it,
    /// and every static lookup without a Type argument uses typeof(TTransient) as its registry key.
    /// </summary>
    public abstract class Transient<TTransient> : BaseTransient where TTransient : ITransient, new()
    {
        /// <summary>
        /// Holds all JSON data, including "id" and "metadata". getAttributes returns this live
        /// object, not a copy.
        /// </summary>
        private JObject attributes = new();

        /// <summary>
        /// Only these keys are copied by toMultiplayerJson. The list starts empty, so by default
        /// only id and metadata are sent.
        /// </summary>
        private List<string> multiplayerAttributeKeys = new();
        /// <summary>
        /// Unity objects cannot be stored in the JSON, so they live here under their own keys;
        /// hasAttribute checks both stores.
        /// </summary>
        private Dictionary<string, Object> unityObjectAttributes = new();

        /// <summary>
        /// Each entry is an untracked clone made by snapshot. Saving again under the same key
        /// replaces the earlier one.
        /// </summary>
        private readonly Dictionary<string, ITransient> snapshots = new();
        /// <summary>
        /// Created on demand by addAttributeListener and fired by setAttribute and
        /// setObjectAttribute. The unsafe setters and removeAttribute do not fire them.
        /// </summary>
        private readonly Dictionary<string, UnityEvent<AttributeEventData>> listeners = new();
        /// <summary>
        /// A single relation is stored as a list holding one record, so list and single relations
        /// share one map under their names.
        /// </summary>
        private readonly Dictionary<string, List<ITransient>> relations = new();

        private const string PrimaryIDKey = "id";

        private const string MetadataInstanceTracked = "instance_tracked";
        private const string MetadataInstanceTypeKey = "instance_type";
        private const string MetadataInstanceAssemblyNameKey = "instance_assembly_name";
        private const string MetadataPersistentIdKey = "instance_persistence_id";

        private const string MetadataKey = "metadata";
        private const string MetadataRelationsKey = "relations";

        /// <summary>
        /// Decides whether toMultiplayerJson embeds related records. Nested serialization sets it
        /// to true on each related record.
        /// </summary>
        private bool multiplayerSendRelations = true;

        /// <summary>
        /// initTransient calls this last, after id, attributes, tracking and persistent id are set,
        /// so a setup override sees the full state.
        /// </summary>
        public override void onCreated()
        {
            setup();
        }

        protected virtual void setup()
        {
        }

        protected void setMultiplayerAttributeKeys(List<string> _attributeKeys)
        {
            multiplayerAttributeKeys = _attributeKeys;
        }

        /// <summary>
        /// Merges rather than clears: keys absent from _attributes keep their current values.
        /// </summary>
        public override void setAttributes(JObject _attributes, bool _forceSetPrimaryKey = false)
        {
            mergeAttributes(_attributes, _forceSetPrimaryKey);
        }

        /// <summary>
        /// Replaces the map reference, so the caller's dictionary becomes this record's store and
        /// later writes land in it; restoreSnapshot passes a copy for that reason.
        /// </summary>
        public override void setAttributes(Dictionary<string, Object> _attributes)
        {
            unityObjectAttributes = _attributes;
        }

        public override void mergeAttributes(JObject _attributes, bool _forceSetPrimaryKey = false)
        {
            // Works on a deep copy so the key removals and conversions below leave the caller's
            // object untouched.
            _attributes = (JObject)_attributes.DeepClone();

            // The id is kept only when forced, which initTransient does. Merging {"id":5,"hp":3}
            // into record 2 unforced leaves its id at 2 and sets hp to 3.
            if (!_forceSetPrimaryKey) removePrimaryKey(_attributes);
            // The tracked flag, type name and assembly name are derived per instance and are
            // dropped from incoming data. The persistent id and any other metadata keys pass
            // through.
            if (_attributes[MetadataKey] is JObject metadataJObject)
            {
                metadataJObject.Remove(MetadataInstanceTracked);
                metadataJObject.Remove(MetadataInstanceTypeKey);
                metadataJObject.Remove(MetadataInstanceAssemblyNameKey);
            }

            // The boolean converter runs over the whole copy before any value is stored.
            convertSpecialAttributes(_attributes);

            foreach (var (key, value) in _attributes)
            {
                if (key != MetadataKey)
                {
                    setAttribute(key, value);
                    continue;
                }

                // Metadata is merged key by key through setMetadata, so existing metadata keys
                // missing from the input survive. A non-object metadata value is ignored.
                if (value is JObject newMetadataJObject)
                {
                    foreach (var (metaKey, metaValue) in newMetadataJObject)
                    {
                        setMetadata(metaKey, metaValue);
                    }
                }
            }
        }

        /// <summary>
        /// T is inferred as Object here, so every entry goes to the Unity object store and fires
        /// that key's listener.
        /// </summary>
        public override void mergeAttributes(Dictionary<string, Object> _attributes)
        {
            foreach (var (key, value) in _attributes)
            {
                setAttribute(key, value);
            }
        }

        /// <summary>
        /// The other record's JSON goes through the unforced merge, so its id and derived metadata
        /// are not copied. The Unity objects themselves are shared, not duplicated.
        /// </summary>
        public override void mergeAttributes(ITransient _transient)
        {
            mergeAttributes(_transient.getAttributes());
            mergeAttributes(_transient.getUnityObjectAttributes());
        }

        private void convertSpecialAttributes(JObject _attributes)
        {
            new BooleanConverter().convert(_attributes);
        }

        public override JObject getAttributes()
        {
            return attributes;
        }

        public override Dictionary<string, Object> getUnityObjectAttributes()
        {
            return unityObjectAttributes;
        }

        /// <summary>
        /// Unity object types are read from the object store. Any other type is converted from the
        /// JSON token with ToObject, and a failed conversion returns default(T) without storing
        /// anything.
        /// </summary>
        public override T getAttribute<T>(string _id)
        {
            if (isUnityObject(typeof(T)))
            {
                return getUnityObjectAttribute<T>(_id);
            }

            JToken token = attributes[_id];

            if (token == null)
            {
                // A missing key gets default(T) written back. The key then exists (hasAttribute
                // turns true) and any listener on it fires; reading an absent int "hp" stores 0.
                setAttribute(_id, default(T));
                return default(T);
            }

            try
            {
                return token.ToObject<T>();
            }
            catch (Exception e)
            {
                return default(T);
            }
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use getAttribute() instead.")]
        public T getAttributeUnsafe<T>(string _id)
        {
            JToken token = attributes[_id];

            if (token == null)
            {
                return default(T);
            }

            try
            {
                return token.Value<T>();
            }
            catch (Exception e)
            {
                return default(T);
            }
        }

        private bool isUnityObject(Type _attributeType)
        {
            Type unityType = typeof(Object);
            // IsEquivalentTo matches UnityEngine.Object itself and IsSubclassOf matches any type
            // derived from it. Interfaces and other types fall through to the JSON store.
            return _attributeType.IsEquivalentTo(unityType) || _attributeType.IsSubclassOf(unityType);
        }

        private T getUnityObjectAttribute<T>(string _id)
        {
            if (!hasObjectAttribute(_id)) return default(T);
            Object attribute = unityObjectAttributes[_id];
            // A stored object of a different type yields default(T) instead of a cast exception.
            if (attribute is T validAttribute)
            {
                return validAttribute;
            }

            return default(T);
        }

        /// <summary>
        /// Unity object types go to the object store. Everything else is serialized into the JSON,
        /// and the old token is read first so the listener receives both old and new values.
        /// </summary>
        public override void setAttribute<T>(string _id, T _value)
        {
            if (isUnityObject(typeof(T)))
            {
                setObjectAttribute(_id, _value);
                return;
            }

            JToken previousValue = attributes[_id];
            // JToken.FromObject serializes the value; null is not serialized and is passed on as
            // null.
            JToken newValue = _value != null ? JToken.FromObject(_value) : null;

            attributes[_id] = convertSpecialAttribute(newValue);

            if (listeners.TryGetValue(_id, out var listener))
            {
                // The event carries the stored token after conversion, not the raw argument.
                AttributeEventData eventData = new AttributeEventData(attributes[_id], previousValue);
                listener.Invoke(eventData);
            }
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use setAttribute() instead.")]
        public void setAttributeBoolUnsafe(string _id, bool _value)
        {
            // Writes straight into the JSON, bypassing the boolean converter and listeners, so no
            // change event is raised.
            attributes[_id] = _value;
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use setAttribute() instead.")]
        public void setAttributeStringUnsafe(string _id, string _value)
        {
            attributes[_id] = _value;
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use setAttribute() instead.")]
        public void setAttributeIntUnsafe(string _id, int _value)
        {
            attributes[_id] = _value;
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use setAttribute() instead.")]
        public void setAttributeFloatUnsafe(string _id, float _value)
        {
            attributes[_id] = _value;
        }

        [Obsolete(
            "Use this method with caution because it's skip some checks. If not sure, please use setAttribute() instead.")]
        public void setAttributeDoubleUnsafe<T>(string _id, double _value)
        {
            attributes[_id] = _value;
        }

        private void setObjectAttribute<T>(string _id, T _value)
        {
            // The old value is null when the key was absent, and the event then reports null as
            // previous.
            Object oldValue = hasObjectAttribute(_id) ? unityObjectAttributes[_id] : null;
            // A generic T cannot be cast to Object directly, so it goes through object; the
            // isUnityObject check in setAttribute guarantees the cast holds.
            Object newValue = (Object) (object) _value;
            unityObjectAttributes[_id] = newValue;
            
            if (listeners.TryGetValue(_id, out var listener))
            {
                AttributeEventData eventData = new AttributeEventData(newValue, oldValue);
                listener.Invoke(eventData);
            }
        }

        /// <summary>
        /// The id attribute is protected and only triggers a warning. Other keys are removed from
        /// both stores without firing listeners.
        /// </summary>
        public override void removeAttribute(string _id)
        {
            if (_id == getIdKey())
            {
                Debug.LogWarning("You cannot remove ID attribute");
                return;
            }

            attributes.Remove(_id);
            unityObjectAttributes.Remove(_id);
        }

        private JToken convertSpecialAttribute(JToken _attribute)
        {
            // Falls back to the original token when the converter returns null, so unconverted
            // values are stored as given.
            return new BooleanConverter().convertAttribute(_attribute) ?? _attribute;
        }

        public override bool hasAttribute(string _id)
        {
            return attributes.ContainsKey(_id) || hasObjectAttribute(_id);
        }

        private bool hasObjectAttribute(string _id)
        {
            return unityObjectAttributes.ContainsKey(_id);
        }

        /// <summary>
        /// Registers this record in the TTransient bucket under its current id. Another record with
        /// the same id is replaced. The tracked metadata flag is set separately by
        /// determineIfInstanceIsTracked.
        /// </summary>
        public override void trackInstance()
        {
            Type instanceKey = getInstanceKey();
            ensureInstanceTypeExists(instanceKey);
            instances[instanceKey][getId()] = this;
        }

        /// <summary>
        /// Reads the metadata flag, not the registry, so it returns false when metadata is absent
        /// even if the record is registered.
        /// </summary>
        public override bool isInstanceTracked()
        {
            return getMetadata<bool>(MetadataInstanceTracked);
        }

        private static void ensureInstanceTypeExists(Type _instanceKey)
        {
            if (!instances.ContainsKey(_instanceKey))
            {
                instances.Add(_instanceKey, new Dictionary<int, ITransient>());
            }
        }

        /// <summary>
        /// When no metadata object exists, getAttribute yields null and a fresh object is used.
        /// Writing it back with setAttribute fires listeners on "metadata".
        /// </summary>
        public override void setMetadata<T>(string _key, T _value)
        {
            JObject metaData = getAttribute<JObject>(MetadataKey) ?? new JObject();
            metaData[_key] = JToken.FromObject(_value);
            setAttribute(MetadataKey, metaData);
        }

        /// <summary>
        /// Unlike getAttribute, ToObject here is not wrapped in a try, so a conversion failure
        /// propagates to the caller.
        /// </summary>
        public override T getMetadata<T>(string _key)
        {
            JToken metadata = getAttribute<JObject>(MetadataKey)?[_key];
            if (metadata == null)
            {
                return default(T);
            }

            return metadata.ToObject<T>();
        }

        /// <summary>
        /// Does nothing when no metadata object exists.
        /// </summary>
        public override void removeMetadata(string _key)
        {
            JObject metaData = getAttribute<JObject>(MetadataKey);
            if (metaData != null)
            {
                metaData.Remove(_key);
                setAttribute(MetadataKey, metaData);
            }
        }

        /// <summary>
        /// Removes the whole metadata attribute, so afterwards isInstanceTracked returns false and
        /// getPersistentId returns 0.
        /// </summary>
        public override void removeAllMetadata()
        {
            removeAttribute(MetadataKey);
        }
        
        /// <summary>
        /// Looks up by the current id in the TTransient bucket. The tracked metadata flag is left
        /// as it was.
        /// </summary>
        public override void removeTrackedInstance()
        {
            Type instanceKey = getInstanceKey();
            if (!instances.ContainsKey(instanceKey) || !instances[instanceKey].ContainsKey(getId())) return;
            instances[instanceKey].Remove(getId());
        }

        /// <summary>
        /// Stored in metadata, so it survives unforced merges, which strip only the tracked, type
        /// and assembly keys.
        /// </summary>
        public override void setPersistentId(int _persistentId)
        {
            setMetadata(MetadataPersistentIdKey, _persistentId);
        }

        /// <summary>
        /// Returns 0 when never set.
        /// </summary>
        public override int getPersistentId()
        {
            return getMetadata<int>(MetadataPersistentIdKey);
        }

        /// <summary>
        /// Returns 0 when no id exists. Through getAttribute, that also writes 0 under "id".
        /// </summary>
        public override int getId()
        {
            return getAttribute<int>(getIdKey());
        }

        private static string getIdKey()
        {
            return PrimaryIDKey;
        }

        /// <summary>
        /// A key's event object is created on first use and kept even after all its actions are
        /// removed.
        /// </summary>
        public override void addAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action)
        {
            if (!listeners.ContainsKey(_attributeKey))
            {
                listeners[_attributeKey] = new UnityEvent<AttributeEventData>();
            }

            listeners[_attributeKey].AddListener(_action);
        }

        public override void removeAttributeListener(string _attributeKey, UnityAction<AttributeEventData> _action)
        {
            if (!listeners.TryGetValue(_attributeKey, out var listener))
            {
                return;
            }

            listener.RemoveListener(_action);
        }

        /// <summary>
        /// The copied attributes lose their id, so the new TTargetModel record gets the next id
        /// from its own type's bucket. Unity objects are merged in by reference after creation.
        /// </summary>
        public override TTargetModel transform<TTargetModel>(bool _trackInstance = true)
        {
            Type targetModelType = typeof(TTargetModel);

            JObject clonedAttributes = (JObject)getAttributes().DeepClone();
            removePrimaryKey(clonedAttributes);

            TTargetModel targetModel = (TTargetModel)make(targetModelType, clonedAttributes, _trackInstance);
            targetModel.mergeAttributes(getUnityObjectAttributes());

            return targetModel;
        }

        private void removePrimaryKey(JObject _attributes)
        {
            _attributes.Remove(PrimaryIDKey);
        }

        /// <summary>
        /// The id is kept because initTransient forces it, but the clone is untracked, so the
        /// registry entry for that id still points to this record.
        /// </summary>
        public override ITransient clone()
        {
            ITransient clonedTransient =
                make((JObject)getAttributes().DeepClone(), false);
            clonedTransient.mergeAttributes(getUnityObjectAttributes());

            return clonedTransient;
        }

        /** Useful after instance is deserialized */
        public override ITransient changeInstanceReference()
        {
            // Builds a record with the same id and attributes. If this record is tracked, the new
            // one overwrites its registry slot. The persistent id is passed even when 0, so it is
            // then set explicitly to 0.
            ITransient newTransient = make(getAttributes(), isInstanceTracked(), getPersistentId());
            newTransient.mergeAttributes(getUnityObjectAttributes());
            this.copyNonStaticNonConstFields(newTransient);
            return newTransient;
        }

        /// <summary>
        /// Captures JSON attributes by deep copy and Unity objects by reference, then stores the
        /// copy under _key.
        /// </summary>
        public override ITransient snapshot(string _key)
        {
            ITransient snapshotTransient = clone();
            snapshots[_key] = snapshotTransient;
            return snapshotTransient;
        }

        /// <summary>
        /// Returns null when no snapshot exists under _key.
        /// </summary>
        public override ITransient getSnapshot(string _key)
        {
            if (snapshots.ContainsKey(_key))
            {
                return snapshots[_key];
            }

            return null;
        }

        public override bool restoreSnapshot(string _snapshotKey)
        {
            if (!snapshots.ContainsKey(_snapshotKey))
            {
                return false;
            }

            ITransient transient = snapshots[_snapshotKey];
            // Restoring merges rather than replaces: keys added after the snapshot stay. The id
            // comes back from the snapshot and is not forced. The engine object map is copied, so
            // later changes do not write into the snapshot.
            setAttributes(transient.getAttributes());
            setAttributes(new Dictionary<string, Object>(transient.getUnityObjectAttributes()));

            return true;
        }

        /// <summary>
        /// Replaces any existing list with just _model and stamps this record's id into _model's
        /// metadata under the foreign-key name.
        /// </summary>
        public override void setRelation(string _relationName, ITransient _model)
        {
            ensureRelationExists(_relationName);
            relations[_relationName].Clear();
            relations[_relationName].Add(_model);
            setRelationForeignKey(_model);
        }

        private string getRelationForeignKey()
        {
            // Builds the foreign-key name from the concrete class name in snake case with
            // "transient" and "data" removed, plus "_id". The key is written into each related
            // record's metadata.
            return GetType().Name.toSnakeCase().Replace("transient", "").Replace("data", "") + "_id";
        }

        /// <summary>
        /// Returns null both when the relation is missing and when its list is empty.
        /// </summary>
        public override ITransient getRelation(string _relationName)
        {
            if (!hasRelation(_relationName))
            {
                return null;
            }

            try
            {
                return relations[_relationName].FirstOrDefault();
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the list and then adds each model in order, stamping this record's id as the
        /// foreign key on every one.
        /// </summary>
        public override void setListRelation(string _relationName, List<ITransient> _models)
        {
            ensureRelationExists(_relationName);
            relations[_relationName].Clear();
            foreach (ITransient model in _models)
            {
                relations[_relationName].Add(model);
                setRelationForeignKey(model);
            }
        }

        /// <summary>
        /// No duplicate check: appending the same record twice lists it twice.
        /// </summary>
        public override void appendListRelation(string _relationName, ITransient _transient)
        {
            ensureRelationExists(_relationName);
            relations[_relationName].Add(_transient);
            setRelationForeignKey(_transient);
        }

        /// <summary>
        /// Clears the foreign key on the given record and removes its first occurrence from the
        /// list. Nothing happens when the relation name is unknown.
        /// </summary>
        public override void removeTransientInListRelation(string _relationName, ITransient _relationTransient)
        {
            if (!hasRelation(_relationName))
            {
                return;
            }

            string relationForeignKey = getRelationForeignKey();
            _relationTransient.removeMetadata(relationForeignKey);
            relations[_relationName].Remove(_relationTransient);
        }

        /// <summary>
        /// Matches by each related record's current id and returns null when none matches.
        /// </summary>
        public override ITransient findTransientInListRelation(string _relationName, int _id)
        {
            if (!hasRelation(_relationName))
            {
                return null;
            }

            return relations[_relationName].FirstOrDefault(_x => _x.getId() == _id);
        }

        /// <summary>
        /// Creates an empty list on first request and returns the live list. Edits made through it
        /// skip the foreign-key stamping done by the setters.
        /// </summary>
        public override List<ITransient> getListRelation(string _relationName)
        {
            ensureRelationExists(_relationName);

            try
            {
                return relations[_relationName];
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private void ensureRelationExists(string _relationName)
        {
            if (!hasRelation(_relationName))
            {
                relations.Add(_relationName, new List<ITransient>());
            }
        }

        /// <summary>
        /// Each related record loses its foreign key before the relation is dropped, so no related
        /// record keeps a pointer to this one.
        /// </summary>
        public override void removeRelation(string _relationName)
        {
            if (hasRelation(_relationName))
            {
                removeRelationForeignKey(_relationName);
                relations.Remove(_relationName);
            }
        }

        /// <summary>
        /// The stamped value is this record's id at the time of the call.
        /// </summary>
        private void setRelationForeignKey(ITransient _model)
        {
            string relationForeignKey = getRelationForeignKey();
            _model.setMetadata(relationForeignKey, getId());
        }

        private void removeRelationForeignKey(string _relationName)
        {
            string relationForeignKey = getRelationForeignKey();
            foreach (ITransient transient in getListRelation(_relationName))
            {
                transient.removeMetadata(relationForeignKey);
            }
        }

        public override bool hasRelation(string _relationName)
        {
            return relations.ContainsKey(_relationName);
        }

        /** Also, removes relations of type ITransient and ListRelation */
        public override void destroy(bool _destroyRelations = false)
        {
            // Related records are destroyed only when _destroyRelations is set, and the flag is
            // passed down to them.
            if (_destroyRelations)
            {
                foreach (KeyValuePair<string, List<ITransient>> relation in relations)
                {
                    foreach (ITransient transient in relation.Value)
                    {
                        transient.destroy(_destroyRelations);
                    }
                }
            }

            // Only the relation lists are cleared and the registry entry under this id is removed;
            // the attributes stay as they were.
            relations.Clear();
            remove(getId());
        }

        public override JObject toJson()
        {
            // A copy of the attributes is returned, so this record's own metadata is left as it was.
            JObject jsonFormatToSaveLoad = (JObject)getAttributes().DeepClone();
            // The metadata is rebuilt from the four derived values, so any other metadata keys,
            // such as foreign keys, are not written out.
            jsonFormatToSaveLoad[MetadataKey] = generateAllMetadata();

            // saveRelations is false in this class. When a subclass enables it, related records
            // are embedded through their own toJson.
            if (saveRelations)
            {
                jsonFormatToSaveLoad[MetadataKey][MetadataRelationsKey] = getRelationsJson();
            }

            return jsonFormatToSaveLoad;
        }

        private JObject getRelationsJson()
        {
            JObject flattenTransients = new JObject();

            foreach (KeyValuePair<string, List<ITransient>> relation in relations)
            {
                JArray relatives = new JArray();

                foreach (ITransient relativeTransient in relation.Value)
                {
                    relatives.Add(relativeTransient.toJson());
                }

                flattenTransients[relation.Key] = relatives;
            }

            return flattenTransients;
        }

        public override string toJsonString()
        {
            return JsonConvert.SerializeObject(toJson());
        }

        /// <summary>
        /// Takes the highest registered id plus one: keys {1, 2, 7} give 8. A missing bucket gives
        /// 1, and an empty one also gives 1 because LastOrDefault returns 0. Gaps are never reused.
        /// </summary>
        private static int getAutoIncrementId(Type _type)
        {
            Type instanceKey = getInstanceKey(_type);
            if (!instances.ContainsKey(instanceKey)) return 1;

            List<int> list = instances[instanceKey].Keys.ToList();
            list.Sort();
            return list.LastOrDefault() + 1;
        }

        public static Dictionary<int, ITransient> getInstances()
        {
            return getInstances(getInstanceType());
        }

        /// <summary>
        /// Returns the live registry dictionary when the type has one. Otherwise it returns a fresh
        /// empty dictionary, and adding to that registers nothing.
        /// </summary>
        public static Dictionary<int, ITransient> getInstances(Type _type)
        {
            Type instanceKey = getInstanceKey(_type);
            if (!instances.ContainsKey(instanceKey))
            {
                return new Dictionary<int, ITransient>();
            }

            return instances[instanceKey];
        }

        /// <summary>
        /// Counts only the TTransient bucket, not buckets of other types.
        /// </summary>
        public static int count()
        {
            Type instanceKey = getInstanceKey();
            if (!instances.TryGetValue(instanceKey, out var instance))
            {
                return 0;
            }

            return instance.Count;
        }

        public static bool isEmpty()
        {
            return count() == 0;
        }

        public static bool isNotEmpty()
        {
            return !isEmpty();
        }

        private static Type getInstanceKey()
        {
            return typeof(TTransient);
        }

        private static Type getInstanceType()
        {
            return typeof(TTransient);
        }

        /// <summary>
        /// A Type argument is used as its own key, so lookups by Type and by TTransient hit the
        /// same buckets.
        /// </summary>
        private static Type getInstanceKey(Type _type)
        {
            return _type;
        }

        private static string getFullNameInstanceKey()
        {
            return getInstanceType().FullName;
        }

        /// <summary>
        /// Drops the whole bucket for TTransient. The records keep their tracked metadata flag set.
        /// </summary>
        public static void destroyInstances()
        {
            Type instanceKey = getInstanceKey();
            instances.Remove(instanceKey);
        }

        public override void setMultiplayerSendRelations(bool _status)
        {
            multiplayerSendRelations = _status;
        }

        /// <summary>
        /// Sends only the keys listed in multiplayerAttributeKeys plus id and freshly built
        /// metadata. Reading a listed key that is missing writes null into this record through
        /// getAttribute.
        /// </summary>
        public override JObject toMultiplayerJson()
        {
            JObject attributesToMultiplayer = new JObject();

            foreach (string key in multiplayerAttributeKeys)
            {
                attributesToMultiplayer[key] = getAttribute<JToken>(key);
            }

            attributesToMultiplayer[PrimaryIDKey] = getId();

            attributesToMultiplayer[MetadataKey] = generateAllMetadata();

            if (multiplayerSendRelations && attributesToMultiplayer[MetadataKey] != null)
            {
                multiplayerSendRelations = true;
                attributesToMultiplayer[MetadataKey][MetadataRelationsKey] = getMultiplayerRelationsJson();
            }

            return attributesToMultiplayer;
        }

        /// <summary>
        /// Built fresh from the current state each time, so callers may attach relations to it
        /// without touching stored metadata.
        /// </summary>
        private JObject generateAllMetadata()
        {
            return new JObject
            {
                [MetadataInstanceTracked] = isInstanceTracked(),
                [MetadataInstanceTypeKey] = getFullNameInstanceKey(),
                [MetadataInstanceAssemblyNameKey] = getInstanceType().Assembly.GetName().Name,
                [MetadataPersistentIdKey] = getPersistentId()
            };
        }

        private JObject getMultiplayerRelationsJson()
        {
            JObject flattenTransients = new JObject();

            foreach (KeyValuePair<string, List<ITransient>> relation in relations)
            {
                JArray relatives = new JArray();

                foreach (ITransient relativeTransient in relation.Value)
                {
                    // Forces relations on for every nested record, so a related record whose flag
                    // was turned off still sends its own relations when reached this way.
                    relativeTransient.setMultiplayerSendRelations(true);
                    relatives.Add(relativeTransient.toMultiplayerJson());
                }

                flattenTransients[relation.Key] = relatives;
            }

            return flattenTransients;
        }

        public override byte[] toMultiplayerByteArray()
        {
            return toMultiplayerJson().toByteArray();
        }

        public override string toMultiplayerJsonString()
        {
            return toMultiplayerJson().ToString(Formatting.None);
        }

        public static ITransient fromMultiplayerByteArray(byte[] _bytes)
        {
            return fromMultiplayerData(_bytes.toJObject());
        }

        public static ITransient fromMultiplayerJsonString(string _data)
        {
            return fromMultiplayerData(_data.toJObject());
        }

        /// <summary>
        /// Returns null when the id, type name or assembly name is missing, or when the type is not
        /// a concrete ITransient class. Tracked data updates or creates the registry record with
        /// that id; untracked data becomes a new untracked record keeping the sent id.
        /// </summary>
        public static ITransient fromMultiplayerData(JObject _attributes)
        {
            int? id = _attributes[getIdKey()]?.ToObject<int>();
            if (id == null) return null;

            string transientName = _attributes[MetadataKey]?[MetadataInstanceTypeKey]?.ToObject<string>();
            if (transientName == null) return null;

            string transientAssemblyName = _attributes[MetadataKey]?[MetadataInstanceAssemblyNameKey]?.ToObject<string>();
            if (transientAssemblyName == null) return null;

            // Type.GetType takes the "TypeName,AssemblyName" form, which is why both metadata
            // values are required.
            Type type = Type.GetType(transientName + "," + transientAssemblyName);
            if (!isInstantiableTransientType(type)) return null;

            ITransient transient;
            bool? isTrackedInstanceFromEnvironment = _attributes[MetadataKey]?[MetadataInstanceTracked]?.ToObject<bool>();
            if (isTrackedInstanceFromEnvironment.HasValue && isTrackedInstanceFromEnvironment.Value)
            {
                // The lookup filter is just the id. An existing record is updated in place;
                // otherwise a tracked record with that id is made and then merged with the full
                // data.
                transient = updateOrCreate(type, new JObject {{getIdKey(), id.Value}}, _attributes);
            }
            else
            {
                transient = make(type, _attributes, false);
            }

            // Related records are built only after the parent exists, so setListRelation can stamp
            // the parent's id on each of them.
            createTransientRelations(_attributes, transient);

            // The merge stored the incoming relations payload as metadata, so it is removed once
            // the relations are rebuilt as objects.
            transient.removeMetadata(MetadataRelationsKey);

            return transient;
        }

        private static bool isInstantiableTransientType(Type _type)
        {
            // Rejects null, interfaces, abstract classes, open generics and any class not
            // implementing ITransient.
            return _type != null && _type.IsClass && !_type.IsAbstract && !_type.ContainsGenericParameters
                   && typeof(ITransient).IsAssignableFrom(_type);
        }

        private static void createTransientRelations(JObject _attributes, ITransient _transient)
        {
            // Only array-valued entries are read as relations; other values are skipped.
            JObject relations = _attributes[MetadataKey]?[MetadataRelationsKey]?.ToObject<JObject>();
            if (relations == null) return;

            foreach (JProperty property in relations.Properties())
            {
                if (property.Value is JArray propertyAsListOfTransient)
                {
                    List<ITransient> finalList = new List<ITransient>();
                    
                    foreach (JObject propertyTransient in propertyAsListOfTransient.Children<JObject>())
                    {
                        finalList.Add(fromMultiplayerData(propertyTransient));
                    }

                    _transient.setListRelation(property.Name, finalList);
                }
            }
        }

        public static ITransient fromJson(JObject _json)
        {
            // Always builds a TTransient, whatever type name the metadata holds. The default
            // tracking argument of true overrides any tracked flag in the JSON.
            return make(_json);
        }

        public static ITransient fromJsonString(string _json)
        {
            JObject json = JObject.Parse(_json);
            return fromJson(json);
        }

        public static TTransient make(JObject _attributes = null, bool? _trackInstance = true, int? _persistentId = null)
        {
            TTransient ttransient = new TTransient();
            return (TTransient)initTransient(_attributes, _trackInstance, ttransient, _persistentId);
        }

        public static ITransient make(Type _type, JObject _attributes = null, bool? _trackInstance = true, int? _persistentId = null)
        {
            // Activator.CreateInstance needs a public parameterless constructor on _type.
            ITransient transient = (ITransient) Activator.CreateInstance(_type);
            return initTransient(_attributes, _trackInstance, transient, _persistentId);
        }

        private static ITransient initTransient(JObject _attributes, bool? _trackInstance, ITransient _transient, int? _persistentId = null)
        {
            // A null argument becomes an empty object, which later receives only an auto id.
            _attributes ??= new JObject();

            // Writes the id into the caller's JObject itself, so callers that pass a filter or
            // data object see an id added to it.
            ensureAttributesHasPrimaryKey(_transient.GetType(), _attributes);

            // Forced so the id just ensured is stored rather than stripped.
            _transient.mergeAttributes(_attributes, true);

            // Tracking runs after the merge so the registry entry uses the final id.
            determineIfInstanceIsTracked(_attributes, _trackInstance, _transient);

            // Set after the merge so an explicit persistent id overrides one carried in the
            // attributes.
            if (_persistentId != null)
            {
                _transient.setPersistentId(_persistentId.Value);
            }

            _transient.onCreated();

            return _transient;
        }

        /// <summary>
        /// An explicit _trackInstance wins. When it is null, a tracked flag in the data decides,
        /// and true is used otherwise. For example, make(json, null) with metadata instance_tracked
        /// false gives an untracked record.
        /// </summary>
        private static void determineIfInstanceIsTracked(JObject _attributes, bool? _trackInstance, ITransient _transient)
        {
            //this will be the default behaviour unless the user specifies otherwise
            bool shouldBeTracked = true;

            bool? previousTrackedStatus = _attributes[MetadataKey]?[MetadataInstanceTracked]?.ToObject<bool>();

            if (_trackInstance == null && previousTrackedStatus != null)
            {
                shouldBeTracked = previousTrackedStatus.Value;
            }
            else if (_trackInstance != null)
            {
                shouldBeTracked = _trackInstance.Value;
            }

            if (shouldBeTracked)
            {
                _transient.trackInstance();
            }

            _transient.setMetadata(MetadataInstanceTracked, shouldBeTracked);
        }

        /// <summary>
        /// Auto ids are computed from the bucket of the concrete runtime type. The explicit int
        /// cast normalises the stored id, so a value of 3.0 is stored as 3.
        /// </summary>
        private static void ensureAttributesHasPrimaryKey(Type _type, JObject _attributes)
        {
            if (!_attributes.ContainsKey(getIdKey()))
            {
                _attributes[getIdKey()] = getAutoIncrementId(_type);
            }

            _attributes[getIdKey()] = (int)_attributes[getIdKey()];
        }

        /// <summary>
        /// Looks only in the TTransient bucket and returns null for an unknown id.
        /// </summary>
        public static new ITransient find(int _id)
        {
            Type instanceKey = getInstanceKey();
            if (!instances.ContainsKey(instanceKey) || !instances[instanceKey].ContainsKey(_id)) return null;
            return instances[instanceKey][_id];
        }

        /// <summary>
        /// Does nothing when the bucket or id is missing.
        /// </summary>
        public static void remove(int _id)
        {
            Type instanceKey = getInstanceKey();
            if (!instances.ContainsKey(instanceKey) || !instances[instanceKey].ContainsKey(_id)) return;
            instances[instanceKey].Remove(_id);
        }

        public static ITransient first(JObject _attributes = null)
        {
            return first(getInstanceType(), _attributes);
        }

        /// <summary>
        /// Returns whichever matching record the dictionary enumerates first. A null filter returns
        /// any record in the bucket.
        /// </summary>
        public static ITransient first(Type _type, JObject _attributes = null)
        {
            Dictionary<int, ITransient> dictInstances = getInstances(_type);

            if (dictInstances.Count == 0)
            {
                return null;
            }

            // `first` and `filter` match only when every key in _attributes matches; an empty
            // filter matches nothing.
            ITransient firstInstance = dictInstances.Values.FirstOrDefault(_instance =>
            {
                if (_attributes == null) return true;

                bool isAttributeMatched = false;
                foreach (var (key, value) in _attributes)
                {
                    // Comparison goes through getAttribute<JToken>, which stores null under a
                    // missing key. The hasAttribute check prevents that.
                    isAttributeMatched = _instance.hasAttribute(key) && JToken.DeepEquals(_instance.getAttribute<JToken>(key), value);
                    if (!isAttributeMatched) break;
                }

                return isAttributeMatched;
            });

            return firstInstance;
        }

        public static ITransient firstOrCreate(JObject _attributes = null)
        {
            return firstOrCreate(getInstanceType(), _attributes);
        }

        /// <summary>
        /// When nothing matches, the filter itself becomes the new record's attributes, and the
        /// record is tracked with an auto id unless the filter holds one.
        /// </summary>
        public static ITransient firstOrCreate(Type _type, JObject _attributes = null)
        {
            ITransient firstTransient = first(_type, _attributes);

            if (firstTransient == null)
            {
                firstTransient = make(_type, _attributes);
            }

            return firstTransient;
        }

        public static ITransient updateOrCreate(JObject _attributes = null, JObject _values = null)
        {
            return updateOrCreate(getInstanceType(), _attributes, _values);
        }

        /// <summary>
        /// _values is merged unforced, so an id inside it is ignored and the found or created
        /// record keeps its id.
        /// </summary>
        public static ITransient updateOrCreate(Type _type, JObject _attributes = null, JObject _values = null)
        {
            _values ??= new JObject();

            ITransient transient = firstOrCreate(_type, _attributes);
            transient.mergeAttributes(_values);

            return transient;
        }

        /// <summary>
        /// Searches only the TTransient bucket and returns a new dictionary of matches keyed by id.
        /// </summary>
        public static Dictionary<int, ITransient> filter(JObject _attributes)
        {
            return getInstances().Where(_instance =>
            {
                bool isAttributeMatched = false;
                foreach (var (key, value) in _attributes)
                {
                    isAttributeMatched = _instance.Value.hasAttribute(key) && JToken.DeepEquals(_instance.Value.getAttribute<JToken>(key), value);
                    if (!isAttributeMatched) break;
                }

                return isAttributeMatched;
            }).ToDictionary(_instance => _instance.Key, _instance => _instance.Value);
        }


        //########################################
        //########### DATA PERSISTENCE ##########
        //########################################

        public override bool skipSaveLoad => false;
        /// <summary>
        /// Defaults for the save system: records are saved, saving is skipped when connected as a
        /// client, and relations are not saved unless overridden.
        /// </summary>
        public override bool skipSaveLoadIfConnectAsClient => true;
        public override bool saveRelations => false;

        /// <summary>
        /// The save key comes from TTransient's class name converted to snake case.
        /// </summary>
        public override string saveDataKey => getInstanceKey().Name.toSnakeCase();

        /// <summary>
        /// The save and load hooks pass data through unchanged; subclasses override them to reshape
        /// it.
        /// </summary>
        public override JObject mutateDataBeforeSave(ITransient _transient, JObject _data)
        {
            return _data;
        }

        public override JObject mutateDataBeforeLoad(JObject _data)
        {
            return _data;
        }

        public override void mutateDataAfterLoad(ITransient _transient, JObject _data)
        {
        }

        /// <summary>
        /// Only the type and assembly names are included, the same pair fromMultiplayerData needs
        /// to resolve a class.
        /// </summary>
        public override JObject getSaveDataMetadata()
        {
            return new JObject
            {
                [MetadataInstanceTypeKey] = getFullNameInstanceKey(),
                [MetadataInstanceAssemblyNameKey] = getInstanceType().Assembly.GetName().Name
            };
        }
    }
}
