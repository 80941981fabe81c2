/*
 * Counts nested suspensions per key and runs the subclass hooks only when a key's count leaves or
 * returns to zero. Suspend increments the count. On the step from zero to one it calls
 * PrepareToBeginSuspend inside m_lock, then passes that state to BeginSuspend after the lock is
 * released. Resume decrements and mirrors this with the End hooks on the step back to zero. Keys
 * must be registered in the constructor.
 */
namespace NorleNo.Common.Base {
using System;
using System.Collections.Generic;
using System.Windows.Forms;

internal abstract class CySuspendMgr<Tkey,Tstate> {
	#region ctor
	protected readonly object m_lock;
	private readonly Dictionary<Tkey, uint> m_suspendCount;
	/// <summary>
	/// Each listed key starts at count zero. A key not listed here makes any later call with it
	/// throw KeyNotFoundException from the dictionary indexer.
	/// </summary>
	protected CySuspendMgr(params Tkey[] validKeys) {
	    m_lock = new object();
		m_suspendCount = new Dictionary<Tkey, uint>();
		for (int i = 0; i < validKeys.Length; i++) {
			Tkey key = validKeys[i];
			m_suspendCount[key] = 0;
		}
	}
	#endregion
	#region abstract methods
	protected abstract Tstate PrepareToBeginSuspend(Tkey key);
	protected abstract void BeginSuspend(Tkey key, Tstate obj);
	protected abstract Tstate PrepareToEndSuspend(Tkey key);
	protected abstract void EndSuspend(Tkey key, Tstate obj);
	#endregion
	#region base version
	protected bool IsSuspendedNonLocked(Tkey key) {
		return m_suspendCount[key] != 0;
	}
	
	protected bool IsNotSuspendedNonLocked(Tkey key) {
		return !IsSuspendedNonLocked(key);
	}

	public bool IsSuspended(Tkey key) {
	    bool retVal;
	    lock (m_lock) {
		    retVal = IsSuspendedNonLocked(key);
	    }
	    return retVal;
	}
	
	public bool IsNotSuspended(Tkey key) {
		return !IsSuspended(key);
	}
	
	/// <summary>
	/// Example: Suspend, Suspend, Resume, Resume on one key moves the count to 1, 2, 1, 0. Only the
	/// first call begins the suspension and only the last ends it.
	/// </summary>
	public void Suspend(Tkey key, string source) {
		bool neededSuspend = false;
		Tstate obj = default(Tstate);
		lock (m_lock) {
			neededSuspend = IsNotSuspendedNonLocked(key);
			m_suspendCount[key] = m_suspendCount[key] + 1;
			if (neededSuspend) {
				obj = PrepareToBeginSuspend(key);
			}
		}
		if (neededSuspend) {
			BeginSuspend(key, obj);
		}
	}
	
	public void Resume(Tkey key, string source) {
		bool neededResume = false;
		Tstate obj = default(Tstate);
		lock (m_lock) {
			m_suspendCount[key] = m_suspendCount[key] - 1;
			neededResume = IsNotSuspendedNonLocked(key);
			if (neededResume) {
				obj = PrepareToEndSuspend(key);
			}
		}
		if (neededResume) {
			EndSuspend(key, obj);
		}
	}
	#endregion
}
/// <summary>
/// Registers a single key and gives it hooks that do nothing, so only the counting and IsSuspended
/// matter.
/// </summary>
internal class CySuspendDisableMethodMgr : CySuspendMgr<string,string> {
	public CySuspendDisableMethodMgr(String key) : base(new string[] { key }) { }
	protected override void BeginSuspend(string key, string obj) {
		// nothing to do
	}
	protected override void EndSuspend(string key, string obj) {
		// nothing to do
	}
	protected override string PrepareToBeginSuspend(string key) {
		return null;  // nothing to do
	}
	protected override string PrepareToEndSuspend(string key) {
		return null; // nothing to do
	}
}
}
