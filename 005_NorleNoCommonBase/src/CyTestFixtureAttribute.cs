using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks a class whose [CyTest] methods CyHarness runs; Dependencies name fixtures that must
    /// run first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class CyTestFixtureAttribute : Attribute
    {
        public CyTestFixtureAttribute()
            : this(CyTestType.ShortTests, null)
        {
        }

        public CyTestFixtureAttribute(params string[] deps)
            : this(CyTestType.ShortTests, deps)
        {
        }

        public CyTestFixtureAttribute(CyTestType type, params string[] deps)
        {
            TestType = type;
            Dependencies = deps;
        }

        public CyTestType TestType { get; private set; }

        public string[] Dependencies { get; private set; }
    }
}
