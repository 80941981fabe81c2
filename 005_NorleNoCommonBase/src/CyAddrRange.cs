using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleNo.Common.Base
{
    ///<summary>
    ///Define a region (simple range) with start and size
    ///</summary>
    public class CyAddrRange
    {
        /// <summary>
        /// The range is half-open: it covers Start up to Start + Size, excluding the upper bound.
        /// For example, [16, 4] covers 16..19.
        /// </summary>
        private ulong m_start;
        private ulong m_size;

        ///<summary>
        ///Simple range - start
        ///</summary>
        public ulong Start
        {
            get { return m_start; }
            set { m_start = value; }
        }

        ///<summary>
        ///Simple range - size
        ///</summary>
        public ulong Size
        {
            get { return m_size; }
            set { m_size = value; }
        }

        /// <summary>
        /// The last address in the given range
        /// </summary>
        public ulong End { get { return m_start + m_size - 1; } }

        /// <summary>
        /// Is the size of the range 0, so, empty?
        /// </summary>
        public bool IsEmpty { get { return m_size == 0; } }

        ///<summary>
        ///Returns special case of range with all zeros as a variable
        ///</summary>
        public static readonly CyAddrRange Empty = new CyAddrRange( 0, 0 );

        // CyAddrRange definition
        /// <summary>
        /// Initializing a CyAddrRange with start and size
        /// </summary>
        /// <param name="start">Start of a Chip memory</param>
        /// <param name="size">Size of a Chip Memory</param>
        public CyAddrRange( ulong start, ulong size )
        {
            m_start = start;
            m_size = size;
        }

        /// <summary>
        /// Initializing a CyAddrRange with start and size
        /// </summary>
        /// <param name="start">Start of a Chip memory</param>
        /// <param name="size">Size of a Chip Memory</param>
        public CyAddrRange( ulong start, int size )
            : this( start, (ulong)size )
        {
        }


        // Override the ToString method.
        public override string ToString()
        {
            return "[" + m_start.ToString() + ", " + m_size.ToString() + "]";
        }

        public bool Contains( ulong addr )
        {
            // Start + Size can overflow near ulong.MaxValue, which makes the test false for every
            // address.
            return ( addr >= m_start && addr < m_start + m_size );
        }

        public override bool Equals( object obj )
        {
            if( obj == null )
                return false;

            CyAddrRange r = obj as CyAddrRange;

            return ( r != null ) && ( r.Start == Start ) && ( r.Size == Size );
        }

        public override int GetHashCode()
        {
            // Ranges that are Equals always hash the same, because the hash uses the same two
            // fields that Equals compares.
            return Start.GetHashCode() + Size.GetHashCode() * 8191;
        }

        ///<summary>
        ///Find the combination of two ranges passed in argument
        ///Use operator | to achieve this operation 
        ///</summary>
        public static CyAddrRange operator |( CyAddrRange r1, CyAddrRange r2 )
        {
            // The result is the smallest range that covers both inputs, including any gap between
            // them. For example, [0,4] | [10,2] gives [0,12].
            ulong start = Math.Min( r1.Start, r2.Start );
            ulong end = Math.Max( r1.End, r2.End );

            return new CyAddrRange( start, end - start + 1 );
        }

        ///<summary>
        ///Find the intersection of two ranges passed in argument
        ///Use operator & to achieve this operation 
        ///</summary>
        ///<return>Empty if one range is empty or if there is no overlap</return>
        public static CyAddrRange operator &( CyAddrRange r1, CyAddrRange r2 )
        {
            // Without this check, End on an empty range would be Start - 1 and the overlap tests
            // below would be wrong.
            if( r1.IsEmpty || r2.IsEmpty )
            {
                return Empty;
            }

            // Disjunk check
            if( r1.End < r2.Start )
            {
                return Empty;
            }

            if( r2.End < r1.Start )
            {
                return Empty;
            }

            // For example, [0,10] & [5,10] covers addresses 5..9, which gives [5,5].
            ulong start = Math.Max( r1.Start, r2.Start );
            ulong end = Math.Min( r1.End, r2.End );

            return new CyAddrRange( start, end - start + 1 );

        }

        ///<summary>
        ///Find the difference of two ranges passed in argument
        ///Use operator - to achieve this operation 
        ///</summary>
        ///<return>Empty if r1 is completly covered by r2</return>
        public static CyAddrRangeSet operator -( CyAddrRange r1, CyAddrRange r2 )
        {
            CyAddrRangeSet rangesinp = new CyAddrRangeSet();
            // When the result is empty, the set holds the Empty range rather than no ranges.
            if( r1.IsEmpty )
            {
                rangesinp.AddRange( Empty );
                return rangesinp;
            }

            // If whole first range is inside the second, return empty
            if( ( r1.Start >= r2.Start ) && ( r1.End <= r2.End ) )
            {
                rangesinp.AddRange( Empty );
                return rangesinp;
            }

            // If the second range is completely outside the first one, return the first
            if( ( r1.Start > r2.End ) || ( r1.End < r2.Start ) )
            {
                // AddRange here is given a start address and a size.
                rangesinp.AddRange( r1.Start, r1.Size );
                return rangesinp;
            }

            // If second range is completely inside first, return two ranges
            if( ( r1.Start < r2.Start ) && ( r1.End > r2.End ) )
            {
                // The pieces exclude r2.Start and r2.End themselves.
                rangesinp.AddRange( r1.Start, r2.Start - r1.Start );
                rangesinp.AddRange( r2.End + 1, r1.End - r2.End );
                return rangesinp;
            }

            // At this point, the two ranges have to have a single intersecting part in the middle or at some end
            // Find start of range within the second range
            ulong rangestart = ( r1.Start < r2.Start ) ? r1.Start : r2.End + 1;
            // Find the end of range within the second range
            ulong rangeend = ( rangestart == r1.Start ) ? r2.Start - 1 : r1.End;
            // assign the new range
            rangesinp.AddRange( rangestart, rangeend - rangestart + 1 );
            return rangesinp;
        }
    }
}
