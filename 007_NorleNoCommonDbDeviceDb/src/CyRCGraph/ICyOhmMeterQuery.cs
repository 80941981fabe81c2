using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    /// <summary>
    /// Queries the graph based on applied switch settings.
    /// </summary>
    public interface ICyOhmMeterQuery
    {

        /// <summary>
        /// If true, this is the original graph and switchSettings will not be applied; 
        /// instead the stored settings will be returned.
        /// </summary>
        bool IsOriginalGraph
        {
            // When true, SetSwitches ignores the given switch settings and the stored settings are
            // used instead.
            get;
        }

        /// <summary>
        /// Applies the switch settings and returns a pruned graph with the non-reachable nodes removed.
        /// </summary>
        /// <param name="closedSwitches">Key is the switch name.</param>
        /// <param name="prunedGraph">The resulting graph where all nodes not connected by a switch path 
        /// have been removed from the original uber graph.</param>
        /// <returns>Returns true if successful.</returns>
        CyErr SetSwitches(Dictionary<string, string> closedSwitches, out CyRCGraph prunedGraph);

        /// <summary>
        /// Gets all the reachable terminals including those that there should be no physical switch connecting them.
        /// </summary>
        /// <param name="startTerminals">Terminals from input 0 which could be physical terminals or buses or nets or a local terminal.</param>
        /// <param name="terminals">This output will have all fully expanded terminal path names.</param>
        CyErr GetReachableTerminals(IEnumerable<string> startTerminals, out Dictionary<string, string> terminals);

        /// <summary>
        /// Gets the selective spice and selective cyprobe for the Calc Exe.
        /// </summary>
         CyErr GetSelectiveSpice(bool pumpOn, double vddaVolt, string startTerm, Dictionary<string, string> userChipNames, out List<CySelectiveSpiceData> cyprobes, out List<CySelectiveSpiceData> netlists);

        /// <summary>
        /// Gets the resistance of the switch.
        /// </summary>
        CyErr GetSwitchResistance(string switchName, bool pumpOn, out double resistance);

        /// <summary>
        /// Gets the path resistance between the two terminals
        /// </summary>
        /// <param name="switchNames">The switches on the shortest path through the multigraph from terminal1 to terminal2. 
        /// Order doesn't matter to the caller</param>
        CyErr GetPathResistance(string terminal1, string terminal2, bool pumpOn, out double resistance, out List<CyPair<string, double>> switchNames);

    }
}
