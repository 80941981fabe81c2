/*
 * Captures and reapplies a CyTreeView's selection, expansion and scroll position as string node
 * ids made by the tree's MakeId, and round-trips them through XML. Save builds an instance from a
 * live tree through the private constructor. The Create overloads build one from plain id lists or
 * from a CyTreeState. Restore then applies selection, expansion and viewport to a tree in that
 * order. WriteXml and ReadXml handle one versioned element holding the selected id as an
 * attribute, followed by the expanded and then the visible id lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NorleNo.Common.Base.Controls
{
    [CySerializable(Version = XmlVersion)]
	[CyTypeMapper]
	[Guid("2A325B3B-C96A-4e9f-B7A0-2C44ECB5F237")]
    public class CyTreeViewState : IXmlSerializable
    {
        /// <summary>
        /// ReadXml accepts only the XmlVersion value that WriteXml writes. The constants are marked
        /// CyNonSerializable so they stay out of the serialized state.
        /// </summary>
        [CyNonSerializable] private const int      XmlVersion                      = 1;
        [CyNonSerializable] private const string   SelectedNodeIdXmlName           = "SelectedNodeId";
        [CyNonSerializable] private const string   ExpandedNodeIdsXmlName          = "ExpandedNodeIds";
        [CyNonSerializable] private const string   VisibleNodeIdsXmlName           = "VisibleNodeIds";

		#region Properties

        private string m_selectedNodeId;
        private CyVector<string> m_expandedNodeIds;
        private CyVector<string> m_visibleNodeIds;

        private string SelectedNodeId
        {
            get { return m_selectedNodeId; }
            set { m_selectedNodeId = value; }
        }

        private CyVector<string> ExpandedNodeIds
        {
            get { return m_expandedNodeIds; }
            set { m_expandedNodeIds = value; }
        }

        private CyVector<string> VisibleNodeIds
        {
            get { return m_visibleNodeIds; }
            set { m_visibleNodeIds = value; }
        }

        /// <summary>
        /// Test access to the visible ids. The setter stores a new CyVector built from the given
        /// sequence, not the passed object itself.
        /// </summary>
        public CyVector<string> pvt_VisibleNodesForUnitTesting
        {
            get { return VisibleNodeIds; }
            set { VisibleNodeIds = new CyVector<string>(value); }
        }

        #endregion

        #region Construction

        /// <summary>
        /// Leaves all three fields null until ReadXml or an object initializer sets them.
        /// </summary>
        protected CyTreeViewState(CyArchiver ar)
        {
        }

        public CyTreeViewState()
        {
        }

        private CyTreeViewState
            (
            CyTreeView tree
            )
        {
            SelectedNodeId = GetSelectedNodeId(tree);
            ExpandedNodeIds = GetExpandedNodeIds(tree);
            VisibleNodeIds = GetVisibleNodeIds(tree);
        }

        /// <summary>
        /// With an empty visible list, SetViewport finds no match during Restore and leaves the
        /// scroll position alone.
        /// </summary>
        public static CyTreeViewState Create
		    (
            IEnumerable<string> expandedNodeIds
		    )
        {
            return new CyTreeViewState()
            {
                SelectedNodeId = String.Empty,
                ExpandedNodeIds = new CyVector<string>(expandedNodeIds),
                VisibleNodeIds = new CyVector<string>()
            };
        }

        public static CyTreeViewState Create
            (
            CyTreeState state
            )
        {
            return new CyTreeViewState()
            {
                SelectedNodeId  = state.SelectedNodeId,
                ExpandedNodeIds = new CyVector<string>(state.ExpandedNodes),
                VisibleNodeIds  = new CyVector<string>(state.VisibleNodes)
            };
        }
        #endregion

        #region Public Interface

        internal static CyTreeViewState Save
		    (
		    CyTreeView tree
		    )
        {
            return new CyTreeViewState(tree);
        }

        /// <summary>
        /// Selection and expand/collapse are applied before EndUpdate, and SetViewport runs only
        /// after it, so the scroll target is found once the expansions are in place.
        /// </summary>
        internal void Restore
		    (
		    CyTreeView tree
		    )
        {
            SetSelectedNode(tree);
            SetExpandedNodes(tree);

            tree.EndUpdate();

            SetViewport(tree);
        }

        #endregion

        #region Save

        private string GetSelectedNodeId
            (
            CyTreeView tree
            )
        {
            // An empty string stands for "no selection" in the saved state and in the XML
            // attribute.
            if (tree.SelectedNode == null)
            {
                return String.Empty;
            }

            return tree.MakeId(tree.SelectedNode);
        }

        private CyVector<string> GetExpandedNodeIds
            (
            CyTreeView tree
            )
        {
            // Each node Find yields for the predicate is stored by its MakeId string. Restoring
            // therefore depends on MakeId giving the same id for the same node later.
            ICyEnumerable<CyTreeNode> expanded = tree.Find((node) => { return node.IsExpanded; });

            var expandedNodeIds = new CyVector<string>();

            foreach (var node in expanded)
            {
                expandedNodeIds.Add(tree.MakeId(node));
            }

            return expandedNodeIds;
        }

        private CyVector<string> GetVisibleNodeIds
            (
            CyTreeView tree
            )
        {
            // Same pattern as GetExpandedNodeIds, keyed on IsVisible. SetViewport does not rely on
            // this list's order because it walks the tree itself.
            ICyEnumerable<CyTreeNode> expanded = tree.Find((node) => { return node.IsVisible; });

            var visibleNodeIds = new CyVector<string>();

            foreach (var node in expanded)
            {
                visibleNodeIds.Add(tree.MakeId(node));
            }

            return visibleNodeIds;
        }
        #endregion

        #region Restore

        private void SetSelectedNode
            (
            CyTreeView tree
            )
        {
            // The predicate compares each node's current MakeId with the saved id.
            ICyEnumerable<CyTreeNode> found = tree.Find((node) => { return tree.MakeId(node) == SelectedNodeId; });

            // Clearing first means that if no node matches, the tree ends with no selection rather
            // than keeping the old one. If several nodes match, only the first one Find yields is
            // selected.
            tree.SelectedNode = null;

            foreach (var node in found)
            {
                tree.SelectedNode = node;
                break;
            }
        }

        private void SetExpandedNodes
            (
            CyTreeView tree
            )
        {
            string id;

            // Every node in the tree is set explicitly, so nodes that were expanded before Restore
            // but are absent from the saved list get collapsed.
            foreach (var node in tree.GetAllNodesInTree())
            {
                id = tree.MakeId(node);

                if (ExpandedNodeIds.Contains(id))
                {
                    node.Expand();
                }
                else
                {
                    // Nodes that are not ICyTreeNode always collapse. ICyTreeNode nodes collapse
                    // only when IsCollapsible is true, so a non-collapsible node keeps its current
                    // state.
                    if ((node as ICyTreeNode) == null || ((ICyTreeNode)node).IsCollapsible)
                    {
                        node.Collapse();
                    }
                }
            }
        }

        private void SetViewport
            (
            CyTreeView tree
            )
        {
            // Scrolls to the first node, in GetAllNodesInTree order, whose id was saved as
            // visible. If the saved visible ids are B and C and the walk meets B first, B goes to
            // the top-left. If no node matches, the viewport is left as is.
            foreach (var node in tree.GetAllNodesInTree())
            {
                if (VisibleNodeIds.Contains(tree.MakeId(node)))
                {
                    tree.ScrollToTopLeft(node);
                    break;
                }
            }
        }

        #endregion

        #region XML Serialization

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.WriteXml
		    (
		    XmlWriter writer
		    )
        {
		    // ReadTypeStartElement in ReadXml reads this element name and XmlVersion back.
		    CyXmlSerializableTools.WriteTypeStartElement(writer, typeof(CyTreeViewState), XmlVersion);

		    writer.WriteAttributeString(SelectedNodeIdXmlName,	SelectedNodeId);

		    // The expanded list must come before the visible list, because DeserializeVersion1
		    // reads them in that fixed order.
		    CyXmlSerializableTools.WriteStringListNoCount(writer, ExpandedNodeIdsXmlName,      ExpandedNodeIds);
		    CyXmlSerializableTools.WriteStringListNoCount(writer, VisibleNodeIdsXmlName,       VisibleNodeIds);
            
		    writer.WriteEndElement();
		}

        void IXmlSerializable.ReadXml
		    (
		    XmlReader reader
		    )
	    {
		    string elementName;
		    int version;
		    // advance to correct element
		    if (CyXmlSerializableTools.ReadTypeStartElement(reader, typeof(CyTreeViewState), out elementName, out version))
		    {
			    // Only version 1 is understood; any other number throws CyXmlUnknownVersion with
			    // the reader's depth. If ReadTypeStartElement returned false, no field is read,
			    // but the end checks below still run.
			    switch (version)
			    {
				    case XmlVersion:
					    DeserializeVersion1(reader);
					    break;
				    default:
					    throw new CyXmlUnknownVersion(typeof(CyTreeViewState).ToString(), version, reader.Depth);
			    }
		    }

		    // move past end element
		    if (reader.IsEmptyElement)
		    {
			    // A self-closing element leaves the reader on the element itself, so only its name
			    // is checked against the one ReadTypeStartElement returned.
			    if (reader.LocalName != elementName)
				    throw new CyXmlUnexpectedElement(reader.LocalName, elementName, reader.Depth);
		    }
		    else
		    {
			    // Otherwise deserialization must have left the reader on an EndElement with the
			    // same name; any other node type or name throws.
			    if (reader.NodeType != XmlNodeType.EndElement)
				    throw new CyXmlUnexpectedNodeType(reader.NodeType.ToString(), XmlNodeType.EndElement.ToString(), reader.Depth);
			    if (reader.LocalName != elementName)
				    throw new CyXmlUnexpectedElement(reader.LocalName, elementName, reader.Depth);
		    }
	    }

        private void DeserializeVersion1(XmlReader reader)
        {
		    // The attribute is read first, while the reader still sits on the start element,
		    // before ReadToContent moves it on. If the attribute is absent, the indexer yields
		    // null.
		    SelectedNodeId   = reader[SelectedNodeIdXmlName];
		
            // Both lists start empty so that they are non-null even if reading a list below
            // throws.
            ExpandedNodeIds = new CyVector<string>();
            VisibleNodeIds  = new CyVector<string>();

            // Each ReadToContent call positions the reader before the next list read. The reads
            // must keep the order WriteXml used.
            CyXmlSerializableTools.ReadToContent(reader);
            ExpandedNodeIds = new CyVector<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, ExpandedNodeIdsXmlName));

            CyXmlSerializableTools.ReadToContent(reader);
            VisibleNodeIds = new CyVector<string>(CyXmlSerializableTools.ReadStringListNoCount(reader, VisibleNodeIdsXmlName));

            CyXmlSerializableTools.ReadToContent(reader);
        }

        /// <summary>
        /// Compares the ids as sets regardless of order: the counts must match and every id in this
        /// state must appear in the other. Duplicates are not counted separately. For example,
        /// expanded ids [a, a] against [a, b] have equal counts of 2 and each a is found, so the
        /// check passes.
        /// </summary>
        public bool pvt_UnitTestEquivalencyCheck(CyTreeViewState state)
        {
            if (SelectedNodeId != state.SelectedNodeId)
            {
                return false;
            }

            if (ExpandedNodeIds.Count != state.ExpandedNodeIds.Count)
            {
                return false;
            }

            foreach (string stateId in ExpandedNodeIds)
            {
                if (!state.ExpandedNodeIds.Contains(stateId))
                {
                    return false;
                }
            }

            if (VisibleNodeIds.Count != state.VisibleNodeIds.Count)
            {
                return false;
            }

            foreach (string nodeId in VisibleNodeIds)
            {
                if (!state.VisibleNodeIds.Contains(nodeId))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
