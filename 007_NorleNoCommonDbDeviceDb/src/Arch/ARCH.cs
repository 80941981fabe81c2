/*
 * Models the physical carrier tree of a chip and the cells placed on it. CyHod owns nested
 * carriers (hods, boxes, buses) and passes build, sort, check, print and dispose calls down
 * through them. CyChip is the root hod and is bound to a design and a device node. CyChipSerData
 * records the signal lists of boxes, the marked lists of switch boxes and the object each carrier
 * carries, all keyed by carrier key. RestoreSerializationInfo later reattaches that data by
 * searching a chip's tree for the same keys. Before the tree is used, Initialize must build hods
 * and buses, then boxes, then sort the tree.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Catalog;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A component that can sit inside a carrier. Its location starts as null and is changed only
    /// through SetLocation, which only derived classes can call.
    /// </summary>
    [CySerializable]
    [Guid("77BD4A70-1B12-4c0a-B8AC-4486E21E342C")]
    [CyTypeMapper]
    public class CyCell : CyComp
    {

        CyLocation m_location;

        public
        CyCell(
            DralaLix d,
            CyCompDef compDef,
            CyName name
        )
            : base(d, compDef, name)
        {
            m_location = null;
        }

        protected
        CyCell(
            CyArchiver ar
        )
            : base(ar)
        {
        }

        /// <summary>
        /// Checks that each port's signal matches the signal on the enclosing box's jack 0. A cell
        /// that has no carrier has nothing to check.
        /// </summary>
        public override void
        AssertValid()
        {
            CyCarrier carrier = Carrier;
            if (carrier == null)
            {
                return;
            }

            // The carrier is read as a box here, and every port is checked against that box.
            CyBox box = carrier.AsBox;

            foreach (CyPort port in this)
            {
                CySignal sig = port.Signal;
                // Ports whose signal is an external pin are not compared, and neither are ports
                // internal to the box.
                if (sig != null && sig.IsExternalPin)
                {
                    continue;
                }
                if (box.IsInternalPort(port))
                {
                    continue;
                }
                // Only jack index 0 is compared. A port with no such jack passes the check.
                CyJack jack = box.GetJack(port, 0);
                if (jack != null)
                {
                    Trace.Assert(sig == jack.Signal);
                }
            }
        }

        public CyChip
        Chip
        {
            get
            {
                // The chip is read through the design, so every cell of one design reports the
                // same chip.
                return Design.Chip;
            }
        }

        public CyLocation
        Location
        {
            get
            {
                return m_location;
            }
        }

        protected void
        SetLocation(
            CyLocation value
        )
        {
            m_location = value;
        }

        public override bool
        IsCell
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// A base cell has no configuration bits and returns null. Derived cells override this.
        /// </summary>
        public virtual CyConfigBits
        GetConfigBits()
        {
            return null;
        }

    }

    /// <summary>
    /// Holds chip state that must be reattached after loading. Each dictionary is keyed by carrier
    /// key, so an entry can be matched to its carrier in a freshly built tree.
    /// </summary>
    [Guid("6EC7CE06-343A-4270-8923-E9C4B29C3F16")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public class CyChipSerData
    {

        /// <summary>
        /// Maps a carrier key to the object that carrier carries.
        /// </summary>
        CyDictionary<long, CyLogObject> m_carriedInfo;
        /// <summary>
        /// Maps a box key to that box's signal list, an int-to-signal map.
        /// </summary>
        CyDictionary<long, CyDictionary<int, CySignal>> m_jackInfo;
        /// <summary>
        /// Maps a switch-box key to its marked list. There is an entry only when the same key also
        /// has an entry in m_jackInfo.
        /// </summary>
        CyDictionary<long, CyVector<ulong>> m_markedSwitches;

        public CyChipSerData(CyChip chip)
        {
            m_carriedInfo    = new CyDictionary<long, CyLogObject>();
            m_jackInfo       = new CyDictionary<long, CyDictionary<int, CySignal>>();
            m_markedSwitches = new CyDictionary<long, CyVector<ulong>>();

            // Data is gathered at construction, so the snapshot shows the chip as it was when
            // SerializationData was called.
            GatherSerializationData(chip);
        }

        /// <summary>
        /// Creates no dictionaries. RestoreSerializationInfo checks each dictionary for null before
        /// using it.
        /// </summary>
        protected CyChipSerData( CyArchiver ar )
        {
        }

        /// <summary>
        /// Walks the hod tree depth-first. Each carrier is tested separately as a hod, as a box and
        /// as a holder of a carried object, so one carrier can add entries to more than one
        /// dictionary.
        /// </summary>
        void GatherSerializationData( CyHod hod_in )
        {
            if ( hod_in == null ) { return; }
            foreach (CyCarrier carrier in hod_in.Owned)
            {
                if (carrier.IsHod)
                {
                    GatherSerializationData(carrier.AsHod);
                }
                if (carrier.IsBox)
                {
                    CyDictionary<int, CySignal> theMap = carrier.AsBox.GetSignalList();
                    // Boxes with an empty signal list are not recorded, and their marked list is
                    // then skipped as well.
                    if (theMap.Count > 0)
                    {
                        m_jackInfo.Add(carrier.Key, theMap);
                        if (carrier.AsBox is CySwitchBox)
                        {
                            m_markedSwitches.Add(carrier.Key, ((CySwitchBox)carrier).pvt_GetMarkedList());
                        }
                    }
                }
                if (carrier.Carrying != null)
                {
                    m_carriedInfo.Add(carrier.Key, carrier.Carrying);
                }
            }
        }

        /// <summary>
        /// Looks for the key among this hod's own carriers first, then depth-first in nested hods.
        /// The first match wins, and null means no carrier under hod_in has that key.
        /// </summary>
        static CyCarrier LocateByKey(CyHod hod_in, long key)
        {
            if ( hod_in == null ) { return null; }

            // The sort reorders this hod's owned vector in place on every lookup, not just the
            // vector being searched.
            hod_in.Owned.Sort();
            CyCarrier carrier = hod_in.Owned.LocateByKey(key);
            if (carrier == null)
            {
                foreach (CyCarrier c2 in hod_in.Owned)
                {
                    if (c2.IsHod)
                    {
                        carrier = LocateByKey(c2.AsHod, key);
                        if (carrier != null) { break; }
                    }
                }
            }
            return carrier;
        }

        /// <summary>
        /// Expects a chip whose carrier tree uses the same keys as the one gathered. Box signal
        /// lists and switch marked lists are restored first. After that, each carried object's
        /// Carrier is pointed at the carrier found for its key.
        /// </summary>
        public virtual
        void RestoreSerializationInfo(CyChip chip)
        {

            if (m_jackInfo != null)
            {
                foreach (long k in m_jackInfo.Keys)
                {
                    CyCarrier c = LocateByKey(chip, k);
                    c.AsBox.SetSignalList(m_jackInfo[k]);

                    if (c.AsBox is CySwitchBox && m_markedSwitches != null)
                    {
                        ((CySwitchBox)c).pvt_SetMarkedList(m_markedSwitches[k]);
                    }

                }
            }


            if (m_carriedInfo != null)
            {
                foreach (long key in m_carriedInfo.Keys)
                {
                    CyCarrier c = LocateByKey(chip, key);
                    m_carriedInfo[key].Carrier = c;
                }
            }
        }
    }

    /// <summary>
    /// A carrier that owns other carriers and passes whole-tree work on to them recursively.
    /// </summary>
    [CySerializable(Version=1)]
    [CyTypeMapper]
    [Guid("9D316DA4-8426-4861-98A0-745CB44ED386")]
    public
    abstract class CyHod
        : CyCarrier
    {

        /// <summary>
        /// Created with this hod as its owner. SetOwning adds to it and Owned exposes it.
        /// </summary>
        CyCarrierVec m_owned;

        protected
        CyHod(
            CyHod owner,
            CyLocation loc
        )
            : base(owner, loc)
        {
            m_owned = new CyCarrierVec(this);
        }

        protected
        CyHod(
            CyArchiver ar
        )
            : base(ar)
        {
        }

        /// <summary>
        /// Build order is hods and buses across the whole subtree, then boxes, then a recursive
        /// sort. The base Create methods only recurse, so derived hods must create the actual
        /// carriers.
        /// </summary>
        public virtual void
        Initialize()
        {
            CreateHodsAndBuses();
            CreateBoxes();
            OrderOwned();
        }

        public override void Print(TextWriter dst, CyPrintStyle style)
        {

            switch (style.Level)
            {

                case CyPrintStyleLevel.TABULAR:
                case CyPrintStyleLevel.VERBOSE_1:
                case CyPrintStyleLevel.VERBOSE_2:
                {
                    style.PrintIndent(dst);
                    int count = m_owned.Count;
                    // The wording follows the count. For example, 1 prints "owns this 1 object {"
                    // and 3 prints "owns these 3 objects {". In the format string "{{" writes a
                    // literal brace.
                    string obj = "these";
                    string s = "objects";
                    if (count == 1)
                    {
                        obj = "this";
                        s = "object";
                    }
                    dst.Write(GetType().Name);
                    dst.Write(" Location {0}", Location.ToString());
                    dst.WriteLine(" owns {0} {1} {2} {{", obj, count, s);
                    style.IncrIndent();
                    for (int i = 0; i < m_owned.Count; i += 1)
                    {
                        m_owned[i].Print(dst, style);
                    }
                    style.DecrIndent();
                    style.PrintIndent(dst);
                    dst.WriteLine("}");
                    break;
                }

                case CyPrintStyleLevel.TERSE:
                {
                    // The terse form prints a single line with totals summed over the whole
                    // subtree, and lists no children.
                    int jackCount = 0;
                    int wireCount = 0;
                    SumJackWireCount(out jackCount, out wireCount);

                    style.PrintIndent(dst);
                    dst.Write("{0} {1}", GetType().Name, Location.ToString());
                    dst.WriteLine(" ownedCount={0} jackCount={1} wireCount={2}", m_owned.Count, jackCount, wireCount);
                    break;
                }

                default:
                {
                    // Any other print level is reported as a failure and prints nothing.
                    Trace.Fail("unexpected level");
                    break;
                }

            }
        }

        public override void AssertConsistent()
        {
            foreach (CyCarrier owned in m_owned)
            {
                owned.AssertConsistent();
            }
        }

        public override void
        AssertValid()
        {
        }

        /// <summary>
        /// Adds up jacks in boxes and wires in buses anywhere below this hod. For example, a child
        /// box with 4 jacks plus a child hod whose bus has 2 wires gives jackCount 4 and wireCount
        /// 2.
        /// </summary>
        public
        void SumJackWireCount(
            out int jackCount,
            out int wireCount
        )
        {
            jackCount = 0;
            wireCount = 0;
            foreach (CyCarrier owned in m_owned)
            {
                if (owned.IsBox)
                {
                    jackCount += owned.AsBox.OwnedJackCount;
                }
                if (owned.IsBus)
                {
                    wireCount += owned.AsBus.OwnedWireCount;
                }
                if (owned.IsHod)
                {
                    int subJackCount;
                    int subWireCount;
                    owned.AsHod.SumJackWireCount(
                        out subJackCount, out subWireCount
                    );
                    jackCount += subJackCount;
                    wireCount += subWireCount;
                }
            }
        }

        public override void
        SanityCheck()
        {
            foreach (CyCarrier owned in m_owned)
            {
                owned.SanityCheck();
            }
        }

        public bool
        DoesOwn(
            CyCarrier carrier
        )
        {
            return m_owned.Contains(carrier);
        }

        public CyCarrierVec
        Owned
        {
            get
            {
                return m_owned;
            }
        }

        /// <summary>
        /// Appends the carrier, and sets its owner back-link only when that link does not already
        /// point to this hod.
        /// </summary>
        internal
        void SetOwning(
            CyCarrier carrier
        )
        {
            m_owned.Add(carrier);
            if (carrier.Owner != this)
            {
                carrier.Owner = this;
            }
        }

        /// <summary>
        /// Sorts this level first, then recurses into each nested hod, so every level of the tree
        /// ends up sorted.
        /// </summary>
        protected
        void OrderOwned()
        {
            Owned.Sort();
            foreach (CyCarrier carrier in Owned)
            {
                if ( carrier.IsHod )
                {
                    carrier.AsHod.OrderOwned();
                }
            }
        }

        public override bool
        IsHod
        {
            get
            {
                return true;
            }
        }

        protected override void
        Dispose(
            bool isDisposing
        )
        {
            // Owned carriers are disposed only when isDisposing is true. The base class then
            // releases this hod's own state.
            if (isDisposing)
            {
                foreach (CyCarrier o in Owned)
                {
                    o.Dispose();
                }
            }
            base.Dispose(isDisposing);
        }

        protected virtual void
        CreateHodsAndBuses()
        {
            foreach (CyCarrier carrier in m_owned)
            {
                if (carrier.IsHod)
                {
                    carrier.AsHod.CreateHodsAndBuses();
                }
            }
        }

        protected virtual void
        CreateBoxes()
        {
            foreach (CyCarrier carrier in m_owned)
            {
                if ( carrier.IsHod )
                {
                    carrier.AsHod.CreateBoxes();
                }
            }
        }

    }

    /// <summary>
    /// The root hod of the carrier tree. It has no owner and holds the design and device node, and
    /// derived chips supply the enumeration of their carriers.
    /// </summary>
    public
    abstract
    class CyChip
        : CyHod
        , IEnumerable<CyCarrier>
    {

        readonly DralaLix m_design;
        readonly ICyDcDevice m_devNode;

        public abstract
        IEnumerator<CyCarrier> GetEnumerator();

        protected
        CyChip(
            DralaLix design,
            CyLocation loc,
            ICyDcDevice devNode
        )
            : base(null, loc)
        {
            m_design = design;
            m_devNode = devNode;
        }

        public override
        DralaLix Design
        {
            get
            {
                return m_design;
            }
        }

        public ICyDcDevice
        DeviceNode
        {
            get
            {
                return m_devNode;
            }
        }

        public
        void DebugPrintChip(
            string reason
        )
        {
            DebugPrintChip(reason, false);
        }

        /// <summary>
        /// Only a null reason produces output. The dump is written at indent level 4 to
        /// p3archdump.txt in the working directory, replacing any earlier file.
        /// </summary>
        public
        void DebugPrintChip(
            string reason,
            bool skipExceptionIfDebug
        )
        {
            bool doDebug = true;
            doDebug = false;

            if (reason == null)
            {
                doDebug = true;
            }

            if (doDebug)
            {
                using (TextWriter tw = new StreamWriter("p3archdump.txt"))
                {
                    CyPrintStyle style = new CyPrintStyle(4);
                    tw.WriteLine("{   DebugPrintChip ...");
                    Print(tw, style);
                    tw.WriteLine("    ... DebugPrintChip\n}");
                    tw.Flush();

                }
            }
        }

        System.Collections.IEnumerator
        System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns a new snapshot on each call. Pass it to RestoreSerializationInfo with a chip
        /// that has matching carrier keys.
        /// </summary>
        public virtual
        CyChipSerData SerializationData()
        {
            return new CyChipSerData( this );
        }
    }
}
