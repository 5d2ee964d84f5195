/*
 * Mirror commands that let any connected client change this inventory. Each command forwards to
 * the inherited add, update, transfer or remove routine on the server.
 */
using Quantum.Core.Data.Transient;

using Mirror;

using UnityEngine;


namespace Quantum.Seed.Modules.Inventory
{
    public abstract class SharedOnlineInventorySystem : BaseOnlineInventorySystem
    {
        /// <summary>
        /// Setting requiresAuthority to false removes Mirror's ownership check, so even clients
        /// without authority over this object can call these commands, unlike in
        /// PrivateOnlineInventorySystem.
        /// </summary>
        [Command(requiresAuthority = false)]
        public override void cmdAddItem( ITransient _item , bool _sendRelations )
        {
            add( _item , _sendRelations );
        }

        [Command(requiresAuthority = false)]
        public override void cmdUpdateItem( ITransient _item , bool _sendRelations )
        {
            update( _item , _sendRelations );
        }

        [Command(requiresAuthority = false)]
        public override void cmdTransfer( ITransient _item , NetworkIdentity _target , bool _transferRelations )
        {
            // Nothing is transferred when the target has no IInventorySystem component.
            IInventorySystem target = _target.GetComponent<IInventorySystem>();

            if ( target != null )
            {
                transfer( _item , target , _transferRelations );
            }
        }

        [Command(requiresAuthority = false)]
        public override void cmdRemoveItem( ITransient _item , bool _destroyItem , bool _destroyRelations )
        {
            remove( _item , _destroyItem , _destroyRelations );
        }
    }
}
