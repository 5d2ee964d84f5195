/*
 * Adds a synchronized hit-point value to damage receiving. Each hit first notifies listeners and
 * then subtracts the amount, and clients see the change through the onHpChanged hook.
 */
namespace Quantum.Seed.Modules.CoopHunting
{
    using Mirror;
    using UnityEngine;

    public abstract class HpDamageReceiverLogic : DamageReceiverLogic
    {
        [SyncVar(hook = nameof(onHpChanged)), SerializeField] protected float hp = 100f;

        protected virtual void onHpChanged(float _oldValue, float _newValue)
        {

        }

        protected override void server_takeDamage(float _amount, IDamageDealer _damageDealer, IWeaponTrigger _trigger, IDamageReceiverPart _damageReceiverPart)
        {
            base.server_takeDamage(_amount, _damageDealer, _trigger, _damageReceiverPart);

            // Listeners above still saw the old hp. There is no floor at zero: 100 minus two hits
            // of 60 leaves -20.
            this.hp = this.hp - _amount;
        }

        public virtual void setHp(float _hp)
        {
            this.hp = _hp;
        }

        public virtual float getHp()
        {
            return this.hp;
        }
    }
}
