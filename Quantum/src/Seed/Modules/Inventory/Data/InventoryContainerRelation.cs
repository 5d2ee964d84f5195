/*
 * Constant relation name, items, for inventory containers.
 */
namespace Quantum.Seed.Modules.Inventory.Data {
    public static class InventoryContainerRelation {
        public const string ITEMS = "items";
    }
}
