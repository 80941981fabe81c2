/*
 * Runs a stored action when the outermost open scope closes, or on demand. The scope count is
 * shared with the base class, where NewScope and the disposable it returns also raise and lower
 * it.
 */
using System;

namespace NorleNo.Common.Base
{
   public class CyScopedExecutor : CyScopedExecutorBase
   {
      //
      //construction
      //
      public CyScopedExecutor(Action action)
      {
         m_action = action;
      }

      //
      //public interface
      //
      public override void OpenScope()
      {
         m_counter++;
      }

      public override void CloseScope()
      {
         // Only the close that brings the count to zero runs the action, so nested scopes run it
         // once, at the outermost exit.
         if (0 == --m_counter)
            ForceExecute();
      }

      public override bool TryExecute()
      {
         if (EmptyScope)
         {
            ForceExecute();
            return true;
         }
         return false;
      }

      public override void ForceExecute()
      {
         m_action();
      }

      //
      //data
      //
      private Action m_action;
   }
}
