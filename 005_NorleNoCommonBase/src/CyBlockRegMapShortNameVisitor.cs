namespace NorleNo.Common.Base
{
    /// <summary>
    /// Gives registers and memories their short names: inside a block whose name space is unique
    /// the name starts at that block (e.g. PRT0_DR for IO_PRT_PRT0_DR); elsewhere the short name
    /// stays the full name.
    /// </summary>
    internal class CyBlockRegMapShortNameVisitor : ICyBlockRegMapVisitor
    {
        private readonly CyBlockRegMap m_map;
        private string m_prefix;

        public CyBlockRegMapShortNameVisitor(CyBlockRegMap map)
        {
            m_map = map;
        }

        public void Run()
        {
            m_map.Visit(this);
        }

        public void Visit(CyBlockRegMap blockRegMap)
        {
            foreach (CyBlockInst b in blockRegMap.Blocks)
            {
                m_prefix = null;
                b.Visit(this);
            }
        }

        public void Visit(CyBlockInst blockInst)
        {
            string outer = m_prefix;
            if (blockInst.UniqueNameSpace && blockInst.GenerateName)
            {
                m_prefix = blockInst.Name;
            }
            else if (m_prefix != null && blockInst.GenerateName)
            {
                m_prefix = m_prefix + "_" + blockInst.Name;
            }
            foreach (CyBlockElement e in blockInst.Elements)
            {
                e.Visit(this);
            }
            m_prefix = outer;
        }

        public void Visit(CyRegister register)
        {
            SetShortName(register);
        }

        public void Visit(CyMemory memory)
        {
            SetShortName(memory);
        }

        private void SetShortName(CyBlockElement e)
        {
            e.ShortName = m_prefix != null ? m_prefix + "_" + e.Name : null;
        }

        public void Visit(CyRegField regField)
        {
        }

        public void Visit(CyRegFieldValue regFieldValue)
        {
        }
    }
}
