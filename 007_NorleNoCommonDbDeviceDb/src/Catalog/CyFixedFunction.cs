/*
 * Represents one fixed-function block terminal as an immutable value made of a block name, an
 * instance index, a signal name, an optional wire index, an alternative id, a resource name and a
 * display flag. SINGLE_ITEM marks an absent instance or wire index. ToString and Parse convert to
 * and from the bracketed text form. CopyForSignal derives a term for another signal of the same
 * block, and SaveXml writes the term as an ffbterm element.
 */
namespace NorleNo.Common.Db.DeviceDb.Catalog
{
	using System;
    using System.Xml;
    using System.Diagnostics;

    #region CyFixedFunction

    [DebuggerDisplay("Block={FFB}, Inst={Inst}, Signal={Signal}, Wire={Wire}]")]
    public class CyFixedFunction
    {
        public const int SINGLE_ITEM = -1;

        #region Constructors

        public CyFixedFunction(string ffb, int inst, string signal) : this(ffb, inst, signal, SINGLE_ITEM, 0, null, true)
        {
        }

        public CyFixedFunction(string ffb, int inst, string signal, int wire) : this(ffb, inst, signal, wire, 0, null, true)
        {
        }

        public CyFixedFunction(string ffb, int inst, string signal, int wire, uint altId) : this(ffb, inst, signal, wire, altId, null, true)
        {
        }

        internal CyFixedFunction(string ffb, int inst, string signal, int wire, uint altId, bool display) : this(ffb, inst, signal, wire, altId, null, display)
        {
        }

        /// <summary>
        /// All constructors lead here, and only CopyForSignal passes a non-null resource. An inst
        /// of SINGLE_ITEM sets IsSingleInst and stores Inst as 0, so Inst alone cannot tell a
        /// single instance from instance 0.
        /// </summary>
        private CyFixedFunction(string ffb, int inst, string signal, int wire, uint altId, string resource, bool display)
        {
            IsSingleInst = inst == SINGLE_ITEM;
            FFB = ffb;
            Inst = IsSingleInst ? 0 : inst;
            Signal = signal;
            Wire = wire;
            AltID = altId;
            Resource = resource;
            ShouldDisplay = display;
        }

        #endregion

        #region Properties

        public bool IsSingleWire
        {
            get { return SINGLE_ITEM == Wire; }
        }

        #endregion

        #region Fields

        public readonly string FFB;
        public readonly int Inst;
        public readonly string Signal;
        public readonly int Wire;
        public readonly uint AltID;
        public readonly string Resource;
        public readonly bool ShouldDisplay;
        /// <summary>
        /// ToString and CopyForSignal use this flag to restore the unindexed form, because Inst
        /// reads 0 for a single instance.
        /// </summary>
        private readonly bool IsSingleInst;

        #endregion

        #region Methods

        /// <summary>
        /// Keeps the block, instance, AltID and ShouldDisplay. The copy stays unindexed when this
        /// term is, and wireIdx is used only when this term has a wire index; otherwise the copy
        /// stays single-wire.
        /// </summary>
        internal CyFixedFunction CopyForSignal(string signalName, int wireIdx, string resource)
        {
            return new CyFixedFunction(FFB, IsSingleInst ? SINGLE_ITEM : Inst, signalName, IsSingleWire ? SINGLE_ITEM : wireIdx, AltID, resource, ShouldDisplay);
        }

        #endregion

        #region Object Overrides

        public override string ToString()
        {
            // Gives FFB.Signal or FFB[Inst].Signal, plus [Wire] when a wire is set; for example
            // blk, 2, out, 3 gives blk[2].out[3].
            string ret = IsSingleInst ? String.Format("{0}.{1}", FFB, Signal) : String.Format("{0}[{1}].{2}", FFB, Inst, Signal);

            if (Wire != SINGLE_ITEM)
            {
                ret += "[" + Wire + "]";
            }

            return ret;
        }

        #endregion

        /// <summary>
        /// Splitting on '[', ']' and '.' and dropping empty entries turns blk[2].out[3] into blk,
        /// 2, out, 3. A missing part or a non-numeric index yields null. The unindexed blk.out
        /// splits into only two parts, so it returns null; any parts after the fourth are ignored.
        /// </summary>
        public static CyFixedFunction Parse(string func)
        {
            string[] parts = func.Split(new char[] { '[', ']', '.' }, StringSplitOptions.RemoveEmptyEntries);

            try
            {
                string ffb = parts[0];
                int inst = Int32.Parse(parts[1]);
                string signal = parts[2];
                int wire = parts.Length > 3 ? Int32.Parse(parts[3]) : SINGLE_ITEM;
                return new CyFixedFunction(ffb, inst, signal, wire);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #region Serialization Constants

        private const string ELEM_FFBTERM = "ffbterm";
        private const string ATTR_FFBTYPE = "ffbtype";
        private const string ATTR_FFBID = "ffbid";
        private const string ATTR_TERM = "term";
        private const string ATTR_WIRE = "wire";
        private const string ATTR_ALTERNATIVE = "alternative";
        private const string ATTR_RESOURCE = "resource";
        private const string XML_TRUE = "true";
        private const string XML_FALSE = "false";

        #endregion

        #region Serialization Implementation

        /// <summary>
        /// Numbers use the invariant culture, so the output does not depend on the locale. ffbid is
        /// always written, as 0 for a single instance. wire, alternative and resource are written
        /// only when they are set, non-zero or non-empty; ShouldDisplay is not saved.
        /// </summary>
        internal void SaveXml(XmlWriter writer)
        {
            writer.WriteStartElement(ELEM_FFBTERM);
            writer.WriteAttributeString(ATTR_FFBTYPE, FFB);
            writer.WriteAttributeString(ATTR_FFBID, Inst.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            writer.WriteAttributeString(ATTR_TERM, Signal);

            if (!IsSingleWire)
            {
                writer.WriteAttributeString(ATTR_WIRE, Wire.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            }

            if (AltID != 0)
            {
                writer.WriteAttributeString(ATTR_ALTERNATIVE, AltID.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            }

            if (!String.IsNullOrEmpty(Resource))
            {
                writer.WriteAttributeString(ATTR_RESOURCE, Resource);
            }
            
            writer.WriteEndElement();
        }

        #endregion
    }

    #endregion
}
