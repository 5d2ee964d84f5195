namespace Quantum.Entities
{
	/// <summary>
	/// Represents an entity of type <typeparamref name="T"/> that correlates an item with a person.
	/// </summary>
	/// <typeparam name="T">The type of the correlated entity.</typeparam>
	public class ItemPersonCorrelation< T >
	{
	}
}
