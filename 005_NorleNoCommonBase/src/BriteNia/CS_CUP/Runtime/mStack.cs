using System.Collections.Generic;
using System.Linq;
using System.Collections;


namespace BriteNia.CS_CUP.Runtime
{
    /// <summary>
    /// Stack with positional read access for the parser runtime.
    /// </summary>
    public class mStack : Stack
    {
        /// <summary>
        /// Stack(ICollection) pushes items in the order the source enumerates them. A source Stack
        /// enumerates from the top, so the items are reversed first to keep the source's order.
        /// </summary>
        public mStack(Stack origin) : base(origin.ToArray().Reverse().ToArray()) { }

        public object elementAt(int index)
        {
            // ToArray lists the top first, so index 0 is the top item. Each call copies the whole
            // stack.
            return this.ToArray()[index];
        }

    }
}
