/*
 * Counts nested OpenScope and CloseScope calls under one lock, and runs an action when the
 * outermost scope closes, or on demand through ForceExecute and TryExecute. The state to act on is
 * taken, and optionally reset, inside the lock. The action itself runs after the lock is released,
 * so other threads are not held on it meanwhile. CyScopedStateExecutor supplies that state as a
 * single value set through State.
 */
using System;

namespace NorleNo.Common.Base {

	public abstract class CyScopedExecutorBase<T> : CyScopedExecutorBase {

		protected object SyncHandle {
			get { return m_syncHandle; }
		}

		protected abstract T GetStateAndResetLocked();

		protected abstract void DoAction(T state);

		public override void OpenScope() {

			lock (m_syncHandle) {

				if (++m_counter == 1) {
					OnOuterScopeEnter();
				}
			}
		}

		/// <summary>
		/// Only the close that brings the counter back to 0 runs the action; inner closes just
		/// decrement it.
		/// </summary>
		public override void CloseScope() {

			bool doAction = false;
			T state = default(T);

			lock (m_syncHandle) {

				if (--m_counter == 0) {
					OnOuterScopeExit();
					doAction = true;
					state = GetStateAndResetLocked();
				}
			}

			if (doAction) {
				DoAction(state);
			}
		}

		/// <summary>
		/// Runs the action at any nesting depth, with the counter left unchanged.
		/// </summary>
		public override void ForceExecute() {

			T state;

			lock (m_syncHandle) {
				
				state = GetStateAndResetLocked();
			}

			DoAction(state);
		}

		public override bool TryExecute() {

			bool doAction = false;
			T state = default(T);

			lock (m_syncHandle) {

				if (EmptyScope) {

					doAction = true;
					state = GetStateAndResetLocked();
				}
			}

			if (doAction) {
				DoAction(state);
				return true;
			}

			return false;
		}

		virtual protected void OnOuterScopeEnter() { }

		virtual protected void OnOuterScopeExit() { }

		private readonly object m_syncHandle = new object();
	}

	public class CyScopedStateExecutor<T> : CyScopedExecutorBase<T> {

		public T State {
			get {
				lock (SyncHandle) {
					return m_state;
				}
			}
			set {
				lock (SyncHandle) {
					m_state = value;
					m_hasState = true;
				}
			}
		}

		public bool IsStateInitialized {
			get {
				return m_hasState;
			}
		}

		public CyScopedStateExecutor(Action<T> action, bool resetStateOnExit) {
			m_action = action;
			m_resetStateOnExit = resetStateOnExit;
			ResetState();
		}

		/// <summary>
		/// Called while the lock is held. With resetStateOnExit set, the next scope starts from
		/// default(T) and IsStateInitialized reads false.
		/// </summary>
		protected override T GetStateAndResetLocked() {

			T state = m_state;

			if (m_resetStateOnExit) {
				ResetState();
			}

			return state;
		}

		protected override void DoAction(T state) {
			m_action(state);
		}

		public void ResetState() {

			lock (SyncHandle) {
				m_hasState = false;
				m_state = default(T);
			}
		}

		private T m_state;
		private bool m_hasState;
		private bool m_resetStateOnExit;

		private Action<T> m_action;
	}
}
