using System;
using System.Collections.Generic;
using System.Security.Permissions;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The undo list is m_stack. Redo entries live in a paired anti stack whose own anti stack
    /// points back here, so undoing moves an entry across and redoing moves it back.
    /// </summary>
    public class CyUndoStack<T> where T : ICyUndoHelper
    {
        public CyUndoStack(ICyUndoHost host)
            : this(host, false)
        { }

        /// <summary>
        /// When isPushInSessionOnly is true it is stored here. The anti stack always gets false.
        /// </summary>
        public CyUndoStack(ICyUndoHost host, bool isPushInSessionOnly)
        {
            m_stack = new List<CyUndoEntry<T>>();
            m_undoHost = host;
            // This uses the private constructor so that the two stacks reference each other
            // instead of creating new stacks without end.
            m_antiStack = new CyUndoStack<T>(host, this);
            m_isInSession = false;
            m_emptySession = true;
            m_isPushInSessionOnly = isPushInSessionOnly;
        }

        /// <summary>
        /// This builds only the redo half of a pair. It must not create its own anti stack.
        /// </summary>
        private CyUndoStack(ICyUndoHost host, CyUndoStack<T> antiStack)
        {
            m_stack = new List<CyUndoEntry<T>>();
            m_undoHost = host;
            m_antiStack = antiStack;
            m_isInSession = false;
            m_emptySession = true;
            m_isPushInSessionOnly = false;
        }

        /// <summary>
        /// Check to see if there is any undo.
        /// </summary>
        public bool CanUndo { get { return UndoCount > 0; } }

        /// <summary>
        /// Get the number of times undo will succeed.
        /// </summary>
        public int UndoCount { get { return m_stack.Count; } }

        /// <summary>
        /// Check to see if there is any redo.
        /// </summary>
        public bool CanRedo { get { return RedoCount > 0; } }

        /// <summary>
        /// Get the number of times redo will succceed.
        /// </summary>
        public int RedoCount { get { return m_antiStack.m_stack.Count; } }

        /// <summary>
        /// Check to see if I'm in the middle of an undo session.
        /// </summary>
        public bool IsInSession { get { return m_isInSession; } }

        /// <summary>
        /// Peek at the top action without disturbing it.
        /// Only valid if CanUndo == true.
        /// </summary>
        /// <returns>The type of action on the top of the stack.</returns>
        public CyUndoAction PeekAtAction()
        {
            if (m_stack.Count > 0)
                return m_stack[m_stack.Count - 1].m_action;
            else return CyUndoAction.NOOP;
        }

        /// <summary>
        /// Peek at the top action's data without disturbing it.
        /// Only valid if CanUndo == true.
        /// </summary>
        /// <returns>the object that was passed in on the Push call.</returns>
        public T PeekAtData()
        {
            if (m_stack.Count > 0)
                return m_stack[m_stack.Count - 1].m_data;
            else return default(T);
        }

        /// <summary>
        /// Calls Push with the host's current IsModified value.
        /// </summary>
        /// <param name="action">action to push on the stack</param>
        /// <param name="obj">object to push on the stack</param>
        /// <param name="data">data to push on the stack</param>
        public void Push(CyUndoAction action, ICyUndoObj obj, T data)
        {
            Push(action, obj, m_undoHost.IsModified, data);
        }

        /// <summary>
        /// Only call inside MODIFY sessions.  The purpose of this
        /// function is to allow callers to add an ICyUndoObj, data stored
        /// in the object with the particular action specified.
        /// 
        /// If the caller wants to do this lazily at the end of the session
        /// make sure m_undoHost.IsModified gets set correctly.
        /// </summary>
        /// <param name="action">The action that is done with obj.</param>
        /// <param name="obj">The object to perform the action on.</param>
        /// <param name="isModified">True if the user will have to save after the action.</param>
        /// <param name="data">The data used when the push is restored.</param>
        public void Push(CyUndoAction action, ICyUndoObj obj, bool isModified, T data)
        {
            // Any new push invalidates redo history, so the anti stack is cleared every time, even
            // for session markers.
            m_stack.Add (new CyUndoEntry<T> (action, obj, isModified, data));
            m_antiStack.m_stack.Clear ();

            // Session markers never change the dirty state themselves.
            if (action != CyUndoAction.STARTSESSION && 
                action != CyUndoAction.STOPSESSION)
            {
                // Outside a session the host is marked modified at once. Inside a session this is
                // deferred to StopSession, and only if the session recorded something.
                if (m_isInSession == false)
                    m_undoHost.SetIsModifiedState (true);

                if (m_isInSession)
                    m_emptySession = false;
            }
        }

        /// <summary>
        /// Conceptually first saves the state of the object
        /// before modifying at the modify location, them 
        /// write the modification back to the object.
        /// </summary>
        /// <param name="obj">object to push</param>
        /// <param name="data">data to push on on the stack</param>
        public void PushModify(ICyUndoObj obj, T data)
        {
            PushModify(obj, data, null);
        }

        /// <summary>
        /// Conceptually first saves the state of the object
        /// before modifying at the modify location, them 
        /// write the modification back to the object.
        /// 
        /// Here the caller can bundle the change into the Push
        /// which is sometimes more convenient.
        /// </summary>
        /// <param name="obj">object to push</param>
        /// <param name="data">data to push on the stack</param>
        /// <param name="changeData">optional action that changes the data, typical use is changeData = (x => x.m_prop = m_prop)</param>
        public void PushModify(ICyUndoObj obj, T data, Action changeData)
        {
            //  First snapshot the object before the modification
            ICyUndoObj saveSnapshot = obj.CopyForUndo();

            //  Now modify the data
            if (changeData != null)
                changeData();

            //  Record the modification for undo
            Push(CyUndoAction.MODIFY, saveSnapshot, m_undoHost.IsModified, data);
        }

        /// <summary>
        /// Undo operation.  Client has remove the data it is saving
        /// in the document.  Client will be called back through
        /// the ICyUndoHost interface and can restore the data.
        /// </summary>
        public void Undo()
        {
            // On an empty stack this is a no-op, and the host start and finish callbacks are not
            // called.
            if (m_stack.Count > 0)
            {
                m_undoHost.StartingUndoApply ();
                pvt_Undo (false);
                m_undoHost.FinishedUndoApply ();
            }
        }

        /// <summary>
        /// Redo operation.  Somewhat the same as Undo but if it was an add
        /// will be become a remove and vice versa.
        /// </summary>
        public void Redo()
        {
            if (m_antiStack.m_stack.Count > 0)
            {
                m_undoHost.StartingUndoApply ();
                pvt_Undo (true);
                m_undoHost.FinishedUndoApply ();
            }
        }

        /// <summary>
        /// If IsModified is lazily maintained then at the end of an undo session,
        /// the user many mark the entire undo stack as modified.  This done because
        /// at the end of the session, the user does not know the IsModified state
        /// of all earlier undo actions.
        /// </summary>
        public void SetAllModified()
        {
            foreach (CyUndoEntry<T> e in m_stack)
            {
                e.m_isModified = true;
            }
            foreach (CyUndoEntry<T> e in m_antiStack.m_stack)
            {
                e.m_isModified = true;
            }
        }

        /// <summary>
        /// isAnti selects which stack to pop. The popped entries are always reversed onto that
        /// stack's partner, which keeps undo and redo symmetric.
        /// </summary>
        private void pvt_Undo(bool isAnti)
        {
            CyApp app = CyApp.GetCurrentApp();
            CyLogMgr lm = app != null ? app.LogMgr : null;
            CyLogMgr.Starting(lm, CyLogAction.Undo);

            CyUndoStack<T> stack = isAnti ? m_antiStack : this;
            CyUndoAction action = stack.m_stack[stack.m_stack.Count - 1].m_action;
            // A STOPSESSION on top means the whole session is undone as one step. Applying it sets
            // m_isInSession, and the matching STARTSESSION clears it, which ends the loop.
            if (action == CyUndoAction.STOPSESSION)
            {
                // Apply all entries inside the session.
                do
                {
                    stack.ApplyEntry(true /*isToAnti*/);
                    if (lm != null) lm.Latching(CyLogAction.Undo, "ApplyEntry");
                }
                while (stack.m_isInSession);
            }
            else
            {
                stack.ApplyEntry(true /*isToAnti*/);
                if (lm != null) lm.Latching(CyLogAction.Undo, "ApplyEntry");
            }

            if (lm != null) lm.Finished(CyLogAction.Undo);
        }

        /// <summary>
        /// This is meant for an open session. It pops entries until the STARTSESSION clears
        /// m_isInSession. Nothing goes to the redo stack, so the cancelled edits cannot be redone.
        /// </summary>
        public void CancelSession()
        {
            // This throws if the stack is empty.
            CyUndoAction action = m_stack[m_stack.Count - 1].m_action;

            // Apply all entries inside the session.
            m_undoHost.StartingUndoApply ();
            do
            {
                ApplyEntry (false /*isToAnti*/);
            }
            while (m_isInSession);
            m_undoHost.FinishedUndoApply ();
            m_undoHost.StoppingSession (false);
        }

        /// <summary>
        /// Calls StartSession(default(T));
        /// </summary>
        public void StartSession ()
        {
            StartSession(default(T));
        }

        /// <summary>
        /// Undo is grouped using StartSession.  One Undo executed
        /// inside a session restores the act to before the undo session.
        /// The default Data will be all zeros or null.
        /// </summary>
        public void StartSession(T data)
        {
            // The flag is set before Push so that the STARTSESSION marker is treated as
            // in-session. m_emptySession is reset after Push so that the marker itself does not
            // count as content.
            m_isInSession = true;
            Push (CyUndoAction.STARTSESSION, null, false, data);
            m_emptySession = true;
        }

        /// <summary>
        /// Calls StopSession(default(T));
        /// </summary>
        public void StopSession()
        {
            StopSession(default(T));
        }

        /// <summary>
        /// Undo is grouped using StartSession.  One Undo executed
        /// inside a session restores the act to before the undo session.
        /// </summary>
        public void StopSession(T data)
        {
            StopSession(data, null);
        }

        /// <summary>
        /// Undo is grouped using StartSession.  One Undo executed
        /// inside a session restores the act to before the undo session.
        /// </summary>
        public void StopSession(T data, Func<T, T> updateDataAfterSessionStopped)
        {
            // Undo providers can choose to apply session changes immediately.
            CyApp app = CyApp.GetCurrentApp();
            CyLogMgr lm = null;
            if(app != null) lm = app.LogMgr;
            CyLogMgr.Starting(lm, CyLogAction.UndoStopSession);

            // The host is told before the STOPSESSION marker is pushed, so it can still add
            // entries that belong to this session.
            m_undoHost.StoppingSession (true);
            CyLogMgr.Latching(lm, CyLogAction.UndoStopSession, "Host.StoppingSession");

            T postSessionData = data;
            if (updateDataAfterSessionStopped != null)
            {
                postSessionData = updateDataAfterSessionStopped (data);
            }

            // The flag is cleared before the push, so the marker closes the session. Any later
            // push marks the host modified at once.
            m_isInSession = false;
            Push (CyUndoAction.STOPSESSION, null, false, postSessionData);
            CyLogMgr.Latching(lm, CyLogAction.UndoStopSession, "PushActionStopSession");

            // A session that recorded only markers leaves the host's modified state untouched.
            if (m_emptySession == false)
            {
                m_undoHost.SetIsModifiedState (true);
                CyLogMgr.Latching(lm, CyLogAction.UndoStopSession, "Host.SetIsModified");
            }
            m_emptySession = true;

            CyLogMgr.Finished(lm, CyLogAction.UndoStopSession);
        }

        /// <summary>
        /// Call when an undo session was cancelled and no changes happened.  This deletes
        /// the stop/start so the undo/redo stack looks like the session never happened.
        /// </summary>
        public void DiscardEmptySession ()
        {
            // This removes only a STARTSESSION immediately followed by a STOPSESSION on top of the
            // stack. Anything else is left as is, and the redo stack is not touched.
            if (m_stack.Count > 1
                && m_stack[m_stack.Count - 1].m_action == CyUndoAction.STOPSESSION
                && m_stack[m_stack.Count - 2].m_action == CyUndoAction.STARTSESSION)
            {
                m_stack.RemoveAt (m_stack.Count - 1);
                m_stack.RemoveAt (m_stack.Count - 1);
            }
        }

        /// <summary>
        /// Call anytime to add undo or redo data
        /// on any anti/undo stack.  Will not effect the
        /// undo durty marker.  Should only be assumed
        /// to work when on the anti/undo stack.
        /// </summary>
        private void PushAsAnti(CyUndoAction action, ICyUndoObj obj,
                                bool isModified, T data)
        {
            // Unlike Push, this does not clear the partner stack or change the host's modified
            // state.
            m_stack.Add (new CyUndoEntry<T> (action, obj, isModified, data));
        }

        /// <summary>
        /// Applies an undo to the undo / redo entry.
        /// </summary>
        private T ApplyEntry(bool isToAnti)
        {
            // The entry is removed before it is applied, so the callbacks below see the stack
            // without it.
            CyUndoEntry<T> entry = m_stack[m_stack.Count - 1];
            m_stack.RemoveAt (m_stack.Count - 1);
            ICyUndoHost host = m_undoHost;
            CyUndoAction action = entry.m_action;
            ICyUndoObj obj = entry.m_obj;
            bool isModified = entry.m_isModified;
            T data = entry.m_data;

            // Note we get the modified state at the undo point and restore it
            // after the document is apply the undo.  This is critical because
            // applying the undo normally causes the host to set is modified.
            bool isCurrentlyModified = host.IsModified;
            switch (action)
            {
                case CyUndoAction.INSERT:
                    {
                        // An undone insert is recorded on the other stack as a remove of the
                        // returned object, and the reverse for REMOVE below.
                        ICyUndoObj restoredObj = obj.UndoInsert (host);
                        host.SetIsModifiedState (isModified);
                        if (isToAnti)
                            m_antiStack.PushAsAnti (
                                CyUndoAction.REMOVE, restoredObj, isCurrentlyModified, data);

                        if (data != null)
                            data.DoingUndoInsert ();
                    }
                    break;

                case CyUndoAction.REMOVE:
                    {
                        ICyUndoObj restoredObj = obj.UndoRemove (host);
                        host.SetIsModifiedState (isModified);
                        if (isToAnti)
                            m_antiStack.PushAsAnti (CyUndoAction.INSERT, restoredObj, isCurrentlyModified, data);

                        if (data != null)
                            data.DoingUndoRemove ();
                    }
                    break;

                case CyUndoAction.MODIFY:
                    {
                        ICyUndoObj restoredObj = obj.UndoModify (host);
                        host.SetIsModifiedState (isModified);
                        if (isToAnti)
                            m_antiStack.PushAsAnti (
                                CyUndoAction.MODIFY, restoredObj, isCurrentlyModified, data);

                        if (data != null)
                            data.DoingUndoModify ();
                    }
                    break;

                case CyUndoAction.STARTSESSION:
                    {
                        // Reaching STARTSESSION ends a session walk started by a STOPSESSION. The
                        // partner gets the mirrored STOPSESSION, so on redo its session walk runs
                        // in the opposite direction.
                        this.m_isInSession = false;
                        if (isToAnti)
                        {
                            m_antiStack.m_isInSession = false;
                            m_antiStack.PushAsAnti (CyUndoAction.STOPSESSION, null, false, data);
                        }

                        if (data != null)
                            data.DoingUndoStartSession ();
                    }
                    break;

                case CyUndoAction.STOPSESSION:
                    {
                        // Undoing a STOPSESSION opens the session, so that pvt_Undo and
                        // CancelSession keep popping until the STARTSESSION.
                        this.m_isInSession = true;
                        if (isToAnti)
                        {
                            m_antiStack.m_isInSession = true;
                            m_antiStack.PushAsAnti (CyUndoAction.STARTSESSION, null, false, data);
                        }

                        if (data != null)
                            data.DoingUndoStopSession ();
                    }
                    break;
            }

            return data;
        }

        private ICyUndoHost m_undoHost;
        private CyUndoStack<T> m_antiStack;
        private List<CyUndoEntry<T>> m_stack;
        private bool m_isInSession;
        private bool m_emptySession;
        private bool m_isPushInSessionOnly;
    }
}
