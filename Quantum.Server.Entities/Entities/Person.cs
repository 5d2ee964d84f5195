namespace Quantum.Entities
{
	/// <summary>
	/// Represents a person.
	/// </summary>
	public class Person
	{
	}
}
