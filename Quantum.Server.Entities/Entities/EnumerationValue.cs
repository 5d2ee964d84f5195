namespace Quantum.Entities
{
	/// <summary>
	/// Represents one of the values an enumeration attribute can take.
	/// </summary>
	public class EnumerationValue
	{
	}
}
