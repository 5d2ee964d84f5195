namespace Quantum.Entities
{
	/// <summary>
	/// Represents an item.
	/// </summary>
	public class Item
	{
	}
}
