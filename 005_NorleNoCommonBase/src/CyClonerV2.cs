using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Marks an instance method that clones its object fast: it takes an ICyCloneHelper and
    /// returns the clone. CallFixup tells whether the V2 fixups run on the clone afterwards.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CyClonerV2 : Attribute
    {
        private bool m_callFixup = true;

        public bool CallFixup
        {
            get { return m_callFixup; }
            set { m_callFixup = value; }
        }
    }
}
