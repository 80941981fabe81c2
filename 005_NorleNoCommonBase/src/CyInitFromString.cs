using System;
using System.Linq;

namespace NorleNo.Common.Base
{
   /// <summary>
   /// Assign me to a type that can be initialized directly from a string.
   /// This should be sparingly used, as the type you assign this to will
   /// be capable of constructing itself from a string.
   /// </summary>
   public sealed class CyInitFromString : Attribute
   {
      /// <summary>
      /// Marker only; it carries no data.
      /// </summary>
      public CyInitFromString() { }
   }
}
