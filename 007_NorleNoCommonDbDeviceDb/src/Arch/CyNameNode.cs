namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A name as a node of a parsed netlist; one per CyName.
    /// </summary>
    public class CyNameNode
    {
        public CyNameNode(CyName name)
        {
            Name = name;
        }

        public CyName Name { get; private set; }
    }
}
