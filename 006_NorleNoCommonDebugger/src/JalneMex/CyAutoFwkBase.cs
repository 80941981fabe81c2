using System;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.JalneMex
{
    /// <summary>
    /// Base of the automation objects that scripts reach: it holds the framework and runs each
    /// call on the application's UI thread.
    /// </summary>
    public abstract class CyAutoFwkBase : MarshalByRefObject
    {
        protected CyAutoFwkBase(NorleNoFramework fwk)
        {
            Framework = fwk;
        }

        protected NorleNoFramework Framework { get; private set; }

        /// <summary>
        /// The object behind a weak reference; throws with the message once it is gone.
        /// </summary>
        protected static T Strong<T>(WeakReference reference, String message) where T : class
        {
            T target = reference == null ? null : reference.Target as T;
            if (target == null)
            {
                throw new InvalidOperationException(message);
            }
            return target;
        }

        /// <summary>
        /// Runs the call on the UI thread when the caller is on another thread, and returns its result.
        /// </summary>
        protected static T SafeCallCustom<T>(Func<T> call)
        {
            CyApp app = CyApp.GetCurrentApp();
            if (app != null && app.InvokeRequired)
            {
                return (T)app.Invoke(call);
            }
            return call();
        }
    }
}
