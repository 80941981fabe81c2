/*
 * Types for undo: the operations and actions, a helper told as each kind of undo step runs, change
 * records that undo themselves, and data that copies itself for undo. It also has a session that
 * can be cancelled, and a host and object pair in which the host looks objects up by int id and
 * applies inserts, removes and modifications.
 */
using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    // ------------------------------------------------------------------------
    internal enum CyUndoOperation
    {
        /// <summary>
        /// The internal CyUndoOperation and the public CyUndoAction name the same five steps with
        /// different spelling; CyUndoAction adds NOOP.
        /// </summary>
        Insert, 
        Remove, 
        Modify, 
        StartSession, 
        EndSession,
    }    
        

    public interface ICyUndoHelper
    {
        void DoingUndoInsert();
        void DoingUndoRemove();
        void DoingUndoModify();
        void DoingUndoStartSession();
        void DoingUndoStopSession();
    }

    // ------------------------------------------------------------------------
    public enum CyUndoAction
    {
        INSERT,
        REMOVE,
        MODIFY,
        STARTSESSION,
        STOPSESSION,
        NOOP,
    }

    // ------------------------------------------------------------------------
    public interface ICyChangeRecord
    {
        void Undo();
    }

    // ------------------------------------------------------------------------
    public interface ICyUndoData
    {
        ICyUndoData CopyForUndo();
    }

    // ------------------------------------------------------------------------
    public interface ICyUndoAction<Tdata, Ttag> where Tdata : ICyUndoData
    {
        /// <summary>
        /// Tdata must implement ICyUndoData, so an action's data can make its own copy through
        /// CopyForUndo.
        /// </summary>
        void RemoveItem(Tdata data, Ttag tag);
        void InsertItem(Tdata data, Ttag tag);
        void UpdateItem(Tdata activeData, Tdata updatedData, Ttag tag);
    }

    // ------------------------------------------------------------------------
    public interface ICyUndoSession : IDisposable
    {
        /// <summary>
        /// The session is IDisposable, so it fits a using block; Cancel is a flag that can be read
        /// and set on it.
        /// </summary>
        bool Cancel
        {
            get;
            set;
        }
    }

    // ------------------------------------------------------------------------
    [Guid("5548ee25-f70d-4253-a129-443012d234ea")]
    [CyTypeMapper]
    public interface ICyUndoHost
    {
        bool IsInUndoApply { get; }
        bool IsModified { get; }
        object EditorForUndo { get; set; }
        bool IsAssertIfModify { get; set; }
        int GetNextUndoObjId { get; }

        void StartingUndoApply();
        void FinishedUndoApply();
        void StoppingSession(bool isInSession);
        void SetIsModified(ICyUndoObj obj);
        void SetIsModifiedState(bool state);
        /// <summary>
        /// GetUndoObj takes an int id, the same type as ICyUndoObj.UndoObjId.
        /// </summary>
        ICyUndoObj GetUndoObj(int id);
        void SetUndoObj(ICyUndoObj obj);
        void UnsetUndoObj(ICyUndoObj obj);
    }

    // ------------------------------------------------------------------------
    [Guid("7771cf15-5857-4f39-934f-e4b6c1f27fb7")]
    [CyTypeMapper]
    public interface ICyUndoHost<T> : ICyUndoHost where T : ICyUndoObj
    {
        /// <summary>
        /// The generic host repeats the undo calls with T in place of ICyUndoObj, so callers get
        /// the concrete type back.
        /// </summary>
        T UndoInsert(T obj);
        T UndoRemove(T obj);
        T UndoModify(T obj);
    }

    // ------------------------------------------------------------------------
    [Guid("503b7310-0c06-4faa-8703-6b3c09efd29d")]
    [CyTypeMapper]
    public interface ICyUndoObj
    {
        int UndoObjId { get; set; }
        ICyUndoHost UndoHost { get; set; }

        void SetIsModified();
        ICyUndoObj UndoInsert(ICyUndoHost host);
        ICyUndoObj UndoRemove(ICyUndoHost host);
        ICyUndoObj UndoModify(ICyUndoHost host);
        ICyUndoObj CopyForUndo();
        void RemoveFromHost(ICyUndoHost host);
    }
}
