using System.Windows.Forms;

namespace NorleNo.Framework
{
    /// <summary>
    /// A page of the Tools > Options dialog; a node without a control only groups its children.
    /// </summary>
    public class CyOptionsTreeNode : TreeNode
    {
        public CyOptionsTreeNode(string text, string helpTopic)
            : this(text, null, helpTopic)
        {
        }

        public CyOptionsTreeNode(string text, ICyOptionsControl optionsControl, string helpTopic)
            : base(text)
        {
            OptionsControl = optionsControl;
            HelpTopic = helpTopic;
        }

        public ICyOptionsControl OptionsControl { get; private set; }
        public string HelpTopic { get; private set; }
    }
}
