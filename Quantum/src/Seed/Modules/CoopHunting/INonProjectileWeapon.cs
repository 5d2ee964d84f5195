namespace Quantum.Seed.Modules.CoopHunting {
    /// <summary>
    /// A weapon that deals damage through its own trigger instead of firing projectiles.
    /// </summary>
    public interface INonProjectileWeapon : IWeapon {
    }
}
