/*
 * Pairs a dispatch option with an optional Func<bool>; both are set once in the constructor and
 * only exposed read-only.
 */
using System;

namespace NorleNo.Common.Base
{
   public class CyIsValidDispatch
   {
      public enum CyDispatchOption
      {
         TRUE,
         FALSE,
         BASE,
         DELEGATE,
         /// <summary>
         /// Each alias shares the value of the uppercase member it names, so Always equals TRUE and
         /// both match the same switch case.
         /// </summary>
         Always = TRUE,
         Negate = FALSE,
         Predicate = BASE,
         Delegate = DELEGATE
      }
      CyIsValidDispatch.CyDispatchOption m_option;
      Func<bool> m_delegate;
      public CyIsValidDispatch.CyDispatchOption Option
      {
         get { return m_option; }
      }
      public Func<bool> Delegate
      {
         get { return m_delegate; }
      }
      public CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption option, Func<bool> dlg)
      {
         m_option = option;
         m_delegate = dlg;
      }
      /// <summary>
      /// The delegate is left null here.
      /// </summary>
      public CyIsValidDispatch(CyIsValidDispatch.CyDispatchOption option) : this(option, null) { }
   }
}
