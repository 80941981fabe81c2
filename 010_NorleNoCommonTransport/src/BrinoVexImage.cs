/*
 * Names images inside one shared bitmap strip and supplies a base bus target for the transport
 * layer. Each BrinoVexImage pairs the strip, the ID it is registered under and a position in that
 * strip, and AddImageStrips registers the strip so the ID can be resolved. CyGenericBus keeps the
 * channel given at construction and a handle that reads -1 until Initialize stores one, and reads
 * -1 again after UnInitialize.
 */
using System;
using NorleNo.Common.Base;
using NorleNo.Framework;
using NorleNo.Common.Transport;
using System.Windows.Forms;
using System.Drawing;

namespace NorleNo.Common.Transport
{
    public class BrinoVexImage
    {
        public readonly Bitmap ImageList;
        public readonly CyUniqueID Id;
        public readonly int Index;
        /// <summary>
        /// The single key shared by all five static images and by AddImageStrips, so every image
        /// resolves to the same registered strip.
        /// </summary>
        private static readonly CyUniqueID TRANSPORT_ID = new CyUniqueID("Transport",
                                                                         new Guid("CA79DC8A-C7D5-4874-BE80-5EA55D41D6DA"),
                                                                         "Transport Images");
        /// <summary>
        /// Static initializers run in textual order, so this field must stay above the static
        /// images; if it were placed below them, they would capture null.
        /// </summary>
        private static Bitmap transportImage = resource.images;
        /// <summary>
        /// Indices 0 to 4 are positions within the one strip, not separate bitmaps.
        /// </summary>
        public static readonly BrinoVexImage VisualIdentifyEnd = new BrinoVexImage(transportImage, TRANSPORT_ID, 0);
        public static readonly BrinoVexImage VisualIdentifyStart = new BrinoVexImage(transportImage, TRANSPORT_ID, 1);
        public static readonly BrinoVexImage DebugHWType = new BrinoVexImage(transportImage, TRANSPORT_ID, 2);
        public static readonly BrinoVexImage DebugChannel = new BrinoVexImage(transportImage, TRANSPORT_ID, 3);
        public static readonly BrinoVexImage DebugTarget = new BrinoVexImage(transportImage, TRANSPORT_ID, 4);

        public static void AddImageStrips(CyImageStripDirectory direct)
        {
            direct.Add(TRANSPORT_ID, transportImage);
        }

        public BrinoVexImage(Bitmap list, CyUniqueID id, int index)
        {
            ImageList = list;
            Id = id;
            Index = index;
        }
    }

    public abstract class CyGenericBus : ICyUsableTarget, IBrinoVexTarget
    {
        #region Properties

        private long m_handle;
        public long Handle
        {
            get { return m_handle; }
            private set { m_handle = value; }
        }
        /// <summary>
        /// Always reports true; the setter discards any assigned value.
        /// </summary>
        public bool CanUse { get { return true; } set {} }
        public virtual String DisplayName { get { return String.Empty; } }
        public virtual String Description { get { return String.Empty; } }
        public String Serialize { get { return String.Empty; } }

        private IBrinoVexChannel m_channel;
        public IBrinoVexChannel Channel
        {
            get { return m_channel; }
            private set { m_channel = value; }
        }

        public uint SiliconID { get { return 0; } }

        #endregion

        protected CyGenericBus(IBrinoVexChannel channel)
        {
            Channel = channel;
            Handle = -1;
        }
        public CyErr Initialize(long handle)
        {
            Handle = handle;
            return CyErr.Ok;
        }

        public CyErr UnInitialize()
        {
            Handle = -1;
            return CyErr.Ok;
        }

        public CyErr Startup()
        {
            return CyErr.Ok;
        }
    }
}
