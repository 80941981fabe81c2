using System.Linq;
using System.Reflection;
using NorleNo.Common.Db.DeviceDb.CyRCGraph;
using Xunit;

namespace NorleNo.Common.Db.DeviceDb.Tests
{
    /// <summary>
    /// The edge math of the routing RC graph: series edges add, parallel edges combine, and the
    /// switches passed stay in path order. The merges are internal (their graph builder is not
    /// part of the code), so they are reached by reflection.
    /// </summary>
    public class RCGraphTests
    {
        private static object Call(object target, string method, params object[] args)
        {
            BindingFlags flags = BindingFlags.NonPublic | (target == null ? BindingFlags.Static : BindingFlags.Instance);
            return typeof(EdgeData).GetMethod(method, flags).Invoke(target, args);
        }

        private static EdgeData Switch(string name, double on, double off)
        {
            EdgeData e = new EdgeData(EdgeData.EdgeType.UNSET_SWITCH, name, on, off);
            Call(e, "AddFirstSwitch", name, on, off);
            return e;
        }

        [Fact]
        public void SeriesEdgesAddAndParallelEdgesCombine()
        {
            EdgeData series = (EdgeData)Call(null, "MergeSeriesData", Switch("sw1", 100.0, 1000.0), Switch("sw2", 50.0, 500.0));
            Assert.Equal("[sw1+sw2]", series.Name);
            Assert.Equal(150, series.RpumpOn);
            Assert.Equal(1500, series.RpumpOff);
            Assert.Equal(EdgeData.EdgeType.UNSET_SWITCH, series.Type);
            Assert.Equal(new[] { "sw1:100", "sw2:50" }, series.GetTraversedSwitches(true).Select(p => p.First + ":" + p.Second));
            Assert.Equal(new[] { 1000.0, 500.0 }, series.GetTraversedSwitches(false).Select(p => p.Second));

            EdgeData wire = new EdgeData(EdgeData.EdgeType.RESISTOR, "r", 100, 100);
            Call(wire, "MergeDataFromParallelEdge", Switch("sw3", 100.0, 300.0));
            Assert.Equal(50, wire.RpumpOn);
            Assert.Equal(75, wire.RpumpOff);
            Assert.Equal(EdgeData.EdgeType.COMPOSITE, wire.Type);

            // Two zero resistances in parallel give zero rather than dividing by zero.
            EdgeData shorted = new EdgeData(EdgeData.EdgeType.RESISTOR, "s", 0, 0);
            Call(shorted, "MergeDataFromParallelEdge", new EdgeData(EdgeData.EdgeType.RESISTOR, "t", 0, 0));
            Assert.Equal(0, shorted.RpumpOn);

            EdgeData copy = series.Clone();
            copy.UpdateEdgeName("sw1", "swA");
            Assert.Equal("swA", copy.GetTraversedSwitches(true)[0].First);
            Assert.Equal("sw1", series.GetTraversedSwitches(true)[0].First);
        }
    }
}
