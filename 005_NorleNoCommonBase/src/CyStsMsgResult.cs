/*
 * Wraps each CyAutoStsMsgResponseType value in one shared static instance, and converts implicitly
 * in both directions. Because the constructor is private, the seven static fields are the only
 * instances, so results can be compared by reference.
 */
using NorleNo.JalneMex;
namespace NorleNo.Common.Base
{
   public class CyStsMsgResult
   {
      public static readonly CyStsMsgResult OK = new CyStsMsgResult(CyAutoStsMsgResponseType.OK);
      public static readonly CyStsMsgResult OK_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.OK_CANCEL);
      public static readonly CyStsMsgResult YES_NO = new CyStsMsgResult(CyAutoStsMsgResponseType.YES_NO);
      public static readonly CyStsMsgResult YES_NO_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.YES_NO_CANCEL);
      public static readonly CyStsMsgResult RETRY_CANCEL = new CyStsMsgResult(CyAutoStsMsgResponseType.RETRY_CANCEL);
      public static readonly CyStsMsgResult NO_DISPLAY = new CyStsMsgResult(CyAutoStsMsgResponseType.NO_DISPLAY);
      public static readonly CyStsMsgResult NOT_VALID = new CyStsMsgResult(CyAutoStsMsgResponseType.NOT_VALID);

      public CyAutoStsMsgResponseType StsMsgResponseType { get; private set; }

      private CyStsMsgResult(CyAutoStsMsgResponseType responseType)
      {
         this.StsMsgResponseType = responseType;
      }

      /// <summary>
      /// A null result throws NullReferenceException here, because the property is read on it.
      /// </summary>
      public static implicit operator CyAutoStsMsgResponseType(CyStsMsgResult result)
      {
          return result.StsMsgResponseType;
      }

      /// <summary>
      /// Maps each known enum value to its shared instance, so converting the same value twice
      /// yields the same object.
      /// </summary>
      public static implicit operator CyStsMsgResult(CyAutoStsMsgResponseType responseType)
      {
         switch (responseType)
         {
            case CyAutoStsMsgResponseType.OK: return OK;
            case CyAutoStsMsgResponseType.OK_CANCEL: return OK_CANCEL;
            case CyAutoStsMsgResponseType.YES_NO: return YES_NO;
            case CyAutoStsMsgResponseType.YES_NO_CANCEL: return YES_NO_CANCEL;
            case CyAutoStsMsgResponseType.RETRY_CANCEL: return RETRY_CANCEL;
            case CyAutoStsMsgResponseType.NO_DISPLAY: return NO_DISPLAY;
            case CyAutoStsMsgResponseType.NOT_VALID: return NOT_VALID;
            // Any enum value outside the listed cases, such as an undefined integer cast to the
            // enum, falls back to NOT_VALID.
            default: return NOT_VALID;
         }
      }
   }
}
