/*
 * Holds the node and edge payloads of a graph of CyHGraphNode<NodeData, EdgeData>. NodeData
 * carries a name, a kind, accumulated capacitance, search state and a set of back-pointer nodes. A
 * traversal fills that set by setting PotentialBackPointer and then calling
 * StorePotentialBackpointer. EdgeData carries resistances for the pump-on and pump-off states and
 * an ordered list of the switches the edge passes through. Series and parallel merges combine the
 * resistances and concatenate the switch lists, so a merged edge still reports the switches of
 * both inputs.
 */
using System;
using System.Collections.Generic;

using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.CyRCGraph
{
    #region Node Class

    public class NodeData
    {
        public enum NodeType
        {
            SEGMENT_ENDPOINT,
            TERMINAL
        }

        #region Properties

        public string Name { get; set; }
        public NodeType Type { get; protected set; }
        public double Capacitance { get; protected set; }
        public IEnumerable<CyHGraphNode<NodeData, EdgeData>> BackPointers { get { return m_backpointers.Keys; } }
        public CyHGraphNode<NodeData, EdgeData> PotentialBackPointer { get; set; }
        public bool Mark { get; set; }
        public bool IsUsed { get; internal set; }
        public bool IsUsedForNet { get; set; }
        public int NumOfVisits { get; set; }
        public string VrefVoltage { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Used as a set: only the keys matter, and every value is null.
        /// </summary>
        private Dictionary<CyHGraphNode<NodeData, EdgeData>, string> m_backpointers;

        #endregion

        #region Methods

        public NodeData(NodeType type, string name, double cap)
        {
            Name = name;
            Type = type;
            Capacitance = cap;
            IsUsed = false;
            Mark = false;
            m_backpointers = new Dictionary<CyHGraphNode<NodeData, EdgeData>, string>();
        }

        internal void IncreaseCapacitance(double cap)
        {
            Capacitance += cap;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for a node that is already present, so each node
        /// can be added only once.
        /// </summary>
        internal void AddBackPointer(CyHGraphNode<NodeData, EdgeData> node)
        {
            m_backpointers.Add(node, null);
        }

        internal bool PointsTo(CyHGraphNode<NodeData, EdgeData> node)
        {
            return m_backpointers.ContainsKey(node);
        }

        /// <summary>
        /// Copies only Type, Name and Capacitance; back pointers, marks, usage flags, visit counts
        /// and VrefVoltage start fresh in the clone.
        /// </summary>
        public NodeData Clone()
        {
            return new NodeData(Type, Name, Capacitance);
        }

        /// <summary>
        /// PotentialBackPointer is not cleared afterwards, so a second call with the same pending
        /// node makes AddBackPointer throw.
        /// </summary>
        internal void StorePotentialBackpointer()
        {
            if (PotentialBackPointer != null)
            {
                AddBackPointer(PotentialBackPointer);
            }
        }
        #endregion
    }

    #endregion

    #region Edge Class

    public class EdgeData
    {
        public enum EdgeType
        {
            RESISTOR,
            UNSET_SWITCH,
            BLOCKSTUB,
            COMPOSITE,
            CLOSED_SWITCH,
            AMUX_SWITCH
        }

        #region Properties

        public string Name { get; set; }
        public EdgeType Type { get; internal set; }
        public double RpumpOn { get; protected set; }
        public double RpumpOff { get; protected set; }
        public bool Used { get; internal set; }
        public bool IsUsedForNet { get; set; }
        public int NumOfVisits { get; set; }
        public bool IsMultipleCtrls { get { return m_amuxCtrls.Count > 1; } }
        public List<string> AMuxCtrls { get { return m_amuxCtrls; } }

        #endregion

        #region Fields

        private List<string> m_amuxCtrls;
        /// <summary>
        /// Each entry is (switch name, pump-on resistance, pump-off resistance). The list is empty
        /// until AddFirstSwitch or a merge fills it.
        /// </summary>
        private SwitchList m_switches;

        #endregion
        
        #region Methods

        public void AddAmuxCtrl(string amuxCtrl)
        {
            m_amuxCtrls.Add(amuxCtrl);
        }

        public EdgeData(EdgeType type, double rPumpOn, double rPumpOff)
        {
            Type = type;
            RpumpOn = rPumpOn;
            RpumpOff = rPumpOff;
            Used = false;
            m_switches = new SwitchList();
            m_amuxCtrls = new List<string>();
        }
        
        public EdgeData(EdgeType type, string name, double rPumpOn, double rPumpOff) : this(type, rPumpOn, rPumpOff) 
        {
            Name = name;
        }

        /// <summary>
        /// The copy gets its own switch nodes, so later merges of either edge leave the other's
        /// list alone. AMux controls and the Used, IsUsedForNet and NumOfVisits state are not
        /// copied.
        /// </summary>
        public EdgeData Clone()
        {
            EdgeData ret = new EdgeData(Type, Name, RpumpOn, RpumpOff);
            ret.m_switches = m_switches.Clone();
            return ret;
        }
        
        /// <summary>
        /// Every switch entry named oldName is renamed along with the edge.
        /// </summary>
        public void UpdateEdgeName(string oldName, string newName)
        {
            m_switches.RenameSwitchInfo(oldName, newName);
            Name = newName;
        }

        public List<CyPair<string, double>> GetTraversedSwitches(bool pumpOn)
        {
            return m_switches.GetTraversedSwitches(pumpOn);
        }

        internal void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff)
        {
            m_switches.AddFirstSwitch(switchName, rPumpOn, rPumpOff);
        }

        /// <summary>
        /// Resistances add in series; for example 100 and 200 give 300 in each pump state. The type
        /// is kept only if both edges match, otherwise it becomes COMPOSITE. Combine links the
        /// lists in place, so when dataA has switches its own list now ends with dataB's.
        /// </summary>
        internal static EdgeData MergeSeriesData(EdgeData dataA, EdgeData dataB)
        {
            string name = "[" + dataA.Name + "+" + dataB.Name + "]";
            EdgeType newType = (dataA.Type == dataB.Type) ? dataA.Type : EdgeType.COMPOSITE;
            double rPumpOn = dataA.RpumpOn + dataB.RpumpOn;
            double rPumpOff = dataA.RpumpOff + dataB.RpumpOff;

            EdgeData ret = new EdgeData(newType, name, rPumpOn, rPumpOff);
            ret.m_switches = SwitchList.Combine(dataA.m_switches, dataB.m_switches);
            return ret;
        }

        /// <summary>
        /// Each pump-state resistance becomes the parallel combination; for example 100 and 300
        /// give 30000 / 400 = 75. The type becomes COMPOSITE when the two types differ. The other
        /// edge's switch nodes are appended to this list, and the two edges then share those nodes.
        /// </summary>
        internal void MergeDataFromParallelEdge(EdgeData data)
        {
            RpumpOn = CalculateParallelResistance(RpumpOn, data.RpumpOn);
            RpumpOff = CalculateParallelResistance(RpumpOff, data.RpumpOff);
            Type = (Type != data.Type) ? EdgeType.COMPOSITE : Type;
            m_switches = SwitchList.Combine(m_switches, data.m_switches);
        }
        
        /// <summary>
        /// A zero sum, such as two zero resistances, returns 0 instead of the NaN that 0/0 gives in
        /// double arithmetic.
        /// </summary>
        private static double CalculateParallelResistance(double res1, double res2)
        {
            try
            {
                if (res1 + res2 == 0)
                {
                    return 0;
                }

                return (res1 * res2) / (res1 + res2);
            }
            catch
            {
                return 0;
            }
        }

        #endregion

        #region SwitchList

        /// <summary>
        /// Singly linked list with a tail pointer, so appending and concatenating take constant
        /// time. Node order is the order in which GetTraversedSwitches reports the switches.
        /// </summary>
        private class SwitchList
        {
            #region Node

            private class SwitchListNode
            {
                #region Properties

                public SwitchListNode Next { get; set; }
                public Tuple<string,double,double> SwitchInfo { get; set; }

                #endregion

                #region Methods

                public SwitchListNode(Tuple<string,double,double> switchInfo)
                {
                    SwitchInfo = switchInfo;
                }

                #endregion
            }

            #endregion

            #region Properties

            private SwitchListNode First { get; set; }
            private SwitchListNode Last { get; set; }

                        /// <summary>
                        /// Item2 is the pump-on resistance and Item3 the pump-off one. The names
                        /// come out first to last, each paired with the chosen value.
                        /// </summary>
                        public List<CyPair<string, double>> GetTraversedSwitches(bool pumpOn)
            {
                List<CyPair<string, double>> ret = new List<CyPair<string, double>>();

                foreach (SwitchListNode node in SwitchListNodes)
                {
                    Tuple<string, double, double> data = node.SwitchInfo;
                    double value = pumpOn ? data.Item2 : data.Item3;
                    ret.Add(new CyPair<string, double>(node.SwitchInfo.Item1, value));
                }

                return ret;
            }

            /// <summary>
            /// Follows Next links from First until null. After Combine, this walk also covers nodes
            /// that belong to the second list.
            /// </summary>
            private IEnumerable<SwitchListNode> SwitchListNodes
            {
                get
                {
                    SwitchListNode node = First;

                    while (node != null)
                    {
                        yield return node;
                        node = node.Next;
                    }
                }
            }
            private bool IsEmpty { get { return First == null; } }

            #endregion

            #region Methods

            public SwitchList()
            {
                First = null;
                Last = null;
            }

            public void RenameSwitchInfo(string oldName, string newName)
            {
                foreach (SwitchListNode node in SwitchListNodes)
                {
                    Tuple<string, double, double> data = node.SwitchInfo;
                    
                    if (data.Item1 == oldName)
                    {
                        // Tuples are immutable, so a matching entry is replaced by a new tuple
                        // with the same resistances.
                        Tuple<string, double, double> newData = new Tuple<string, double, double>(newName, data.Item2, data.Item3);
                        node.SwitchInfo = newData;
                    }

                }
            }

            public void AddFirstSwitch(string switchName, double rPumpOn, double rPumpOff)
            {
                AddFirstSwitch(new Tuple<string, double, double>(switchName, rPumpOn, rPumpOff));
            }

            /// <summary>
            /// First and Last both point to the new node, so any earlier entries are dropped rather
            /// than kept ahead of it.
            /// </summary>
            public void AddFirstSwitch(Tuple<string,double,double> switchInfo)
            {
                SwitchListNode newNode = new SwitchListNode(switchInfo);
                First = newNode;
                Last = newNode;
            }

            /// <summary>
            /// Needs a non-empty list because Last is dereferenced. Clone calls it only after the
            /// first node is in place.
            /// </summary>
            private void AddAdditionalSwitch(Tuple<string, double, double> switchInfo)
            {
                SwitchListNode newNode = new SwitchListNode(switchInfo);
                Last.Next = newNode;
                Last = newNode;
            }

            /// <summary>
            /// Builds new nodes in the same order and reuses the immutable tuples, so the copy can
            /// be extended or combined without touching this list.
            /// </summary>
            public SwitchList Clone()
            {
                SwitchList ret = new SwitchList();

                foreach (SwitchListNode node in SwitchListNodes)
                {
                    if (ret.IsEmpty)
                    {
                        ret.AddFirstSwitch(node.SwitchInfo);
                    }
                    else
                    {
                        ret.AddAdditionalSwitch(node.SwitchInfo);
                    }
                }

                return ret;
            }
            
            /// <summary>
            /// Works in place and copies nothing. An empty input returns the other list object
            /// itself. Otherwise listA's tail is linked to listB's head, so the two lists share
            /// listB's nodes, and a rename through either one changes both.
            /// </summary>
            public static SwitchList Combine(SwitchList listA, SwitchList listB)
            {
                if (listA.IsEmpty)
                {
                    return listB;
                }

                if (listB.IsEmpty)
                {
                    return listA;
                }

                listA.Last.Next = listB.First;
                listA.Last = listB.Last;
                return listA;
            }

            #endregion
        }

        #endregion
    }

    #endregion
}
