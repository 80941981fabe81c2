/*
 * Wraps an operating-system handle in a WaitHandle so the usual wait calls work on it;
 * releaseHandle decides whether disposing closes it.
 */
using System;
using System.Threading;

namespace NorleNo.Common.Base
{
    public class CyProcessWaitHandle : WaitHandle
    {
        public CyProcessWaitHandle(IntPtr handle, bool releaseHandle)
        {
            SafeWaitHandle = new Microsoft.Win32.SafeHandles.SafeWaitHandle(handle, releaseHandle);
        }

        public CyProcessWaitHandle(Microsoft.Win32.SafeHandles.SafeWaitHandle handle)
        {
            SafeWaitHandle = handle;
        }
    }
}
