/*
 * Carries an added item and its list position as event data.
 */
using System;
using Quantum.Core.Data.Transient;

namespace Quantum.Seed.Modules.Inventory
{
    public class ItemAddedEventArgs : EventArgs
    {
        public int Index { get; set; }
        
        public ITransient NewItem { get; set; }
    }
}
