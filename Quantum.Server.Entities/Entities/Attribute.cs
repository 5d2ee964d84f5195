namespace Quantum.Entities
{
	/// <summary>
	/// Represents an attribute that can hold a value on an item or a person.
	/// </summary>
	public class Attribute
	{
	}
}
