using ActiproSoftware.UIStudio.Bar;

namespace NorleNo.Framework
{
    /// <summary>
    /// A button command of the framework. Obtain creates the command once per id and registers it with the framework; an
    /// image index counts from the start of the given image strip.
    /// </summary>
    public class CyButtonCommand : BarButtonCommand
    {
        protected CyButtonCommand(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base(id.Category, id.Name, text, imageIndex == -1 ? -1 : imageIndex + framework.pvt_GetOffset(imageID))
        {
            CommandID = id;
            framework.Commands.Add(this);
        }

        public CyCommandID CommandID { get; private set; }

        public static CyButtonCommand Obtain(NorleNoFramework framework, CyCommandID id, string text)
        {
            return Obtain(framework, id, text, -1, null);
        }

        public static CyButtonCommand Obtain(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            BarCommand command = framework.GetCommand(id);
            if (command == null)
            {
                return new CyButtonCommand(framework, id, text, imageIndex, imageID);
            }
            if (command.ImageIndex == -1 && imageIndex != -1)
            {
                command.ImageIndex = framework.pvt_GetOffset(imageID) + imageIndex;
            }
            return (CyButtonCommand)command;
        }

        /// <summary>
        /// The index in the framework's images of the image at index in the strip imageID.
        /// </summary>
        public int ConvertToGlobalImageIndex(NorleNoFramework framework, int index, CyUniqueID imageID)
        {
            return index == -1 ? -1 : framework.pvt_GetOffset(imageID) + index;
        }

        public BarCommandLink CreateCommandLink(bool beginGroup)
        {
            BarCommandLink link = CreateCommandLink();
            link.BeginAGroup = beginGroup;
            return link;
        }

        public BarCommandLink CreateCommandLink(string text)
        {
            BarCommandLink link = CreateCommandLink();
            link.Text = text;
            return link;
        }
    }
}
