namespace Quantum.Entities
{
	/// <summary>
	/// Represents a period of time a person spent on an item.
	/// </summary>
	public class Period
	{
	}
}
