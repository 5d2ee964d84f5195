/*
 * Trigger the server can switch on or off, carrying a float damage value that the server sets.
 */
namespace Quantum.Seed.Modules.CoopHunting {
    public interface IWeaponTrigger {
        void server_enable();
        void server_disable();

        void server_setDamage(float _damage);
        float getDamage();
    }
}
