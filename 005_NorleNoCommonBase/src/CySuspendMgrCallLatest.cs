/*
 * Runs an action at once when its key is not suspended, and otherwise stores it as that key's one
 * deferred action, replacing any earlier one. The end-of-suspend hooks take the stored action out
 * of the dictionary and run it if there is one. The begin-suspend hooks keep nothing.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    class CySuspendMgrCallLatest<Tkey> : CySuspendMgr<Tkey, Action>
    {
        private readonly Dictionary<Tkey, Action> m_deferredMethods;

        public CySuspendMgrCallLatest(params Tkey[] validKeys)
            : base(validKeys)
        {
            m_deferredMethods = new Dictionary<Tkey, Action>();
        }

        protected override Action PrepareToBeginSuspend(Tkey key)
        {
            return null;
        }

        protected override void BeginSuspend(Tkey key, Action method)
        {
        }

        protected override Action PrepareToEndSuspend(Tkey key)
        {
            Action deferredMethod;
            m_deferredMethods.TryGetValue(key, out deferredMethod);
            m_deferredMethods.Remove(key);
            return deferredMethod;
        }

        protected override void EndSuspend(Tkey key, Action method)
        {
            if(null != method)
            {
                method();
            }
        }

        public void CallOrDeferMethod<Targ>(Tkey key, Action<Targ> method, Targ arg)
        {
            // The lambda captures arg now, so a deferred call later runs with this value.
            CallOrDeferMethod(key, () => method(arg));
        }

        public void CallOrDeferMethod(Tkey key, Action method)
        {
            bool notSuspended = false;

            lock (m_lock)
            {
                if (IsNotSuspendedNonLocked(key))
                {
                    notSuspended = true;
                }
                else
                {
                    // Indexer assignment overwrites: deferring A and then B for one suspended key
                    // leaves only B to run.
                    m_deferredMethods[key] = method;
                }
            }

            // The action is called after the lock is released, not inside it.
            if (notSuspended)
            {
                method();
            }
        }

        public void ClearDeferredMethod(Tkey key)
        {
            lock (m_lock)
            {
                m_deferredMethods.Remove(key);
            }
        }
    }

}
