/*
 * Keeps a nesting counter for scoped execution and hands out a disposable that closes a scope when
 * disposed. NewScope raises the counter directly rather than through OpenScope. Subclasses decide
 * what opening, closing and executing do.
 */
using System;

namespace NorleNo.Common.Base
{
   public abstract class CyScopedExecutorBase : ICyScopedAction
   {
      private class ScopeHandler : IDisposable
      {
         public ScopeHandler(CyScopedExecutorBase parent)
         {
            m_parent = parent;
         }
         void IDisposable.Dispose()
         {
            m_parent.CloseScope();
         }
         private CyScopedExecutorBase m_parent;
      }

      protected CyScopedExecutorBase()
      {
         // A single handler is created per executor, and every NewScope call returns this same
         // instance.
         m_disposableExitor = new ScopeHandler(this);
      }
      public IDisposable NewScope()
      {
         m_counter++;
         return m_disposableExitor;
      }

      public abstract void OpenScope();
      public abstract void CloseScope();
      public abstract bool TryExecute();
      public abstract void ForceExecute();
      /// <summary>
      /// True when no scope is open; TryExecute in subclasses uses it to decide whether to run now.
      /// </summary>
      public bool EmptyScope { get { return m_counter == 0; } }

      internal int m_counter;
      
      private IDisposable m_disposableExitor;
   }
}
