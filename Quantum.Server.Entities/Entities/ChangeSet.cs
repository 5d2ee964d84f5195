using System;
using System.Collections.Generic;

namespace Quantum.Entities
{
	/// <summary>
	/// Represents a set of entities to create, update or delete, and of periods to start or stop
	/// timing, applied together.
	/// </summary>
	public class ChangeSet
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance. A collection left null is kept as an empty one.
		/// </summary>
		public ChangeSet
		(
			IReadOnlyDictionary< Guid, Attribute > createOrUpdateAttributes                                      = null,
			IReadOnlyDictionary< AttributeObjectCompositeKey, object > createOrUpdateAttributeValues             = null,
			IReadOnlyDictionary< Guid, AttributeCorrelation< EnumerationValue > > createOrUpdateEnumerationValues = null,
			IReadOnlyDictionary< Guid, ItemPersonCorrelation< Interest > > createOrUpdateInterests               = null,
			IReadOnlyDictionary< Guid, Item > createOrUpdateItems                                                = null,
			IReadOnlyDictionary< Guid, Person > createOrUpdatePeople                                             = null,
			IReadOnlyDictionary< Guid, ItemPersonCorrelation< Period > > createOrUpdatePeriods                   = null,
			IReadOnlyCollection< Guid > deleteAttributes                                                         = null,
			IReadOnlyCollection< AttributeObjectCompositeKey > deleteAttributeValues                             = null,
			IReadOnlyCollection< Guid > deleteEnumerationValues                                                  = null,
			IReadOnlyCollection< Guid > deleteInterests                                                          = null,
			IReadOnlyCollection< Guid > deleteItems                                                              = null,
			IReadOnlyCollection< Guid > deletePeople                                                             = null,
			IReadOnlyCollection< Guid > deletePeriods                                                            = null,
			IReadOnlyCollection< Guid > periodsStartTiming                                                       = null,
			IReadOnlyCollection< Guid > periodsStopTiming                                                        = null
		)
		{
			CreateOrUpdateAttributes        = createOrUpdateAttributes ?? new Dictionary< Guid, Attribute >();
			CreateOrUpdateAttributeValues   = createOrUpdateAttributeValues ?? new Dictionary< AttributeObjectCompositeKey, object >();
			CreateOrUpdateEnumerationValues = createOrUpdateEnumerationValues ?? new Dictionary< Guid, AttributeCorrelation< EnumerationValue > >();
			CreateOrUpdateInterests         = createOrUpdateInterests ?? new Dictionary< Guid, ItemPersonCorrelation< Interest > >();
			CreateOrUpdateItems             = createOrUpdateItems ?? new Dictionary< Guid, Item >();
			CreateOrUpdatePeople            = createOrUpdatePeople ?? new Dictionary< Guid, Person >();
			CreateOrUpdatePeriods           = createOrUpdatePeriods ?? new Dictionary< Guid, ItemPersonCorrelation< Period > >();
			DeleteAttributes                = deleteAttributes ?? Array.Empty< Guid >();
			DeleteAttributeValues           = deleteAttributeValues ?? Array.Empty< AttributeObjectCompositeKey >();
			DeleteEnumerationValues         = deleteEnumerationValues ?? Array.Empty< Guid >();
			DeleteInterests                 = deleteInterests ?? Array.Empty< Guid >();
			DeleteItems                     = deleteItems ?? Array.Empty< Guid >();
			DeletePeople                    = deletePeople ?? Array.Empty< Guid >();
			DeletePeriods                   = deletePeriods ?? Array.Empty< Guid >();
			PeriodsStartTiming              = periodsStartTiming ?? Array.Empty< Guid >();
			PeriodsStopTiming               = periodsStopTiming ?? Array.Empty< Guid >();
		}

		#endregion
		#region Properties

		/// <summary>
		/// The attributes to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, Attribute > CreateOrUpdateAttributes { get; }

		/// <summary>
		/// The attribute values to create or update, by attribute and object.
		/// </summary>
		public IReadOnlyDictionary< AttributeObjectCompositeKey, object > CreateOrUpdateAttributeValues { get; }

		/// <summary>
		/// The enumeration values to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, AttributeCorrelation< EnumerationValue > > CreateOrUpdateEnumerationValues { get; }

		/// <summary>
		/// The interests to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, ItemPersonCorrelation< Interest > > CreateOrUpdateInterests { get; }

		/// <summary>
		/// The items to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, Item > CreateOrUpdateItems { get; }

		/// <summary>
		/// The people to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, Person > CreateOrUpdatePeople { get; }

		/// <summary>
		/// The periods to create or update, by ID.
		/// </summary>
		public IReadOnlyDictionary< Guid, ItemPersonCorrelation< Period > > CreateOrUpdatePeriods { get; }

		/// <summary>
		/// The IDs of the attributes to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeleteAttributes { get; }

		/// <summary>
		/// The keys of the attribute values to delete.
		/// </summary>
		public IReadOnlyCollection< AttributeObjectCompositeKey > DeleteAttributeValues { get; }

		/// <summary>
		/// The IDs of the enumeration values to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeleteEnumerationValues { get; }

		/// <summary>
		/// The IDs of the interests to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeleteInterests { get; }

		/// <summary>
		/// The IDs of the items to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeleteItems { get; }

		/// <summary>
		/// The IDs of the people to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeletePeople { get; }

		/// <summary>
		/// The IDs of the periods to delete.
		/// </summary>
		public IReadOnlyCollection< Guid > DeletePeriods { get; }

		/// <summary>
		/// The IDs of the periods whose timing starts.
		/// </summary>
		public IReadOnlyCollection< Guid > PeriodsStartTiming { get; }

		/// <summary>
		/// The IDs of the periods whose timing stops.
		/// </summary>
		public IReadOnlyCollection< Guid > PeriodsStopTiming { get; }

		#endregion
		#region Methods

		/// <summary>
		/// Copies the IDs that trace where a change set came from. A plain change set has none;
		/// derived types copy their own after calling this.
		/// </summary>
		public virtual void CopyTracePropertiesFrom( ChangeSet changeSet )
		{
		}

		#endregion
		#region Equality

		/// <summary>
		/// Overridden. Two change sets are equal when each of their collections holds the same keys
		/// and values, in any order. Derived instances are accepted and only the collections are
		/// compared; there is no public overload taking a change set, so a derived type's own
		/// Equals keeps its type check.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
				return true;

			var tOther = obj as ChangeSet;

			return tOther != null &&
				   DictionaryEquals( CreateOrUpdateAttributes, tOther.CreateOrUpdateAttributes ) &&
				   DictionaryEquals( CreateOrUpdateAttributeValues, tOther.CreateOrUpdateAttributeValues ) &&
				   DictionaryEquals( CreateOrUpdateEnumerationValues, tOther.CreateOrUpdateEnumerationValues ) &&
				   DictionaryEquals( CreateOrUpdateInterests, tOther.CreateOrUpdateInterests ) &&
				   DictionaryEquals( CreateOrUpdateItems, tOther.CreateOrUpdateItems ) &&
				   DictionaryEquals( CreateOrUpdatePeople, tOther.CreateOrUpdatePeople ) &&
				   DictionaryEquals( CreateOrUpdatePeriods, tOther.CreateOrUpdatePeriods ) &&
				   CollectionEquals( DeleteAttributes, tOther.DeleteAttributes ) &&
				   CollectionEquals( DeleteAttributeValues, tOther.DeleteAttributeValues ) &&
				   CollectionEquals( DeleteEnumerationValues, tOther.DeleteEnumerationValues ) &&
				   CollectionEquals( DeleteInterests, tOther.DeleteInterests ) &&
				   CollectionEquals( DeleteItems, tOther.DeleteItems ) &&
				   CollectionEquals( DeletePeople, tOther.DeletePeople ) &&
				   CollectionEquals( DeletePeriods, tOther.DeletePeriods ) &&
				   CollectionEquals( PeriodsStartTiming, tOther.PeriodsStartTiming ) &&
				   CollectionEquals( PeriodsStopTiming, tOther.PeriodsStopTiming );
		}

		/// <summary>
		/// Overridden. Built from the keys only, in any order, so equal change sets hash alike.
		/// </summary>
		public override int GetHashCode()
		{
			var tHash = new HashCode();
			tHash.Add( KeysHash( CreateOrUpdateAttributes.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdateAttributeValues.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdateEnumerationValues.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdateInterests.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdateItems.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdatePeople.Keys ) );
			tHash.Add( KeysHash( CreateOrUpdatePeriods.Keys ) );
			tHash.Add( KeysHash( DeleteAttributes ) );
			tHash.Add( KeysHash( DeleteAttributeValues ) );
			tHash.Add( KeysHash( DeleteEnumerationValues ) );
			tHash.Add( KeysHash( DeleteInterests ) );
			tHash.Add( KeysHash( DeleteItems ) );
			tHash.Add( KeysHash( DeletePeople ) );
			tHash.Add( KeysHash( DeletePeriods ) );
			tHash.Add( KeysHash( PeriodsStartTiming ) );
			tHash.Add( KeysHash( PeriodsStopTiming ) );
			return tHash.ToHashCode();
		}

		private static bool DictionaryEquals< TKey, TValue >( IReadOnlyDictionary< TKey, TValue > a, IReadOnlyDictionary< TKey, TValue > b )
		{
			if( a.Count != b.Count )
				return false;

			foreach( var tPair in a )
				if( !b.TryGetValue( tPair.Key, out var tValue ) || !Equals( tPair.Value, tValue ) )
					return false;

			return true;
		}

		private static bool CollectionEquals< T >( IReadOnlyCollection< T > a, IReadOnlyCollection< T > b )
		{
			return a.Count == b.Count &&
				   new HashSet< T >( a ).SetEquals( b );
		}

		// Counts and XORs the distinct keys, which matches both comparisons above.
		private static int KeysHash< T >( IEnumerable< T > keys )
		{
			var tDistinct = new HashSet< T >( keys );
			var tHash     = tDistinct.Count;
			foreach( var tKey in tDistinct )
				tHash ^= tKey.GetHashCode();

			return tHash;
		}

		#endregion
	}
}
