using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// A component instance of the design: its definition, name, properties and ports.
    /// </summary>
    public abstract class CyComp : CyLogObject, IEnumerable<CyPort>
    {
        private readonly DralaLix m_design;
        private readonly CyCompDef m_compDef;
        private readonly CyName m_name;
        private readonly CyPropSet m_propSet = new CyPropSet();
        private readonly List<CyPort> m_ports = new List<CyPort>();

        protected CyComp(DralaLix design, CyCompDef compDef, CyName name)
        {
            m_design = design;
            m_compDef = compDef;
            m_name = name;
        }

        protected CyComp(CyArchiver ar)
            : base(ar)
        {
        }

        public DralaLix Design
        {
            get { return m_design; }
        }

        public CyCompDef CompDef
        {
            get { return m_compDef; }
        }

        public CyName Name
        {
            get { return m_name; }
        }

        public CyPropSet PropSet
        {
            get { return m_propSet; }
        }

        /// <summary>
        /// Moves the ports on signal from to signal to; with insOnly only the input ports.
        /// </summary>
        public void ReplaceSignal(CySignal from, CySignal to, bool insOnly)
        {
            foreach (CyPort p in m_ports)
            {
                if (p.Signal == from && (!insOnly || p.PortDef.Direction == CyDirection.IN))
                {
                    p.Signal = to;
                }
            }
        }

        /// <summary>
        /// Gives the output port def of an equation component its port when the equation is set.
        /// </summary>
        protected void SetEqn(CyEqn eqn, CyPortDef output)
        {
            if (!m_ports.Exists(p => p.PortDef == output))
            {
                m_ports.Add(new CyPort(output, 0));
            }
        }

        public virtual void CleanUpEqnsPorts()
        {
        }

        /// <summary>
        /// Cuts the component loose from its owner and carrier once it left the design.
        /// </summary>
        public void CleanUpAfterRemove()
        {
            Detach();
        }

        public IEnumerator<CyPort> GetEnumerator()
        {
            return m_ports.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
