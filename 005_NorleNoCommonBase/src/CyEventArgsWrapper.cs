using System;

namespace NorleNo.Common.Base
{
	//
	// Wrapper for Events that are cancellable
	//
	// We need a way to pass "handled" info - some sender is using this
	// "custom event argument" wrapper. This allows them to do that.
	// Usage: first, create the event to be wrapped:
	//	public event EventHandler<CyEventArgsWrapper<TreeViewCancelEventArgs>> BeforeSelect;
	//
	// Next, write the OnXXXX (could be translation to WndProc or virtual SelectedNodeChanged where e represents the incoming event)
	//	{
	//		CyEventArgsWrapper<TreeViewCancelEventArgs> wrapper = new CyEventArgsWrapper<TreeViewCancelEventArgs>(e);
	//		if (BeforeSelect != null)
	//		{
	//			BeforeSelect(this, wrapper);
	//			if (wrapper.Handled)
	//				e.Cancel = true;
	//		}
	//	}
	// 
	// Usage notes:
	//	Existing code will continue to work merrily, since the underlying control will see e.Cancel set to true or false. A new method, WndProc sees wrapper.Handled.
	//	You must check Handled; your e.Cancel value will be IGNORED. 
	//	The event type is the ACTUAL type, never the wrapper. You can use EventHandler<yourwrapper> for all your wrapped events, however.
	//
	public class CyEventArgsWrapper<T> : EventArgs where T : EventArgs
	{
		/// <summary>
		/// The wrapper starts with Handled false. Handlers set Handled, and the raiser copies it
		/// into the wrapped args, for example into e.Cancel.
		/// </summary>
		T m_e;
		bool m_handled;
		/// <summary>
		/// Args is the live wrapped instance, so handlers can read it but should signal through
		/// Handled.
		/// </summary>
		public T Args { get { return m_e; } }
		public bool Handled { get { return m_handled; } set { m_handled = value; } }
		public CyEventArgsWrapper(T args) { m_e = args; m_handled = false; }
	}
}
