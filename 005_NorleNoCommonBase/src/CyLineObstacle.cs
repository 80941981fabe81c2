/*
 * Models an obstacle shaped as a line segment between two vertices named NorthWest and SouthWest,
 * built on CyObstacle's id and hardness. The Id override pushes each new id into both vertices'
 * ObsId. The constructors that take vertices or points also mark both vertices as corners. Grid
 * transform and translation return new obstacles with the same id. XML output writes the id and
 * both vertices, which the XmlReader constructor reads back.
 */
using System;

using System.Diagnostics;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace NorleNo.Common.Base
{
    public class CyLineObstacle : CyObstacle, IXmlSerializable
    {
        public readonly CyVertex NorthWest;
        public readonly CyVertex SouthWest;

        /// <summary>
        /// Only the setter is overridden; reading Id goes to the base getter.
        /// </summary>
        public override int Id
        {
            set
            {
                base.Id = value;
                NorthWest.ObsId = value;
                SouthWest.ObsId = value;
            }
        }

        /// <summary>
        /// Uses the given vertices and stamps them with this obstacle's id and the corner flag; Id
        /// here is whatever the base constructor set.
        /// </summary>
        public CyLineObstacle(bool isHard, CyVertex nw, CyVertex sw)
            : base(isHard)
        {
            NorthWest = nw;
            SouthWest = sw;

            NorthWest.ObsId = Id;
            SouthWest.ObsId = Id;

            NorthWest.Corner = true;
            SouthWest.Corner = true;
        }

        public CyLineObstacle(bool isHard, PointF nw, PointF sw)
            : base(isHard)
        {
            NorthWest = new CyVertex(nw);
            SouthWest = new CyVertex(sw);

            NorthWest.ObsId = Id;
            SouthWest.ObsId = Id;

            NorthWest.Corner = true;
            SouthWest.Corner = true;
        }

        /// <summary>
        /// Copies both vertices and assigns base.Id directly, which bypasses the overriding setter,
        /// so this constructor neither stamps ObsId nor sets Corner.
        /// </summary>
        public CyLineObstacle(int obsid, bool isHard, CyVertex nw, CyVertex sw)
            : base(isHard)
        {
            NorthWest = new CyVertex(nw);
            SouthWest = new CyVertex(sw);
            base.Id = obsid;
        }

        /// <summary>
        /// Rebuilds from point positions, so the copy gets fresh corner vertices and the source's
        /// hardness, but not the source's id.
        /// </summary>
        public CyLineObstacle(CyLineObstacle obst)
            : this(obst.IsHard, obst.NorthWest.ToPointF(), obst.SouthWest.ToPointF())
        {
        }

        /// <summary>
        /// Takes the source's vertices through CyVertex copies and uses the given id instead of the
        /// source's.
        /// </summary>
        public CyLineObstacle(CyLineObstacle obst, int obsid)
            : this(obsid, obst.IsHard, obst.NorthWest, obst.SouthWest)
        {
        }

        /// <summary>
        /// Expects an element with an ObsId attribute and NorthWest and SouthWest children. Other
        /// children are skipped, and a missing child leaves its field at its default. IsHard is not
        /// read, so it stays as the parameterless base constructor leaves it.
        /// </summary>
        public CyLineObstacle(XmlReader reader)
        {
            reader.MoveToContent();
            base.Id = int.Parse(reader.GetAttribute("ObsId"));
            reader.ReadStartElement();

            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "NorthWest": NorthWest = new CyVertex(reader); break;
                    case "SouthWest": SouthWest = new CyVertex(reader); break;
                }
                // The name is checked before the reader moves past the node it stands on.
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        public bool IsGridAligned()
        {
            return NorthWest.IsGridAligned() && SouthWest.IsGridAligned();
        }

        public CyLineObstacle TransformedToGrid()
        {
            CyVertex nw = NorthWest.TransformedToGrid();
            CyVertex sw = SouthWest.TransformedToGrid();

            return new CyLineObstacle(Id, IsHard, nw, sw);
        }

        public CyLineObstacle Translate(int deltaX, int deltaY)
        {
            return new CyLineObstacle(Id, IsHard, NorthWest.Translate(deltaX, deltaY), SouthWest.Translate(deltaX, deltaY));
        }

        /// <summary>
        /// Returns the segment's outermost coordinate in the given direction. With NorthWest (4, 2)
        /// and SouthWest (4, 10), UP gives 2, DOWN gives 10, and LEFT and RIGHT both give 4, so
        /// smaller Y counts as up.
        /// </summary>
        public int GetEdge(CyProjectionDirection dir)
        {
            switch (dir)
            {
                case CyProjectionDirection.LEFT: return Math.Min(NorthWest.X, SouthWest.X);
                case CyProjectionDirection.RIGHT: return Math.Max(NorthWest.X, SouthWest.X);
                case CyProjectionDirection.UP: return Math.Min(NorthWest.Y, SouthWest.Y);
                case CyProjectionDirection.DOWN: return Math.Max(NorthWest.Y, SouthWest.Y);
            }

            // A direction value outside the four cases asserts in debug builds and returns -1.
            Debug.Fail("Sanity check");
            return -1;
        }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reading goes through the XmlReader constructor instead, since the readonly vertex fields
        /// can only be set in a constructor.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes the layout the XmlReader constructor expects: an ObsId attribute followed by
        /// NorthWest and SouthWest elements. IsHard is not written.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Attributes
            writer.WriteAttributeString("ObsId", Id.ToString(System.Globalization.CultureInfo.InvariantCulture));

            // Elements
            writer.WriteStartElement("NorthWest");
            ((IXmlSerializable)NorthWest).WriteXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("SouthWest");
            ((IXmlSerializable)SouthWest).WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
