/*
 * Extends PersonInitiatedChangeSet with the ID of a paired client, so a change set carries both
 * the person and the client that sent it. The long constructor forwards the sixteen collections
 * down to ChangeSet and leaves the client ID at Guid.Empty. The copy constructor takes the
 * collections and inherited trace properties from a PersonInitiatedChangeSet, then stores the
 * client ID. ClientSessionInitiatedChangeSet builds on this class and reaches its
 * CopyTracePropertiesFrom and typed Equals through base calls.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;

namespace Quantum.Server.Entities
{
	/// <summary>
	/// Represents a change set that has been initiated by a client paired to a person.
	/// </summary>
	public class PairedClientInitiatedChangeSet : PersonInitiatedChangeSet, IEquatable< PairedClientInitiatedChangeSet >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PairedClientInitiatedChangeSet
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
			// Guid.Empty is the unset marker the PairedClientId setter checks;
			// PersonInitiatedChangeSet's constructor has already done the same for PersonId by
			// this point.
			_PairedClientId = Guid.Empty;
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PairedClientInitiatedChangeSet
		(
			PersonInitiatedChangeSet changeSet,
			Guid?                    pairedClientId      = null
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
			// The incoming change set's PersonId is carried over with the collections.
			base.CopyTracePropertiesFrom( changeSet );
			// base.CopyTracePropertiesFrom skips this class's own override, so a
			// PairedClientInitiatedChangeSet source's PairedClientId is not copied; only
			// pairedClientId supplies it. Writing the field directly bypasses the guard, so a
			// non-empty argument blocks later sets.
			_PairedClientId = pairedClientId ?? Guid.Empty;
		}

		#endregion
		#region Properties

		private Guid _PairedClientId;
		/// <summary>
		/// The ID of the paired client that initiated this change set. Preset by the default constructor to <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid PairedClientId
		{
			get { return _PairedClientId; }
			set
			{
				// The guard tests the stored value only. From Empty, setting C succeeds;
				// afterwards, setting C, another ID or Guid.Empty throws.
				if( _PairedClientId != Guid.Empty )
					throw new InvalidOperationException( "PairedClientId has already been set" );

				_PairedClientId = value;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void CopyTracePropertiesFrom( ChangeSet changeSet )
		{
			// PersonId and the ChangeSet trace properties are handled first; a throw there leaves
			// PairedClientId untouched.
			base.CopyTracePropertiesFrom( changeSet );

			var tSource = changeSet as PairedClientInitiatedChangeSet;
			// A source that is only a PersonInitiatedChangeSet contributes the person level alone.
			// A non-empty PairedClientId on this instance makes the assignment throw regardless of
			// the source value.
			if( tSource != null )
				PairedClientId = tSource.PairedClientId;
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
				return true;

			// Subclass instances such as ClientSessionInitiatedChangeSet pass this cast and are
			// compared only on the paired-client, person and ChangeSet levels.
			PairedClientInitiatedChangeSet tObject = obj as PairedClientInitiatedChangeSet;

			if( tObject == null )
				return false;

			return Equals( tObject );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public bool Equals( PairedClientInitiatedChangeSet other )
		{
			// The client IDs are compared first, and a null other yields false from the lifted
			// comparison. base.Equals resolves to
			// PersonInitiatedChangeSet.Equals(PersonInitiatedChangeSet), which checks PersonId and
			// then the ChangeSet part.
			return _PairedClientId == other?._PairedClientId &&
				   base.Equals( other );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
