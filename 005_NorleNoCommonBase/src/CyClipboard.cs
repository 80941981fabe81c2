using System;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.Base;
using System.Resources;

namespace NorleNo.Common.Base
{
    // -----------------------------------------------------------------------
    [Flags]
    public enum CyCreateFlags : uint
    {
        /// <summary>
        /// Preserve and Replace are separate bits; setting both is not ruled out by the type
        /// itself.
        /// </summary>
        Preserve   = 0x1,     /* if file exists, preserve it */
        Replace    = 0x2,     /* if file exists, replace it */
    }

    // -----------------------------------------------------------------------
    [Flags]
    public enum CyCopyFlags : uint
    {
        Preserve   = 0x1,     /* if target exists, preserve it */
        Replace    = 0x2,     /* if target exists, replace it */
        /// <summary>
        /// Recursive and Shallow are also separate bits that can both be set.
        /// </summary>
        Recursive  = 0x4,
        Shallow    = 0x8,
    }

    // -----------------------------------------------------------------------
    [Flags]
    public enum CyMoveFlags : uint
    {
        Preserve   = 0x1,     /* if target exists, preserve it */
        Replace    = 0x2,     /* if target exists, replace it */
    }

    // -----------------------------------------------------------------------
    [Flags]
    public enum CyPersistentFlags : uint
    {
        /// <summary>
        /// Says whether macros in a persistent value are used or kept literal.
        /// </summary>
        UseMacros  = 0x1,
        NoMacros   = 0x2,
    }


}
