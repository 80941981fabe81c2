namespace NorleNo.Common.Base.Dialogs
{
    /// <summary>
    /// A clock that can drive another: its id, its display name and its frequency (null when not
    /// known).
    /// </summary>
    public class CyInputClock
    {
        public CyInputClock(string id, string name, CyFrequency frequency)
        {
            Id = id;
            Name = name;
            Frequency = frequency;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }

        public CyFrequency Frequency { get; private set; }

        public override string ToString()
        {
            return Frequency != null ? string.Format("{0} ({1})", Name, Frequency) : Name;
        }
    }
}
