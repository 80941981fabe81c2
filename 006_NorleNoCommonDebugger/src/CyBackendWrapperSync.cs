using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The run and step commands of the backend wrapper, each returning once the target has
    /// halted again (or the session ended), for callers that go on with the halted target.
    /// </summary>
    public class CyBackendWrapperSync
    {
        private readonly CyBackendWrapper m_wrapper;

        internal CyBackendWrapperSync(CyBackendWrapper wrapper)
        {
            m_wrapper = wrapper;
        }

        public CyErr Continue()
        {
            return Wait(m_wrapper.Continue());
        }

        public CyErr StepInto()
        {
            return Wait(m_wrapper.StepInto());
        }

        public CyErr StepOver()
        {
            return Wait(m_wrapper.StepOver());
        }

        public CyErr StepOut()
        {
            return Wait(m_wrapper.StepOut());
        }

        public CyErr StepIntoInstr()
        {
            return Wait(m_wrapper.StepIntoInstr());
        }

        public CyErr StepOverInstr()
        {
            return Wait(m_wrapper.StepOverInstr());
        }

        public CyErr StepOutInstr()
        {
            return Wait(m_wrapper.StepOutInstr());
        }

        private CyErr Wait(CyErr err)
        {
            if (err.IsOk)
            {
                m_wrapper.WaitForHalt();
            }
            return err;
        }
    }
}
