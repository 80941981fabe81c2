namespace NorleNo.Common.Base
{
    /// <summary>
    /// One "#define Name Value" line of a generated header.
    /// </summary>
    public class CyHeaderDefine
    {
        public CyHeaderDefine(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
