using System;

namespace NorleNo.Common.Base
{

#pragma warning disable 1591
    /// <summary>
    /// Convenient class to suspend and resume a delegate method. 
    /// Example of a regular Property Setter that blocks against any re-entrent calls:
    /// <code>
    ///     public string ParseFile
    ///     {
    ///         get { return LocalData != null ? LocalData.ParseFile : "No Local Data"; }
    ///         set { LocalData.ParseFile = value; SetParseFileToEp(); }
    ///     }
    /// </code>
    /// With CySuspendResumeMethod Property Setter that does not allow re-entrent calls:
    /// <code>
    ///     public string ParseFile
    ///     {
    ///         get { return LocalData != null ? LocalData.ParseFile : "No Local Data"; }
    ///         set
    ///         {
    ///             LocalData.ParseFile = value;
    ///             m_suspend.CallOrDeferMethod(delegate() { SetParseFileToEp(); });
    ///         }
    ///     }
    /// </code>
    /// </summary>
    public class CySuspendResumeMethod
    {
        /// <summary>
        /// The single fixed key means every call on this instance shares one suspend state and one
        /// deferred slot.
        /// </summary>
        private const string KEY = "key";

        /// <summary>
        /// The manager keeps only the latest deferred call, so earlier deferred calls are dropped
        /// when a new one arrives while suspended.
        /// </summary>
        private readonly CySuspendMgrCallLatest<string> m_mgr = new CySuspendMgrCallLatest<string>(KEY);

        /// <summary>
        /// Determines whether this resumable method is suspended or not.
        /// </summary>
        public bool IsSuspended
        {
            get { return m_mgr.IsSuspended(KEY); }
        }

        /// <summary>
        /// Suspends the execution of the resumable method with traceable info on why it is sllugish.
        /// </summary>
        /// <param name="source">Source info on why this method is highly asynchronous.</param>
        /// <returns>Holder object that unsuspend the execution once it is destroyed.</returns>
        public IDisposable Suspend(string source)
        {
            // The suspension lasts until the returned object is disposed; a using block keeps
            // suspend and resume paired.
            return new CySuspendObj<string, Action>(m_mgr, KEY, source);
        }

        /// <summary>
        /// Calls a resumable method of one argument type, when it is ready.
        /// </summary>
        /// <typeparam name="TArg">Generic argument type of a resumbale method.</typeparam>
        /// <param name="action">A resumable method to call.</param>
        /// <param name="arg">Argument to pass to the resumable method.</param>
        public void CallOrDeferMethod<TArg>(Action<TArg> action, TArg arg)
        {
            m_mgr.CallOrDeferMethod<TArg>(KEY, action, arg);
        }

        /// <summary>
        /// Calls a resumable method, when it is ready.
        /// </summary>
        /// <param name="action">A resumable method to call.</param>
        public void CallOrDeferMethod(Action action)
        {
            m_mgr.CallOrDeferMethod(KEY, action);
        }

        /// <summary>
        /// Clears any deferred method call, if any.
        /// </summary>
        public void ClearDeferredMethod()
        {
            // Drops a pending call so resuming does not run it.
            m_mgr.ClearDeferredMethod(KEY);
        }
    }
#pragma warning restore 1591
}
