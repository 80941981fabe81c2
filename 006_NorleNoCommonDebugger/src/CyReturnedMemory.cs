namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Memory read back from a target.
    /// </summary>
    public class CyReturnedMemory
    {
        public CyReturnedMemory(byte[] data)
        {
            Data = data;
        }

        public byte[] Data { get; private set; }
    }
}
