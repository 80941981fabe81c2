namespace NorleNo.Common.Transport
{
    /// <summary>
    /// A named group of property values.
    /// </summary>
    public abstract class CyPropertyGroup
    {
        public readonly string Name;

        public abstract string[] Values { get; }

        protected CyPropertyGroup(string name)
        {
            Name = name;
        }
    }
}
