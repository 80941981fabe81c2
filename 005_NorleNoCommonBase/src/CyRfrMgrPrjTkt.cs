/*
 * Carries a project, a refresh action and a reason through the ICyRfrTkt interface, all fixed at
 * construction.
 */
namespace NorleNo.Common.Base
{
    /// <summary>
    /// Represents a project-only refresh action.
    /// </summary>
    public class CyRfrMgrPrjTkt : ICyRfrTkt
    {
        private readonly ICyProjectMarker m_project;
        private readonly CyRfrMgrAction m_action;

        public readonly CySsModelRefreshReason Reason;

        public ICyProjectMarker Project { get { return m_project; } }
        public CyRfrMgrAction RfrAction { get { return m_action; } }
        /// <summary>
        /// Always empty, since this ticket names no component.
        /// </summary>
        public string ComponentName { get { return string.Empty; } }

        public CyRfrMgrPrjTkt(ICyProjectMarker project, CyRfrMgrAction action, CySsModelRefreshReason reason)
        {
            m_project = project;
            m_action = action;
            Reason = reason;
        }

        /// <summary>
        /// Returns null when the ticket is null or is another ICyRfrTkt type.
        /// </summary>
        public static CyRfrMgrPrjTkt GetAsPrjTkt(ICyRfrTkt itkt)
        {
            return itkt as CyRfrMgrPrjTkt;
        }
    }
}
