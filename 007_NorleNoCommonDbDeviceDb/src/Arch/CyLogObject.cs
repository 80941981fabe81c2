using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// Base class for all logical objects.
    /// </summary>
    [Guid("F28DCDFF-E89D-4bae-9F62-A029A01D5731")]
    [CyTypeMapperAttribute]
    [CySerializable(Version = 1)]
    public class CyLogObject
    {
        /// <summary>
        /// Initializes a new instance of the CyLogObject class.
        /// </summary>
        public CyLogObject()
        {
        }

        // Constructors - Serializing constructor

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archiver to de-serialize from</param>
        protected CyLogObject(CyArchiver ar)
        {
        }

        /// <summary>
        /// Gets and sets Owner property.
        /// </summary>
        /// <value>Returns a reference to owner of this object (UNLESS it is the block).</value>
        public virtual CyBlock Owner
        {
            get
            {
                return m_owner;
            }
            // Keeps both sides in step: the old owner drops this object before the new owner adds
            // it. Setting the same owner again skips the detach but still calls attach, so the
            // block's list gets a duplicate entry.
            set
            {
                if (m_owner != null && m_owner != value)
                {
                    m_owner.pvt_DetachOwned(this);
                }

                m_owner = value;

                if (m_owner != null)
                {
                    m_owner.pvt_AttachOwned(this);
                }
            }
        }

        /// <summary>
        /// Gets and sets Carrier property.
        /// </summary>
        /// <value>Returns a reference to the carrier of this object (UNLESS it is the carrier).</value>
        public CyCarrier Carrier
        {
            get
            {
                return m_carrier;
            }
            // Same detach-then-attach protocol as Owner, against the carrier's carried set.
            set
            {
                if (m_carrier != null && m_carrier != value)
                {
                    m_carrier.pvt_DetachCarried(this);
                }

                m_carrier = value;

                if (m_carrier != null)
                {
                    m_carrier.pvt_AttachCarried(this);
                }
            }
        }

        public virtual void AssertConsistent()
        {
        }

        /// <summary>
        /// Checks the object for inconsistencies.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void AssertValid()
        {
            CyCarrier carrier = m_carrier;
            CyBlock owner = m_owner;
        }

        public virtual void Print(TextWriter dst, CyPrintStyle style)
        {
        }

        /// <summary>
        /// display user information regarding logical object
        /// </summary>
        /// <param name="dst"></param>
        /// <param name="style"></param>
        public virtual void PrintUser(TextWriter dst, CyPrintStyle style)
        {
        }

        public virtual bool IsCell
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsBlock
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Clears both links from this side and tells each partner to drop this object.
        /// </summary>
        public virtual void Detach()
        {
            if (m_owner != null)
            {
                m_owner.pvt_DetachOwned(this);
            }
            m_owner = null;

            if (m_carrier != null)
            {
                m_carrier.pvt_DetachCarried(this);
            }
            m_carrier = null;
        }

        /// <summary>
        /// Called by a block releasing this object; the DoesOwn check stops a second removal when
        /// the block has already removed it.
        /// </summary>
        internal void pvt_DetachOwner(CyBlock b)
        {
            m_owner = null;
            if (b.DoesOwn(this))
            {
                b.pvt_DetachOwned(this);
            }
        }

        /// <summary>
        /// Only asks the carrier to detach while it still carries something, avoiding a call into
        /// an empty carrier.
        /// </summary>
        internal void pvt_DetachCarrier(CyCarrier c)
        {
            m_carrier = null;
            if (c.Carrying != null)
            {
                c.pvt_DetachCarried(this);
            }
        }

        /// <summary>
        /// Block that owns this object.
        /// </summary>
        private CyBlock m_owner;

        /// <summary>
        /// Carrier of this object, if any.
        /// </summary>
        [CyNonSerializable]
        private CyCarrier m_carrier;
    }

    /// <summary>
    /// This class implements a basic block (as opposed to leaf) of logic.
    /// </summary>
    [CySerializable(Version = 1)]
    [Guid("F25A225D-7D10-40dd-8FF1-6CFB9D15EC23")]
    [CyTypeMapperAttribute]
    public abstract class CyBlock : CyLogObject, System.Collections.Generic.IEnumerable<CyLogObject>
    {
        ///////////////////////////////////////////////////////////////////////
        //
        // @doc CyBlock.Constructor  @mfunc Constructor
        //
        // Normal Constructor
        //
        ///////////////////////////////////////////////////////////////////////
        protected CyBlock(DralaLix design)
        {
            m_design = design;
            m_location = null;
            m_owned = new CyLogObjectVec();
        }

        // Constructors - Serializing constructor

        /// <summary>
        /// Serialization constructor.
        /// </summary>
        /// <param name="ar">Archiver to de-serialize from</param>
        protected CyBlock(CyArchiver ar)
            : base(ar)
        {
        }

        public DralaLix  Design
        {
            get  
            {
                return m_design;
            }
        }

        /// <summary>
        /// Returns the chip this cell is a part of.
        /// </summary>
        /// <seealso cref="DralaLix.Chip"/>
        /// <value>Referance to the chip.</value>
        public CyChip Chip
        {
            get
            {
                return Design.Chip;
            }
        }

        public override void Print(TextWriter dst, CyPrintStyle style)
        {
            switch (style.Level)
            {
                // Levels not listed print nothing.
                default: break;
                case CyPrintStyleLevel.HIGH:
                case CyPrintStyleLevel.MED:
                case CyPrintStyleLevel.LOW:
                {
                    style.PrintIndent(dst);
                    // Count 1 switches the text to singular, e.g. "owns this  1  object {"; the
                    // format string adds its own spaces around each part.
                    int count = m_owned.Count;
                    string s = "these ";
                    string s2 = " objects";
                    if (count == 1)
                    {
                        s = "this ";
                        s2 = " object";
                    }

                    dst.Write("{0}@", GetType().Name);
                    if (Location != null)
                    {
                        dst.Write(" Location ");
                        Location.Print(dst, style);
                    }

                    // The doubled brace is the format escape for a literal "{".
                    dst.WriteLine(" owns {0} {1} {2} {{", s, count, s2);
                    style.IncrIndent();

                    // Print owned objects
                    foreach (CyLogObject child in this)
                    {
                        child.Print(dst, style);
                    }

                    style.DecrIndent();
                    style.PrintIndent(dst);
                    dst.WriteLine("}");

                    break;
                }
                case CyPrintStyleLevel.QUIET:
                {
                    // Brief form: type, location and number of members owned
                    style.PrintIndent(dst);
                    dst.Write("{0}", GetType().Name);
                    if (Location != null)
                    {
                        dst.Write(" Location ");
                        Location.Print(dst, style);
                    }
                    dst.WriteLine(" OwnedCount = {0}", m_owned.Count);
                    break;
                }
            }
        }

        public override void AssertValid()
        {
            foreach (CyLogObject child in this)
            {
            }
        }

        public override void AssertConsistent()
        {
            base.AssertConsistent();
            foreach (CyLogObject child in this)
            {
                child.AssertConsistent();
            }
        }

        public bool DoesOwn(CyLogObject ownable)
        {
            return m_owned.Contains(ownable);
        }

        public void pvt_DetachOwned(CyLogObject owned)
        {
            // Removes by value, so the object's identity, not its position, decides which entry
            // goes.
            m_owned.RemoveValue(owned);
        }

        internal void pvt_AttachOwned(CyLogObject toOwn)
        {
            m_owned.Add(toOwn);
        }

        public override bool IsBlock
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the location of this block, or null if not yet determined.
        /// </summary>
        public CyLocation Location
        {
            get
            {
                return m_location;
            }
        }

        public override void Detach()
        {
            // Setting Owner to null makes each child remove itself from m_owned while this loop
            // enumerates it, which the enumerator may reject; callers should expect that behaviour
            // from CyLogObjectVec.
            foreach (CyLogObject logobj in m_owned)
            {
                logobj.Owner = null;
                logobj.Detach();
            }
            // Runs after the children are released so this block's own owner and carrier links are
            // cleared last.
            base.Detach();
        }

        ///////////////////////////////////////////////////////////////////////
        // IEnumerable<CyLogObject>

        /// <summary>
        /// Gets a new emumerator for enumerating the owned objects of this
        /// block.  This interface is used by the foreach keyword.
        /// </summary>
        /// <returns>
        /// A new enumerator to walk the owned objects of this block.
        /// </returns>
        public System.Collections.Generic.IEnumerator<CyLogObject> GetEnumerator()
        {
            return m_owned.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        ///////////////////////////////////////////////////////////////////////
        // Members - Private data.
        ///////////////////////////////////////////////////////////////////////

        protected DralaLix m_design;
        /// <summary>
        /// Null means the location has not been assigned; Print omits the Location part in that
        /// case.
        /// </summary>
        protected CyLocation m_location = null;
        private CyLogObjectVec m_owned;
    }
}
