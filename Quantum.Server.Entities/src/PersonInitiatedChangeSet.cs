/*
 * Attaches a person ID to a change set as the first level above ChangeSet, and serves as the base
 * that PairedClientInitiatedChangeSet and ClientSessionInitiatedChangeSet extend. Constructors
 * hand the sixteen collections to ChangeSet; the copy constructor reads them from any ChangeSet
 * and then writes the person ID. The ID is set-once, with Guid.Empty meaning unset.
 * CopyTracePropertiesFrom and Equals each combine the ChangeSet logic with this level's PersonId
 * check, and derived classes reach them through base calls.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;

namespace Quantum.Server.Entities
{
	/// <summary>
	/// Represents a change set that has been initiated by a person.
	/// </summary>
	public class PersonInitiatedChangeSet : ChangeSet, IEquatable< PersonInitiatedChangeSet >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PersonInitiatedChangeSet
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
			// Starting at Guid.Empty lets the PersonId setter, or CopyTracePropertiesFrom, supply
			// the ID once.
			_PersonId = Guid.Empty;
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PersonInitiatedChangeSet
		(
			ChangeSet changeSet,
			Guid?     personId          = null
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
			// Only collections come from changeSet; its trace properties, including any PersonId
			// it carries, are not copied here, so the ID comes solely from personId. The direct
			// field write skips the guard, so a non-empty personId fixes PersonId for good.
			_PersonId = personId ?? Guid.Empty;
		}

		#endregion
		#region Properties

		private Guid _PersonId;
		/// <summary>
		/// The ID of the person that initiated this change set. Preset by the default constructor to <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid PersonId
		{
			get { return _PersonId; }
			set
			{
				// Once a non-empty ID is stored, every further set throws, including one to the
				// same value or to Guid.Empty; while unset, assigning Guid.Empty is accepted and
				// changes nothing.
				if( _PersonId != Guid.Empty )
					throw new InvalidOperationException( "PersonId has already been set" );

				_PersonId = value;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void CopyTracePropertiesFrom( ChangeSet changeSet )
		{
			// The ChangeSet part runs first. The derived overrides call this through base before
			// handling their own levels, so PersonId is copied before the paired-client and
			// session IDs.
			base.CopyTracePropertiesFrom( changeSet );

			var tSource = changeSet as PersonInitiatedChangeSet;
			// Any source of this type or a subclass supplies its PersonId; copying onto an
			// instance whose PersonId is already non-empty throws InvalidOperationException.
			if( tSource != null )
				PersonId = tSource.PersonId;
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
				return true;

			// Derived instances pass this cast and are compared only on PersonId and the ChangeSet
			// part.
			PersonInitiatedChangeSet tObject = obj as PersonInitiatedChangeSet;

			if( tObject == null )
				return false;

			return Equals( tObject );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public bool Equals( PersonInitiatedChangeSet other )
		{
			// A null other gives a null Guid?, so the lifted == returns false and base.Equals is
			// skipped; equal person IDs hand over to the ChangeSet comparison.
			return _PersonId == other?._PersonId &&
				   base.Equals( other );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
