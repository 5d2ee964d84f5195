/*
 * Tests the change-set kinds: each initiator kind must keep the collections it is given by
 * reference, whether it is built from named collections or by wrapping another set. Trace IDs may
 * be set only once, and Guid.Empty does not count as setting them. CopyTracePropertiesFrom copies
 * only the IDs the source kind carries and stops at the first ID that is already set. Equality
 * follows content and IDs. Every test shares the static Guids A, B and C and the Items helper.
 */
using System;
using System.Collections.Generic;
using Quantum.Entities;
using Quantum.Server.Entities;
using Xunit;

namespace Quantum.Server.Entities.Tests
{
	public class ChangeSetTests
	{
		/// <summary>
		/// The Guids are random on each run, and the tests only compare them with each other, so
		/// their values never matter.
		/// </summary>
		private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

		/// <summary>
		/// Maps every given ID to the one SharedItem, and a repeated ID just overwrites its key.
		/// Because all values are the same object, the dictionaries built here can differ only in
		/// their key sets.
		/// </summary>
		private static Dictionary< Guid, Item > Items( params Guid[] ids )
		{
			var tItems = new Dictionary< Guid, Item >();
			foreach( var tId in ids )
				tItems[ tId ] = SharedItem;
			return tItems;
		}

		/// <summary>
		/// This is declared below Items, but static initialisers finish before any test calls
		/// Items, so no dictionary ever holds null.
		/// </summary>
		private static readonly Item SharedItem = new Item();

		// B1
		[Fact]
		public void EachInitiatorKindKeepsTheCollectionsItWasGiven()
		{
			var tItems  = Items( A );
			var tValues = new Dictionary< AttributeObjectCompositeKey, object > { { new AttributeObjectCompositeKey( A, B ), 5 } };
			var tStop   = new[] { C };
			// The plain set gets three collections, and every other collection is left to its
			// default.
			var tPlain  = new ChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop );
			var tPerson = new PersonInitiatedChangeSet( tPlain, A );
			// tPaired wraps tPerson, which wraps tPlain, so the collections pass through two
			// layers of wrapping.
			var tPaired = new PairedClientInitiatedChangeSet( tPerson, B );
			// Entries 0 to 4 are wrappers and entries 5 to 9 are built directly from collections;
			// the casts below rely on this order.
			var tWraps  = new ChangeSet[]
			{
				new ApiInitiatedChangeSet( tPlain, C ), new PluginInitiatedChangeSet( tPlain ), tPerson, tPaired,
				new ClientSessionInitiatedChangeSet( tPaired, C ),
				new ApiInitiatedChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop ),
				new PluginInitiatedChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop ),
				new PersonInitiatedChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop ),
				new PairedClientInitiatedChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop ),
				new ClientSessionInitiatedChangeSet( createOrUpdateAttributeValues: tValues, createOrUpdateItems: tItems, periodsStopTiming: tStop )
			};
			foreach( var tSet in tWraps )
			{
				Assert.Same( tItems, tSet.CreateOrUpdateItems );
				Assert.Same( tValues, tSet.CreateOrUpdateAttributeValues );
				Assert.Same( tStop, tSet.PeriodsStopTiming );
				// DeletePeople was never passed in, so every kind has to default it to an empty
				// collection; Assert.Empty fails on null.
				Assert.Empty( tSet.DeletePeople );
			}
			// Wrapping carries the collections, the wrapped set's IDs and the wrapper's own ID.
			var tSession = (ClientSessionInitiatedChangeSet)tWraps[ 4 ];
			// tSession wraps tPaired, which holds (A, B), and adds its own ID C.
			Assert.Equal( (A, B, C), (tSession.PersonId, tSession.PairedClientId, tSession.ClientSessionId) );
			Assert.Equal( (A, B), (tPaired.PersonId, tPaired.PairedClientId) );
			Assert.Equal( C, ( (ApiInitiatedChangeSet)tWraps[ 0 ] ).ApiAccessGrantId );
			// The plugin wrapper was given no ID, so PluginId stays Guid.Empty.
			Assert.Equal( Guid.Empty, ( (PluginInitiatedChangeSet)tWraps[ 1 ] ).PluginId );
		}

		// B2
		[Fact]
		public void TraceIdsAreWriteOnceAndGuidEmptyDoesNotLock()
		{
			var tSession = new ClientSessionInitiatedChangeSet();
			var tApi     = new ApiInitiatedChangeSet();
			var tPlugin  = new PluginInitiatedChangeSet( new ChangeSet() );
			// Each delegate writes one trace property, so the loop puts all five through the same
			// write-once sequence.
			var tSetters = new Action< Guid >[]
			{
				g => tSession.PersonId = g, g => tSession.PairedClientId = g, g => tSession.ClientSessionId = g,
				g => tApi.ApiAccessGrantId = g, g => tPlugin.PluginId = g
			};
			foreach( var tSet in tSetters )
			{
				// Writing Guid.Empty twice in a row shows that it neither counts as the one
				// assignment nor locks the property.
				tSet( Guid.Empty );
				tSet( Guid.Empty );
				tSet( A );
				Assert.Throws< InvalidOperationException >( () => tSet( B ) );
				// Once A is set, any other value throws, Guid.Empty included.
				Assert.Throws< InvalidOperationException >( () => tSet( Guid.Empty ) );
			}
			// The writes that threw left A in place on all five properties.
			Assert.Equal( (A, A, A, A, A), (tSession.PersonId, tSession.PairedClientId, tSession.ClientSessionId, tApi.ApiAccessGrantId, tPlugin.PluginId) );

			// A real ID given to the wrapping constructor uses up the one assignment.
			var tWrapped = new ApiInitiatedChangeSet( new ChangeSet(), A );
			Assert.Throws< InvalidOperationException >( () => tWrapped.ApiAccessGrantId = B );
		}

		// B3
		[Fact]
		public void CopyTracePropertiesFromCopiesDownTheChainOnly()
		{
			var tSource = new ClientSessionInitiatedChangeSet { PersonId = A, PairedClientId = B, ClientSessionId = C };
			var tTarget = new ClientSessionInitiatedChangeSet();
			tTarget.CopyTracePropertiesFrom( tSource );
			Assert.Equal( (A, B, C), (tTarget.PersonId, tTarget.PairedClientId, tTarget.ClientSessionId) );

			// A source of a lower kind fills what it has and leaves the other IDs alone.
			var tPartial = new ClientSessionInitiatedChangeSet { ClientSessionId = C };
			// A plain ChangeSet carries no trace IDs, so copying from it changes nothing and does
			// not throw.
			tPartial.CopyTracePropertiesFrom( new ChangeSet() );
			// The person kind supplies only PersonId, so PairedClientId stays empty and the C set
			// earlier is kept.
			tPartial.CopyTracePropertiesFrom( new PersonInitiatedChangeSet { PersonId = A } );
			Assert.Equal( (A, Guid.Empty, C), (tPartial.PersonId, tPartial.PairedClientId, tPartial.ClientSessionId) );

			// An ID already set throws and stops the rest of the copy.
			var tLocked = new ClientSessionInitiatedChangeSet { PersonId = C };
			Assert.Throws< InvalidOperationException >( () => tLocked.CopyTracePropertiesFrom( tSource ) );
			// PersonId was already C, so the copy of A threw; the later IDs stayed empty because
			// the copy stopped at that throw.
			Assert.Equal( (C, Guid.Empty, Guid.Empty), (tLocked.PersonId, tLocked.PairedClientId, tLocked.ClientSessionId) );
		}

		// B4
		[Fact]
		public void EqualityFollowsContentAndIds()
		{
			// The item IDs serve both as the dictionary keys and as deleteItems, so one argument
			// list controls both.
			ClientSessionInitiatedChangeSet Build( Guid sessionId, params Guid[] itemIds ) => new ClientSessionInitiatedChangeSet
			(
				createOrUpdateAttributeValues: new Dictionary< AttributeObjectCompositeKey, object > { { new AttributeObjectCompositeKey( A, B ), "x" } },
				createOrUpdateItems: Items( itemIds ),
				deleteItems: itemIds
			) { PersonId = A, ClientSessionId = sessionId };

			var tFirst = Build( C, A, B );
			// Same IDs in a different order: neither deleteItems nor the dictionary's insertion
			// order affects equality or the hash.
			var tSame  = Build( C, B, A );
			Assert.True( tFirst.Equals( tSame ) );
			Assert.True( tFirst.Equals( (object)tSame ) );
			Assert.Equal( tFirst.GetHashCode(), tSame.GetHashCode() );
			// This differs only in ClientSessionId. The next two differ only in the item ID set:
			// one ID fewer, then C in place of B.
			Assert.False( tFirst.Equals( Build( B, A, B ) ) );
			Assert.False( tFirst.Equals( Build( C, A ) ) );
			Assert.False( tFirst.Equals( Build( C, A, C ) ) );
			Assert.False( tFirst.Equals( (ClientSessionInitiatedChangeSet)null ) );

			var tItemValue = new ChangeSet( createOrUpdateItems: new Dictionary< Guid, Item > { { A, new Item() } } );
			// Two separate new Item() values under the same key make the sets unequal, unlike
			// Build, which always shares SharedItem.
			Assert.False( tItemValue.Equals( new ChangeSet( createOrUpdateItems: new Dictionary< Guid, Item > { { A, new Item() } } ) ) );
			Assert.False( new ApiInitiatedChangeSet().Equals( new PluginInitiatedChangeSet() ) );
			// Both sides are empty. The typed call accepts the derived paired kind, while the
			// object overload on the next line rejects the person kind, so this equality only
			// holds in one direction.
			Assert.True( new PersonInitiatedChangeSet().Equals( new PairedClientInitiatedChangeSet() ) );
			Assert.False( new PairedClientInitiatedChangeSet().Equals( (object)new PersonInitiatedChangeSet() ) );
		}
	}
}
