using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Component Name Comparer :  it sorts create instance component names as: Root, pin1, pin2, pinN, isr1, isrN
    /// It is used inside of basical wizard.
    /// </summary>
    public class CyCompNameComparer : IComparer<CyCompName>
    {
        public int Compare(CyCompName x, CyCompName y)
        {
            // A null sorts before any name.
            if (x == null && y == null)
                return 0;
            else if (x == null)
                return -1;
            else if (y == null)
                return 1;

            return x.CompareTo(y);
        }
    }
}
