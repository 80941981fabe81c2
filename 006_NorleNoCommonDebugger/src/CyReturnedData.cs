using System;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The value of an expression as the back end evaluated it.
    /// </summary>
    public class CyReturnedData
    {
        public CyReturnedData(String expression, String data)
        {
            Expression = expression;
            Data = data;
        }

        public String Expression { get; private set; }

        public String Data { get; private set; }
    }
}
