/*
 * Pairs a start element with an inclusive end address to describe one memory range.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Base
{
    public class CyMemSection
    {
        #region Attributes

        private CyBlockElement startElement;
        private uint end;


        #endregion

        #region Constructors

        public CyMemSection(CyBlockElement startElement, uint end)
        {
            StartElement = startElement;
            EndAddress = end;
        }

        #endregion


        #region Properties

        public CyBlockElement StartElement
        {
            get { return startElement; }
            set { startElement = value; }
        }

        public uint EndAddress
        {
            get { return end; }
            set { end = value; }
        }

        /// <summary>
        /// The end is inclusive: start 0x100 and end 0x1FF give 0x100. An end below the start wraps
        /// in unsigned arithmetic.
        /// </summary>
        public uint Size
        {
            get { return EndAddress - StartElement.Address +1; }
        }
        
        #endregion
    }
}
