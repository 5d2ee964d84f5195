namespace Quantum.Entities
{
	/// <summary>
	/// Represents the interest a person has in an item.
	/// </summary>
	public class Interest
	{
	}
}
