using System;
namespace NorleNo.Framework {
    public class NorleNoTitleBarText : IDisposable
    {
		#region private member variables
		private NorleNoFramework m_framework;
		private string m_text;
		private CyTextPriority m_type;
		private bool m_isDisposed;
		#endregion
		public enum CyTextPriority
		{
			Primary,
			Secondary,
			HIGH = Primary
		}

		#region public properties
		public string Text
		{
			get
			{
				return m_text;
			}
		}
		public bool IsDisposed
		{
			get
			{
				return m_isDisposed;
			}
		}
		public CyTextPriority TextPriority
		{
			get
			{
				return m_type;
			}
		}
		#endregion
		#region constructors
		public NorleNoTitleBarText(NorleNoFramework framework, string text, CyTextPriority type)
		{
			m_framework = framework;
			m_text = text;
			m_type = type;
            m_isDisposed = false;
			// framework must not be null. Registration happens before the constructor returns, so
			// the framework sees the entry as soon as it exists.
			m_framework.pvt_RegisterTitlebarText(this);
        }
		#endregion
		#region IDisposable Members
		/// <summary>
		/// Dispose this titlebar text instance. 
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose this titlebar text instance. wasUser is true only when called by the user, 
		/// meaning this was not invoked by the finalizer (~NorleNoTitleBarText)
		/// </summary>
		/// <param name="wasUser"></param>
		protected virtual void Dispose(bool wasUser)
		{
			// The finalizer passes false, so only an explicit Dispose unregisters. A repeat
			// Dispose is skipped, which also keeps the nulled m_framework from being used.
			if (wasUser && true == !m_isDisposed)
			{
				m_framework.pvt_UnregisterTitlebarText(this);
				m_framework = null;
                m_isDisposed = true;
			}
		}
		/// <summary>
		/// Dispose this instance of NorleNoTitleBarText
		/// </summary>
		~NorleNoTitleBarText()
		{
			Dispose(false);
		}
		#endregion
    }
}
