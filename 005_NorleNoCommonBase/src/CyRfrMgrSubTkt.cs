namespace NorleNo.Common.Base
{
	/// <summary>
	/// Immutable ticket describing one refresh request: every field is set once in the constructor
	/// and never changed.
	/// </summary>
	public class CyRfrMgrSubTkt : ICyRfrTkt
	{
		readonly CyRfrMgrAction m_action;
		readonly string m_blkName;
		readonly ICyProjectMarker m_project;
		public readonly string CanonicalFileName;
		public readonly bool IsActive;

		// ICyRfrTkt
		/// <summary>
		/// Gets the action that triggered this ticket.
		/// </summary>
		public CyRfrMgrAction RfrAction { get { return m_action; } }

		/// <summary>
		/// Gets the project this ticket is associated with.
		/// </summary>
		/// <value>The project.</value>
		public ICyProjectMarker Project { get { return m_project; } }

		/// <summary>
		/// Gets the component name.
		/// </summary>
		/// <value>The component name.</value>
		public string ComponentName { get { return m_blkName; } }

		public CyRfrMgrSubTkt(CyRfrMgrAction action, ICyProjectMarker project, string blkName, string canonicalName, bool active)
		{
			m_action = action;
			m_project = project;
			m_blkName = blkName;
			this.CanonicalFileName = canonicalName;
			this.IsActive = active;
		}

		/// <summary>
		/// Returns null when the ticket is some other ICyRfrTkt implementation, so callers must
		/// check the result before use.
		/// </summary>
		public static CyRfrMgrSubTkt GetAsSubPrjTkt(ICyRfrTkt itkt)
		{
			return itkt as CyRfrMgrSubTkt;
		}
	}
}
