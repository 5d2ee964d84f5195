/*
 * Holds one shared string constant, the key name "id".
 */
namespace Quantum.Core.Data
{
    public class DataConstant
    {
        public const string ID_KEY = "id";
    }
}
