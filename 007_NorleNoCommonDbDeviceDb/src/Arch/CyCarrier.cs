using System;
using System.IO;
using NorleNo.Common.Base;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    [Guid("4E7DEA50-32A8-40a9-B44B-964F5D5B52DC")]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    public abstract class CyCarrier : IComparable<CyCarrier>, IDisposable
    {
        #region Class Data Members

        private CyName m_name = null;
        private CyName m_baseName = null;
        protected CyLocation m_location;
        private readonly long m_key;
        private CyLogObject m_carrying = null;
        protected CyHod m_owner = null;
        private CyDisabled m_isDisabled;
        #endregion

        #region Constructors/Destructor

        protected CyCarrier(CyHod owner, CyLocation loc)
        {
            // Start with none of this
            m_name = null;
            m_location = loc;
            // GetType() is the runtime derived type, so every concrete subclass must be registered
            // with CyCarrierTypeHash or the assert in GetKey fires.
            m_key = GetKey(GetType(), loc);
            m_carrying = null;
            m_owner = owner;
            // Until a state is set, the disabled state follows the owner.
            m_isDisabled = CyDisabled.OWNER;

            // Hook ourselves up
            if (owner != null)
                owner.SetOwning(this);
        }

        protected CyCarrier(CyArchiver ar)
        {
        }

        public virtual CyName Name
        {
            get
            {
                // CacheNames fills both names together, so testing m_name is enough for BaseName
                // as well.
                if (this.m_name == null)
                    this.CacheNames();
                return this.m_name;
            }
        }

        public virtual CyName BaseName
        {
            get
            {
                if (this.m_name == null)
                    this.CacheNames();
                return this.m_baseName;
            }
        }

        /// <summary>
        /// returns the name of the base type of the carrier as generated in this derived function
        /// must be overridden in any derived classes where default base naming shceme is invalid
        /// the base implementation returns a name based on the type of the derived class.
        /// </summary>
        /// <returns>returns name for the base type for this object</returns>
        public virtual string GenerateBaseName()
        {
            return this.GetType().Name;
        }

        /// <summary>
        /// caches the result of generating this carriers base name and fully qualified name
        /// by using both the GenerateBaseName and the Location.LocationForName
        /// </summary>
        protected virtual void CacheNames()
        {
            // Building names needs a Design, which comes through the owner, so a carrier with no
            // owner cannot be named.
            CyNameMgr n = Design.NameMgr;
            string Name = this.GenerateBaseName();

            this.m_baseName = n.FindName(Name);
            // The full name is the base name plus "@" plus the location text, giving one name per
            // site.
            this.m_name = n.FindName(Name + "@" + this.m_location.LocationForName);
        }

        #region IPrint Methods

        public void PrintName(TextWriter dst, CyPrintStyle style)
        {
            dst.Write(this.Name.Value);
        }

        public virtual void Print(TextWriter dst, CyPrintStyle style)
        {
            // first print an indent
            style.PrintIndent(dst);

            // print name and location
            dst.Write("[{0}] ", this.GetType().Name);
            this.PrintName(dst, style);
            dst.WriteLine();
        }
        #endregion

        /// <summary>
        /// The key puts the type hash in the top 16 bits and the location in the low 48, so sorting
        /// by key groups by carrier type first and then by location. For example, hash 3 and
        /// location 0x1234 give 0x0003000000001234. The OR only keeps the two parts apart while the
        /// location fits in 48 bits.
        /// </summary>
        public static long GetKey(Type carrierType, CyLocation loc)
        {
            // get id out of top (most significant) 16 bits
            long idKey = (long)CyCarrierTypeHash.GetHash(carrierType) << 48;

            // get location out of lower 48 bits
            long locKey = loc.GetLocationAsLong();

            // assert if idKey is zero.
            System.Diagnostics.Trace.Assert(idKey != 0, "Carrier " + carrierType.Name + " Not Registered with the CyCarrierTypeHash!");

            // keep type separate
            long key = idKey | locKey;
            return (key);
        }

        public long Key { get { return m_key; } }
        // Basic consistency
        public virtual void AssertConsistent()
        {
        }

        /// <summary>
        /// Calls to this method are removed from builds without DEBUG defined.
        /// </summary>
        [Conditional("DEBUG")]
        public virtual void AssertValid()
        {
            // In DEBUG mode, make sure that if we have a 'Carrying' reference,
            // that we're also refererenced by that guy
            CyLogObject obj = this.Carrying;
            if (obj != null)
                System.Diagnostics.Trace.Assert(this == obj.Carrier);

            if (this.Owner != null)
                System.Diagnostics.Trace.Assert(this.Owner.DoesOwn(this));
        }

        public virtual void SanityCheck()
        {
        }
        #endregion

        #region Owner Properties
        public virtual CyHod Owner
        {
            get
            {
                return m_owner;
            }
            set
            {
                m_owner = value;
                // The DoesOwn check keeps the owner from registering this carrier twice.
                if (m_owner != null && !m_owner.DoesOwn(this))
                    m_owner.SetOwning(this);
            }
        }

        public void SetDisabledState(CyDisabled state)
        {

            m_isDisabled = state;
        }

        public bool IsDisabled
        {
            get
            {   
                // With no owner, a carrier left in the OWNER state is never disabled. Otherwise
                // only FORSURE counts as disabled.
                if (m_isDisabled == CyDisabled.OWNER)
                    return (Owner == null ? false : Owner.IsDisabled);

                // The for sure states
                return (m_isDisabled == CyDisabled.FORSURE);
            }
        }
        #endregion

        #region Carrying Property

        // Accessor
        public CyLogObject Carrying
        {
            get {return m_carrying;}
        }

        internal void pvt_AttachCarried(CyLogObject o)
        {   // Check disconnetct
            // A carrier holds one object at a time, so a different object displaces the old one.
            // Attaching the same object again changes nothing.
            if (m_carrying != null && (m_carrying != o))
                m_carrying.pvt_DetachCarrier(this);
            m_carrying = o;
        }

        public bool IsCarryingBlock
        {
            get
            {
                CyLogObject carriedObj = this.Carrying;
                return (carriedObj != null && carriedObj is CyBlock);
            }
        }

        public bool IsCarryingCell
        {
            get
            {
                CyLogObject carriedObj = this.Carrying;
                return (carriedObj != null && carriedObj is CyCell);
            }
        }

        public CyBlock CarriedAsBlock
        {
            get { return m_carrying as CyBlock;}
        }

        public CyCell CarriedAsCell
        {
            get { return m_carrying as CyCell;}
        }
        #endregion
        
        #region DralaLix access

        public virtual DralaLix Design
        {
            get
            {
                if (m_owner == null)
                    return null;
                else
                    return m_owner.Design;
            }
        }

        /// <summary>
        /// This throws when there is no owner, because Design is then null.
        /// </summary>
        public CyChip Chip {get { return Design.Chip; }}


        public CyDB DB {get { return Design.DB; }}


        #endregion

        #region Is/As  Abstracts

        public virtual bool IsBox
        {
            get { return false; }
        }

        public virtual bool IsBus
        {
            get { return false; }
        }

        public virtual bool IsHod
        {
            get { return false; }
        }

        public CyBox AsBox
        {
            // The cast throws if this is not a CyBox, so check IsBox first.
            get { return (CyBox)(object)this; }
        }

        public CyBus AsBus
        {
            get { return (CyBus)(object)this; }
        }

        public CyHod AsHod
        {
            get { return (CyHod)(object)this; }
        }
        #endregion

        #region Internal DeConnect(s)

        internal void pvt_DetachCarried(CyLogObject o)
        {
            // The field is cleared before the object is told, and the object is told only if it
            // still points to a carrier.
            m_carrying = null;
            if (o.Carrier != null)
                o.pvt_DetachCarrier(this);
        }
        #endregion
        #region Physical Location
        public CyLocation Location
        {
            get	{return m_location;}		// Return reference to the object
        }

        #endregion
        /// <summary>
        /// Implements comparison based on hashing scheme mapping and location to
        /// single unique value of desired depth
        /// </summary>
        public int CompareTo(CyCarrier other)
        {
            // A null other sorts before every carrier.
            if (ReferenceEquals(other, null))
                return 1;

            return this.m_key.CompareTo(other.m_key);
        }
        #region Dispose Method
        #region Implementation of IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detach the carried object.
        /// </summary>
        /// <param name="isDisposing"></param>
        protected virtual void Dispose(bool isDisposing)
        {
            // Only an explicit Dispose detaches. The finalizer does nothing, since the carried
            // object may already have been finalized.
            if (isDisposing)
            {
                // detach carried object
                if (this.Carrying != null)
                    pvt_DetachCarried(this.Carrying);
            }
        }

        ~CyCarrier()
        {
            Dispose(false);
        }
        #endregion
        #endregion
    }

    #region CyCarrier Derivatives

    // Brick
    [Guid("C59617DA-3FDD-45a1-AA00-F8B88D6CF36B")]
    [CyTypeMapper]
    [CySerializable(Version = 1)]
    public abstract class CyBrick : CyCarrier
    {
        protected CyBrick(CyHod owner, CyLocation loc)
            : base(owner, loc)
        { }

        protected CyBrick(CyArchiver ar) : base(ar)
        {}
    }
}
 #endregion
