using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// The one image list of the bars and docks, built from image strips of 16x16 images; each
    /// strip's images start at its offset.
    /// </summary>
    public class CyImageStripDirectory
    {
        private readonly ImageList m_images = new ImageList { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
        private readonly Dictionary<CyUniqueID, int> m_offset = new Dictionary<CyUniqueID, int>();

        public ImageList Images { get { return m_images; } }
        public Dictionary<CyUniqueID, int> Offset { get { return m_offset; } }

        public void Add(CyUniqueID id, Image strip)
        {
            m_offset[id] = m_images.Images.Count;
            m_images.Images.AddStrip(strip);
        }
    }
}
