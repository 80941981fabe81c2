namespace NorleNo.Common.Base
{
    /// <summary>
    /// A place in a text file: file, line and offset in the line.
    /// </summary>
    public class CyFileLocation1
    {
        public CyFileLocation1(string file, uint line, uint offset)
        {
            File = file;
            Line = line;
            Offset = offset;
        }

        public string File { get; private set; }

        public uint Line { get; private set; }

        public uint Offset { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}({1},{2})", File, Line, Offset);
        }
    }
}
