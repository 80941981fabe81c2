/*
 * Immutable pair of two values, exposed through read-only First and Second properties. The
 * archiver constructor sets neither field, so First and Second stay at their type defaults unless
 * the archiver fills them.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{

   [Serializable]
   [DebuggerDisplay("First={First}, Second={Second}")]
   [Guid("346B53CA-6E24-4b82-90DE-C3545284E304")]
   [CySerializable(Version = 1)]
   [CyTypeMapper]
   public class CyReadOnlyPair<T1, T2>
   {
      public T1 First { get { return m_first; } }
      public T2 Second { get { return m_second; } }
      protected CyReadOnlyPair() { }
      public CyReadOnlyPair(T1 first, T2 second)
      {
         m_first = first;
         m_second = second;
      }
      /// <summary>
      /// Leaves m_first and m_second at their defaults; values come from the archiver, if it
      /// restores the fields.
      /// </summary>
      protected CyReadOnlyPair(CyArchiver ar) { }
      protected T1 m_first;
      protected T2 m_second;
   }
}
