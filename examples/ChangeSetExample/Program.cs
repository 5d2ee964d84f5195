using System;
using System.Collections.Generic;
using Quantum.Entities;
using Quantum.Server.Entities;

namespace ChangeSetExample
{
	/// <summary>
	/// Builds a change set, wraps it as a client-session change set and copies its trace IDs into another one.
	/// </summary>
	public static class Program
	{
		public static void Main()
		{
			var tItems = new Dictionary< Guid, Item >
			{
				{ Guid.NewGuid(), new Item() },
				{ Guid.NewGuid(), new Item() },
				{ Guid.NewGuid(), new Item() }
			};
			var tChangeSet = new ChangeSet( createOrUpdateItems: tItems, deletePeople: new[] { Guid.NewGuid() } );

			// The wrapping constructors carry the collections, the wrapped set's IDs and their own ID.
			var tPerson  = new PersonInitiatedChangeSet( tChangeSet, Guid.NewGuid() );
			var tPaired  = new PairedClientInitiatedChangeSet( tPerson, Guid.NewGuid() );
			var tSession = new ClientSessionInitiatedChangeSet( tPaired, Guid.NewGuid() );

			var tCopy = new ClientSessionInitiatedChangeSet( createOrUpdateItems: tItems, deletePeople: tChangeSet.DeletePeople );
			Console.WriteLine( $"Copy equals session before copying ids: {tCopy.Equals( tSession )}" );
			tCopy.CopyTracePropertiesFrom( tSession );

			foreach( var tSet in new[] { tSession, tCopy } )
				Console.WriteLine( $"{tSet.CreateOrUpdateItems.Count} items, person {tSet.PersonId}, paired client {tSet.PairedClientId}, session {tSet.ClientSessionId}" );
			Console.WriteLine( $"Copy equals session: {tCopy.Equals( tSession )}" );
		}
	}
}
