/*
 * Holds the type, guid, version and display names of a plug-in, all set once by the constructor.
 * GetAssemblyVersion reads the version from an assembly's name so that it can be passed in.
 */
using System;
using System.Reflection;

namespace NorleNo.Framework
{
    /// <summary>
    /// Describes a plug-in: its type, guid, version and the names shown to the user.
    /// </summary>
    public class CyPluginInfo
    {
        public CyPluginInfo(Type type, Guid guid, Version version, string name, string company, string description)
        {
            Type = type;
            Guid = guid;
            Version = version;
            Name = name;
            Company = company;
            Description = description;
        }

        public Type Type { get; private set; }
        public Guid Guid { get; private set; }
        public Version Version { get; private set; }
        public string Name { get; private set; }
        public string Company { get; private set; }
        public string Description { get; private set; }

        /// <summary>
        /// Takes the version from the assembly's identity, not from a file or informational version
        /// attribute.
        /// </summary>
        public static Version GetAssemblyVersion(Assembly assembly)
        {
            return assembly.GetName().Version;
        }
    }
}
