/*
 * Projectile contract: fire receives the IProjectileWeapon that fires it.
 */
namespace Quantum.Seed.Modules.CoopHunting {
    public interface IProjectile {
        void fire(IProjectileWeapon _weapon);
    }
}
