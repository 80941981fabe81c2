/*
 * Marks a test method with a timeout, a CyTestType and optional dependency names. Every
 * constructor chains, directly or through another, to the three-argument one. An omitted timeout
 * becomes 600 and an omitted type becomes CyTestType.ShortTests.
 */
using System;

namespace NorleNo.Common.Base
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
    public class CyTestAttribute : Attribute
    {
        public CyTestAttribute(CyTestType type)
            : this(600, type, null)
        {
        }

        /// <summary>
        /// The bare null binds to the params string[] overload because null cannot convert to the
        /// enum, so Dependencies is null for this constructor and the timeout-only one.
        /// </summary>
        public CyTestAttribute()
            : this(600, null)
        {
        }

        public CyTestAttribute(int timeout)
            : this(timeout, null)
        {
        }

        public CyTestAttribute(int timeout, CyTestType type)
            : this(timeout, type, null)
        {
        }

        public CyTestAttribute(params string[] deps)
            : this(600, deps)
        {
        }

        public CyTestAttribute(CyTestType type, params string[] deps)
            : this(600, type, deps)
        {
        }

        public CyTestAttribute(int timeout, params string[] deps)
            : this(timeout, CyTestType.ShortTests, deps)
        {
        }

        public CyTestAttribute(int timeout, CyTestType type, params string[] deps)
        {
            TestType = type;
            m_timeout = timeout;
            // The array is stored as passed, not copied.
            m_deps = deps;
        }

        public int Timeout
        {
            get { return m_timeout; }
        }

        public string[] Dependencies
        {
            get { return m_deps; }
        }

        public CyTestType TestType { get; private set; }

        private int m_timeout;

        private string[] m_deps;
    }
}
