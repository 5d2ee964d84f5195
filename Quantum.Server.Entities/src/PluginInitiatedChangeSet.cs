/*
 * Pairs a change set's sixteen create, update, delete and timing collections with a plugin ID.
 * Both constructors end in the ChangeSet base constructor; the copy constructor reads the
 * collections from an existing ChangeSet before storing the ID. The ID is set-once, with
 * Guid.Empty meaning unset. Equality needs equal plugin IDs plus the ChangeSet comparison, and no
 * trace copying is overridden here.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;

namespace Quantum.Server.Entities
{
	/// <summary>
	/// Represents a change set that has been initiated by a plugin.
	/// </summary>
	public class PluginInitiatedChangeSet : ChangeSet, IEquatable< PluginInitiatedChangeSet >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PluginInitiatedChangeSet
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
			// Guid.Empty marks the plugin ID as unset so the setter can accept it once.
			_PluginId = Guid.Empty;
		}

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public PluginInitiatedChangeSet
		(
			ChangeSet changeSet,
			Guid?     pluginId          = null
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
			// A null changeSet throws NullReferenceException while its collections are read for
			// the chained constructor. The ID is written past the setter's guard, so a non-empty
			// pluginId means any later set of PluginId throws.
			_PluginId = pluginId ?? Guid.Empty;
		}

		#endregion
		#region Properties

		private Guid _PluginId;
		/// <summary>
		/// The ID of the plugin that initiated this change set. Preset by the default constructor to <see cref="Guid.Empty"/>.
		/// </summary>
		public Guid PluginId
		{
			get { return _PluginId; }
			set
			{
				// Example: on a new instance, PluginId = P succeeds; then PluginId = P or
				// Guid.Empty throws, since only the stored value is checked.
				if( _PluginId != Guid.Empty )
					throw new InvalidOperationException( "PluginId has already been set" );

				_PluginId = value;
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

			// A subclass instance passes this cast; null and other ChangeSet types, such as an
			// ApiInitiatedChangeSet with the same collections, return false.
			var tObject = obj as PluginInitiatedChangeSet;

			if( tObject == null )
				return false;

			return Equals( tObject );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public bool Equals( PluginInitiatedChangeSet other )
		{
			// A null other yields a null Guid? and false without calling base.Equals; otherwise
			// matching plugin IDs defer to the ChangeSet comparison.
			return _PluginId == ( other?._PluginId ) &&
				   base.Equals( other );
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => base.GetHashCode();

		#endregion
	}
}
