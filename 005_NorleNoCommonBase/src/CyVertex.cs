/*
 * Translate and TransformedToGrid build on the copy constructor, so they keep ObsId and Corner
 * while only the coordinates change, and Equals and GetHashCode ignore those tags. GetCoordinate
 * picks Y for VERTICAL and X for any other orientation. WriteXml writes four attributes in
 * invariant culture, which the XmlReader constructor reads back. The interface's ReadXml throws,
 * so XmlSerializer can write this type but not read it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// A point of the routing plane in whole units, tagged with the obstacle it belongs to and
    /// whether it is one of that obstacle's corners. Equal when the coordinates are.
    /// </summary>
    [DebuggerDisplay("({X},{Y})")]
    public class CyVertex : IXmlSerializable
    {
        /// <summary>
        /// Pitch of the routing grid.
        /// </summary>
        public const int GridSize = 8;

        public int X;
        public int Y;
        public int ObsId;
        public bool Corner;

        public CyVertex(int x, int y)
        {
            X = x;
            Y = y;
        }

        public CyVertex(CyVertex other)
        {
            X = other.X;
            Y = other.Y;
            ObsId = other.ObsId;
            Corner = other.Corner;
        }

        /// <summary>
        /// Rounds each float coordinate with Math.Round's default to-even rule, so 2.5 becomes 2
        /// and 3.5 becomes 4.
        /// </summary>
        public CyVertex(PointF p) : this((int)Math.Round(p.X), (int)Math.Round(p.Y))
        {
        }

        /// <summary>
        /// Reads the attributes of the element the reader stands on, leaving the reader there.
        /// </summary>
        public CyVertex(XmlReader reader)
        {
            X = int.Parse(reader.GetAttribute("X"), CultureInfo.InvariantCulture);
            Y = int.Parse(reader.GetAttribute("Y"), CultureInfo.InvariantCulture);
            string obsId = reader.GetAttribute("ObsId");
            // A missing ObsId attribute reads as 0, while a missing X or Y makes int.Parse throw.
            ObsId = obsId != null ? int.Parse(obsId, CultureInfo.InvariantCulture) : 0;
            // Only the exact text "true" sets Corner; "True" or "1" read as false.
            Corner = reader.GetAttribute("Corner") == "true";
        }

        public int GetCoordinate(CyManhattanOrientation orientation)
        {
            return orientation == CyManhattanOrientation.VERTICAL ? Y : X;
        }

        public CyVertex Translate(int deltaX, int deltaY)
        {
            return new CyVertex(this) { X = X + deltaX, Y = Y + deltaY };
        }

        public bool IsGridAligned()
        {
            // Uses the remainder, so negative multiples such as -16 also count as aligned; -3
            // leaves -3 and fails.
            return X % GridSize == 0 && Y % GridSize == 0;
        }

        /// <summary>
        /// A copy moved to the nearest grid point.
        /// </summary>
        public CyVertex TransformedToGrid()
        {
            return new CyVertex(this) { X = ToGrid(X), Y = ToGrid(Y) };
        }

        private static int ToGrid(int v)
        {
            // Rounds half away from zero: 12/8 = 1.5 becomes 2, giving 16; -12 gives -16; 11/8 =
            // 1.375 becomes 1, giving 8.
            return (int)Math.Round((double)v / GridSize, MidpointRounding.AwayFromZero) * GridSize;
        }

        public PointF ToPointF()
        {
            return new PointF(X, Y);
        }

        public override bool Equals(object obj)
        {
            CyVertex other = obj as CyVertex;
            return other != null && other.X == X && other.Y == Y;
        }

        public override int GetHashCode()
        {
            // Combines only X and Y, matching Equals; (1,2) hashes to 33.
            return X * 31 + Y;
        }

        public override string ToString()
        {
            return "(" + X + "," + Y + ")";
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteAttributeString("X", X.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Y", Y.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("ObsId", ObsId.ToString(CultureInfo.InvariantCulture));
            writer.WriteAttributeString("Corner", Corner ? "true" : "false");
        }
    }
}
