namespace NorleNo.Framework
{
    /// <summary>
    /// The Save and Save As commands; the document manager creates them before the menus are built.
    /// </summary>
    public class CySaveButtonCmd : CyButtonCommand
    {
        protected CySaveButtonCmd(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base(framework, id, text, imageIndex, imageID)
        {
        }

        public static new CySaveButtonCmd Obtain(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
        {
            return (CySaveButtonCmd)(framework.GetCommand(id) ?? new CySaveButtonCmd(framework, id, text, imageIndex, imageID));
        }
    }
}
