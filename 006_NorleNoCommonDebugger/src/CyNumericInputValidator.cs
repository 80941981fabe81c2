/*
 * Accepts a string only when CyBasic.ParseUnsignedLongStrict parses it and the value lies within
 * the inclusive range given to the constructor.
 */
using NorleNo.Common.Base;


namespace NorleNo.Common.Debugger
{
    public class CyNumericInputValidator : ICyInputValidator
    {
        public CyNumericInputValidator(ulong minVal, ulong maxVal)
        {
            m_maxVal = maxVal;
            m_minVal = minVal;
        }

        public bool IsValid(string input)
        {
            ulong val;
            bool isInputValid = CyBasic.ParseUnsignedLongStrict(input, out val);
            // Both bounds are inclusive: with min 1 and max 10, "10" passes, while "11" or text
            // that fails to parse is rejected.
            return isInputValid && (val >= m_minVal) && (val <= m_maxVal);
        }

        readonly private ulong m_minVal;
        readonly private ulong m_maxVal;
    }
}
