/*
 * Checks the general-purpose algorithms by driving each through a small hand-built case. The cases
 * cover the undo manager against an in-memory list, the directed and undirected graph with its
 * topological sort and cycle search, the obstacle-avoidance router and obstacle XML, the red-black
 * tree, and the simulated annealer. Each test builds its own objects, so no state is shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class FoundationAlgorithmTests
    {
        /// <summary>
        /// Undo payload whose copy keeps only the text, so a snapshot is unaffected by later edits
        /// to the live item.
        /// </summary>
        private class Item : ICyUndoData
        {
            public string Text;
            public Item(string text) { Text = text; }
            public ICyUndoData CopyForUndo() { return new Item(Text); }
        }

        // A document: a list of items edited through the undo manager's actions.
        private class Doc : ICyUndoAction<Item, object>
        {
            public readonly List<Item> Items = new List<Item>();
            public void RemoveItem(Item data, object tag) { Items.Remove(data); }
            public void InsertItem(Item data, object tag) { Items.Add(data); }
            /// <summary>
            /// Replaces the active item in place, at the index of that exact object, so list order
            /// survives an undo or redo of a modification.
            /// </summary>
            public void UpdateItem(Item activeData, Item updatedData, object tag) { Items[Items.IndexOf(activeData)] = updatedData; }
            public string Text { get { return string.Join(",", Items.Select(i => i.Text)); } }
        }

        [Fact]
        public void UndoAndRedoReplayEdits()
        {
            Doc doc = new Doc();
            CyUndoMgr<Item> undo = new CyUndoMgr<Item>();
            Item a = new Item("a");
            doc.Items.Add(a);
            // The manager is told after the insert has happened but before the modify, so the
            // first undo step reverses the modify and the second reverses the insert.
            undo.DidInsert(doc, a);
            undo.AboutToModify(doc, a);
            a.Text = "b";
            Assert.True(undo.IsModified);

            // The first undo reverses the modify and brings back "a". The second reverses the
            // insert and leaves an empty list, which is the unmodified starting state.
            undo.Undo();
            Assert.Equal("a", doc.Text);
            undo.Undo();
            Assert.Equal("", doc.Text);
            Assert.False(undo.CanUndo());
            Assert.False(undo.IsModified);

            // Two redos replay both steps in order, ending on "b" with nothing left to redo.
            undo.Redo();
            undo.Redo();
            Assert.Equal("b", doc.Text);
            Assert.False(undo.CanRedo());
        }

        [Fact]
        public void AnEditAfterUndoEndsTheRedoHistory()
        {
            Doc doc = new Doc();
            CyUndoMgr<Item> undo = new CyUndoMgr<Item>();
            Item a = new Item("a");
            doc.Items.Add(a);
            undo.DidInsert(doc, a);
            undo.AboutToModify(doc, a);
            a.Text = "b";
            undo.Undo();

            // The current item is read from the list rather than reusing a, because the undo has
            // just written the item back through UpdateItem.
            Item restored = doc.Items[0];
            doc.Items.Remove(restored);
            // Recording a new edit after an undo discards the redo history. The later Redo is then
            // a no-op, and the Undo reverses only this removal.
            undo.DidRemove(doc, restored);
            Assert.False(undo.CanRedo());
            undo.Redo();
            undo.Undo();
            Assert.Equal("a", doc.Text);
        }

        [Fact]
        public void GraphSortsTopologicallyAndFindsCycles()
        {
            CyGraph<string, object> g = new CyGraph<string, object>();
            CyGraphNode<string, object> a = g.AddNode("a"), b = g.AddNode("b"), c = g.AddNode("c");
            // Edges are added out of order (b→c before a→b), so the sort must follow the edges
            // rather than insertion order.
            g.AddEdge(b, c);
            g.AddEdge(a, b);
            Assert.False(g.HasCycle(a));
            Assert.Equal(new[] { "a", "b", "c" }, new CyGraphTopologicalSort<string, object>(g).TopologicalSort().Select(n => n.Data));

            // The edge c→a closes the loop a→b→c→a. HasCycle hands back this edge through its ref
            // parameter.
            CyGraphEdge<string, object> back = g.AddEdge(c, a);
            CyGraphEdge<string, object> found = null;
            Assert.True(g.HasCycle(a, ref found));
            Assert.Same(back, found);
            List<List<CyGraphNode<string, object>>> cycles;
            new CyGraphTopologicalSort<string, object>(g).TopologicalSort(out cycles);
            // The sort reports exactly one cycle, holding the three nodes a, b and c.
            Assert.Equal(3, Assert.Single(cycles).Count);
        }

        [Fact]
        public void UndirectedGraphEdgesAreFollowedBothWays()
        {
            CyGraph<string, object> g = new CyGraph<string, object>(false);
            CyGraphNode<string, object> a = g.AddNode("a"), b = g.AddNode("b");
            g.AddEdge(a, b);
            // In an undirected graph one edge object sits in both nodes' OutEdges, and
            // GetAdjacentNode returns the end opposite the node passed in.
            Assert.Same(b.OutEdges[0], a.OutEdges[0]);
            Assert.Same(a, b.OutEdges[0].GetAdjacentNode(b));
        }

        [Fact]
        public void ObstacleAvoidingRouteIsExtracted()
        {
            // The free corridors round an obstacle: up then right reaches (10,10); the lower corridor
            // is not joined to the start.
            CyObstacleAvoidanceGraph graph = new CyObstacleAvoidanceGraph();
            CyVertex start = new CyVertex(0, 0), up = new CyVertex(0, 10), end = new CyVertex(10, 10);
            graph.AddEdge(new CyEdge(start, up));
            graph.AddEdge(new CyEdge(up, end));
            graph.AddEdge(new CyEdge(new CyVertex(10, 0), new CyVertex(20, 0)));

            // The ends are passed as fresh vertices with the same coordinates as those used to
            // build the edges.
            List<CyVertex> path = graph.ExtractPath(new CyVertex(0, 0), new CyVertex(10, 10), new HashSet<CyVertex>());
            Assert.Equal(new[] { start, up, end }, path);
            // (20,0) lies only on the corridor that is not joined to the start, so no path exists
            // and null is returned.
            Assert.Null(graph.ExtractPath(start, new CyVertex(20, 0), new HashSet<CyVertex>()));

            // An obstacle reads back the corners that it writes.
            var xml = new System.Text.StringBuilder();
            using (var writer = System.Xml.XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Obstacle");
                ((System.Xml.Serialization.IXmlSerializable)new CyRectangularObstacle(7, true, start, up, end, new CyVertex(10, 0))).WriteXml(writer);
                writer.WriteEndElement();
            }
            var read = new CyRectangularObstacle(System.Xml.XmlReader.Create(new System.IO.StringReader(xml.ToString())));
            // The expected values follow the corners in the order they were passed: start's Y 0,
            // up's Y 10, end's X 10 and the last corner's Y 0.
            Assert.Equal(new[] { 0, 10, 10, 0 }, new[] { read.NorthWest.Y, read.SouthWest.Y, read.SouthEast.X, read.NorthEast.Y });
        }

        /// <summary>
        /// Comparable both to an int, which RemoveByKey uses, and to another Num, which Add uses
        /// for ordering.
        /// </summary>
        private class Num : IComparable<int>, IComparable<Num>
        {
            public int X;
            public int CompareTo(int other) { return X.CompareTo(other); }
            public int CompareTo(Num other) { return X.CompareTo(other.X); }
        }

        [Fact]
        public void RedBlackTreeKeepsItsOrderThroughRemovals()
        {
            CyRBTree<Num, int> tree = new CyRBTree<Num, int>();
            for (int i = 0; i < 10; i++)
            {
                tree.Add(new Num { X = i });
            }
            Assert.True(tree.RemoveByKey(3) && tree.RemoveByKey(5) && tree.RemoveByKey(7));
            // Enumerating the tree after three removals must still give the remaining keys in
            // ascending order.
            Assert.Equal(new[] { 0, 1, 2, 4, 6, 8, 9 }, ((IEnumerable<Num>)tree).Select(n => n.X));
        }

        // Places four values on four slots; the cost counts values out of place.
        private class Swap { public int I, J; }

        private class Placement : ICySimAnnealSoln<Swap>
        {
            /// <summary>
            /// The cost starts at 2, because only slots 0 and 3 hold the wrong value.
            /// </summary>
            public readonly int[] Slots = { 3, 1, 2, 0 };
            /// <summary>
            /// A fixed seed makes the sequence of moves, and so the test, repeatable.
            /// </summary>
            private readonly Random m_rand = new Random(5);
            public Swap GenerateRandomMove(double frac, double temperature)
            {
                return new Swap { I = m_rand.Next(4), J = m_rand.Next(4) };
            }
            public void TemperatureChanged() { }
            public double Cost() { return Slots.Where((v, i) => v != i).Count(); }
            /// <summary>
            /// Applies the swap, measures the cost, then applies the same swap again. A swap is its
            /// own inverse, so the array is left unchanged.
            /// </summary>
            public double Cost(Swap m)
            {
                ApplyMove(m);
                double c = Cost();
                ApplyMove(m);
                return c;
            }
            public void ApplyMove(Swap m) { int t = Slots[m.I]; Slots[m.I] = Slots[m.J]; Slots[m.J] = t; }
        }

        [Fact]
        public void SimulatedAnnealingSolvesSmallPlacement()
        {
            Placement p = new Placement();
            // The acceptance lambda gives e^(-dc/T); for dc = 1 at temperature 2 that is about
            // 0.61. The cooling lambda multiplies the temperature by 0.9 on each step.
            CySimAnnealer<Swap> annealer = new CySimAnnealer<Swap>(200, 2.0, 0.01, p,
                a => 20, (a, dc) => Math.Exp(-dc / a.Temperature), a => a.Temperature * 0.9);
            annealer.Anneal();
            // The annealer must leave the solution in a zero-cost state and record zero as the
            // best cost it ever saw.
            Assert.Equal(0.0, p.Cost());
            Assert.Equal(0.0, annealer.BestEverCost);
        }
    }
}
