/*
 * One part of a damage receiver: the server passes in amount, dealer and trigger, and turns the
 * part on or off.
 */
namespace Quantum.Seed.Modules.CoopHunting {
    public interface IDamageReceiverPart {
        void server_takeDamage(float _amount, IDamageDealer _damageDealer, IWeaponTrigger _trigger);
        void server_enable();
        void server_disable();
    }
}
