/*
 * Axis-aligned rectangle obstacle made of four corner vertices, with Y increasing southward, so
 * North edges have the smaller Y. It provides edge lookup by direction, distance and nearest-edge
 * queries, point and rectangle containment and overlap tests, grid alignment, translation, and XML
 * writing. Reading from XML goes through a constructor instead of ReadXml. Most queries build on
 * GetEdge, which reduces each side to one coordinate. The corners hold the obstacle id in ObsId,
 * and the Id setter keeps them in step.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Globalization;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    [DebuggerDisplay("NorthWest:{NorthWest.ToString()}, SouthWest:{SouthWest.ToString()}, SouthEast:{SouthEast.ToString()}, NorthEast:{NorthEast.ToString()}")]
    public class CyRectangularObstacle : CyObstacle, IXmlSerializable
    {
        /// <summary>
        /// Corner positions are expected to form a rectangle: NorthWest and SouthWest share X, and
        /// NorthWest and NorthEast share Y. Every edge and size calculation below reads only some
        /// of the corners.
        /// </summary>
        public readonly CyVertex NorthWest;
        public readonly CyVertex SouthWest;
        public readonly CyVertex SouthEast;
        public readonly CyVertex NorthEast;

        /// <summary>
        /// Only the setter is overridden. Setting Id here copies it into all four corners' ObsId.
        /// Assigning base.Id directly skips that copy.
        /// </summary>
        public override int Id { 
            set 
            { 
                base.Id = value;
                NorthWest.ObsId = value;
                SouthWest.ObsId = value;
                SouthEast.ObsId = value;
                NorthEast.ObsId = value;
            } 
        }

        /// <summary>
        /// Corners are yielded in the order NW, NE, SW, SE, which is not a walk around the
        /// rectangle.
        /// </summary>
        public IEnumerable<CyVertex> AllVertices
        {
            get
            {
                yield return NorthWest;
                yield return NorthEast;
                yield return SouthWest;
                yield return SouthEast;
            }
        }

        public int Height
        {
            get
            {
                // Measured on the west side. With NW at (2,3) and SW at (2,8), Height is 5.
                return this.SouthWest.Y - this.NorthWest.Y; ;
            }
        }

        public int Width
        {
            get
            {
                return this.SouthEast.X - this.SouthWest.X;
            }
        }

        public int Area
        {
            get
            {
                // Width is taken from the north side and height from the west side. With NW (2,3),
                // NE (6,3) and SW (2,8) the area is 4*5 = 20.
                return (this.NorthEast.X - this.NorthWest.X) * (this.SouthWest.Y - this.NorthWest.Y);
            }
        }

        public CyManhattanOrientation Orientation
        {
            get
            {
                // A square, where Height equals Width, counts as HORIZONTAL.
                if (this.Height > this.Width)
                {
                    return CyManhattanOrientation.VERTICAL;
                }
                else
                    return CyManhattanOrientation.HORIZONTAL;
            }
        }

        #region Constructors

        /// <summary>
        /// The corner vertices passed in are themselves changed. Each receives the Id assigned by
        /// the base constructor and is flagged as a corner.
        /// </summary>
        public CyRectangularObstacle(bool isHard, CyVertex nw, CyVertex sw, CyVertex se, CyVertex ne) :
            base(isHard)
        {
            this.NorthWest = nw;
            this.SouthWest = sw;
            this.SouthEast = se;
            this.NorthEast = ne;
            this.NorthWest.ObsId = this.Id;
            this.SouthWest.ObsId = this.Id;
            this.SouthEast.ObsId = this.Id;
            this.NorthEast.ObsId = this.Id;
            this.NorthWest.Corner = true;
            this.SouthWest.Corner = true;
            this.SouthEast.Corner = true;
            this.NorthEast.Corner = true;
        }

        /// <summary>
        /// Sets the id through base.Id. This bypasses the Id setter above, so the passed vertices
        /// keep whatever ObsId and Corner values they already had.
        /// </summary>
        public CyRectangularObstacle(int obsid, bool isHard, CyVertex nw, CyVertex sw, CyVertex se, CyVertex ne) :
            base(isHard)
        {
            this.NorthWest = nw;
            this.SouthWest = sw;
            this.SouthEast = se;
            this.NorthEast = ne;
            base.Id = obsid;
        }

        /// <summary>
        /// Copies each corner through the CyVertex copy constructor and copies SignalName. The new
        /// obstacle's Id comes from the base constructor, not from obst.
        /// </summary>
        public CyRectangularObstacle(CyRectangularObstacle obst) :
            this(obst.IsHard, new CyVertex(obst.NorthWest), new CyVertex(obst.SouthWest),
                              new CyVertex(obst.SouthEast), new CyVertex(obst.NorthEast))
        {
            this.SignalName = obst.SignalName;
        }

        /// <summary>
        /// Same copy as above, but the given obsid is used as the id.
        /// </summary>
        public CyRectangularObstacle(CyRectangularObstacle obst, int obsid) :
            this(obsid, obst.IsHard, new CyVertex(obst.NorthWest), new CyVertex(obst.SouthWest),
                                     new CyVertex(obst.SouthEast), new CyVertex(obst.NorthEast))
        {
            this.SignalName = obst.SignalName;
        }

        public CyRectangularObstacle(XmlReader reader)
        {
            reader.MoveToContent();

            // The ObsId attribute is required. If it is missing, GetAttribute returns null and
            // Int32.Parse throws. Parsing uses the current culture, while WriteXml writes the
            // number with the invariant culture.
            base.Id = Int32.Parse(reader.GetAttribute("ObsId"));

            reader.ReadStartElement();
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                // Corners are matched by element name, so their order in the XML does not matter.
                // Unknown elements are skipped, and a corner that is absent stays null.
                switch (reader.Name)
                {
                    case "NorthWest":
                        this.NorthWest = new CyVertex(reader);
                        break;
                    case "NorthEast":
                        this.NorthEast = new CyVertex(reader);
                        break;
                    case "SouthEast":
                        this.SouthEast = new CyVertex(reader);
                        break;
                    case "SouthWest":
                        this.SouthWest = new CyVertex(reader);
                        break;
                }
                // CyVertex(reader) leaves the reader on the corner element, so Skip moves past it
                // (or past any other node) only after the name has been checked.
                reader.Skip();
            }
            reader.ReadEndElement();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each side maps to one coordinate: left and right are X values, up and down are Y values,
        /// and UP is the smaller Y. Any other direction gives -1.
        /// </summary>
        public int GetEdge(CyProjectionDirection direction)
        {
            switch (direction)
            {
                case CyProjectionDirection.LEFT:
                    return this.NorthWest.X;
                case CyProjectionDirection.RIGHT:
                    return this.NorthEast.X;
                case CyProjectionDirection.UP:
                    return this.NorthEast.Y;
                case CyProjectionDirection.DOWN:
                    return this.SouthEast.Y;
                default:
                    return -1;
            }
        }

        // Find the distance between a vertex and the given edge of the rectangular obstacle,
        // measured along the axis of that edge's direction
        public int DistanceToEdge(CyVertex vertex, CyProjectionDirection edge)
        {
            // The orientation picks which coordinate of the vertex to compare with the edge. For
            // example, a left edge at 10 and a vertex coordinate of 4 give a distance of 6.
            CyManhattanOrientation orientation = CyRbrUtil.OrientationForDirection(edge);
            return Math.Abs(vertex.GetCoordinate(orientation) - this.GetEdge(edge));
        }

        // Find edge closest to the specified vertex by comparing the distances
        // to the two facing edges in the specified orientation. The CyProjectionDirection
        // returned indicates the closest edge
        public CyProjectionDirection ClosestEdge(CyVertex vertex,
                                                 CyManhattanOrientation orientation)
        {
            int distance;
            return this.ClosestEdge(vertex, orientation, out distance);
        }

        public CyProjectionDirection ClosestEdge(CyVertex vertex,
                                                 CyManhattanOrientation orientation,
                                                 out int distance)
        {
            CyProjectionDirection first = CyRbrUtil.GetDirectionForOrientation(orientation, true);
            CyProjectionDirection second = CyRbrUtil.GetDirectionForOrientation(orientation, false);
            int firstDist = this.DistanceToEdge(vertex, first);
            int secondDist = this.DistanceToEdge(vertex, second);
            // The comparison is strict, so a tie goes to the second direction. Distances of 3 and
            // 3 return second.
            bool closestIsFirst = (firstDist < secondDist);
            distance = (closestIsFirst ? firstDist : secondDist);
            if (closestIsFirst)
            {
                return first;
            }
            else
                return second;
        }

        public bool IsGridAligned()
        {
            // True only if all four corners are on the grid.
            return (this.NorthWest.IsGridAligned() &&
                this.SouthWest.IsGridAligned() && this.NorthEast.IsGridAligned() &&
                this.SouthEast.IsGridAligned());
        }

        public CyRectangularObstacle TransformedToGrid()
        {
            CyVertex nw = this.NorthWest.TransformedToGrid();
            CyVertex sw = this.SouthWest.TransformedToGrid();
            CyVertex ne = this.NorthEast.TransformedToGrid();
            CyVertex se = this.SouthEast.TransformedToGrid();

            // Id, IsHard and SignalName are kept. The six-argument constructor is used so that the
            // Id is preserved.
            return new CyRectangularObstacle(this.Id, this.IsHard, nw, sw, se, ne)
                    { SignalName = this.SignalName };
        }

        public CyRectangularObstacle Translate(int deltaX, int deltaY)
        {
            // Builds a new obstacle from the translated corners with the same Id, IsHard and
            // SignalName.
            return new CyRectangularObstacle(this.Id, this.IsHard,
                this.NorthWest.Translate(deltaX, deltaY),
                this.SouthWest.Translate(deltaX, deltaY),
                this.SouthEast.Translate(deltaX, deltaY),
                this.NorthEast.Translate(deltaX, deltaY))
                    { SignalName = this.SignalName };
        }

        // Determines if the given point is located along the outside of the obstacle or in its interior region.
        public bool ContainsPoint(int x, int y)
        {
            // The border test plus the strict-interior test together give the closed rectangle.
            return this.IsOnBorder(x, y) || this.FullyContainsPoint(x, y);
        }

        // Determines if the given point is located along the border of the obstacle.
        public bool IsOnBorder(CyVertex vertex)
        {
            return this.IsOnBorder(vertex.X, vertex.Y);
        }

        public bool IsOnBorder(int x, int y)
        {
            // A point on the left or right edge line counts if its y lies in [top, bottom].
            // Otherwise it must sit on the top or bottom line with x in [left, right]. For left 0,
            // right 10, top 0 and bottom 5: (0,3) and (4,5) are on the border, and (4,3) is not.
            if (x == this.GetEdge(CyProjectionDirection.LEFT) || x == this.GetEdge(CyProjectionDirection.RIGHT))
            {
                return (this.GetEdge(CyProjectionDirection.UP) <= y && y <= this.GetEdge(CyProjectionDirection.DOWN));
            }
            else
            {
                return ((y == this.GetEdge(CyProjectionDirection.UP) || y == this.GetEdge(CyProjectionDirection.DOWN))
                    && (this.GetEdge(CyProjectionDirection.LEFT) <= x && x <= this.GetEdge(CyProjectionDirection.RIGHT)));
            }
        }

        // Determines if the given point is located somewhere within this RectangularObstacle, border included.
        public bool ContainsPoint(CyVertex point)
        {
            return this.ContainsPoint(point.X, point.Y);
        }

        // Check to see if this rectangle and another rectangle share any area, edges included
        public bool ContainsObstacle(CyRectangularObstacle other)
        {
            // Inclusive interval overlap on both axes. Rectangles spanning x 0..10 and x 10..20
            // with overlapping y ranges count as overlapping even though they only share an edge.
            return (other.NorthEast.X >= this.NorthWest.X &&
                other.NorthWest.X <= this.NorthEast.X &&
                other.NorthWest.Y <= this.SouthWest.Y &&
                other.SouthWest.Y >= this.NorthWest.Y);
        }

        // Check to see if a line touches this rectangle, edges included
        public bool ContainsObstacle(CyLineObstacle lineObs)
        {
            // Same inclusive interval test, with the line's edges taken from
            // CyLineObstacle.GetEdge.
            return (lineObs.GetEdge(CyProjectionDirection.RIGHT) >= this.GetEdge(CyProjectionDirection.LEFT) &&
                lineObs.GetEdge(CyProjectionDirection.LEFT) <= this.GetEdge(CyProjectionDirection.RIGHT) &&
                lineObs.GetEdge(CyProjectionDirection.UP) <= this.GetEdge(CyProjectionDirection.DOWN) &&
                lineObs.GetEdge(CyProjectionDirection.DOWN) >= this.GetEdge(CyProjectionDirection.UP));
        }

        public bool FullyContainsPoint(CyVertex v)
        {
            return this.FullyContainsPoint(v.X, v.Y);
        }

        public bool FullyContainsPoint(int x, int y)
        {
            // Assumes NorthWest is above and to the left of SouthEast, which matches Y increasing
            // southward.
            CyDebug.Assert(this.NorthWest.X <= this.SouthEast.X);
            CyDebug.Assert(this.NorthWest.Y <= this.SouthEast.Y);

            // Strict comparisons, so points on the border are excluded here.
            return (this.NorthWest.X < x && this.NorthWest.Y < y && 
                    this.SouthEast.X > x && this.SouthEast.Y > y);
        }

        public bool OverlapsWith(CyRectangularObstacle other)
        {
            // if at least one of the corners of this obstacle is contained by rOther
            // then these obstacles overlap and we should remove this one
            return !(
                !other.ContainsPoint(this.NorthWest) &&
                !other.ContainsPoint(this.SouthWest) &&
                !other.ContainsPoint(this.NorthEast) &&
                !other.ContainsPoint(this.SouthEast) &&
                !this.ContainsPoint(other.NorthWest) &&
                !this.ContainsPoint(other.SouthWest)
                && !this.ContainsPoint(other.NorthEast) &&
                !this.ContainsPoint(other.SouthEast));
        }

        // If two corners of this obstacle are contained inside of another,
        // then these two shapes will overlap (unless both corners are adjacent).
        // This means that at least two corners will be containd in another obstacle.
        public bool OverlapsAtLeastTwoCorners(CyRectangularObstacle other)
        {
            // Only strictly interior corners are counted, so a corner lying on the other
            // rectangle's border adds nothing.
            int countInSmallerObstacle = 0;
            int countInLargerObstacle = 0;

            if (other.FullyContainsPoint(this.NorthWest)) countInSmallerObstacle++;
            if (other.FullyContainsPoint(this.SouthWest)) countInSmallerObstacle++;
            if (other.FullyContainsPoint(this.NorthEast)) countInSmallerObstacle++;
            if (other.FullyContainsPoint(this.SouthEast)) countInSmallerObstacle++;

            if (this.FullyContainsPoint(other.NorthWest)) countInLargerObstacle++;
            if (this.FullyContainsPoint(other.SouthWest)) countInLargerObstacle++;
            if (this.FullyContainsPoint(other.NorthEast)) countInLargerObstacle++;
            if (this.FullyContainsPoint(other.SouthEast)) countInLargerObstacle++;

            return countInSmallerObstacle >= 2 || countInLargerObstacle >= 2;
        }

        // Determines if the given point lies just beyond a side of this RectangularObstacle, between its ends.
        public bool IsColinear(CyVertex vertex)
        {
            return this.IsColinear(vertex.X, vertex.Y);
        }

        public bool IsColinear(int x, int y)
        {
            CyManhattanOrientation orient = this.Orientation;
            // For a VERTICAL (tall) rectangle, y runs along the long axis and x across it. For a
            // HORIZONTAL one the roles swap.
            int direcCoord = (orient == CyManhattanOrientation.VERTICAL) ? y : x;
            int sideCoord = (orient == CyManhattanOrientation.VERTICAL) ? x : y;
            
            CyManhattanOrientation invOrient = CyRbrUtil.InvertOrientation(orient);
            CyProjectionDirection edgeForward = CyRbrUtil.GetDirectionForOrientation(orient, true);
            CyProjectionDirection edgeBackward = CyRbrUtil.GetDirectionForOrientation(orient, false);
            int onSide = GetEdge(CyRbrUtil.GetDirectionForOrientation(invOrient, false));
            // The point must sit exactly one unit past the chosen side. It must also lie strictly
            // between the two end edges along the long axis, so a point level with an end does not
            // count.
            bool isOnSide = (sideCoord == (onSide + 1));

            return (isOnSide &&
                    (GetEdge(edgeBackward) < direcCoord && direcCoord < GetEdge(edgeForward)));
        }
        #endregion

        #region IXmlSerializable Members

        System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema()
        {
            // No schema is provided. GetSchema returning null is the usual IXmlSerializable
            // result.
            return null;
        }

        void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader)
        {
            // Deserializing in place is not supported. Objects are read with the XmlReader
            // constructor above instead.
            throw new NotSupportedException();
        }

        void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer)
        {
            // ObsId is written with the invariant culture, then each corner in its own element in
            // NW, SW, NE, SE order. The reading constructor matches elements by name, so this
            // order is not required for reading.
            writer.WriteAttributeString("ObsId", Id.ToString(CultureInfo.InvariantCulture));
            writer.WriteStartElement("NorthWest");
            ((IXmlSerializable)NorthWest).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("SouthWest");
            ((IXmlSerializable)SouthWest).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("NorthEast");
            ((IXmlSerializable)NorthEast).WriteXml(writer);
            writer.WriteEndElement();
            writer.WriteStartElement("SouthEast");
            ((IXmlSerializable)SouthEast).WriteXml(writer);
            writer.WriteEndElement();
        }

        #endregion
    }
}
