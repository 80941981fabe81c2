using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    public class CyRfrMgr
    {
        private Dictionary<CyRfrMgrAction, List<ICyRfrReceivingClient>> m_clients
            = new Dictionary<CyRfrMgrAction, List<ICyRfrReceivingClient>>();

        /// <summary>
        /// Key = action. If there is a ticket waiting for the action, then there
        /// is an entry in this directory.
        /// </summary>
        private Dictionary<CyRfrMgrAction, List<ICyRfrTkt>> m_pendingTickets
            = new Dictionary<CyRfrMgrAction, List<ICyRfrTkt>>();

        private ISet<CyRfrMgrAction> m_supressedActions
            = new HashSet<CyRfrMgrAction>();

        public bool IsSuspended
        {
            get { return m_suspend.IsSuspended; }
        }

        #region instance fields

        private readonly object m_lock = new object();

        private readonly CySuspendResumeMethod m_suspend = new CySuspendResumeMethod();

        #endregion

        public CyRfrMgr()
        {
            // Every enum value gets a list up front, so the register and unregister methods can
            // index m_clients without a missing-key check.
            foreach (CyRfrMgrAction action in Enum.GetValues(typeof(CyRfrMgrAction)))
            {
                m_clients[action] = new List<ICyRfrReceivingClient>();
            }
        }

        private void QueueTicket(CyRfrMgrAction action, ICyRfrTkt ticket)
        {
            // The suppression check and the enqueue take the lock separately, so an action
            // suppressed between the two steps can still have this ticket queued.
            bool supressed;
            lock (m_lock)
            {
                supressed = m_supressedActions.Contains(action);
            }
            if (!supressed)
            {
                // queue the pending ticket
                lock (m_lock)
                {
                    List<ICyRfrTkt> entry;
                    if (!m_pendingTickets.TryGetValue(action, out entry))
                    {
                        entry = m_pendingTickets[action] = new List<ICyRfrTkt>();
                    }
                    entry.Add(ticket);
                }
                // call-delay distribute
               m_suspend.CallOrDeferMethod(DeliverTickets);
            }
        }

        private void DeliverTickets()
        {
            CyApp app = CyApp.GetCurrentApp();
            // Clients are always called on the UI thread; a call from any other thread reposts
            // itself through BeginInvoke and returns at once.
            if (app.InvokeRequired)
            {
                app.BeginInvoke(
                    (System.Action)DeliverTickets,
                    new object[] { });
            }
            else
            {
                // The suspend scope wraps delivery so that tickets queued by clients while
                // handling this batch are deferred instead of re-entering DeliverTickets; they go
                // out once this scope ends, provided the suspend helper flushes deferred calls on
                // resume.
                using (m_suspend.Suspend("RfrMgr.DeliverTickets"))
                {
                    Dictionary<CyRfrMgrAction, List<ICyRfrTkt>> pendingTickets;
                    lock (m_lock)
                    {
                        // we'll deliver the pending tickets and then
                        // clean out the holding place
                        pendingTickets = m_pendingTickets;
                        // Swapping in a fresh dictionary lets other threads keep queueing while
                        // this batch is delivered outside the lock; anything queued from here on
                        // belongs to the next delivery.
                        m_pendingTickets = new Dictionary<CyRfrMgrAction, List<ICyRfrTkt>>();
                    }
                    // get the clients for each action
                    foreach (var kv in pendingTickets)
                    {
                        CyRfrMgrAction action = kv.Key;
                        // A copy of the ticket list, so every client of this action sees the same
                        // tickets even if one of them changes the list it was given.
                        List<ICyRfrTkt> tkts = new List<ICyRfrTkt>(kv.Value);
                        List<ICyRfrReceivingClient> clients;
                        lock (m_lock)
                        {
                            m_clients.TryGetValue(action, out clients);
                            // Everything is deterministic if we create a new list buffer
                            // so that clients may add or remove their selves within their
                            // client.ProcessTkt() methods.
                            clients = new List<ICyRfrReceivingClient>(clients);
                        }
                        foreach (ICyRfrReceivingClient client in clients)
                        {
                            client.ProcessTkt(tkts);
                        }
                    }

                    // Suppression lasts only until the next delivery finishes, so an
                    // IgnoreIncomingTickets call covers the tickets raised before then and no
                    // later ones.
                    lock (m_lock)
                    {
                        // reset the supressed actions
                        m_supressedActions.Clear();
                    }
                }
            }
        }

        public void RaiseEvent(CyRfrMgrAction action, ICyProjectMarker project)
        {
            ICyRfrTkt tkt = new CyRfrMgrPrjTkt(project, action, CySsModelRefreshReason.NO_ACTION_REQUIRED);
            QueueTicket(action, tkt);
        }

        public void RaiseEvent(CyRfrMgrAction action, ICyProjectMarker project, CySsModelRefreshReason reason)
        {
            CyRfrMgrPrjTkt tkt = new CyRfrMgrPrjTkt(project, action, reason);
            QueueTicket(action, tkt);
        }

        /// <summary>
        /// this notify should only be call by a CyRfrMgrClient
        /// </summary>
        /// <param name="action"></param>
        /// <param name="project"></param>
        /// <param name="blockName"></param>
        /// <param name="blkFileName"></param>
        /// <param name="isActive"></param>
        public void RaiseEvent(CyRfrMgrAction action,
            ICyProjectMarker project, string blockName, string blkFileName, bool isActive)
        {
            CyRfrMgrSubTkt tkt = new CyRfrMgrSubTkt(action, project, blockName, blkFileName, isActive);
            QueueTicket(action, tkt);
        }

        public void RegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            RegisterAsReceivingClient(action, client, false);
        }

        /// <summary>
        /// Generally you "IsHighPriority" by passing false. However if you are the
        /// topdesign itself... you should pass in true as this will allow the topdesign
        /// to recieve messages before anyone else.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="client"></param>
        /// <param name="isHighPriority"></param>
        public void RegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client, bool isHighPriority)
        {
            lock (m_lock)
            {
                if (isHighPriority)
                {
                    // High-priority clients go to the front, so the last one registered as high
                    // priority is served first.
                    m_clients[action].Insert(0, client);
                }
                else
                {
                    // Registering the same client twice adds it twice, and it then receives each
                    // batch twice; Remove takes out only one entry per call.
                    m_clients[action].Add(client);
                }
            }
        }

        public void UnRegisterAsReceivingClient(CyRfrMgrAction action, ICyRfrReceivingClient client)
        {
            lock (m_lock)
            {
                m_clients[action].Remove(client);
            }
        }

        public void UnRegisterAllActions(ICyRfrReceivingClient client)
        {
            lock (m_lock)
            {
                foreach (List<ICyRfrReceivingClient> value in m_clients.Values)
                {
                    value.Remove(client);
                }
            }
        }

        public void UnRegisterAllClients()
        {
            lock (m_lock)
            {
                foreach (List<ICyRfrReceivingClient> value in m_clients.Values)
                {
                    value.Clear();
                }
            }
        }

        /// <summary>
        /// This method is used to prevent iterative updates while the caller
        /// is the activly erasing certain information. In such a case the
        /// call-delay may delive a ticket after the infoprmation has already
        /// been erased. When that happens the client is never informed of the changes.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="ignore"></param>
        public void IgnoreIncomingTickets(CyRfrMgrAction action, bool ignore)
        {
            // Passing true adds the action to the suppressed set, and the end of a delivery
            // clears it; passing false removes it at once.
            lock (m_lock)
            {
                if (ignore)
                {
                    m_supressedActions.Add(action);
                }
                else
                {
                    m_supressedActions.Remove(action);
                }
            }
        }

        /// <summary>
        /// This is used to halt the compiling and other downstream affects of a model update until
        /// a group of model updates are done.
        /// </summary>
        /// <param name="src"></param>
        /// <returns></returns>
        public IDisposable SuspendDistributeTkts(string src)
        {
            // Dispose the returned object to end the suspension; deliveries queued meanwhile are
            // run through the same helper that DeliverTickets uses.
            return m_suspend.Suspend("RfrMgr: " + src);
        }

        public bool RefreshRequired(List<ICyRfrTkt> tkts, ICyProjectMarker project, string componentName)
        {
            foreach (ICyRfrTkt tkt in tkts)
            {
                // A ticket with no project always requires a refresh, whatever project or
                // component is asked about.
                if (tkt.Project == null)
                {
                    // this is a the current project, so a refresh is required
                    return true;
                }

                // If either side has no component name, only the project is compared; for example,
                // a ticket for component "A" matches a query for the same project with an empty
                // componentName.
                if (string.IsNullOrEmpty(componentName) || string.IsNullOrEmpty(tkt.ComponentName))
                {
                    // if either tkt or componential does not name a specific component,
                    // then do the refresh on project validity alown
                    if (tkt.Project == project)
                    {
                        return true;
                    }
                }
                else
                {
                    // if both tkt and componential name a specific component,
                    // then do the refresh on project and component name validity
                    if (tkt.Project == project && tkt.ComponentName == componentName)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool RefreshRequired(List<ICyRfrTkt> tkts, List<ICyProjectMarker> projects)
        {
            foreach (ICyRfrTkt tkt in tkts)
            {
                // A null ticket project matches only if the list itself holds null.
                if (projects.Contains(tkt.Project))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool ContainsReason(IEnumerable<ICyRfrTkt> prjTickets,
            CySsModelRefreshReason reason)
        {
            foreach (ICyRfrTkt tkt in prjTickets)
            {
                // Tickets that are not project tickets are skipped and never match.
                CyRfrMgrPrjTkt prjTkt = CyRfrMgrPrjTkt.GetAsPrjTkt(tkt);
                if (prjTkt != null)
                {
                    // Reason is tested as a set of flags: the ticket matches only when it carries
                    // every bit in reason. A reason of zero matches any project ticket.
                    if ((prjTkt.Reason & reason) == reason)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Lazy sequence: the filter runs while the caller enumerates, so changes to prjTickets
        /// before that point show up in the result.
        /// </summary>
        public static IEnumerable<ICyRfrTkt> GetAllThatContainsReason(IEnumerable<ICyRfrTkt> prjTickets,
            CySsModelRefreshReason reason)
        {
            foreach (ICyRfrTkt tkt in prjTickets)
            {
                CyRfrMgrPrjTkt prjTkt = CyRfrMgrPrjTkt.GetAsPrjTkt(tkt);
                if (prjTkt != null)
                {
                    if ((prjTkt.Reason & reason) == reason)
                    {
                        yield return prjTkt;
                    }
                }

            }
        }

        #region HandShake methods

        public readonly CyHandShake HandShake = new CyHandShake();

        public enum CyServerState
        {
            ACTIVE,
            QUIET,
            WAITING
        }

        public class CyHandShake
        {
            private enum RequestAction
            {
                SUSPEND,
                RESUME
            }

            private class RequestTable
            {
                private CyDictionary<object, int> m_suspendCounts;
                private int m_totalSuspendCount;

                public int TotalSuspendCount
                {
                    get { return m_totalSuspendCount; }
                }

                public RequestTable()
                {
                    m_suspendCounts = new CyDictionary<object, int>();
                    m_totalSuspendCount = 0;
                }

                internal void AddSuspendRequest(object agent)
                {
                    if (m_suspendCounts.ContainsKey(agent))
                    {
                        m_suspendCounts[agent] += 1;
                    }
                    else
                    {
                        m_suspendCounts.Add(agent, 1);
                    }
                    // The total counts every outstanding suspend across all agents; for example,
                    // two suspends from one agent and one from another give 3, and
                    // IsSuspendRequired stays true until all three are resumed.
                    Interlocked.Increment(ref m_totalSuspendCount);
                }

                internal void AddResumeRequest(object agent)
                {
                    // Resuming an agent with no outstanding suspend fails on the dictionary
                    // lookup, so each resume must pair with an earlier suspend by the same agent.
                    if (m_suspendCounts[agent] == 1)
                    {
                        m_suspendCounts.Remove(agent);
                    }
                    else
                    {
                        m_suspendCounts[agent] -= 1;
                    }
                    Interlocked.Decrement(ref m_totalSuspendCount);
                }
            }

            private RequestTable m_requestTable;
            private CyServerState m_serverState;
            private readonly object m_lock = new object();

            private Thread serverThread;

            public CyServerState ServerState
            {

                get
                {
                    CyServerState state;
                    lock (m_lock)
                    {
                        state = m_serverState;
                    }
                    return state;
                }

                set
                {
                    lock (m_lock)
                    {
                        // Only the thread set as ServerThread can change the state; writes from
                        // any other thread are dropped without notice.
                        if (ServerThread == Thread.CurrentThread)
                        {
                            m_serverState = value;
                        }
                    }
                }
            }

            public Thread ServerThread
            {
                get
                {
                    return serverThread;
                }
                set
                {
                    serverThread = value;
                }
            }


            public CyHandShake()
            {
                m_requestTable = new RequestTable();
                // The server starts QUIET, so a wait issued before it starts returns true at once.
                m_serverState = CyServerState.QUIET;
            }

            public void RequestSuspend(object agent)
            {
                lock (m_lock)
                {
                    ProcessRequest(agent, RequestAction.SUSPEND);
                }
            }

            public void RequestResume(object agent)
            {
                lock (m_lock)
                {
                    ProcessRequest(agent, RequestAction.RESUME);
                }
            }

            /// <summary>
            /// Polls on the calling thread while still pumping UI messages, so UI-thread work the
            /// server waits on can run during the wait.
            /// </summary>
            public bool WaitUntilSuspendRequestProcessed()
            {
                // if the server is not active, then it has already
                // been process requested
                if (ServerState != CyServerState.ACTIVE)
                {
                    return true;
                }

                // active case
                int tryWaitCnt = 0;
                // 400 tries of 150 ms, about 60 seconds, before giving up and returning false.
                const int maxNumTries = 400;
                while (ServerState == CyServerState.ACTIVE && tryWaitCnt < maxNumTries)
                {
                    Application.DoEvents();
                    Thread.Sleep(150);
                    ++tryWaitCnt;
                }

                // Reaching the limit means the server stayed ACTIVE the whole time; the debugger
                // break below fires only when one is attached.
                if (tryWaitCnt < maxNumTries)
                {
                    // if the while loop quit because the server state went to WAITING or QUIET
                    // then we are done.
                    return true;
                }

                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }

                return false;
            }

            public bool IsSuspendRequired()
            {
                bool suspend;
                lock (m_lock)
                {
                    suspend = m_requestTable.TotalSuspendCount > 0;
                }
                return suspend;
            }

            private void ProcessRequest(object agent, RequestAction action)
            {
                if (action == RequestAction.SUSPEND)
                {
                    m_requestTable.AddSuspendRequest(agent);
                }
                else if (action == RequestAction.RESUME)
                {
                    m_requestTable.AddResumeRequest(agent);
                }
            }

            /// <summary>
            /// Allowed moves: QUIET to ACTIVE; WAITING to ACTIVE or QUIET; ACTIVE to QUIET or
            /// WAITING. Staying in the same state is never valid.
            /// </summary>
            private bool IsServerStateChangeValid(CyServerState oldState, CyServerState newState)
            {
                if (oldState == CyServerState.QUIET)
                {
                    return newState == CyServerState.ACTIVE;
                }
                else if (oldState == CyServerState.WAITING)
                {
                    return newState == CyServerState.ACTIVE
                        || newState == CyServerState.QUIET;
                }
                else
                {
                    return oldState == CyServerState.ACTIVE
                        && (newState == CyServerState.QUIET
                        || newState == CyServerState.WAITING);
                }
            }
        }

        #endregion
    }
}
