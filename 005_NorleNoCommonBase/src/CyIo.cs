/*
 * Builds a CyErr from an exception, pairing a caller-formatted context string with the underlying
 * error message.
 */
using System;
using System.Resources;
using System.Windows.Forms;

namespace NorleNo.Common.Base
{
    static class CyIo
    {

        #region Internal Methods

        internal static CyErr ConvertException(Exception exception, string formatString, params object[] objects)
        {
            // The inner exception's message, when present, replaces the outer one's.
            string exceptionMsg = exception.InnerException != null ? exception.InnerException.Message : exception.Message;
            return new CyErr(exception, string.Format("{0}: {1}", string.Format(formatString, objects), exceptionMsg));
        }

        #endregion Internal Methods
    }
}
