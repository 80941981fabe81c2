namespace NorleNo.Common.Base
{
    /// <summary>
    /// A straight segment of the routing plane between two vertices; equal when both ends are.
    /// </summary>
    public class CyEdge
    {
        public readonly CyVertex From;
        public readonly CyVertex To;

        public CyEdge(CyVertex from, CyVertex to)
        {
            From = from;
            To = to;
        }

        public override bool Equals(object obj)
        {
            CyEdge other = obj as CyEdge;
            return other != null && From.Equals(other.From) && To.Equals(other.To);
        }

        public override int GetHashCode()
        {
            return From.GetHashCode() * 17 + To.GetHashCode();
        }

        public override string ToString()
        {
            return From + "->" + To;
        }
    }
}
