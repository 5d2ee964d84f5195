/*
 * Wraps a change set's create, update, delete and timing collections together with the ID of an
 * API access grant. Both constructors end in the ChangeSet base constructor: the long one forwards
 * the sixteen collections directly, and the short one reads them off an existing ChangeSet and
 * then stores the grant ID. The grant ID is kept in a set-once field where Guid.Empty means unset.
 * Equality requires matching grant IDs plus whatever the ChangeSet comparison decides.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;

namespace Quantum.Server.Entities
{
	/// <summary>
	/// Represents a change set that has been initiated by an API client.
	/// </summary>
	public class ApiInitiatedChangeSet : ChangeSet, IEquatable< ApiInitiatedChangeSet >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public ApiInitiatedChangeSet
		(
			IReadOnlyDictionary< Guid, Quantum.Entities.Attribute > createOrUpdateAttributes                     = null,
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
			:
			base
			(
				createOrUpdateAttributes,
				createOrUpdateAttributeValues,
				createOrUpdateEnumerationValues,
				createOrUpdateInterests,
				createOrUpdateItems,
				createOrUpdatePeople,
				createOrUpdatePeriods,
				deleteAttributes,
				deleteAttributeValues,
				deleteEnumerationValues,
				deleteInterests,
				deleteItems,
				deletePeople,
				deletePeriods,
				periodsStartTiming,
				periodsStopTiming
			)
		{
			// Guid.Empty marks the grant ID as unset, which is what lets the ApiAccessGrantId
			// setter accept its first value later.
			_ApiAccessGrantId = Guid.Empty;
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public ApiInitiatedChangeSet
		(
			ChangeSet changeSet,
			Guid?     apiAccessGrantId  = null
		)
			:
			this
			(
				changeSet.CreateOrUpdateAttributes,
				changeSet.CreateOrUpdateAttributeValues,
				changeSet.CreateOrUpdateEnumerationValues,
				changeSet.CreateOrUpdateInterests,
				changeSet.CreateOrUpdateItems,
				changeSet.CreateOrUpdatePeople,
				changeSet.CreateOrUpdatePeriods,
				changeSet.DeleteAttributes,
				changeSet.DeleteAttributeValues,
				changeSet.DeleteEnumerationValues,
				changeSet.DeleteInterests,
				changeSet.DeleteItems,
				changeSet.DeletePeople,
				changeSet.DeletePeriods,
				changeSet.PeriodsStartTiming,
				changeSet.PeriodsStopTiming
			)
		{
			// Only the sixteen collections are read from changeSet, so a null changeSet throws
			// NullReferenceException before this body runs. The field is written directly,
			// bypassing the setter's guard; a non-null apiAccessGrantId other than Guid.Empty
			// therefore locks the property, and any later set throws.
			_ApiAccessGrantId = apiAccessGrantId ?? Guid.Empty;
		}

		#endregion
		#region Properties

		private Guid _ApiAccessGrantId;
		/// <summary>
		/// The ID of the API access grant under which this change set was initiated. Preset by the default constructor to <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid ApiAccessGrantId
		{
			get { return _ApiAccessGrantId; }
			// Set-once: the guard checks the current value, not the new one. Starting from
			// Guid.Empty, setting G succeeds; a second set, even to G again, throws. Setting
			// Guid.Empty while unset is accepted and leaves the property still open.
			set
			{
				if( _ApiAccessGrantId != Guid.Empty )
					throw new InvalidOperationException( "ApiAccessGrantId has already been set" );

				_ApiAccessGrantId = value;
			}
		}

		#endregion
		#region Equality

		/// <summary>
		/// Overridden.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
				return true;

			// An instance of a class deriving from ApiInitiatedChangeSet also passes this cast and
			// is compared on the grant ID and the ChangeSet part only; anything else, including
			// null, returns false.
			var tObject = obj as ApiInitiatedChangeSet;

			if( tObject == null )
				return false;

			return Equals( tObject );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public bool Equals( ApiInitiatedChangeSet other )
		{
			// With a null other, other?._ApiAccessGrantId is a null Guid?, the lifted == yields
			// false and base.Equals is never reached. Otherwise the grant IDs must match before
			// the ChangeSet comparison runs.
			return _ApiAccessGrantId == ( other?._ApiAccessGrantId ) &&
				   base.Equals( other );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
