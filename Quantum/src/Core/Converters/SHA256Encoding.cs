/*
 * Lists two text formats, hexadecimal and Base64, that a SHA-256 conversion can select.
 */
namespace Quantum.Core.Converters {
    public enum SHA256Encoding {
        Hex,
        Base64
    }
}
