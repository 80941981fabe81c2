/*
 * Raises the debugger's status messages through a CyStsMsgMgr that the caller passes in; the class
 * itself keeps no state. Every message method runs the same steps in a fixed order. It fetches the
 * localized summary and description for its id, and fills the summary's placeholders with
 * string.Format when it has arguments. CyFormatMsg then builds the full text and the documentation
 * location, and ShowMsg receives both texts, the description, the type and the button set, and
 * returns its dialog result. Each numbered method has a twin with a readable name that only
 * forwards to it, so both names always show the identical message.
 */
using NorleNo.Common.Base;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// The Debugger message manager. Each message looks up its localized text under the "dbg"
    /// key and its id, formats it and shows it, with the English text as the fallback.
    /// </summary>
    public static class dbg
    {
        /// <summary>
        /// Asks whether registers that clear on read may be read by the debugger.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0001(CyStsMsgMgr msgMgr)
        {
            // The English constants are only the fallback texts passed into the lookups. The id
            // string is what ties this method to its localized entries.
            const string summary = "Reading registers that clear when read can change the behavior of the program being debugged. Do you want to continue?";
            const string desc = "With this option the memory and register windows read registers whose contents are cleared by a read, such as status and FIFO registers. The program may then miss the values that the debugger read.";

            // The same "dbg" and "M0001" pair recurs in all four manager calls below. It must stay
            // identical in each, or the summary, description and shown message would come from
            // different entries.
            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0001", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0001", desc);

            CyDocLoc docLoc;
            // There are no arguments, so the localized summary goes to CyFormatMsg and ShowMsg
            // unchanged. Any braces in a translated text are therefore shown literally instead of
            // raising a FormatException.
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0001", CyStsMsgFormat.APPLICATION, localizedSummary);
            // The YES_NO buttons with a WARNING type make this a question, so a caller has to read
            // the returned result instead of treating the call as a plain notice.
            return msgMgr.ShowMsg("dbg", "M0001", msgFull, localizedSummary,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.YES_NO, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult CordEnabled(CyStsMsgMgr msgMgr)
        {
            // Forwards unchanged, so this name shows the same message and returns the same result
            // as M0001.
            return M0001(msgMgr);
        }

        /// <summary>
        /// A breakpoint could not be created; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0002(CyStsMsgMgr msgMgr, string reason)
        {
            const string summary = "Unable to create the breakpoint. {0}";
            const string desc = "The breakpoint was not created. Correct the location or the condition and try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0002", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0002", desc);

            // Formatting happens before CyFormatMsg, and ShowMsg gets this formatted text as its
            // short message. A null reason is inserted as an empty string, while a translation
            // that uses {1} or a higher index throws FormatException, because only one argument is
            // supplied.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0002", CyStsMsgFormat.APPLICATION, msg);
            // There is one OK button, so unlike M0001 the result offers no choice to act on.
            return msgMgr.ShowMsg("dbg", "M0002", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult BreakpointCreationError(CyStsMsgMgr msgMgr, string reason)
        {
            // Pure forwarder; the reason passes through untouched.
            return M0002(msgMgr, reason);
        }

        /// <summary>
        /// The installed programmer is older than the version the debugger needs.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0003(CyStsMsgMgr msgMgr, string minVersion)
        {
            // minVersion is plain text inserted at {0} exactly as given; no version comparison
            // takes place in this method.
            const string summary = "The installed PrivoNo Programmer is not compatible. Version {0} or later is required.";
            const string desc = "Devices cannot be programmed or debugged through the probe until a compatible version of PrivoNo Programmer is installed.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0003", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0003", desc);

            // The same single-argument formatting as M0002, with the same FormatException rule for
            // translations.
            string msg = string.Format(localizedSummary, minVersion);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0003", CyStsMsgFormat.APPLICATION, msg);
            // The flow matches the error messages; only the WARNING type differs.
            return msgMgr.ShowMsg("dbg", "M0003", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult ProgrammerNotCompatible(CyStsMsgMgr msgMgr, string minVersion)
        {
            return M0003(msgMgr, minVersion);
        }

        public static CyStsMsgDisp.CyDialogResult M0004(CyStsMsgMgr msgMgr, string reason)
        {
            // reason is appended after the fixed sentence, so a caller passing an empty string
            // gets the first sentence followed by a trailing space.
            const string summary = "Unable to change the debug target. {0}";
            const string desc = "The debug target was not changed. Check the connection to the probe and the target, then try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0004", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0004", desc);

            // The formatted text, not the raw localized summary, is what CyFormatMsg and ShowMsg
            // receive.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0004", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0004", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult UnableToChangeTarget(CyStsMsgMgr msgMgr, string reason)
        {
            return M0004(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0005(CyStsMsgMgr msgMgr, string targetPart, string projectPart)
        {
            // Two placeholders are filled in argument order: targetPart goes to {0} and
            // projectPart to {1}. The arguments ("A", "B") give "The target device A does not
            // match the project's device B.", and swapping them swaps the names in the text.
            const string summary = "The target device {0} does not match the project's device {1}.";
            const string desc = "The selected target cannot be debugged with this project. Select a matching target or change the project's device.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0005", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0005", desc);

            // A translation may place {1} before {0}, since string.Format matches by index rather
            // than by position.
            string msg = string.Format(localizedSummary, targetPart, projectPart);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0005", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0005", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DebugTargetDoesNotMatch(CyStsMsgMgr msgMgr, string targetPart, string projectPart)
        {
            // The forwarder keeps the same argument order, target first and project second.
            return M0005(msgMgr, targetPart, projectPart);
        }

        public static CyStsMsgDisp.CyDialogResult M0006(CyStsMsgMgr msgMgr, string target)
        {
            // The only argument is the target's name; no reason is taken, so the text carries no
            // cause beyond what the description says.
            const string summary = "Unable to read the silicon revision of {0}.";
            const string desc = "The device on the target could not be identified. Check the connection and the power of the target.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0006", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0006", desc);

            // A null target leaves the text as "Unable to read the silicon revision of ." because
            // string.Format prints null as empty.
            string msg = string.Format(localizedSummary, target);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0006", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0006", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult UnableToReadSiliconRev(CyStsMsgMgr msgMgr, string target)
        {
            return M0006(msgMgr, target);
        }

        public static CyStsMsgDisp.CyDialogResult M0007(CyStsMsgMgr msgMgr, string reason)
        {
            // The summary starts with its fixed sentence and appends the caller's reason at {0},
            // as in M0002.
            const string summary = "Port acquire failed. {0}";
            const string desc = "The probe could not take control of the target's debug port. Reset or power cycle the target and try again.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0007", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0007", desc);

            // The reason goes into the short message, which then feeds CyFormatMsg for the full
            // text.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0007", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0007", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult PortAcquireError(CyStsMsgMgr msgMgr, string reason)
        {
            return M0007(msgMgr, reason);
        }

        public static CyStsMsgDisp.CyDialogResult M0008(CyStsMsgMgr msgMgr)
        {
            // There is no placeholder, and neither this method nor its forwarder takes an
            // argument, so the message has no failure detail.
            const string summary = "Unable to configure the device.";
            const string desc = "The settings of the device could not be applied.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0008", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0008", desc);

            // msg is simply the localized summary; the assignment keeps the later calls the same
            // as in the formatted methods.
            string msg = localizedSummary;

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0008", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0008", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DeviceConfigureError(CyStsMsgMgr msgMgr)
        {
            return M0008(msgMgr);
        }

        /// <summary>
        /// The target could not be run or stepped; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0009(CyStsMsgMgr msgMgr, string reason)
        {
            // The {0} receives the reason. For example, "Target is not halted." gives "Unable to
            // run the target. Target is not halted."
            const string summary = "Unable to run the target. {0}";
            const string desc = "The run or step command was not carried out; the target stays as it was.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0009", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0009", desc);

            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0009", CyStsMsgFormat.APPLICATION, msg);
            // An ERROR type with a single OK button.
            return msgMgr.ShowMsg("dbg", "M0009", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult RunRequestFailed(CyStsMsgMgr msgMgr, string reason)
        {
            // Forwarder; same message and result as M0009.
            return M0009(msgMgr, reason);
        }

        /// <summary>
        /// The debug session could not be started; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0010(CyStsMsgMgr msgMgr, string reason)
        {
            // The reason is appended at {0} after the fixed sentence.
            const string summary = "Unable to start the debug session. {0}";
            const string desc = "The debugger, the debug server or the connection to the target could not be started.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0010", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0010", desc);

            // Formatting precedes the documentation lookup, so CyFormatMsg sees the finished text.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0010", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0010", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult StartRequestFailed(CyStsMsgMgr msgMgr, string reason)
        {
            // Forwarder for M0010.
            return M0010(msgMgr, reason);
        }

        /// <summary>
        /// Asks whether to attach when the project of the debug file does not open.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0011(CyStsMsgMgr msgMgr, string file)
        {
            // Formatting the file into the question gives, for "app.elf", "Unable to open the
            // project of app.elf. Do you want to attach without it?"
            const string summary = "Unable to open the project of {0}. Do you want to attach without it?";
            const string desc = "Without its project the debugger has the debug file's symbols but not the project's breakpoints and settings.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0011", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0011", desc);

            string msg = string.Format(localizedSummary, file);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0011", CyStsMsgFormat.APPLICATION, msg);
            // YES_NO again: whether to attach without the project depends on the result returned
            // here.
            return msgMgr.ShowMsg("dbg", "M0011", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.YES_NO, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult LoadProjectFailed(CyStsMsgMgr msgMgr, string file)
        {
            // Forwarder; the file name passes through unchanged.
            return M0011(msgMgr, file);
        }

        /// <summary>
        /// Asks whether to show the disassembly where the halt location has no source.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0012(CyStsMsgMgr msgMgr)
        {
            // A question without arguments, so the braces rule of M0001 applies.
            const string summary = "No source is available for the current location. Do you want to show the disassembly?";
            const string desc = "The program halted in code that has no source line, for example in a library or a startup routine.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0012", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0012", desc);

            string msg = localizedSummary;

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0012", CyStsMsgFormat.APPLICATION, msg);
            // A WARNING with YES_NO, so the returned result is the answer about showing the
            // disassembly.
            return msgMgr.ShowMsg("dbg", "M0012", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.YES_NO, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult NoSourceAvailable(CyStsMsgMgr msgMgr)
        {
            // Forwarder for M0012.
            return M0012(msgMgr);
        }

        /// <summary>
        /// Programming could not be cancelled; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0013(CyStsMsgMgr msgMgr, string reason)
        {
            // The reason fills {0}; the description states that programming continues.
            const string summary = "Unable to cancel programming. {0}";
            const string desc = "The programming goes on until it finishes.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0013", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0013", desc);

            // A single argument, so a translation may use only {0}.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0013", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0013", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult ProgramCancelError(CyStsMsgMgr msgMgr, string reason)
        {
            return M0013(msgMgr, reason);
        }

        /// <summary>
        /// The clipboard could not be written; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0014(CyStsMsgMgr msgMgr, string reason)
        {
            // The reason fills {0} after the fixed sentence.
            const string summary = "Unable to copy to the clipboard. {0}";
            const string desc = "The clipboard may be in use by another program.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0014", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0014", desc);

            // A null reason gives "Unable to copy to the clipboard. " with a trailing space.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0014", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0014", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult CopyToClipboardFailed(CyStsMsgMgr msgMgr, string reason)
        {
            return M0014(msgMgr, reason);
        }

        /// <summary>
        /// Warns that the device's revision is outdated.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0015(CyStsMsgMgr msgMgr)
        {
            // A fixed warning with no arguments and a single OK button.
            const string summary = "The target device is an early silicon revision that the debugger no longer supports fully.";
            const string desc = "Some debugger features may not work on this device. Use a device of a later revision.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0015", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0015", desc);

            // msg equals the localized summary; nothing is formatted.
            string msg = localizedSummary;

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0015", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0015", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult OutdatedDeviceRev(CyStsMsgMgr msgMgr)
        {
            return M0015(msgMgr);
        }

        /// <summary>
        /// The design's debug configuration is locked.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0016(CyStsMsgMgr msgMgr, string product, string tool)
        {
            // product fills {0} and tool fills {1}, in that order; for example ("X", "Y") gives
            // "The design is locked; X cannot use Y on it."
            const string summary = "The design is locked; {0} cannot use {1} on it.";
            const string desc = "The device's debug configuration locks the design against reprogramming and debugging.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0016", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0016", desc);

            // Exactly two arguments are supplied, so a translation that uses {2} or a higher index
            // throws FormatException.
            string msg = string.Format(localizedSummary, product, tool);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0016", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0016", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DesignLocked(CyStsMsgMgr msgMgr, string product, string tool)
        {
            // The forwarder keeps product before tool.
            return M0016(msgMgr, product, tool);
        }

        /// <summary>
        /// Programming the device failed; the reason is given.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0017(CyStsMsgMgr msgMgr, string reason)
        {
            // The reason fills {0} after the fixed sentence.
            const string summary = "Unable to program the device. {0}";
            const string desc = "Check the connection to the target and that the project was built.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0017", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0017", desc);

            // Formatted before display, like the other reason-bearing errors.
            string msg = string.Format(localizedSummary, reason);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0017", CyStsMsgFormat.APPLICATION, msg);
            return msgMgr.ShowMsg("dbg", "M0017", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.ERROR,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult ProgrammingDeviceFailed(CyStsMsgMgr msgMgr, string reason)
        {
            return M0017(msgMgr, reason);
        }

        /// <summary>
        /// Asks before all breakpoints are deleted.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0018(CyStsMsgMgr msgMgr)
        {
            // A yes/no question with no arguments; the deletion itself is not performed here.
            const string summary = "Do you want to delete all breakpoints?";
            const string desc = "Every breakpoint of the project is removed. The debugger options say whether this question is asked.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0018", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0018", desc);

            string msg = localizedSummary;

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0018", CyStsMsgFormat.APPLICATION, msg);
            // The result carries the user's yes or no, so the caller decides whether the
            // breakpoints are deleted.
            return msgMgr.ShowMsg("dbg", "M0018", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.YES_NO, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult DeleteAllBreakpoints(CyStsMsgMgr msgMgr)
        {
            return M0018(msgMgr);
        }

        /// <summary>
        /// A software breakpoint was inserted: it is written into the program's memory.
        /// </summary>
        public static CyStsMsgDisp.CyDialogResult M0019(CyStsMsgMgr msgMgr, string location)
        {
            // The location is inserted at {0} as given, with no check of its content.
            const string summary = "A software breakpoint was inserted at {0}.";
            const string desc = "A software breakpoint replaces an instruction in the program's memory; in flash it may not be hit. The debugger options say when this warning is given.";

            string localizedSummary = msgMgr.GetLocalizedSummary("dbg", "M0019", summary);
            string localizedDesc = msgMgr.GetLocalizedDesc("dbg", "M0019", desc);

            // A single argument; a null location is shown as empty.
            string msg = string.Format(localizedSummary, location);

            CyDocLoc docLoc;
            string msgFull = msgMgr.CyFormatMsg(out docLoc, "dbg", "M0019", CyStsMsgFormat.APPLICATION, msg);
            // A WARNING with only an OK button, so it informs the user without asking anything.
            return msgMgr.ShowMsg("dbg", "M0019", msgFull, msg,
                                  localizedDesc, null, CyStsMsgLevel.LEVEL_0, CyStsMsgType.WARNING,
                                  CyStsMsgResult.OK, docLoc);
        }

        public static CyStsMsgDisp.CyDialogResult SoftwareBreakpointInserted(CyStsMsgMgr msgMgr, string location)
        {
            // Forwarder; same message and result as M0019.
            return M0019(msgMgr, location);
        }
    }
}
