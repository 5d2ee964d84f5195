/*
 * Adds a client session ID on top of the person and paired-client IDs, forming the third level of
 * a chain that runs ChangeSet, PersonInitiatedChangeSet, PairedClientInitiatedChangeSet, then this
 * class. Constructors pass the collections down the chain, and each level resets its own ID to
 * Guid.Empty; the copy constructor then pulls the inherited IDs from the source through the base
 * trace-copy method. Each ID is set-once. Trace copying handles the base levels before this one,
 * while equality checks this level's ID before deferring to the base levels.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;

namespace Quantum.Server.Entities
{
	/// <summary>
	/// Represents a change set that has been initiated by a client session.
	/// </summary>
	public class ClientSessionInitiatedChangeSet : PairedClientInitiatedChangeSet, IEquatable< ClientSessionInitiatedChangeSet >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public ClientSessionInitiatedChangeSet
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
			// Each constructor along the chain leaves its own ID at Guid.Empty, so the setters
			// invoked by CopyTracePropertiesFrom meet no guard on a new instance.
			_ClientSessionId = Guid.Empty;
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public ClientSessionInitiatedChangeSet
		(
			PairedClientInitiatedChangeSet changeSet,
			Guid?                          clientSessionId           = null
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
			// The person and paired client IDs of the incoming change set are carried over too.
			base.CopyTracePropertiesFrom( changeSet );
			// The call above is a base call, not a virtual one, so the source's ClientSessionId is
			// not copied even when changeSet is a ClientSessionInitiatedChangeSet; the session ID
			// comes only from clientSessionId, written past the setter's guard. A non-empty value
			// here makes later sets of ClientSessionId throw.
			_ClientSessionId = clientSessionId ?? Guid.Empty;
		}

		#endregion
		#region Properties

		private Guid _ClientSessionId;
		/// <summary>
		/// The ID of the client session that initiated this change set. Preset by the default constructor to <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid ClientSessionId
		{
			get { return _ClientSessionId; }
			// Same set-once rule as the other IDs: the guard looks at the stored value, so Empty
			// to S succeeds, S to S or S to Empty throws, and Empty to Empty leaves it open.
			set
			{
				if( _ClientSessionId != Guid.Empty )
					throw new InvalidOperationException( "ClientSessionId has already been set" );

				_ClientSessionId = value;
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Overridden.
		/// </summary>
		public override void CopyTracePropertiesFrom( ChangeSet changeSet )
		{
			// The inherited levels copy first, so PersonId and PairedClientId are set before
			// ClientSessionId; if a later setter throws, the IDs copied earlier stay in place.
			base.CopyTracePropertiesFrom( changeSet );

			var tSource = changeSet as ClientSessionInitiatedChangeSet;
			// Only a ClientSessionInitiatedChangeSet source supplies a session ID. The setter
			// throws InvalidOperationException if this instance already has a non-empty
			// ClientSessionId, even when the source's value is Guid.Empty or equal to it.
			if( tSource != null )
				ClientSessionId = tSource.ClientSessionId;
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override bool Equals( object obj )
		{
			if( ReferenceEquals( this, obj ) )
				return true;

			// A derived instance passes this cast; null or another change set type returns false.
			ClientSessionInitiatedChangeSet tObject = obj as ClientSessionInitiatedChangeSet;

			if( tObject == null )
				return false;

			return Equals( tObject );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public bool Equals( ClientSessionInitiatedChangeSet other )
		{
			// A null other makes the lifted comparison false before base.Equals runs. Otherwise
			// base.Equals resolves to the typed PairedClientInitiatedChangeSet overload, which
			// goes on to the paired-client ID, the person ID, then the ChangeSet comparison.
			return _ClientSessionId == other?.ClientSessionId &&
				   base.Equals( other );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
