namespace NorleNo.JalneMex
{
    /// <summary>
    /// A debug target as seen by scripts.
    /// </summary>
    public interface ICyAutoDbgTarget
    {
        string PartName { get; }
        string Description { get; }
        string SerializeName { get; }
        uint SiliconID { get; }
        bool IsLittleEndian { get; }
    }
}
