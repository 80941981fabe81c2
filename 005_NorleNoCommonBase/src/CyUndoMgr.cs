using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <typeparam name="Tdata">Type of item placed in the stack. Must implement the ICyUndoData interface.</typeparam>
    /// <typeparam name="Ttag">(Optional) Type of the tag placed in each op</typeparam>
    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr<Tdata, Ttag> where Tdata : ICyUndoData
    {
        const int INVALID = 0;

        Stack<CyUndoItem<Tdata, Ttag>> m_undo;
        Dictionary<int, Tdata> m_active;
        Dictionary<Tdata, int> m_undoIds;
        Stack<CyUndoItem<Tdata, Ttag>> m_redo;
        int m_maxValidUndoId;

        public Boolean IsModified
        {
            get { return m_isModified; }
        }
        private Boolean m_isModified;

        public CyUndoMgr()
        {
            m_undo = new Stack<CyUndoItem<Tdata, Ttag>>();
            m_active = new Dictionary<int, Tdata>();
            m_undoIds = new Dictionary<Tdata, int>();
            m_redo = new Stack<CyUndoItem<Tdata, Ttag>>();
        }

        /// <summary>
        /// Marks the current state as saved. Every stored item now records "modified", so undoing
        /// or redoing away from this point sets IsModified again.
        /// </summary>
        public void SetNotModified()
        {
            m_isModified = false;

            foreach (CyUndoItem<Tdata, Ttag> item in m_undo)
            {
                item.IsModified = true;
            }

            foreach (CyUndoItem<Tdata, Ttag> item in m_redo)
            {
                item.IsModified = true;
            }
        }

        private int GetNextId()
        {
            ++m_maxValidUndoId;
            return m_maxValidUndoId;
        }

        public void DidInsert(ICyUndoAction<Tdata, Ttag> action, Tdata newItem)
        {
            DidInsert(action, newItem, default(Ttag));
        }

        public void DidInsert(ICyUndoAction<Tdata, Ttag> action, Tdata newItem, Ttag tag)
        {
            // Each tracked item gets a fresh id. Later Modify snapshots share that id, so undo can
            // find whichever instance is currently live.
            int id = GetNextId();
            m_undoIds[newItem] = id;
            m_active[id] = newItem;

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Insert, action, newItem, tag, m_isModified);
            m_undo.Push(item);
            // A new edit ends the redo history, whose items may name items no longer live.
            m_redo.Clear();

            m_isModified = true;
        }

        public void DidRemove(ICyUndoAction<Tdata, Ttag> action, Tdata removedItem)
        {
            DidRemove(action, removedItem, default(Ttag));
        }

        public void DidRemove(ICyUndoAction<Tdata, Ttag> action, Tdata removedItem, Ttag tag)
        {
            int id;
            // An item not seen before, such as one that existed before tracking began, is given an
            // id on first removal so that undoing the removal can map it back.
            if (!m_undoIds.TryGetValue(removedItem, out id))
            {
                id = GetNextId();
                m_undoIds[removedItem] = id;
            }
            m_active.Remove(id);

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Remove, action, removedItem, tag, m_isModified);
            m_undo.Push(item);
            m_redo.Clear();

            m_isModified = true;
        }

        public void AboutToModify(ICyUndoAction<Tdata, Ttag> action, Tdata itemPriorToChange)
        {
            AboutToModify(action, itemPriorToChange, default(Ttag));
        }

        public void AboutToModify(ICyUndoAction<Tdata, Ttag> action, Tdata itemPriorToChange, Ttag tag)
        {
            int id;
            if (!m_undoIds.TryGetValue(itemPriorToChange, out id))
            {
                id = GetNextId();
                m_undoIds[itemPriorToChange] = id;
            }
            // Registers the current object as live under this id before the snapshot is taken,
            // because undo looks it up here to replace it.
            m_active[id] = itemPriorToChange;

            // The copy must be a separate object, because it keys m_undoIds alongside the
            // original. If CopyForUndo returned the same instance, the snapshot would reflect
            // later edits.
            Tdata undoDataCopyBeforeChange = (Tdata)itemPriorToChange.CopyForUndo();
            m_undoIds[undoDataCopyBeforeChange] = id;

            CyUndoItem<Tdata, Ttag> item = new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Modify, action, undoDataCopyBeforeChange, tag, m_isModified);
            m_undo.Push(item);
            m_redo.Clear();

            m_isModified = true;
        }

        public Boolean CanUndo()
        {
            return m_undo.Count > 0;
        }

        public void Undo()
        {
            if (CanUndo())
            {
                PerformOp(m_undo, m_redo);
            }
        }

        public Boolean CanRedo()
        {
            return m_redo.Count > 0;
        }

        public void Redo()
        {
            if (CanRedo())
            {
                PerformOp(m_redo, m_undo);
            }
        }

        /// <summary>
        /// Pops items from srcStack and applies their inverse. A session is bracketed by EndSession
        /// on top and StartSession below, so sessionCount keeps the loop running until the matching
        /// StartSession is popped. The loop always runs at least once, so a plain item is undone on
        /// its own. A null dstStack means nothing is recorded for redo, which is how a cancelled
        /// session is discarded.
        /// </summary>
        private void PerformOp(Stack<CyUndoItem<Tdata, Ttag>> srcStack, Stack<CyUndoItem<Tdata, Ttag>> dstStack)
        {
            int sessionCount = 0;

            do
            {
                CyUndoItem<Tdata, Ttag> item = srcStack.Pop();
                switch (item.Op)
                {
                    case CyUndoOperation.Insert:
                        {
                            // An Insert item is found by its id, and the live object currently
                            // under that id is the one removed. It may differ from item.Data if
                            // later Modify steps replaced it.
                            int id = m_undoIds[item.Data];
                            Tdata active = m_active[id];
                            item.Action.RemoveItem(active, item.Tag);
                            m_active.Remove(id);
                            if (dstStack != null)
                            {
                                dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Remove, item.Action, active, item.Tag, m_isModified));
                            }

                            // Restore the modified flag saved when the item was pushed, so undoing
                            // back to the last saved point clears IsModified.
                            m_isModified = item.IsModified;
                        }
                        break;

                    case CyUndoOperation.Remove:
                        {
                            // Reinsert the stored instance and make it the active one for its id
                            // again, so later Modify or Insert records with that id resolve to it.
                            item.Action.InsertItem(item.Data, item.Tag);
                            int id = m_undoIds[item.Data];
                            m_active[id] = item.Data;
                            if (dstStack != null)
                            {
                                dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Insert, item.Action, item.Data, item.Tag, m_isModified));
                            }

                            m_isModified = item.IsModified;
                        }
                        break;

                    case CyUndoOperation.Modify:
                        {
                            // item.Data holds the pre-change snapshot. The live object is swapped
                            // back to it, and the displaced live object is recorded as the
                            // snapshot for the inverse step.
                            int id = m_undoIds[item.Data];
                            Tdata active = m_active[id];

                            item.Action.UpdateItem(active, item.Data, item.Tag);

                            m_active[id] = item.Data;
                            if (dstStack != null)
                            {
                                dstStack.Push(new CyUndoItem<Tdata, Ttag>(CyUndoOperation.Modify, item.Action, active, item.Tag, m_isModified));
                            }

                            m_isModified = item.IsModified;
                        }
                        break;

                    // The traversal runs from the top of the stack down, so a StartSession closes
                    // the group and an EndSession opens it. Each marker is mirrored onto dstStack
                    // so the group stays atomic there.
                    case CyUndoOperation.StartSession:
                        // Finished the inner stack
                        --sessionCount;
                        if (dstStack != null)
                        {
                            dstStack.Push(CreateEndSessionItem());
                        }
                        // Do not change modified state - receiving non-op, since we never got pushed anything anyway.
                        break;

                    case CyUndoOperation.EndSession:
                        // Started an inner stack
                        ++sessionCount;
                        if (dstStack != null)
                        {
                            dstStack.Push(CreateStartSessionItem());
                        }
                        // Do not change modified state - receiving non-op, since we never got pushed anything anyway.
                        break;
                }
            } while (sessionCount > 0);
        }

        /// <summary>
        /// Combines the operations since this call into one atomic op. For example, starting a session before a move operation and then ending it after lets you undo the move as a whole, iso for each sub-step.
        /// </summary>
        public ICyUndoSession StartSession()
        {
            // Returns a disposable handle. Disposing it closes the session, and it must be
            // disposed before another session on this manager ends, because StopSession only looks
            // at the top of m_undo.
            m_undo.Push(CreateStartSessionItem());
            return new F(this);
        }

        private void StopSession(F session)
        {
            // If nothing was recorded since StartSession, the start marker is dropped instead of
            // leaving an empty pair that a single undo would consume with no visible effect.
            if (m_undo.Peek().Op == CyUndoOperation.StartSession)
            {
                // This is empty - no need for a pair of items - just remove it
                m_undo.Pop();
            }
            else
            {
                if (session.Cancel)
                {
                    // Cancel means revert everything back to the beginning of the session
                    m_undo.Push(CreateEndSessionItem());
                    PerformOp(m_undo, null);
                }
                else
                {
                    m_undo.Push(CreateEndSessionItem());
                }
            }
        }

        private static CyUndoItem<Tdata, Ttag> CreateStartSessionItem()
        {
            // Markers carry no action or data and are never applied. PerformOp leaves IsModified
            // unchanged for them.
            return new CyUndoItem<Tdata, Ttag>(CyUndoOperation.StartSession, null, default(Tdata), default(Ttag), false);
        }

        private static CyUndoItem<Tdata, Ttag> CreateEndSessionItem()
        {
            return new CyUndoItem<Tdata, Ttag>(CyUndoOperation.EndSession, null, default(Tdata), default(Ttag), false);
        }

        /// <summary>
        /// Drops all history and ids and treats the state as unmodified. Ids keep counting up from
        /// m_maxValidUndoId.
        /// </summary>
        public void Clear()
        {
            m_undo.Clear();
            m_active.Clear();
            m_undoIds.Clear();
            m_redo.Clear();

            m_isModified = false;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("IsModified=").Append(IsModified);
            sb.Append(", *TopUndo=<");
            if (CanUndo())
            {
                sb.Append(m_undo.Peek());
            }
            else
            {
                sb.Append("Empty");
            }
            sb.Append(">");
            sb.Append(", *TopRedo=<");
            if (CanRedo())
            {
                sb.Append(m_redo.Peek());
            }
            else
            {
                sb.Append("Empty");
            }
            sb.Append(">");
            return sb.ToString();
        }

        private class F : ICyUndoSession, IDisposable
        {
            CyUndoMgr<Tdata, Ttag> m_stack;
            public bool Cancel { get; set; }

            internal F(CyUndoMgr<Tdata, Ttag> stack)
            {
                this.m_stack = stack;
                this.Cancel = false;
            }

            /// <summary>
            /// Only an explicit Dispose ends the session. Finalization passes false and never
            /// touches the manager, so an undisposed session leaves its StartSession marker open.
            /// </summary>
            public void Dispose()
            {
                GC.SuppressFinalize(this);
                Dispose(true);
            }
            protected virtual void Dispose(bool wasUser)
            {
                if (wasUser)
                {
                    m_stack.StopSession(this);
                }
            }
            ~F()
            {
                Dispose(false);
            }
        }
    }


    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr<Tdata> : CyUndoMgr<Tdata, object> where Tdata : ICyUndoData
    {
    }

    [DebuggerDisplay("{ToString()}")]
    public class CyUndoMgr : CyUndoMgr<ICyUndoData, object>
    {
    }


    [DebuggerDisplay("{ToString()}")]
    class CyUndoItem<Tdata, Ttag> where Tdata : ICyUndoData
    {
        /////
        // Action specification
            
        /// <summary>
        /// What type of change is this item describing?
        /// </summary>
        internal CyUndoOperation Op { get; set; }

        /// <summary>
        /// How can we perform the operation?
        /// </summary>
        internal ICyUndoAction<Tdata, Ttag> Action { get; set; }
        
        /// <summary>
        ///  item impacted by this action (e.g., removed, added, or original state of an item that was changed)
        /// </summary>
        internal Tdata Data { get; set; }

        /// <summary>
        /// Tag to CyUndoMgr PerformOperation (to generically distinquish different data users)
        /// </summary>
        internal Ttag Tag { get; set; }
        
        /// <summary>
        /// Modified status of the manager when this item was pushed; it is restored when the item is performed.
        /// </summary>
        internal bool IsModified { get; set; }

        public CyUndoItem(CyUndoOperation op, ICyUndoAction<Tdata, Ttag> action, Tdata data, Ttag tag, Boolean isModified)
        {
            this.Op = op;
            this.Action = action;
            this.Data = data;
            this.Tag = tag;
            this.IsModified = isModified;
        }

        public override string ToString()
        {
            if (Data == null)
            {
                return string.Format("Op={0}", Op);
            }
            else
            {
                return string.Format("Op={0}, Data=[{1}]", Op, Data);
            }
        }
    }

    /// <summary>
    /// A class for passing test results back to the caller it called
    /// via trying out a new version.
    /// </summary>
    public class CyTestResults
    {

        #region attributes,properties

        // Result of a send attempt
        private CyTestStatus m_status;

        // Any exception that results from a send attempt
        private Exception m_exception;

        // Timeout associated with test attempt
        private int m_timeout;

        public CyTestStatus Status
        {
            get { return m_status; }
        }

        public Exception Exception
        {
            get { return m_exception; }
        }

        public int Timeout
        {
            get { return m_timeout; }
        }

        #endregion


        #region constructors

        /// <summary>
        /// Constructor, overloaded for storing setting all members
        /// </summary>
        /// <param name="sts">Test status - send status</param>
        /// <param name="e">Any exception that results, can be null</param>
        /// <param name="timeout">timeout</param>
        public CyTestResults(CyTestStatus sts, Exception e, int timeout)
        {
            m_status = sts;
            m_exception = e;
            m_timeout = timeout;
        }

        #endregion
    }

    /// <summary>
    /// Holds either a result value or the error that prevented it.
    /// </summary>
    public class CyRsltOrErr<T>
    {

        #region attributes,properties

        // The result, if there are no errors
        private readonly T m_value;

        /// <summary>
        /// Throws if an error is held, so callers must check IsOk first. The error constructors
        /// leave m_value at default(T).
        /// </summary>
        public T Value
        {
            get 
            {
                if (!IsOk)
                {
                    throw new InvalidOperationException("Value is not available due to an error.");
                }
                return m_value; 
            }
        }

        public CyErr Error { get; private set; }

        /// <summary>
        /// A null Error, or an error whose IsOk is true, counts as success. The value constructor
        /// always sets CyErr.Ok.
        /// </summary>
        public bool IsOk
        {
            get { return Error == null || Error.IsOk; }
        }
        public bool IsOK
        {
            get { return IsOk; }
        }

        public bool IsNotOk
        {
            get { return !IsOk; }
        }
        public bool IsNotOK
        {
            get { return IsNotOk; }
        }

        #endregion

        #region constructors

        public CyRsltOrErr(T value)
        {
            m_value = value;
            Error = CyErr.Ok;
        }

        public CyRsltOrErr(CyErr error)
        {
            Error = error;
        }

        public CyRsltOrErr(Exception error)
            : this(new CyErr(error))
        {
        }

        /// <summary>
        /// The message comes from string.Format, so a malformed format string, or one that
        /// references missing arguments, throws FormatException here.
        /// </summary>
        public static CyRsltOrErr<T> GetError(string format, params object[] args)
        {
            return new CyRsltOrErr<T>(new CyErr(string.Format(format, args)));
        }
        #endregion

        public override string ToString()
        {
            if (! IsNotOk)
            {
                return Convert.ToString(Value);
            }
            else
            {
                return Error.ToString();
            }
        }
    }
}
