using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Abstract Base class for CyBlock and CyCell, the classes which support
    /// connectivity (CyJacks) and can be inserted into a CyHod.
    /// </summary>
    [Guid("6AB42397-0917-4612-800A-F19F706E9C74")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 2)]
    [DebuggerDisplay("Name={Name}")]
    public abstract class CyBox : CyBrick, ICyJackOwner, IEnumerable<CyJack>
    {
        /// <summary>
        /// Derived boxes decide which jacks belong to a port. GetOwnedJackForPort takes only the
        /// first jack from this collection.
        /// </summary>
        public abstract ICollection<CyJack> GetOwnedJacksForPort(CyPort port);

        public abstract CyAxis GetOwnedJackSide(int jackIdx);

        /// <summary>
        /// Owned jacks are keyed by jack index. Version 1 data stored them in an RBTree, and
        /// DeserializationFixupV2 converts it to this dictionary.
        /// </summary>
        private CyDictionary<int, CyJack> m_jacksDict = new CyDictionary<int, CyJack>();

        #region Constructors

        protected CyBox(CyHod owner, CyLocation loc, String boxName) : base(owner, loc)
        {
            m_signals = new CyDictionary<int, CySignal>();
            m_boxName = boxName;
        }

        protected CyBox(CyArchiver ar)
            : base(ar)
        {
        }

        #endregion Constructors

        #region Public Functions
        public virtual void Initialize()
        {
            // Calls the virtual CreateJacks, so jacks exist only after Initialize runs, not after
            // the constructor.
            CreateJacks();
        }

        /// <summary>
        /// Used in debug/validation mode only.
        /// </summary>
        public override void AssertConsistent()
        {
            CyLogObject carrying = this.Carrying;
            if (carrying != null)
                carrying.AssertConsistent();
        }

        /// <summary>
        /// Return true if this port is on a jack on the inside of the device,
        /// is on a package, and therefore can't be selected or used for placement.
        /// </summary>
        public virtual bool IsInternalPort(CyPort p)
        {
            return false;
        }

        public CyJack GetJack(CyPort port)
        {
            // Uses index 0, so the assert in GetOwnedJackForPort only passes for ports whose
            // Offset is 0.
            return GetOwnedJackForPort(port, 0);
        }

        public CyJack GetJack(CyPort port, int index)
        {
            return this.GetOwnedJackForPort(port, index);
        }

        public CyDictionary<int, CySignal> GetSignalList()
        {
            CyDictionary<int, CySignal> retval = new CyDictionary<int, CySignal>();
            // Signals are read from each jack, and jacks with no signal are skipped. The result is
            // a new dictionary keyed by JackIdx.
            foreach (CyJack j in m_jacksDict.Values)
            {
                CySignal sig = j.Signal;
                if (sig != null)
                    retval.Add(j.JackIdx, sig);
            }
            return retval;
        }

        public void SetSignalList(CyDictionary<int, CySignal> signals)
        {
            foreach (CyJack j in m_jacksDict.Values)
            {
                CySignal sig;
                // Jacks whose index is missing from signals keep their current signal, so this
                // method cannot clear a signal.
                if (signals.TryGetValue(j.JackIdx, out sig))    // only set when present!
                    j.SetSignal(sig);
            }
        }

        /// <summary>
        /// Get a value that indicates whether or not this Brick is a Box or Block.
        /// </summary>
        public override bool IsBox { get { return true; } }

        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            base.Print(dst, style);
            // The style must not be null, because PrintIndent and IncrIndent are called on it.
            if (this.IsCarryingCell)
            {
                style.PrintIndent(dst);
                dst.WriteLine("Is Carrying Cell:");
                style.IncrIndent();
                CarriedAsCell.Print(dst, style);
                style.DecrIndent();
            }
            if (this.IsCarryingBlock)
            {
                style.PrintIndent(dst);
                dst.WriteLine("Is Carrying Block:");
                style.IncrIndent();
                CarriedAsBlock.Print(dst, style);
                style.DecrIndent();
            }

            // The connectivity header is written only once a connected jack is found. The indent
            // it adds is undone only in that case, which keeps IncrIndent and DecrIndent paired.
            bool headerWritten = false;
            foreach (CyJack j in this)
            {
                CySignal sig = j.Signal;
                if (sig != null)
                {
                    if (!headerWritten)
                    {
                        headerWritten = true;
                        style.PrintIndent(dst);
                        dst.WriteLine("Signal <-> Jack Connectivity information:");
                        style.IncrIndent();
                    }

                    style.PrintIndent(dst);
                    dst.WriteLine("Signal {0} is connected to jack {1}", sig.Name, j.Name);
                }
            }
            if (headerWritten)
                style.DecrIndent();
        }


        /// <summary>
        /// Add this jack to the set of owned jacks, but don't do any checking to
        /// make sure jack is correctly connected.
        /// </summary>
        public virtual void AddOwnedJack(CyJack jack, int jackIdx)
        {
            // The index is stored as given, with no check that the jack is connected or that its
            // own JackIdx matches.
            m_jacksDict.Add(jackIdx, jack);
        }

        public void RemoveOwnedJack(int jackIdx)
        {
            m_jacksDict.Remove(jackIdx);
        }

        public virtual int OwnedJackCount
        {
            get
            {
                return m_jacksDict.Count;
            }
        }

        public virtual CyJack GetOwnedJackAt(int jackIdx)
        {
            return m_jacksDict[jackIdx];
        }

        public virtual string GetOwnedJackName(int jackIdx)
        {
            CyJack jack = m_jacksDict[jackIdx];
            StringBuilder retval = new StringBuilder(50);
            retval.Append("'");
            retval.Append(jack.NameTag);
            retval.Append("' on ");
            retval.Append((string)this.Name);
            retval.Append(" @ JackIdx=");
            retval.Append(jackIdx);
            return retval.ToString();
        }

        public CySignal GetOwnedJackSignal(int jackIdx)
        {
            CySignal rval;
            // Reads m_signals, which is filled only through SetOwnedJackSignal. This is separate
            // from the jack.Signal values that GetSignalList and Print use. Returns null when no
            // signal is stored for the index.
            if (!m_signals.TryGetValue(jackIdx, out rval))
                return null;
            return rval;
        }

        private CyJack GetOwnedJackForPort(CyPort port, int portIndex)
        {
            // if this jack is an indexed jack, then the port index and the jackOffset must be the same
            Trace.Assert(portIndex == port.Offset);
            return GetOwnedJackForPort(port);
        }

        public CyJack GetOwnedJackForPort(CyPort port)
        {
            ICollection<CyJack> jacks = GetOwnedJacksForPort(port);
            if (jacks.Count == 0) return null;
            
            // The first jack in the collection's enumeration order is returned. An empty
            // collection has already returned null.
            var enumerator = jacks.GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current;
        }

        public virtual CyBox JackOwnerAsBox { get { return this; } }

        public virtual void SetOwnedJackSignal(int jackIdx, CySignal cySignal)
        {
            // Stores into m_signals only and does not change the jack's own Signal.
            m_signals.Add(jackIdx, cySignal);
        }

        public IEnumerable<CyJack> FindJacksBySignal(CySignal signal, int minIdx, int maxIdx)
        {
            if (signal != null)
            {
                // maxIdx is exclusive, and every index from minIdx up to but not including maxIdx
                // is looked up with GetOwnedJackAt. A null signal yields nothing.
                for (int i = minIdx; i < maxIdx; i++)
                {
                    CyJack jack = this.GetOwnedJackAt(i);
                    if (jack.Signal == signal)
                        yield return jack;
                }
            }
        }

        /// <summary>
        /// Yields at most one jack: the lowest index in range whose signal matches.
        /// </summary>
        public IEnumerable<CyJack> FindFirstJackBySignal(CySignal signal, int minIdx, int maxIdx)
        {
            if (signal != null)
            {
                for (int i = minIdx; i < maxIdx; i++)
                {
                    CyJack jack = this.GetOwnedJackAt(i);
                    if (jack.Signal == signal)
                    {
                        yield return jack;
                        break;
                    }
                }
            }
        }
        #region IEnumerable Members

        public IEnumerator<CyJack> GetEnumerator()
        {
            // Enumerates in the dictionary's value order, not sorted by jack index. Print and
            // GetSignalList follow this order.
            return m_jacksDict.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

        #endregion

        #region Protected Functions

        public override string GenerateBaseName()
        {
            // Used as the base name, and is the boxName given to the constructor.
            return m_boxName;
        }

        protected virtual void CreateJacks()
        {
        }

        #endregion

        #region Members

        private String m_boxName;
        CyDictionary<int, CySignal> m_signals;

        #endregion

        #region Deserialization Fixup
        // CyJack order is changed from JackIndex to JackGuid using 
        // a CyRBTree based sorted collection. CyRBtree keys cannot 
        // be changed, therefore the collection is converted to a dictionary first
        // in deserialization fix up to be able to insert new keys based on 
        // JackGuids.

        [CyOnDeserializationFixupV2]
        public void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Only data saved at class version 1 held jacks in the m_jacks RBTree. Version 2 data
            // already fills m_jacksDict directly.
            if (oldCD.Version < 2)
            {
                // get the old RBTree
                CyRBTree<CyJack, int> oldJacks = (CyRBTree<CyJack, int>)inst.GetCustomField(oldCD, "m_jacks");

                // move the items to the new dictionary
                foreach (CyJack jack in oldJacks)
                {
                    // Keys come from each jack's own JackIdx, so each index appears once in the
                    // new dictionary.
                    m_jacksDict.Add(jack.JackIdx, jack);
                }
            }
        }
        #endregion
    }
}
