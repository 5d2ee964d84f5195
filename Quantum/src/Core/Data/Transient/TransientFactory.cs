/*
 * A concrete Transient subclass used as the type argument when calling Transient's static members,
 * such as make.
 */
namespace Quantum.Core.Data.Transient
{
    public class TransientFactory : Transient<TransientFactory>
    {
    }
}
