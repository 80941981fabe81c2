/*
 * Event argument types for margin indicators and margin clicks. The moving args derive from the
 * moved args and add a Cancel flag that starts false and that a handler can set. The moved args
 * hold the previous and current line passed to them. The click args extend the standard mouse
 * event data with the clicked line and the indicator document.
 */
namespace NorleNo.Framework
{
	using System.Windows.Forms;
	using ActiproSoftware.UIStudio.Bar;

	public class CyMarginIndicatorMovingEventArgs : CyMarginIndicatorMovedEventArgs
	{
		public CyMarginIndicatorMovingEventArgs (ICyMarginIndicator indicator, int prevLine, int currentLine)
			: base (indicator, prevLine, currentLine)
		{
			this.m_cancel = false;
		}

		bool m_cancel;
		public bool Cancel
		{
			get { return m_cancel; }
			set { m_cancel = value; }
		}
	}

	public class CyMarginIndicatorMovedEventArgs : CyMarginIndicatorEventArgs
	{
		int m_prevLine;
		public int PreviousLine { get { return m_prevLine; } }
		int m_currentLine;
		public int CurrentLine { get { return m_currentLine; } }

		public CyMarginIndicatorMovedEventArgs(ICyMarginIndicator indicator, int prevLine, int currentLine)
			:base(indicator)
		{
			this.m_prevLine = prevLine;
			this.m_currentLine = currentLine;
		}
	}

	public class CyMarginClickedEventArgs :  MouseEventArgs
	{
		int m_line;
		public int LineClicked { get { return m_line; } }

		ICyMarginIndicatorDocument m_doc;
		public ICyMarginIndicatorDocument Document { get { return m_doc; } }

		public CyMarginClickedEventArgs(ICyMarginIndicatorDocument doc, int line, MouseButtons button,
										 int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta)
		{
			m_doc = doc;
			m_line = line;
		}
	}
}
