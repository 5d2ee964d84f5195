using System;

namespace Quantum.Entities
{
	/// <summary>
	/// Identifies the value of an attribute on one object (an item or a person).
	/// </summary>
	public class AttributeObjectCompositeKey : IEquatable< AttributeObjectCompositeKey >
	{
		#region Initialization

		/// <summary>
		/// Initializes the new instance.
		/// </summary>
		public AttributeObjectCompositeKey
		(
			Guid attributeId,
			Guid objectId
		)
		{
			AttributeId = attributeId;
			ObjectId    = objectId;
		}

		#endregion
		#region Properties

		/// <summary>
		/// The ID of the attribute.
		/// </summary>
		public Guid AttributeId { get; }

		/// <summary>
		/// The ID of the object that holds the value.
		/// </summary>
		public Guid ObjectId { get; }

		#endregion
		#region Equality

		/// <summary>
		/// Overridden.
		/// </summary>
		public override bool Equals( object obj ) => Equals( obj as AttributeObjectCompositeKey );

		/// <summary>
		/// Two keys are equal when both of their IDs are, so a change set can be looked up by a
		/// key built anew.
		/// </summary>
		public bool Equals( AttributeObjectCompositeKey other )
		{
			return other != null &&
				   AttributeId == other.AttributeId &&
				   ObjectId == other.ObjectId;
		}

		/// <summary>
		/// Overridden.
		/// </summary>
		public override int GetHashCode() => HashCode.Combine( AttributeId, ObjectId );

		#endregion
	}
}
