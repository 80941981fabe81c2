/*
 * A menu bar whose Reset is bracketed by a Reseting event before the base reset and a Reseted
 * event after it. Its docked row and column start at zero and reset to zero. Subscriptions to both
 * events are guarded by one lock object.
 */
namespace NorleNo.Framework
{
	using System;
	using System.Diagnostics;
	using ActiproSoftware.UIStudio.Bar;

	[DebuggerDisplay("Key={Key}")]
	public class CyMenuBar : MenuBar
	{
		private readonly object m_lock = new object();

		public CyMenuBar(string key)
			: base(key)
		{
            this.DockedRow = 0;
            this.DockedColumn = 0;
		}

		/// <summary>
		/// The order matters: Reseting handlers run while the old layout is still in place, and
		/// Reseted handlers see the result of base.Reset.
		/// </summary>
		public override void Reset()
		{
			this.OnReseting(EventArgs.Empty);
			base.Reset();
			this.OnReseted(EventArgs.Empty);
		}

		private event EventHandler m_reseting;
		public event EventHandler Reseting
		{
			add
			{
				lock (m_lock)
				{
					m_reseting += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_reseting -= value;
				}
			}
		}

		private event EventHandler m_reseted;
		public event EventHandler Reseted
		{
			add
			{
				lock (m_lock)
				{
					m_reseted += value;
				}
			}
			remove
			{
				lock (m_lock)
				{
					m_reseted -= value;
				}
			}
		}

		protected virtual void OnReseting(EventArgs e)
		{
			NorleNo.Common.Base.CyBasic.RaiseEvent(this.m_reseting, this, e);
		}

		protected virtual void OnReseted(EventArgs e)
		{
			NorleNo.Common.Base.CyBasic.RaiseEvent(this.m_reseted, this, e);
		}

		public override void ResetDockedColumn()
		{
			this.DockedColumn = 0;
		}

		public override void ResetDockedRow()
		{
			this.DockedRow = 0;
		}

		/// <summary>
		/// Resets the layout of the menu bar.
		/// </summary>
		public void ResetLayout()
		{
			// An active bar is docked to the top at row 0, column 0, while an inactive one only
			// has its stored row and column set back to 0.
			if (this.Active)
				this.DockTo(DockableToolBarPosition.Top, 0, 0, true);
			else
			{
				this.ResetDockedColumn();
				this.ResetDockedRow();
			}
		}
	}

}
