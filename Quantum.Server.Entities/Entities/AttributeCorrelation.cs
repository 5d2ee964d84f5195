namespace Quantum.Entities
{
	/// <summary>
	/// Represents an entity of type <typeparamref name="T"/> that belongs to an attribute.
	/// </summary>
	/// <typeparam name="T">The type of the correlated entity.</typeparam>
	public class AttributeCorrelation< T >
	{
	}
}
