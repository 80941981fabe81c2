/*
 * Gives the debugger named handles to frames of one bitmap strip, so its code can pick an image by
 * field name rather than by a bare number. Every handle is created once, as a static field, with
 * its frame number. AddImageStrips then registers that same bitmap in an image-strip directory
 * under the shared id. Code that draws an image can look the strip up by an instance's Id and take
 * frame Index from it. The set of images is fixed, because only this class can construct
 * instances.
 */
using System;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// A reference to one 16x16 frame of the debugger's image strip (cydebugmsg.breakpoints). All
    /// instances share the bitmap and the id DEBUGGER_ID, and differ only by Index.
    /// </summary>
    public class GarneZaImage
    {
        /// <summary>
        /// This is the whole strip, not a cut-out frame, so drawing code must still pick out frame
        /// Index from it.
        /// </summary>
        public readonly Bitmap ImageList;
        /// <summary>
        /// Id is the key that AddImageStrips registers the strip under. An instance's Id and Index
        /// together therefore find its frame in the directory once that call has run.
        /// </summary>
        public readonly CyUniqueID Id;
        /// <summary>
        /// Frame numbers count from zero along the strip, so Breakpoint's 2 is its third frame.
        /// </summary>
        public readonly int Index;

        /// <summary>
        /// Static field initializers run in the order they are written. So DEBUGGER_ID and m_strip
        /// must stay above the instance fields, or the constructor would copy null into Id and
        /// ImageList.
        /// </summary>
        private static readonly CyUniqueID DEBUGGER_ID = new CyUniqueID("Debugger",
                                                                        new Guid("5B7E2D91-4C3A-4E8F-A1D6-9F0B3C2E7A54"),
                                                                        "Debugger Images");
        /// <summary>
        /// The bitmap is read from the resource class once and shared by every instance.
        /// </summary>
        private static readonly Bitmap m_strip = cydebugmsg.breakpoints;

        /// <summary>
        /// Frame numbers run 0 to 64 with no gaps, and each must equal the position of its picture
        /// in the strip. A new image therefore takes the next number, and reordering the strip
        /// means renumbering these fields.
        /// </summary>
        public static readonly GarneZaImage AttachDebugTarget = new GarneZaImage(0);
        public static readonly GarneZaImage Break = new GarneZaImage(1);
        public static readonly GarneZaImage Breakpoint = new GarneZaImage(2);
        public static readonly GarneZaImage BreakpointAddress = new GarneZaImage(3);
        public static readonly GarneZaImage BreakpointCondition = new GarneZaImage(4);
        public static readonly GarneZaImage BreakpointConditionError = new GarneZaImage(5);
        public static readonly GarneZaImage BreakpointDelete = new GarneZaImage(6);
        public static readonly GarneZaImage BreakpointDeleteAll = new GarneZaImage(7);
        public static readonly GarneZaImage BreakpointDisableAll = new GarneZaImage(8);
        public static readonly GarneZaImage BreakpointDisabled = new GarneZaImage(9);
        public static readonly GarneZaImage BreakpointDisabledCondition = new GarneZaImage(10);
        public static readonly GarneZaImage BreakpointEnableAll = new GarneZaImage(11);
        public static readonly GarneZaImage BreakpointError = new GarneZaImage(12);
        public static readonly GarneZaImage BreakpointFile = new GarneZaImage(13);
        public static readonly GarneZaImage BreakpointFunction = new GarneZaImage(14);
        public static readonly GarneZaImage BreakpointTemp = new GarneZaImage(15);
        public static readonly GarneZaImage BreakpointTempCondition = new GarneZaImage(16);
        public static readonly GarneZaImage BreakpointTempConditionError = new GarneZaImage(17);
        public static readonly GarneZaImage BreakpointTempDisabled = new GarneZaImage(18);
        public static readonly GarneZaImage BreakpointTempDisabledCondition = new GarneZaImage(19);
        public static readonly GarneZaImage BreakpointTempError = new GarneZaImage(20);
        public static readonly GarneZaImage BreakpointToggle = new GarneZaImage(21);
        public static readonly GarneZaImage BreakpointWatch = new GarneZaImage(22);
        public static readonly GarneZaImage BreakpointWatchAccess = new GarneZaImage(23);
        public static readonly GarneZaImage BreakpointWatchMem = new GarneZaImage(24);
        public static readonly GarneZaImage BreakpointWatchRead = new GarneZaImage(25);
        public static readonly GarneZaImage BreakpointWatchWrite = new GarneZaImage(26);
        public static readonly GarneZaImage BreakpointWindow = new GarneZaImage(27);
        public static readonly GarneZaImage CallstackWindow = new GarneZaImage(28);
        public static readonly GarneZaImage ComponentWindow = new GarneZaImage(29);
        public static readonly GarneZaImage Continue = new GarneZaImage(30);
        public static readonly GarneZaImage CurrentLine = new GarneZaImage(31);
        public static readonly GarneZaImage DisassemblyWindow = new GarneZaImage(32);
        public static readonly GarneZaImage InterruptDisable = new GarneZaImage(33);
        public static readonly GarneZaImage InterruptEnable = new GarneZaImage(34);
        public static readonly GarneZaImage LocalWindow = new GarneZaImage(35);
        public static readonly GarneZaImage MemoryWindow = new GarneZaImage(36);
        public static readonly GarneZaImage OutputWindow = new GarneZaImage(37);
        public static readonly GarneZaImage Programmer = new GarneZaImage(38);
        public static readonly GarneZaImage ProgrammerCancel = new GarneZaImage(39);
        public static readonly GarneZaImage RebuildRun = new GarneZaImage(40);
        public static readonly GarneZaImage RegisterWindow = new GarneZaImage(41);
        public static readonly GarneZaImage Restart = new GarneZaImage(42);
        public static readonly GarneZaImage RunToLine = new GarneZaImage(43);
        public static readonly GarneZaImage SelectDebugTarget = new GarneZaImage(44);
        public static readonly GarneZaImage SoftwareBreakpoint = new GarneZaImage(45);
        public static readonly GarneZaImage SoftwareBreakpointCondition = new GarneZaImage(46);
        public static readonly GarneZaImage SoftwareBreakpointConditionError = new GarneZaImage(47);
        public static readonly GarneZaImage SoftwareBreakpointDisabled = new GarneZaImage(48);
        public static readonly GarneZaImage SoftwareBreakpointDisabledCondition = new GarneZaImage(49);
        public static readonly GarneZaImage SoftwareBreakpointError = new GarneZaImage(50);
        public static readonly GarneZaImage SoftwareBreakpointTemp = new GarneZaImage(51);
        public static readonly GarneZaImage SoftwareBreakpointTempCondition = new GarneZaImage(52);
        public static readonly GarneZaImage SoftwareBreakpointTempConditionError = new GarneZaImage(53);
        public static readonly GarneZaImage SoftwareBreakpointTempDisabled = new GarneZaImage(54);
        public static readonly GarneZaImage SoftwareBreakpointTempDisabledCondition = new GarneZaImage(55);
        public static readonly GarneZaImage SoftwareBreakpointTempError = new GarneZaImage(56);
        public static readonly GarneZaImage Start = new GarneZaImage(57);
        public static readonly GarneZaImage StartNoProg = new GarneZaImage(58);
        public static readonly GarneZaImage StepIn = new GarneZaImage(59);
        public static readonly GarneZaImage StepOut = new GarneZaImage(60);
        public static readonly GarneZaImage StepOver = new GarneZaImage(61);
        public static readonly GarneZaImage Stop = new GarneZaImage(62);
        public static readonly GarneZaImage WatchAdd = new GarneZaImage(63);
        public static readonly GarneZaImage WatchWindow = new GarneZaImage(64);

        /// <summary>
        /// Must run before any of the images is drawn through the directory.
        /// </summary>
        public static void AddImageStrips(CyImageStripDirectory direct)
        {
            // The strip object registered here is the one every instance holds in ImageList, so a
            // lookup by Id returns that same bitmap.
            direct.Add(DEBUGGER_ID, m_strip);
        }

        /// <summary>
        /// A private constructor means the 65 fields above are the only instances. Two of them can
        /// therefore be compared by reference.
        /// </summary>
        private GarneZaImage(int index)
        {
            ImageList = m_strip;
            Id = DEBUGGER_ID;
            Index = index;
        }
    }
}
