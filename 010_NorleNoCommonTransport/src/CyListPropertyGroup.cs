/*
 * A property group whose Values returns the same array given to the constructor, stored without
 * copying.
 */
namespace NorleNo.Common.Transport
{
    public class CyListPropertyGroup : CyPropertyGroup
    {
        string[] m_values;

        public override string[] Values { get { return m_values; } }

        public CyListPropertyGroup(string name, string[] values)
            : base(name)
        {
            m_values = values;
        }
    }
}
