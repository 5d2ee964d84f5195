/*
 * Gives access to whichever IWeapon is currently held.
 */
namespace Quantum.Seed.Modules.CoopHunting {
    public interface IWeaponInteraction {
        IWeapon getHeldWeapon();
    }
}
