/*
 * Gives a transient a list of sub-items, kept under the "items" relation key. Each method forwards
 * to a base Transient relation helper with that same key, so adding, finding, replacing and
 * removing all work on one shared list.
 */
using Quantum.Core.Data.Transient;

using System.Collections.Generic;

namespace Quantum.Seed.Modules.Inventory.Data
{
    public abstract class CarrierTransient<TTransient> : Transient<TTransient> , ICarrierTransient where TTransient : ITransient , new()
    {
        /// <summary>
        /// Virtual so that a subclass can check or change an item before it is appended.
        /// </summary>
        public virtual void addSubItem( ITransient _transient )
        {
            appendListRelation( "items" , _transient );
        }
        public void removeSubItem( ITransient _transient )
        {
            removeTransientInListRelation( "items" , _transient );
        }

        public ITransient findSubItem( int _id )
        {
            return findTransientInListRelation( "items" , _id );
        }

        public virtual List<ITransient> getSubItems()
        {
            return getListRelation( "items" );
        }

        public virtual void setSubItems( List<ITransient> _subItems )
        {
            setListRelation( "items" , _subItems );
        }

        /// <summary>
        /// Removes the whole "items" relation, unlike removeSubItem, which takes out a single
        /// entry.
        /// </summary>
        public void removeSubItems()
        {
            removeRelation( "items" );
        }
    }
}
