/*
 * Event data carrying a CyDebugState value that is read-only after construction.
 */
using System;

namespace NorleNo.Framework
{
	public class CyDebugStateEventArgs : EventArgs
	{
		public readonly CyDebugState State;

		public CyDebugStateEventArgs(CyDebugState s)
		{
			State = s;
		}
	}
}
