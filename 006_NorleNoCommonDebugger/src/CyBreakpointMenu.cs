/*
 * Builds a right-click menu that acts on whichever breakpoints are currently selected, offering
 * delete, enable/disable, temporary, location, condition, hit count and hardware commands. The
 * constructor obtains one command ID per action, and CreateMenuItems registers each with the
 * framework, with this object as the target that runs the handler. The Selected setter stores the
 * selection and asks the framework to refresh the links. IsValid then uses the first selected
 * breakpoint to switch the Disable/Enable text and image and to set check marks. Edits go to the
 * backend wrapper. Temporary and hardware changes remove and re-add breakpoints and then replace
 * the stored selection.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo.Common.Debugger
{
    public class CyBreakpointMenu : CyPopupMenu, ICyCommandTarget
    {
        /// <summary>
        /// Command IDs obtained in the constructor; IsValid compares incoming IDs against these to
        /// decide which command it is being asked about.
        /// </summary>
        private readonly CyCommandID ConditionId;
        private readonly CyCommandID DeleteId;
        private readonly CyCommandID DisableId;
        private readonly CyCommandID HardwareId;
        private readonly CyCommandID HitCountId;
        private readonly CyCommandID LocationId;
        private readonly CyCommandID TempId;

        /// <summary>
        /// A local copy of the breakpoint image strip, used by IsValid to swap the Disable/Enable
        /// icon; the framework's strip is registered separately for command images.
        /// </summary>
        private ImageList m_imgList;

        private NorleNoFramework m_fmk;
        /// <summary>
        /// The breakpoints the menu acts on. Most handlers read element 0, so this must be a
        /// non-empty array before any command runs.
        /// </summary>
        private CyBreakpoint[] m_selected;
        private CyBackendWrapper m_backendWrapper;

        #region Public Methods/Functions

        /// <summary>
        /// Each instance gets a fresh Guid in its unique ID. The command IDs must be assigned
        /// before CreateMenuItems, because it registers handlers under them.
        /// </summary>
        public CyBreakpointMenu(NorleNoFramework fmk, CyBackendWrapper backendWrapper)
            : base(fmk, new CyUniqueID(typeof (CyBreakpointMenu).FullName, System.Guid.NewGuid(), "Breakpoint context menu"))
        {
            m_fmk = fmk;
            m_backendWrapper = backendWrapper;
            ConditionId = CyCommandID.ObtainID("Breakpoint", "Condition");
            DeleteId = CyCommandID.ObtainID("Breakpoint", "Delete");
            DisableId = CyCommandID.ObtainID("Breakpoint", "Disable");
            HardwareId = CyCommandID.ObtainID("Breakpoint", "Hardware");
            HitCountId = CyCommandID.ObtainID("Breakpoint", "HitCount");
            LocationId = CyCommandID.ObtainID("Breakpoint", "Location");
            TempId = CyCommandID.ObtainID("Breakpoint", "Temp");
            CreateMenuItems(fmk);
        }

        /// <summary>
        /// Write-only: storing the array and then refreshing the command links lets the framework
        /// re-query the commands against the new selection.
        /// </summary>
        public CyBreakpoint[] Selected
        {
            set
            {
                m_selected = value;
                m_fmk.UpdateCommandLinks(CommandLinks);
            }
        }

        /// <summary>
        /// The strip is registered under a fixed Guid so the Delete command can refer to its icon
        /// by index and imgId. The remaining commands are text-only; Disable and Location are
        /// created non-checkable and the rest checkable.
        /// </summary>
        private void CreateMenuItems(NorleNoFramework fmk)
        {
            CyUniqueID imgId = new CyUniqueID(typeof (CyBreakpointMenu).FullName,
                new System.Guid("69F0C978-FCB5-4c44-9BCC-5412EC50233C"), "Breakpoint menu images");
            fmk.ImageStrips.Add(imgId, GarneZaImage.Breakpoint.ImageList);
            m_imgList = new ImageList();
            m_imgList.ImageSize = new Size(16, 16);
            m_imgList.Images.AddStrip(GarneZaImage.Breakpoint.ImageList);
            CreateCommand(fmk, DeleteId, cydebugmsg.breakpointmgr_menu_delete, GarneZaImage.BreakpointDelete.Index, imgId,
                Delete_Checked);
            CreateCommand(fmk, DisableId, cydebugmsg.breakpointmgr_menu_disable, false, Disable_Checked);
            CreateCommand(fmk, TempId, cydebugmsg.breakpointmgr_menu_temp, true, Temp_Checked);
            CreateCommand(fmk, LocationId, cydebugmsg.breakpointmgr_menu_location, false, Location_Checked);
            CreateCommand(fmk, ConditionId, cydebugmsg.breakpointmgr_menu_condition, true, Condition_Checked);
            CreateCommand(fmk, HitCountId, cydebugmsg.breakpointmgr_menu_hitcount, true, HitCount_Checked);
            CreateCommand(fmk, HardwareId, cydebugmsg.breakpointmgr_menu_hardware, true, Hardware_Checked);
        }

        /// <summary>
        /// Text-only overload: sets whether the command shows a check mark, registers this object
        /// as the handler target and adds the command's link to this menu.
        /// </summary>
        private void CreateCommand(NorleNoFramework fmk, CyCommandID cmdId, string text, bool checkable,
            System.EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(fmk, cmdId, text);
            cmd.CanCustomizeCreate = false;
            cmd.Checkable = checkable;
            fmk.RegisterCommandHandler(cmdId, this, handler, false);
            CommandLinks.Add(cmd.CreateCommandLink());
        }

        /// <summary>
        /// Image overload, used only for Delete: same registration as the text-only version, but
        /// the button is obtained with an image index from the strip registered under imageId.
        /// </summary>
        private void CreateCommand(NorleNoFramework fmk, CyCommandID cmdId, string text, int imageIndex,
            CyUniqueID imageId, System.EventHandler<CyCommandClickedEventArgs> handler)
        {
            CyButtonCommand cmd = CyButtonCommand.Obtain(fmk, cmdId, text, imageIndex, imageId);
            cmd.CanCustomizeCreate = false;
            fmk.RegisterCommandHandler(cmdId, this, handler, false);
            CommandLinks.Add(cmd.CreateCommandLink());
        }

        private void Delete_Checked(object sender, CyCommandClickedEventArgs args)
        {
            DeleteSelectedBrkpt();
        }
        private void Disable_Checked(object sender, CyCommandClickedEventArgs args)
        {
            // The new state is the opposite of the first breakpoint's state and is applied to all
            // of them. For example, if the first is enabled and the second disabled, both end up
            // disabled.
            bool newEnabled = !m_selected[0].Enabled;
            foreach (CyBreakpoint brkpt in m_selected)
            {
                if (brkpt.Enabled == newEnabled)
                    continue;
                break;
            }
            SetSelectedBrkptState(newEnabled);
        }
        private void Temp_Checked(object sender, CyCommandClickedEventArgs args)
        {
            // Same toggle rule as Disable, based on the first breakpoint; the change goes through
            // SetSelectedBrkptType, which recreates each breakpoint.
            bool newTemp = !m_selected[0].Temporary;
            foreach (CyBreakpoint brkpt in m_selected)
            {
                if (brkpt.Temporary == newTemp)
                    continue;
                break;
            }
            SetSelectedBrkptType(newTemp);
        }
        private void Location_Checked(object sender, CyCommandClickedEventArgs args)
        {
            Form form;
            // The breakpoint kind is taken from the first selection only. The dialog edits only
            // that first breakpoint, and anything not matched by the first four tests gets the
            // memory-watchpoint form.
            bool isFileLine = m_selected[0] is CyFileLineBreakpoint;
            bool isAddress = m_selected[0] is CyAddressBreakpoint;
            bool isFunc = m_selected[0] is CyFunctionBreakpoint;
            bool isWatch = m_selected[0] is CyWatchpoint;
            bool isMemoryWatch = m_selected[0] is CyMemoryWatchpoint;
            foreach (CyBreakpoint brkpt in m_selected)
            {
                if (isFileLine)
                {
                    if (brkpt is CyFileLineBreakpoint)
                        continue;
                    break;
                }
                if (isAddress)
                {
                    if (brkpt is CyAddressBreakpoint)
                        continue;
                    break;
                }
                if (isFunc)
                {
                    if (brkpt is CyFunctionBreakpoint)
                        continue;
                    break;
                }
                if (isWatch)
                {
                    if (brkpt is CyWatchpoint)
                        continue;
                    break;
                }
                if (brkpt is CyMemoryWatchpoint)
                    continue;
                break;
            }
            if (isFileLine)
                form = new CyBreakpointFileLineForm((CyFileLineBreakpoint)m_selected[0], m_backendWrapper);
            else if (isAddress)
                form = new CyBreakpointAddressForm((CyAddressBreakpoint)m_selected[0], m_backendWrapper);
            else if (isFunc)
                form = new CyBreakpointFunctionForm((CyFunctionBreakpoint)m_selected[0], m_backendWrapper);
            else if (isWatch)
                form = new CyBreakpointWatchForm((CyWatchpoint)m_selected[0], m_backendWrapper);
            else
                form = new CyBreakpointWatchMemForm((CyMemoryWatchpoint)m_selected[0], m_backendWrapper);
            if (form != null)
                form.ShowDialog();
        }
        private void Condition_Checked(object sender, CyCommandClickedEventArgs args)
        {
            // The dialog is prefilled with the first breakpoint's condition, and on OK the entered
            // condition is written to every selected breakpoint.
            string condition = m_selected[0].Condition;
            foreach (CyBreakpoint brkpt in m_selected)
            {
                if (condition == brkpt.Condition)
                    continue;
                break;
            }
            using (CyBreakpointConditionForm form = new CyBreakpointConditionForm(condition))
            {
                if (form.ShowDialog() == DialogResult.OK)
                    SetSelectedBrkptCondition(form.Condition);
            }

        }
        private void HitCount_Checked(object sender, CyCommandClickedEventArgs args)
        {
            // The dialog is seeded from the first breakpoint, while the accepted value is applied
            // across the whole selection.
            CyBreakpointHitCountForm form = new CyBreakpointHitCountForm(m_backendWrapper, m_selected[0]);
            if (form.ShowDialog() == DialogResult.OK)
                SetSelectedBrkptHitCount(form.HitCountCondition);
        }
        private void Hardware_Checked(object sender, CyCommandClickedEventArgs args)
        {
            //  We need to perform delete and add in the backend to properly set/unset the hardware breakpoint
            CyBreakpoint[] newBrkpts = new CyBreakpoint[m_selected.Length];
            // Each selected breakpoint is removed from and added back to the backend. The stored
            // selection is then swapped for clones whose Hardware flag is flipped, so later
            // IsValid calls read the toggled value.
            for (int i = 0; i < m_selected.Length; i++)
            {
                CyBreakpoint oldBrkpt = m_selected[i];
                m_backendWrapper.RemoveBreakpoint(oldBrkpt);
                CyBreakpoint newBrkpt = (CyBreakpoint)oldBrkpt.Clone();
                newBrkpt.Hardware = !oldBrkpt.Hardware;
                m_backendWrapper.AddBreakpoint(oldBrkpt, true);
                newBrkpts[i] = newBrkpt;
            }
            m_selected = newBrkpts;
        }

        #endregion

        #region Internal Methods/Functions

        /// <summary>
        /// Removes every selected breakpoint from the backend; m_selected itself is left as it was.
        /// </summary>
        internal void DeleteSelectedBrkpt()
        {
            foreach (CyBreakpoint brkpt in m_selected)
            {
                m_backendWrapper.RemoveBreakpoint(brkpt);
            }
        }
        /// <summary>
        /// Unlike the temporary and hardware changes, enabling is updated in place on the existing
        /// breakpoint objects.
        /// </summary>
        internal void SetSelectedBrkptState(bool enable)
        {
            foreach (CyBreakpoint brkpt in m_selected)
            {
                m_backendWrapper.UpdateBreakpointEnabled(brkpt, enable);
            }
        }
        internal void SetSelectedBrkptType(bool temp)
        {
            //  We need to perform delete and add in the backend to properly set/unset the temporary breakpoint
            CyBreakpoint[] newBrkpts = new CyBreakpoint[m_selected.Length];
            // Each breakpoint is removed, then a clone carrying the new Temporary flag is added.
            // m_selected is rebuilt from the clones so it matches what the backend now holds.
            for (int i = 0; i < newBrkpts.Length; i++)
            {
                CyBreakpoint oldBrkpt = m_selected[i];
                m_backendWrapper.RemoveBreakpoint(oldBrkpt);
                CyBreakpoint newBrkpt = (CyBreakpoint)oldBrkpt.Clone();
                newBrkpt.Temporary = temp;
                m_backendWrapper.AddBreakpoint(newBrkpt, false);
                newBrkpts[i] = newBrkpt;
            }
            m_selected = newBrkpts;
        }
        internal void SetSelectedBrkptCondition(string condition)
        {
            foreach (CyBreakpoint brkpt in m_selected)
            {
                m_backendWrapper.UpdateBreakpointCondition(brkpt, condition);
            }
        }
        /// <summary>
        /// Breakpoints whose hit count already equals the new value are skipped, so only the
        /// differing ones reach the backend.
        /// </summary>
        internal void SetSelectedBrkptHitCount(uint condition)
        {
            foreach (CyBreakpoint brkpt in m_selected)
            {
                if (brkpt.HitCount!=condition)
                    m_backendWrapper.UpdateBreakpointHitCount(brkpt, condition);
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Handlers are unregistered while m_fmk is still set; nulling it first would make that
        /// call fail. The references are then dropped.
        /// </summary>
        protected override void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                m_fmk.UnregisterAllCommandHandlers(this);
                m_fmk = null;
                m_selected = null;
                m_backendWrapper = null;
            }
            base.Dispose(wasUser);
        }

        #endregion

        #region Implementation of ICyCommandTarget

        /// <summary>
        /// Runs the handler that CreateCommand registered for the clicked command.
        /// </summary>
        void ICyCommandTarget.Execute(System.EventHandler<CyCommandClickedEventArgs> handler, object sender,
            CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }
        /// <summary>
        /// Besides answering validity, this updates each command's display from the first selected
        /// breakpoint; with no selection the updates are skipped. Delete and Location are always
        /// reported valid, and unknown IDs are not.
        /// </summary>
        bool ICyCommandTarget.IsValid(CyCommandID commandId)
        {
            if (commandId == DeleteId)
                return true;
            if (commandId == DisableId)
            {
                if (m_selected != null)
                {
                    if (m_selected[0].Enabled)
                    {
                        // Links are looked up by the command's full name. An enabled breakpoint
                        // shows "disable" with the disabled icon; otherwise the link offers
                        // "enable".
                        CommandLinks[commandId.FullName].Text = cydebugmsg.breakpointmgr_menu_disable;
                        CommandLinks[commandId.FullName].Image =
                            m_imgList.Images[GarneZaImage.BreakpointDisabled.Index];
                    }
                    else
                    {
                        CommandLinks[commandId.FullName].Text = cydebugmsg.breakpointmgr_menu_enable;
                        CommandLinks[commandId.FullName].Image = m_imgList.Images[GarneZaImage.Breakpoint.Index];
                    }
                }
                return true;
            }

            if (commandId == HardwareId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    cmd.Checked = m_selected[0].Hardware;
                }
                return false;
            }
            if (commandId == LocationId)
                return true;
            if (commandId == ConditionId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    cmd.Checked = !string.IsNullOrEmpty(m_selected[0].Condition);
                }
                return true;
            }
            if (commandId == HitCountId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    // The check mark shows only for counts above 1; for example, 1 leaves it
                    // unchecked and 3 checks it.
                    cmd.Checked = m_selected[0].HitCount > 1;
                }
                return true;
            }
            if (commandId == TempId)
            {
                if (m_selected != null)
                {
                    CyButtonCommand cmd = m_fmk.GetCommand(commandId) as CyButtonCommand;
                    cmd.Checked = m_selected[0].Temporary;
                }
                // Temporary is offered only when there is a selection and the first item is
                // neither kind of watchpoint.
                return m_selected != null && !(m_selected[0] is CyWatchpoint) && !(m_selected[0] is CyMemoryWatchpoint);
            }
            return false;
        }

        #endregion
    }
}
