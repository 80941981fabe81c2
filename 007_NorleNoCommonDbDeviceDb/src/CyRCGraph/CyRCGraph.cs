using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    /// <summary>
    /// The routing resistance-capacitance graph: NodeData on the nodes, EdgeData on the edges.
    /// </summary>
    public class CyRCGraph : CyHyperGraph<NodeData, EdgeData>
    {
    }
}
