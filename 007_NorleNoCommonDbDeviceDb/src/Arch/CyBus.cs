/*
 * Marks a carrier as a bus: any bus reports IsBus as true, and each subclass has to supply how
 * many wires it owns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A carrier of wires.
    /// </summary>
    public abstract class CyBus : CyCarrier
    {
        protected CyBus(CyHod owner, CyLocation loc)
            : base(owner, loc)
        {
        }

        public override bool IsBus
        {
            get { return true; }
        }

        /// <summary>
        /// Wires held by this bus itself; every concrete bus must supply this count.
        /// </summary>
        public abstract int OwnedWireCount { get; }
    }
}
