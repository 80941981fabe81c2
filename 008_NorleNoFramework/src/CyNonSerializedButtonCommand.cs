namespace NorleNo.Framework
{
    /// <summary>
    /// A button command that is left out of saved toolbar layouts.
    /// </summary>
    public class CyNonSerializedButtonCommand : CyButtonCommand
    {
        protected CyNonSerializedButtonCommand(NorleNoFramework framework, CyCommandID id, string text, int imageIndex, CyUniqueID imageID)
            : base(framework, id, text, imageIndex, imageID)
        {
        }
    }
}
