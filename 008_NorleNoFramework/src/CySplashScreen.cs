namespace NorleNo.Framework
{
	using System;
	using System.Threading;
	using System.Windows.Forms;
	using NorleNo.Common.Base;

	public static class CySplashScreen
	{
		private static Thread m_splashThread;
		private static CySplashScreenForm m_form;
		private static readonly ManualResetEvent m_shown = new ManualResetEvent(false);

		static CySplashScreen() { }

		/// <summary>
		/// The form runs modally on its own background STA thread; the startup thread waits only
		/// until it is shown, so SetMessage reaches it. Calls made while the thread field is set
		/// start nothing new.
		/// </summary>
		public static void ShowSplashScreen()
		{
			if (m_splashThread == null)
			{
				m_splashThread = CyBasic.CreateThreadWithInvariantCulture( new ThreadStart( _showSplashScreen ) );
				m_splashThread.IsBackground = true;
				m_splashThread.SetApartmentState(ApartmentState.STA);
				m_splashThread.Name = "Splash Screen";
				m_shown.Reset();
				m_splashThread.Start();
				m_shown.WaitOne();
			}
		}

		private static void _showSplashScreen()
		{
			m_form = new CySplashScreenForm();
			m_form.Shown += delegate { m_shown.Set(); };
			m_form.ShowDialog();
		}

		public static void SetMessage( string text )
		{
			CySplashScreenForm form = m_form;
			if (form != null)
			{
				form.SetText( text );
			}
		}

		/// <summary>
		/// From another thread the close is marshalled to the splash thread, and this call waits
		/// until it has run, so the form is gone when it returns.
		/// </summary>
		public static void CloseSplashScreen()
		{
			if (m_form != null)
			{
				if (m_form.InvokeRequired)
				{
					IAsyncResult asyncResult = m_form.BeginInvoke(new MethodInvoker(_closeSplashScreen));
					using (WaitHandle waitHandle = asyncResult.AsyncWaitHandle)
					{
						waitHandle.WaitOne();
					}
					return;
				}
				_closeSplashScreen();
			}
		}

		private static void _closeSplashScreen()
		{
			if (m_form != null)
			{
				m_form.Dispose();
				m_form = null;
				// Clearing the thread field lets ShowSplashScreen start a new splash later.
				m_splashThread = null;
			}
		}
	}
}
