using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
#pragma warning disable 1591
    /// <summary>
    /// Maintains a registry of undoable objects.
    /// </summary>
    [CyTypeMapper, Guid("23a6aad4-49b6-4c4e-9977-6a6f85f4bd24")]
    [CySerializable(Version = 2)]
    public abstract class CyUndoHostImpl : ICyUndoHost
    {
        // ResourcePool is free to access any members starting with m_.

        [CyNonSerializable]
        protected ulong m_modifiedCounter = 1;
        /// <summary>
        /// IDs start at 1 because 0 marks an object that has no ID yet in SetUndoObj.
        /// </summary>
        private int m_nextObjId = 1;
        [CyNonSerializable]
        private object m_editor;
        private bool m_isInUndoApply;
        private bool m_isModified;
        [CyNonSerializable]
        private bool m_isAssertIfModify = false;

        [CyNonSerializable]
        private CyDictionary<int, ICyUndoObj> m_map = new CyDictionary<int, ICyUndoObj>();

        /// <summary>
        /// Gets the value indicating whether an apply is currently in progress.  Undo and Redo are
        /// both applies.
        /// </summary>
        public bool IsInUndoApply
        {
            get { return m_isInUndoApply; }
        }

        /// <summary>
        /// Gets the value indicating whether docs that use the resources in this pool
        /// are considered modified.
        /// </summary>
        public bool IsModified
        {
            get { return m_isModified; }
        }

        /// <summary>
        /// The m_modifiedCounter gets read by the respond-to-modified, which needs
        /// the previously known state of the resource pool modified counter, so make
        /// it public.
        /// </summary>
        public ulong ModifiedCounter
        {
            get { return m_modifiedCounter; }
        }

        public object EditorForUndo
        {
            get { return m_editor; }
            set { m_editor = value; }
        }

        public bool IsAssertIfModify
        {
            get { return m_isAssertIfModify; }
            set { m_isAssertIfModify = value; }
        }

        /// <summary>
        /// Gets the next ID to be assigned an undoable object.  Each object must have a unique
        /// ID.  The IDs need not be sequential, but these are, and the method increments the
        /// marker so consecutive calls will yield distinct IDs.
        /// </summary>
        public int GetNextUndoObjId
        {
            get 
            {
                // Post-increment: returns the current ID and advances the counter, so a read of
                // this property changes state.
                return m_nextObjId++;
            }
        }


        protected CyUndoHostImpl()
        {
        }

        protected CyUndoHostImpl(CyArchiver ar)
        {
        }

        protected CyUndoHostImpl(CyUndoHostImpl src, ICyCloneHelper helper)
        {
            // Registered with the clone helper first, so references back to the source map to this
            // copy.
            helper.AddToMap(src, this);
            m_isInUndoApply = src.m_isInUndoApply;
            m_isModified = src.m_isModified;
            // The ID counter is copied so the clone never hands out IDs already in use. The object
            // map is not copied and starts empty.
            m_nextObjId = src.m_nextObjId;
        }

        /// <summary>
        /// Called by anybody who starts an undo apply process, which includes an undo and a redo.
        /// </summary>
        public virtual void StartingUndoApply()
        {
            m_isInUndoApply = true;
        }

        /// <summary>
        /// Called by anybody who recognizes an undo or redo process has terminated.
        /// </summary>
        public virtual void FinishedUndoApply()
        {
            m_isInUndoApply = false;
        }

        public virtual void StoppingSession(bool isInSession)
        {
        }

        /// <summary>
        /// Subclasses call this method when the modified flag changes to indicate to save state that the
        /// modification is not preexisting.
        /// </summary>
        protected void BumpModifiedCounter()
        {
            ++m_modifiedCounter;
        }

        /// <summary>
        /// Marks the host as modified if the object passed is in the scope of the host.  The host
        /// marks itself as modified.
        /// </summary>
        /// <param name="obj">The object that is possibly in the scope of the host</param>
        public void SetIsModified(ICyUndoObj obj)
        {
            ICyUndoHost host = obj.UndoHost;
            // Only an object registered with this host marks it modified; an object with another
            // host or no host changes nothing.
            if (host == this)
                SetIsModifiedState(true);
        }

        /// <summary>
        /// Sets the modified state of the host irrespective of the state prior to this call.
        /// Subclasses typically check their resource modified state prior to calling this
        /// method because calling it causes notifications of the host that weren't expected.
        /// </summary>
        /// <param name="state">Whether the resource pool should be considered modified</param>
        public virtual void SetIsModifiedState(bool state)
        {
            m_isModified = state;
            // The counter advances even when the state is unchanged, so each call looks like a new
            // change to anyone comparing counters.
            BumpModifiedCounter();
        }

        /// <summary>
        /// Subclasses of the host can call this prior to performing the operation that turns off
        /// the modified bit of an object (undo of modify, new file).
        /// </summary>
        /// <typeparam name="T">An object with an undo identifier.</typeparam>
        /// <param name="obj">The object that will be unmodified.</param>
        /// <returns>The object currently registered under the same identifier.</returns>
        protected T UndoInsertPrep<T>(T obj) where T : ICyUndoObj
        {
            return (T)GetUndoObj(obj.UndoObjId);
        }
        
        /// <summary>
        /// Subclasses call this after performing an operation that turns off the modified bit
        /// of an object (undo of modify, new file).
        /// </summary>
        /// <typeparam name="T">An ojbect with an undo identifier.</typeparam>
        /// <param name="obj">The object that has been unmodified.</param>
        protected void UndoInsertPost<T>(T obj) where T : ICyUndoObj
        {
            UnsetUndoObj(obj);
        }

        /// <summary>
        /// Subclasses call this prior to performing an operation that turns on the modified bit
        /// of an object (undo of delete, redo of create).
        /// </summary>
        /// <typeparam name="T">An object with an undo identifier.</typeparam>
        /// <param name="obj">The object that will be made modified.</param>
        protected void UndoRemovePrep<T>(T obj) where T : ICyUndoObj
        {
            SetUndoObj(obj);
        }
        
        /// <summary>
        /// Subclasses call this after performing an operation that turns on the modified bit
        /// of an object (undo of delete, redo of create).
        /// </summary>
        /// <typeparam name="T">An object with an undo identifier.</typeparam>
        /// <param name="obj">The object that has been made modified.</param>
        protected void UndoRemovePost<T>(T obj) where T : ICyUndoObj
        {
        }

        /// <summary>
        /// Subclasses call this prior to performing an operation that changes one undo object to
        /// another (undo of semantics change).
        /// </summary>
        /// <typeparam name="T">An object with an undo identifier.</typeparam>
        /// <param name="obj">The original object.</param>
        protected T UndoModifyPrep<T>(T obj) where T : ICyUndoObj
        {
            return (T)GetUndoObj(obj.UndoObjId);
        }

        /// <summary>
        /// Subclasses call this after performing an operation that changes one undo object to
        /// another (undo of semantics change).
        /// </summary>
        /// <typeparam name="T">An object with an undo identifier.</typeparam>
        /// <param name="wasActive">The original object.</param>
        /// <param name="nowActive">The object that should remain active after
        /// the operation.  This object is not guaranteed to be the same as the one passed back
        /// from the UndoModifyPrep() method (though they are guaranteed to have the same objId).</param>
        protected void UndoModifyPost<T>(T wasActive, T nowActive) where T : ICyUndoObj
        {
            UnsetUndoObj(wasActive);
            // Unset comes first because both objects share the same ID; in the other order the
            // entry for nowActive would be overwritten with null.
            SetUndoObj(nowActive);
        }

        /// <summary>
        /// Utility method that returns a managed object the undo ID of which maps to an undo object.
        /// </summary>
        /// <param name="objId">The identifier associated with object to fetch.  If the identifier
        /// is unassigned in the resource pool (is zero) or is otherwise undefined, the method
        /// returns null.</param>
        /// <returns>The undo object associated with the ID, or null if the ID was zero, undefined,
        /// or doesn't map to a valid object.</returns>
        public ICyUndoObj GetUndoObj(int objId)
        {
            // Indexes the map directly; whether an unknown ID yields null or throws depends on
            // CyDictionary's indexer.
            return m_map[objId];
        }

        /// <summary>
        /// Utility method that updates the ID of the object passed in, after if gets one assigned,
        /// in the mapping of IDs to objects.
        /// </summary>
        /// <param name="obj">The object to associate with an ID in the mapping.</param>
        public void SetUndoObj(ICyUndoObj obj)
        {
            // Assigns an ID only when the object has none, so re-registering keeps its existing ID
            // and replaces the map entry.
            if (obj.UndoObjId == 0)
                obj.UndoObjId = GetNextUndoObjId;

            obj.UndoHost = this;
            m_map[obj.UndoObjId] = obj;
        }

        /// <summary>
        /// Utility method that removes an object from the mapping of IDs to objects.
        /// </summary>
        /// <param name="obj"></param>
        public void UnsetUndoObj(ICyUndoObj obj)
        {
            obj.UndoHost = null;
            // The entry is set to null and not removed, so the ID stays in the map and later
            // lookups return null.
            m_map[obj.UndoObjId] = null;
        }
    }
#pragma warning restore 1591
}
