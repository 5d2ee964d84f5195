/*
 * Minimal persistent-record contract that exposes only an integer identifier through getId.
 */
namespace Quantum.Core.Data.Persistent {
    public interface IPersistent {
        int getId();
    }
}
