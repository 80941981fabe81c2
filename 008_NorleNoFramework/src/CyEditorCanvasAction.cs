/*
 * Base class for canvas editing actions, with virtual hooks that do nothing or return false, so a
 * subclass overrides only the events it handles. RequestStart and RequestEnd pass the action
 * itself to OwningCanvas, which must be set before either is called.
 */
using System;
using NorleNo.Common.GdeGfxlib;
using System.Windows.Forms;

namespace NorleNo.Framework
{
	public abstract class CyEditorCanvasAction : IDisposable
	{
		internal ICyEditorCanvas OwningCanvas { get; set; }

		public void Dispose()
		{
			this.Dispose(true);
			// Skipping finalization after an explicit Dispose keeps Dispose(bool) from running
			// again with false.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// wasUser is true from Dispose() and false from the finalizer, so overrides should release
		/// managed objects only when it is true.
		/// </summary>
		protected virtual void Dispose (bool wasUser)
		{
		}

		~CyEditorCanvasAction()
		{
			this.Dispose(false);
		}


		protected void RequestStart()
		{
			this.OwningCanvas.RequestStart(this);
		}

		protected void RequestEnd()
		{
			this.OwningCanvas.RequestEnd(this);
		}


		public virtual void Start(NorleNoFramework fmk, CyCanvas canvas)
		{
		}

		public virtual void End(NorleNoFramework fmk, CyCanvas canvas)
		{
		}

		/// <summary>
		/// A false result declines to start the action; each base overload always declines.
		/// </summary>
		public virtual bool StartFromTrigger(NorleNoFramework fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo, 
											 CyEditorCanvasTriggers trigger, KeyEventArgs e)
		{
			return false;
		}

		public virtual bool StartFromTrigger(NorleNoFramework fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo, 
											 CyEditorCanvasTriggers trigger, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool StartFromTrigger(NorleNoFramework fmk, ICyCanvasQuery canvas, CyMouseDragInfo dragInfo)
		{
			return false;
		}


		/// <summary>
		/// Returning false here reports the trigger as not handled.
		/// </summary>
		public virtual bool OnTrigger(NorleNoFramework fmk, CyCanvas canvas, CyMouseDragInfo info)
		{
			return false;
		}

		public virtual bool OnTrigger(NorleNoFramework fmk, CyCanvas canvas, CyMouseDragInfo dragInfo, 
									  CyEditorCanvasTriggers trigger, MouseEventArgs e)
		{
			return false;
		}

		public virtual bool OnTrigger(NorleNoFramework fmk, CyCanvas canvas, CyMouseDragInfo dragInfo, 
									  CyEditorCanvasTriggers trigger, KeyEventArgs e)
		{
			return false;
		}

		/// <summary>
		/// False by default, meaning the action claims no key as input.
		/// </summary>
		public virtual bool MakeInputKey(Keys keyData)
		{
			return false;
		}
	}
}
