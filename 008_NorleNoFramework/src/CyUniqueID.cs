using System;

namespace NorleNo.Framework
{
    /// <summary>
    /// A key that is unique across plug-ins: the owner's name and guid plus a description.
    /// </summary>
    public sealed class CyUniqueID : IEquatable<CyUniqueID>
    {
        public CyUniqueID(string name, Guid guid, string description)
        {
            Id = name + "." + guid.ToString("B") + "." + description;
        }

        public string Id { get; private set; }

        public bool Equals(CyUniqueID other)
        {
            return other != null && other.Id == Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as CyUniqueID);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override string ToString()
        {
            return Id;
        }
    }
}
