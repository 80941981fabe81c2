/*
 * Shows a modal dialog that lists debug probes (channels) and the chips (targets) found on them in
 * a two-level tree, and lets the user connect to a target, disconnect, port-acquire a channel or
 * change its settings. SelectDebugTarget acquires the channels, subscribes to hardware changes,
 * starts a one-second timer, fills the tree and shows the form; once the form closes it undoes
 * those steps and releases the channels. While the form is open, the timer runs a light
 * re-enumeration: if the set of hardware changed, the tree is rebuilt; otherwise the existing rows
 * are only restyled. The filter combo box decides which targets appear, and the two nested context
 * menus call back into the form through delegates handed to their constructors.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;

using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Extensions.Debugger;
using NorleNo.Common.Transport;

using NorleNo.Common.Db.DeviceDb.Catalog;
using NorleNo.JalneMex;

#endregion

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Top-level rows carry an IBrinoVexChannel in their Tag and their child rows carry an
    /// IBrinoVexTarget; the handlers below tell the two kinds apart by testing the Tag's type.
    /// </summary>
    public class CySelectDebugTargetForm : CyDialog
    {
        #region Constants

        /// <summary>
        /// Milliseconds between background re-enumerations, so 1000 gives one refresh per second.
        /// </summary>
        private const int TIEMR_INTERVAL = 1000;

        /// <summary>
        /// Position of the channel image in the tree's image list, which CreateTableView fills in
        /// the order hardware type, channel, target.
        /// </summary>
        private const int CHANNEL_IMG_INDEX = 1;
        private const int TARGET_IMG_INDEX = 2;

        #endregion

        #region Delegates

        /// <summary>
        /// Callback the menus run after they change a channel or target, so the form can refresh
        /// its labels and buttons.
        /// </summary>
        private delegate void CyPropertyChangedDelegate();
        /// <summary>
        /// Callback the channel menu uses to ask the form to port-acquire the chosen channel.
        /// </summary>
        private delegate void PortAcquireDelegate( IBrinoVexChannel channel );

        #endregion

        #region Members

        /// <summary>
        /// Source of the channel managers, the selected device and the connected target; it is set
        /// to null on Dispose.
        /// </summary>
        private CyDebugHardwareMgr m_hwMgr;
        private BrinoVexChannelMenu m_channelMenu;
        private BrinoVexTargetMenu m_targetMenu;
        private CyBackendWrapper m_backendWrapper;
        private CyStsMsgMgr m_msgMgr;
        /// <summary>
        /// A Windows Forms timer, so HandleTimerTick runs on the UI thread and can touch the tree
        /// directly.
        /// </summary>
        private Timer m_timer;

        #endregion

        #region Controls

        /// <summary>
        /// Built in code by CreateTableView rather than by the designer, so InitializeComponent
        /// never sees it.
        /// </summary>
        private CyTableView<CyTableViewRowSelector> m_tree;
        private System.ComponentModel.IContainer components;
        private CyButton m_btnConnect;
        private ComboBox m_cboDevice;
        private Label m_lblStatus;
        private Label m_lblTitle;
        private CyButton m_btnAcquire;
        private CyOkButton m_btnClose;
        private Panel m_pnlDivider;
        private CyButton m_btnApplySettings;

        #endregion

        #region Private Members

        /// <summary>
        /// ShouldShow compares the combo box's selected item against these three strings, so they
        /// must be distinct from one another.
        /// </summary>
        private readonly string m_showAll = cydebugmsg.selecttarget_combobox_all;
        private readonly string m_showCompatible = cydebugmsg.selecttarget_combobox_compatible;
        private readonly string m_showExact = cydebugmsg.selecttarget_combobox_exact;

        #endregion

        #region Constructors / Destructors / Initialization

        /// <summary>
        /// The order matters: the manager fields are assigned before the combo box gets its index.
        /// Setting SelectedIndex fires SelectedIndexChanged, which runs UpdateDisplay and needs
        /// m_hwMgr. The tree's selection handler is attached last, so row selection during that
        /// first rebuild does not touch the buttons.
        /// </summary>
        internal CySelectDebugTargetForm( CyDebugHardwareMgr hwMgr, CyStsMsgMgr msgMgr, CyBackendWrapper backendWrapper )
        {
            InitializeComponent();
            AddHelp( "Debugger/Select_Debug_Target.htm" );

            CreateTableView();

            CreateControl();

            m_hwMgr = hwMgr;
            m_msgMgr = msgMgr;
            m_backendWrapper = backendWrapper;

            m_lblStatus.Text = string.Empty;
            m_lblTitle.Text = string.Empty;

            // Enter closes the form through m_btnClose with DialogResult.OK. Escape is caught
            // first in ProcessCmdKey and gives Cancel instead.
            CancelButton = m_btnClose;
            AcceptButton = m_btnClose;

            m_cboDevice.Items.Add( m_showAll );
            m_cboDevice.Items.Add( m_showCompatible );
            m_cboDevice.Items.Add( m_showExact );
            // Index 0 is "show all", so every target of a supported channel is listed at first.
            m_cboDevice.SelectedIndex = 0;

            // The target menu's connect and disconnect items run this form's Connect and
            // Disconnect, which act on the tree's current selection.
            m_channelMenu = new BrinoVexChannelMenu( new CyPropertyChangedDelegate( MenuSettingsChanged ), new PortAcquireDelegate( RunPortAcquire ) );
            m_targetMenu = new BrinoVexTargetMenu( m_msgMgr, new BrinoVexTargetMenu.TargetAcquisitionChange( Connect ), new BrinoVexTargetMenu.TargetAcquisitionChange( Disconnect ), new CyPropertyChangedDelegate( MenuPropertyChanged ) );

            // Created but not started; SelectDebugTarget starts it only while the dialog is shown.
            m_timer = new Timer();
            m_timer.Interval = TIEMR_INTERVAL;

            m_tree.DoubleClick += new EventHandler( m_tree_DoubleClick );
            m_tree.MouseClick += new MouseEventHandler( m_tree_HandleMouseClick );
            m_tree.Selection.SelectionChanged += new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>( m_tree_SelectionChanged );
            m_timer.Tick += new EventHandler( HandleTimerTick );
        }

        /// <summary>
        /// Runs the dialog as a whole. It acquires the channels, starts watching hardware events
        /// and the timer, fills the tree and blocks in ShowDialog. Afterwards it stops the timer,
        /// unsubscribes and releases the channels. It returns the dialog result: OK from the close
        /// button or Enter, Cancel from Escape.
        /// </summary>
        public DialogResult SelectDebugTarget( IWin32Window parent )
        {
            // The result is kept until after the first selection below, because selecting a row
            // rewrites both labels.
            bool acquire = BrinoVexUtils.AcquireChannels();

            // Subscribed only for the life of the dialog and removed after ShowDialog returns.
            m_hwMgr.HardwareChanged += new EventHandler( hwMgr_HardwareChanged );

            m_timer.Start();

            UpdateDisplay();

            // initial setup of selection is channel and first item if available
            if( m_tree.Rows.Count > 0 && ( m_tree.Selection == null ||
                m_tree.Selection.SelectedItem == null ) )
            {
                // Selecting the first channel fires SelectionChanged, which fills the title,
                // status text and channel buttons.
                m_tree.Selection.SelectedItem = m_tree.Rows[ 0 ];
            }

            if( !acquire )
            {
                // Written after the initial selection so the selection handler does not overwrite
                // this failure text.
                m_lblTitle.Text = "Port Acquire Failed";
                m_lblStatus.Text = "Device may not be connected or the port may be in use by another application.\r\n\r\nPossible Solutions:\r\n1. Check cable connections\r\n2. Close any application that uses the port such as PrivoNo Programmer";
            }

            DialogResult result = ShowDialog( parent );

            m_timer.Stop();

            // Removing with a new delegate instance works because delegates compare equal on
            // target and method.
            m_hwMgr.HardwareChanged -= new EventHandler( hwMgr_HardwareChanged );

            IBrinoVexTarget target = m_hwMgr.SelectedTarget;
            // With no connected target, null is passed as the channel.
            IBrinoVexChannel channel = ( target == null ) ? null : target.Channel;
            BrinoVexUtils.UnAcquireChannels( channel );

            return result;
        }

        #endregion

        #region Create and Update Tree

        /// <summary>
        /// Builds the single-column tree without headers and loads its images. The dialog icon is
        /// taken from the same image strip.
        /// </summary>
        private void CreateTableView()
        {
            m_tree = new CyTableView<CyTableViewRowSelector>();
            m_tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            m_tree.Location = new Point( 0, 0 );
            m_tree.Margin = new Padding( 5 );
            m_tree.Name = "m_tree";
            m_tree.ShowLines = true;
            m_tree.Size = new Size( 330, 285 );
            m_tree.TabIndex = 5;

            CyTableViewColumn column = new CyTableViewColumn();
            column.SizeMode = CyTableViewSizeMode.Fill;
            m_tree.Columns.Add( column );

            m_tree.ColumnHeadersVisible = false;
            m_tree.RowHeadersVisible = false;
            m_tree.BackColor = SystemColors.Window;
            m_tree.ShowRootLine = false;
            m_tree.LineStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            m_tree.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;

            Controls.Add( m_tree );

            ImageList imageList = new ImageList();
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            // The strip is split into equal-width images, and BrinoVexImage supplies the index of
            // each one.
            imageList.Images.AddStrip( BrinoVexImage.DebugTarget.ImageList );

            // The tree images are added in the order hardware type, channel, target, giving
            // indices 0, 1 and 2. RebuildTree passes 1 for channel rows and 2 for target rows.
            m_tree.Images.AddImage( imageList.Images[ BrinoVexImage.DebugHWType.Index ] );
            m_tree.Images.AddImage( imageList.Images[ BrinoVexImage.DebugChannel.Index ] );
            m_tree.Images.AddImage( imageList.Images[ BrinoVexImage.DebugTarget.Index ] );

            Image icon = imageList.Images[ BrinoVexImage.DebugTarget.Index ];
            Icon ico = System.Drawing.Icon.FromHandle( ( ( Bitmap )icon ).GetHicon() );
            Icon = ico;

            //Clean up the Unmanaged code space.
            CyPInvoke.DestroyIcon( ico.Handle );
        }

        /// <summary>
        /// Appends a row with one read-only text cell and an image, and returns it so the caller
        /// can add child rows under it. Each row gets its own style object, so the colour changes
        /// made in UpdateDeviceRowDisplay affect only that row.
        /// </summary>
        private CyTableViewRow AddRow( string name, int imageIndex, object tag, CyTableViewRowCollection collection )
        {
            CyTableViewTextCell cell = new CyTableViewTextCell( false );
            cell.Text = name;
            cell.Readonly = true;
            cell.ErrorIconAlignment = CyErrorIconAlignment.Right;

            CyTableViewRow row = new CyTableViewRow();
            row.Cells.Add( cell );
            row.ImageIndex = imageIndex;
            row.Tag = tag;
            row.DefaultCellStyle = new CyTableViewStyle();

            collection.Add( row );

            return row;
        }

        /// <summary>
        /// Full refresh: a detailed enumeration followed by a rebuild. It runs after a filter
        /// change, a hardware-changed event, a port acquire and an apply of settings.
        /// </summary>
        private void UpdateDisplay()
        {
            ReEnumerateAll( true );

            RebuildTree();
        }

        /// <summary>
        /// Rebuilds the rows from the channel managers and keeps the selection by comparing each
        /// new Tag by reference with the old one. If the previously selected channel or target is
        /// gone, the selection stays null and the selection handler clears the labels.
        /// </summary>
        private void RebuildTree()
        {
            object selectedTag = ( m_tree.Selection.SelectedItem == null ) ? null : m_tree.Selection.SelectedItem.Tag;

            // The selection is dropped before the rows are cleared, so it never points at a
            // removed row.
            m_tree.Selection.SelectedItem = null;
            m_tree.Rows.Clear();

            foreach( ICyChannelMgr channelMgr in m_hwMgr.ChannelManagers )
            {
                foreach( IBrinoVexChannel channel in channelMgr.Channels )
                {
                    bool supported = false;
                    IEnumerable<CyAutoDbgProtocol> types = channel.SupportedTransferTypes;
                    foreach( CyAutoDbgProtocol type in types )
                    {
                        // A probe is listed only if at least one of its transfer types is a debug
                        // protocol (SWD/JTAG of the ARM targets, or the 8051 ones); probes with none
                        // are hidden together with all their chips.
                        supported |= ( type == CyAutoDbgProtocol.R8051_Debugger || type == CyAutoDbgProtocol.KIT051_Bootloader ||
                                       type == CyAutoDbgProtocol.SWD || type == CyAutoDbgProtocol.JTAG );
                    }

                    if( supported )
                    {
                        // Image index 1 is the channel image loaded in CreateTableView.
                        CyTableViewRow channelRow = AddRow( channel.Name, 1, channel, m_tree.Rows );

                        // selectedTag is typed as object, so this is a reference comparison with
                        // the channel that was selected before the rebuild.
                        if( channel == selectedTag )
                        {
                            m_tree.Selection.SelectedItem = channelRow;
                        }

                        UpdateChannelRowDisplay( channelRow );

                        foreach( IBrinoVexTarget device in channel.Targets )
                        {
                            if( ShouldShow( device ) )
                            {
                                // Target rows are added under their channel row, so each target
                                // row has no children of its own.
                                CyTableViewRow deviceRow = AddRow( device.DisplayName, 2, device, channelRow.Rows );

                                UpdateDeviceRowDisplay( deviceRow );

                                if( device == selectedTag )
                                {
                                    m_tree.Selection.SelectedItem = deviceRow;
                                }

                                // The warning is set after UpdateDeviceRowDisplay. That method
                                // never overwrites a Warning (it clears text only for Info and
                                // sets text only when empty), so the warning survives the timer's
                                // restyling.
                                if( ( device is ICySupportedTarget ) )
                                {
                                    CyDcSiliconRev siliconRev;
                                    CyErr err = ( ( ICySupportedTarget )device ).GetSiliconRevision( out siliconRev );
                                    if( err.IsNotOk )
                                    {
                                        deviceRow.Cells[ 0 ].ErrorType = CyTableViewCell.CyErrType.Warning;
                                        deviceRow.Cells[ 0 ].ErrorText = err.Message;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            m_tree.ExpandAll();
        }

        /// <summary>
        /// Gives NoMatch for any target that is not ICyUsableTarget or cannot be used, whatever its
        /// ID. Only usable targets are compared with the selected device.
        /// </summary>
        private CyIdMatchType IsMatch( IBrinoVexTarget device )
        {
            if( device is ICyUsableTarget && ( ( ICyUsableTarget )device ).CanUse )
            {
                return m_hwMgr.IdMatch( m_hwMgr.SelectedDevice, device );
            }
            return CyIdMatchType.NoMatch;
        }

        /// <summary>
        /// "All" shows every target. "Exact" shows only ExactMatch. "Compatible" shows ExactMatch
        /// or CompatibleMatch. Unlike IsMatch, this ignores CanUse, so an unusable target with a
        /// matching ID is still listed, but greyed out.
        /// </summary>
        private bool ShouldShow( IBrinoVexTarget device )
        {
            string method = ( string )m_cboDevice.SelectedItem;
            if( method == m_showAll )
            {
                return true;
            }

            CyIdMatchType match = m_hwMgr.IdMatch( m_hwMgr.SelectedDevice, device );

            return match == CyIdMatchType.ExactMatch ||
                ( ( method == m_showCompatible ) && ( match == CyIdMatchType.CompatibleMatch ) );
        }

        /// <summary>
        /// Restyles one target row. A target with any match becomes editable and normal-coloured.
        /// Otherwise the row becomes read-only and grey and gets an Info note saying why, taken
        /// from the unsupported target's description, the "unusable" text or the ID-mismatch text.
        /// The read-only flag later decides whether the Connect button is visible.
        /// </summary>
        private void UpdateDeviceRowDisplay( CyTableViewRow deviceRow )
        {
            IBrinoVexTarget tag = deviceRow.Tag as IBrinoVexTarget;

            CyIdMatchType match = IsMatch( tag );

            if( match != CyIdMatchType.NoMatch )
            {
                deviceRow.Readonly = false;
                deviceRow.DefaultCellStyle.ForeColor = SystemColors.ControlText;
                // Only an Info note is cleared, so a Warning from a failed silicon-revision read
                // stays on a row that now matches.
                if( deviceRow.Cells[ 0 ].ErrorType == CyTableViewCell.CyErrType.Info )
                {
                    deviceRow.Cells[ 0 ].ErrorText = string.Empty;
                }
            }
            else
            {
                deviceRow.Readonly = true;
                deviceRow.DefaultCellStyle.ForeColor = SystemColors.GrayText;
                // A note is written only when the cell has no text, so an existing Warning is not
                // replaced by an Info note.
                if( string.IsNullOrEmpty( deviceRow.Cells[ 0 ].ErrorText ) )
                {
                    deviceRow.Cells[ 0 ].ErrorType = CyTableViewCell.CyErrType.Info;
                    ICyUsableTarget usable = tag as ICyUsableTarget;
                    if( usable != null && !usable.CanUse )
                    {
                        if( usable is CyUnsupportedTarget )
                        {
                            deviceRow.Cells[ 0 ].ErrorText = ( ( IBrinoVexTarget )usable ).Description;
                        }
                        else
                        {
                            deviceRow.Cells[ 0 ].ErrorText = cydebugmsg.selecttarget_unusable;
                        }
                    }
                    else
                    {
                        // Reached for a usable target whose ID does not match the selected
                        // device's part number.
                        deviceRow.Cells[ 0 ].ErrorText = string.Format( cydebugmsg.selecttarget_idmismatch, m_hwMgr.SelectedDevice.PartNumber );
                    }
                }
            }

            // The connected target is found by reference; its row shows its name followed by the
            // "connected" text.
            deviceRow.Cells[ 0 ].Value = ( tag == m_hwMgr.SelectedTarget ) ? tag.DisplayName + " " + cydebugmsg.selecttarget_connected : tag.DisplayName;
        }

        /// <summary>
        /// Sets an Info note on a channel row when its target interface is unpowered and clears the
        /// note otherwise. The Tag is used without a null check, because only channel rows are
        /// passed in.
        /// </summary>
        private void UpdateChannelRowDisplay( CyTableViewRow channelRow )
        {
            IBrinoVexChannel tag = channelRow.Tag as IBrinoVexChannel;

            channelRow.Cells[ 0 ].ErrorType = CyTableViewCell.CyErrType.Info;
            channelRow.Cells[ 0 ].ErrorText =
                ( tag.TargetInterfacePowered == BrinoVexPowered.UNPOWERED ) ? cydebugmsg.selecttarget_nopower : string.Empty;
        }

        /// <summary>
        /// Connects to the target in the selected row if it is a supported target, is not already
        /// connected and matches the selected device; otherwise it explains why it did not connect.
        /// It returns whether any target is connected afterwards, not whether this call changed the
        /// target.
        /// </summary>
        private bool Connect()
        {
            Cursor.Current = Cursors.WaitCursor;

            ICySupportedTarget newTarget = null;

            if( ( m_tree.Selection.SelectedItem != null ) && ( m_tree.Selection.SelectedItem.Tag is ICySupportedTarget ) )
            {
                newTarget = ( ICySupportedTarget )m_tree.Selection.SelectedItem.Tag;
                // Choosing the target that is already connected does nothing except refresh the
                // labels.
                if( newTarget != m_hwMgr.SelectedTarget )
                {
                    if( m_hwMgr.IdMatch( m_hwMgr.SelectedDevice, ( IBrinoVexTarget )newTarget ) != CyIdMatchType.NoMatch )
                    {
                        CyErr outError = m_hwMgr.SelectTarget( newTarget );
                        if( outError.IsOk )
                        {
                            // Every target row is restyled so the "connected" text moves from the
                            // old target to the new one.
                            foreach( CyTableViewRow channelRow in m_tree.Rows )
                            {
                                foreach( CyTableViewRow deviceRow in channelRow.Rows )
                                {
                                    UpdateDeviceRowDisplay( deviceRow );
                                }
                            }
                        }
                        else
                        {
                            dbg.UnableToChangeTarget( m_msgMgr, outError.Message );
                        }
                    }
                    else
                    {
                        ICyDcDevice selectedDevice = m_hwMgr.SelectedDevice;
                        CyDcSiliconRev siliconRev;
                        CyErr err = newTarget.GetSiliconRevision( out siliconRev );
                        // When the revision can be read, the catalog lookup by silicon ID and
                        // revision gives the chip's part number for the mismatch message.
                        if( err.IsOk && siliconRev != 0 )
                        {
                            ICyDcDevice targetDevice = CyDcPlugin.GetAppPlugin().DeviceCatalog.GetDevice( newTarget.CypressSiliconID, siliconRev );
                            dbg.DebugTargetDoesNotMatch( m_msgMgr, targetDevice.PartNumber, selectedDevice.PartNumber );
                        }
                        else if( m_hwMgr.SelectedTarget != null )
                        {
                            // In this case the message names the currently connected target, not
                            // the chosen one.
                            dbg.UnableToReadSiliconRev( m_msgMgr, m_hwMgr.SelectedTarget.DisplayName );
                        }
                        else
                        {
                            dbg.UnableToReadSiliconRev( m_msgMgr, "unknown target" );
                        }
                    }
                }
            }

            Cursor.Current = Cursors.Arrow;

            // Refreshes the labels and the Connect/Disconnect text; the handler ignores its
            // arguments, so nulls are passed.
            m_tree_SelectionChanged( null, null );
            return m_hwMgr.SelectedTarget != null;
        }

        /// <summary>
        /// Releases the connected target and removes the "connected" text from every target row,
        /// even if the release reported an error. It returns whether the release succeeded.
        /// </summary>
        private bool Disconnect()
        {
            CyErr outError = m_hwMgr.ReleaseTarget();

            if( outError.IsNotOk )
            {
                dbg.UnableToChangeTarget( m_msgMgr, outError.Message );
            }

            foreach( CyTableViewRow channelRow in m_tree.Rows )
            {
                foreach( CyTableViewRow deviceRow in channelRow.Rows )
                {
                    deviceRow.Cells[ 0 ].Value = ( ( IBrinoVexTarget )deviceRow.Tag ).DisplayName;
                }
            }

            m_tree_SelectionChanged( null, null );
            return outError.IsOk;
        }

        /// <summary>
        /// Port-acquires a channel using the acquire data of the active debugger's backend, reports
        /// any error and rebuilds the tree. If the selection is still a channel with targets, it
        /// selects the first usable target, or else the first target. A selected target row has no
        /// children, so the selection is left as it is.
        /// </summary>
        private void RunPortAcquire( IBrinoVexChannel channel )
        {
            GarneZaPlugin plugin = GarneZaPlugin.GetAppPlugin();
            CyPortAcquireData data = plugin.ActiveDebugger.Backend.DeviceHardware.PortAcquireData;
            CyErr outError = m_hwMgr.PerformPortAcquire( channel, data );
            if( outError.IsNotOk )
            {
                dbg.PortAcquireError( m_msgMgr, outError.Message );
            }

            UpdateDisplay();

            // select first item if something is available
            CyTableViewRow row = m_tree.Selection.SelectedItem;
            if( row != null && row.Rows.Count > 0 )
            {
                // find first available item, rather than just selecting first one
                bool selected = false;
                for( int i = 0; ( i < row.Rows.Count ) && !selected; i++ )
                {
                    ICyUsableTarget device = row.Rows[ i ].Tag as ICyUsableTarget;
                    if( device != null && device.CanUse )
                    {
                        m_tree.Selection.SelectedItem = row.Rows[ i ];
                        selected = true;
                    }
                }
                if( !selected )
                {
                    m_tree.Selection.SelectedItem = row.Rows[ 0 ];
                }
            }
        }

        /// <summary>
        /// Applies the channel's properties, reports a failure and rebuilds the tree so any change
        /// in the found targets shows.
        /// </summary>
        private void ApplySettings( IBrinoVexChannel channel )
        {
            bool outcome = channel.ApplyAllProperties();
            if( !outcome )
            {
                dbg.DeviceConfigureError( m_msgMgr );
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Assumes a row is selected; it is called only from the target branch of the selection
        /// handler.
        /// </summary>
        private void UpdateConnectionState()
        {
            m_btnConnect.Text = ( m_tree.Selection.SelectedItem.Tag == m_hwMgr.SelectedTarget ) ?
                cydebugmsg.selecttarget_disconnect : cydebugmsg.selecttarget_connect;
        }

        /// <summary>
        /// Applies the properties of every channel of every manager, not only the one whose menu
        /// was used, then refreshes the labels.
        /// </summary>
        private void MenuSettingsChanged()
        {
            foreach( ICyChannelMgr channelMgr in m_hwMgr.ChannelManagers )
            {
                foreach( IBrinoVexChannel channel in channelMgr.Channels )
                {
                    channel.ApplyAllProperties();
                }
            }

            MenuPropertyChanged();
        }

        private void MenuPropertyChanged()
        {
            if( m_tree.Selection.SelectedItem != null )
            {
                m_tree_SelectionChanged( null, null );
            }
        }

        /// <summary>
        /// detailedSearch is true for full updates and false on timer ticks. The return value tells
        /// whether the enumeration changed the hardware data.
        /// </summary>
        private bool ReEnumerateAll( bool detailedSearch )
        {
            bool datachanged;
            m_hwMgr.EnumerateAllChannels( detailedSearch, out datachanged );
            return datachanged;
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Detaches every handler attached in the constructor and designer code and disposes both
        /// menus.
        /// </summary>
        protected override void Dispose( bool wasUser )
        {
            if( wasUser )
            {
                if( components != null )
                {
                    components.Dispose();
                }

                m_tree.DoubleClick -= new EventHandler( m_tree_DoubleClick );
                m_tree.MouseClick -= new MouseEventHandler( m_tree_HandleMouseClick );
                m_tree.Selection.SelectionChanged -= new EventHandler<CyTableViewSelectionEventArgs<CyTableViewRow>>( m_tree_SelectionChanged );
                m_cboDevice.SelectedIndexChanged -= new EventHandler( m_cboDevice_SelectedIndexChanged );
                m_btnConnect.Click -= new EventHandler( m_btnConnect_Click );
                m_btnAcquire.Click -= new EventHandler( m_btnAcquire_Click );
                m_timer.Tick -= new EventHandler( HandleTimerTick );

                m_channelMenu.Dispose();
                m_channelMenu = null;

                m_targetMenu.Dispose();
                m_targetMenu = null;

                m_hwMgr = null;
                m_msgMgr = null;
            }

            base.Dispose( wasUser );
        }

        /// <summary>
        /// Toggles the connection: if the selected row is the connected target, it disconnects;
        /// otherwise it connects. The selection is dereferenced without a check, because the button
        /// is shown only when a target row is selected.
        /// </summary>
        void m_btnConnect_Click( object sender, EventArgs e )
        {
            if( ( m_tree.Selection.SelectedItem.Tag as IBrinoVexTarget ) == m_hwMgr.SelectedTarget )
            {
                Disconnect();
            }
            else
            {
                Connect();
            }
        }

        /// <summary>
        /// Only a selected channel row is acted on; the button is shown only for channel rows.
        /// </summary>
        void m_btnAcquire_Click( object sender, EventArgs e )
        {
            if( m_tree.Selection.SelectedItem != null && ( m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel ) )
            {
                RunPortAcquire( m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel );
            }
        }

        private void m_btnApplySettings_Click( object sender, EventArgs e )
        {
            if( m_tree.Selection.SelectedItem != null )
            {
                IBrinoVexChannel channel = m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel;
                if( channel != null )
                {
                    // The channel's own settings step runs first, then ApplySettings pushes the
                    // settings and rebuilds the tree.
                    channel.ConfigureProperties();
                    ApplySettings( channel );
                }
            }
        }

        /// <summary>
        /// The menu is chosen by the current selection, not by the row under the cursor. A channel
        /// row gets the channel menu and a target row gets the target menu, which first updates its
        /// enabled items through Selected.
        /// </summary>
        private void m_tree_HandleMouseClick( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Right && m_tree.Selection.SelectedItem != null )
            {
                if( m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel )
                {
                    m_channelMenu.Selected = m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel;
                    m_channelMenu.Show( m_tree, new Point( e.X, e.Y ) );
                }
                else if( m_tree.Selection.SelectedItem.Tag is IBrinoVexTarget )
                {
                    m_targetMenu.Selected = m_tree.Selection.SelectedItem.Tag as IBrinoVexTarget;
                    m_targetMenu.Show( m_tree, new Point( e.X, e.Y ) );
                }
            }
        }

        /// <summary>
        /// Double-click tries to connect; on a channel row Connect only refreshes the labels.
        /// </summary>
        private void m_tree_DoubleClick( object sender, EventArgs e )
        {
            Connect();
        }

        /// <summary>
        /// Hides all three buttons and then shows the ones the selected row calls for. A channel
        /// row gets Acquire and Apply Settings with its status report. A target row gets Connect,
        /// if it is not read-only, with its description and a compatible-match note.
        /// </summary>
        private void m_tree_SelectionChanged( object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e )
        {
            m_btnConnect.Visible = false;
            m_btnAcquire.Visible = false;
            m_btnApplySettings.Visible = false;

            if( m_tree.Selection.SelectedItem == null )
            {
                m_lblTitle.Text = string.Empty;
                m_lblStatus.Text = string.Empty;
                return;
            }

            if( m_tree.Selection.SelectedItem.Tag is IBrinoVexChannel )
            {
                m_btnAcquire.Visible = true;
                m_btnApplySettings.Visible = true;
                m_btnAcquire.Text = cydebugmsg.selecttarget_acquire;

                IBrinoVexChannel channel = m_tree.Selection.SelectedItem.Tag as IBrinoVexChannel;

                m_lblTitle.Text = channel.Name;
                m_lblStatus.Text = channel.GetStatusReport( false );
            }
            else if( m_tree.Selection.SelectedItem.Tag is IBrinoVexTarget )
            {
                IBrinoVexTarget target = m_tree.Selection.SelectedItem.Tag as IBrinoVexTarget;

                m_lblTitle.Text = target.DisplayName;
                m_lblStatus.Text = target.Description;
                if( IsMatch( target ) == CyIdMatchType.CompatibleMatch )
                {
                    m_lblStatus.Text += Environment.NewLine + string.Format( cydebugmsg.compatible_target_status, m_hwMgr.SelectedDevice ) + Environment.NewLine;
                }

                m_btnConnect.Visible = !m_tree.Selection.SelectedItem.Readonly;
                UpdateConnectionState();
            }
        }

        private void m_cboDevice_SelectedIndexChanged( object sender, EventArgs e )
        {
            UpdateDisplay();
        }

        /// <summary>
        /// Hardware events may arrive on another thread; the handler re-posts itself through the
        /// thread manager and does the rebuild only on the thread that owns the form.
        /// </summary>
        private void hwMgr_HardwareChanged( object sender, EventArgs e )
        {
            if( m_backendWrapper.ThreadManager.InvokeRequired )
            {
                m_backendWrapper.ThreadManager.AsyncInvoke( new EventHandler( hwMgr_HardwareChanged ), sender, e );
                return;
            }

            UpdateDisplay();
        }

        /// <summary>
        /// Regular refresh driven by the timer. The timer is stopped during the work, so a slow
        /// enumeration cannot stack up ticks.
        /// </summary>
        void HandleTimerTick( object sender, EventArgs e )
        {
            // Stop the timer while processing; it is resumed at the end.
            m_timer.Stop();

            // Light enumeration. A change rebuilds the tree; otherwise the rows are only restyled
            // in place, which keeps the current selection without a rebuild.
            bool datachanged = ReEnumerateAll( false );

            if( datachanged )
            {
                RebuildTree();
            }
            else
            {
                foreach( CyTableViewRow channelRow in m_tree.Rows )
                {
                    foreach( CyTableViewRow deviceRow in channelRow.Rows )
                    {
                        UpdateDeviceRowDisplay( deviceRow );
                    }

                    UpdateChannelRowDisplay( channelRow );
                }
            }

            m_timer.Start();
        }

        /// <summary>
        /// Process a command key.
        /// </summary>
        protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
        {
            // Escape is handled here, so the dialog closes with Cancel, whereas the close button
            // gives OK.
            if( keyData == Keys.Escape )
            {
                DialogResult = DialogResult.Cancel;
                Close();
                return true;
            }

            return base.ProcessCmdKey( ref msg, keyData );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Creates the designer-laid-out buttons, combo box, labels and divider and wires their
        /// click and selection handlers; the tree is added separately in CreateTableView.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CySelectDebugTargetForm ) );
            this.m_btnConnect = new NorleNo.Common.Base.Controls.CyButton();
            this.m_cboDevice = new System.Windows.Forms.ComboBox();
            this.m_lblStatus = new System.Windows.Forms.Label();
            this.m_lblTitle = new System.Windows.Forms.Label();
            this.m_btnAcquire = new NorleNo.Common.Base.Controls.CyButton();
            this.m_btnClose = new NorleNo.Common.Base.Controls.CyOkButton();
            this.m_pnlDivider = new System.Windows.Forms.Panel();
            this.m_btnApplySettings = new NorleNo.Common.Base.Controls.CyButton();
            this.SuspendLayout();
            // 
            // m_btnConnect
            // 
            resources.ApplyResources( this.m_btnConnect, "m_btnConnect" );
            this.m_btnConnect.Name = "m_btnConnect";
            this.m_btnConnect.Click += new System.EventHandler( this.m_btnConnect_Click );
            // 
            // m_cboDevice
            // 
            resources.ApplyResources( this.m_cboDevice, "m_cboDevice" );
            this.m_cboDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_cboDevice.FormattingEnabled = true;
            this.m_cboDevice.Name = "m_cboDevice";
            this.m_cboDevice.SelectedIndexChanged += new System.EventHandler( this.m_cboDevice_SelectedIndexChanged );
            // 
            // m_lblStatus
            // 
            resources.ApplyResources( this.m_lblStatus, "m_lblStatus" );
            this.m_lblStatus.Name = "m_lblStatus";
            // 
            // m_lblTitle
            // 
            resources.ApplyResources( this.m_lblTitle, "m_lblTitle" );
            this.m_lblTitle.Name = "m_lblTitle";
            // 
            // m_btnAcquire
            // 
            resources.ApplyResources( this.m_btnAcquire, "m_btnAcquire" );
            this.m_btnAcquire.Name = "m_btnAcquire";
            this.m_btnAcquire.Click += new System.EventHandler( this.m_btnAcquire_Click );
            // 
            // m_btnClose
            // 
            resources.ApplyResources( this.m_btnClose, "m_btnClose" );
            this.m_btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_btnClose.Name = "m_btnClose";
            this.m_btnClose.UseVisualStyleBackColor = true;
            // 
            // m_pnlDivider
            // 
            resources.ApplyResources( this.m_pnlDivider, "m_pnlDivider" );
            this.m_pnlDivider.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_pnlDivider.Name = "m_pnlDivider";
            // 
            // m_btnApplySettings
            // 
            resources.ApplyResources( this.m_btnApplySettings, "m_btnApplySettings" );
            this.m_btnApplySettings.Name = "m_btnApplySettings";
            this.m_btnApplySettings.Click += new System.EventHandler( this.m_btnApplySettings_Click );
            // 
            // CySelectDebugTargetForm
            // 
            this.AcceptButton = this.m_btnClose;
            resources.ApplyResources( this, "$this" );
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.m_btnApplySettings );
            this.Controls.Add( this.m_pnlDivider );
            this.Controls.Add( this.m_btnClose );
            this.Controls.Add( this.m_btnAcquire );
            this.Controls.Add( this.m_lblTitle );
            this.Controls.Add( this.m_lblStatus );
            this.Controls.Add( this.m_cboDevice );
            this.Controls.Add( this.m_btnConnect );
            this.Name = "CySelectDebugTargetForm";
            this.ResumeLayout( false );
            this.PerformLayout();

        }
        #endregion

        #region Menus

        /// <summary>
        /// Context menu for a target row, with the items Configure, Connect and Disconnect. Connect
        /// and Disconnect call back into the form. All three then run the property-changed callback
        /// so the form refreshes.
        /// </summary>
        private class BrinoVexTargetMenu : ContextMenuStrip
        {
            #region Delegates

            public delegate bool TargetAcquisitionChange();

            #endregion

            #region Members

            private TargetAcquisitionChange m_acquireMethod;
            private TargetAcquisitionChange m_releaseMethod;
            private CyPropertyChangedDelegate m_propertyChanged;
            private CyStsMsgMgr m_msgMgr;

            private IBrinoVexTarget m_target;

            private System.Windows.Forms.ToolStripMenuItem m_configure;
            private System.Windows.Forms.ToolStripMenuItem m_acquire;
            private System.Windows.Forms.ToolStripMenuItem m_release;

            #endregion

            public BrinoVexTargetMenu( CyStsMsgMgr msgMgr, TargetAcquisitionChange acquireMethod, TargetAcquisitionChange releaseMethod, CyPropertyChangedDelegate propertyChanged )
            {
                m_msgMgr = msgMgr;
                m_acquireMethod = acquireMethod;
                m_releaseMethod = releaseMethod;
                m_propertyChanged = propertyChanged;
                m_target = null;

                CreateMenuItems();
                LayoutMenuStrip();
            }

            /// <summary>
            /// Must be set before each Show, because it decides which items are enabled for this
            /// target.
            /// </summary>
            public IBrinoVexTarget Selected
            {
                set
                {
                    m_target = value;
                    // The hardware manager is read from the application plugin here, not passed in
                    // from the form.
                    CyDebugHardwareMgr hwMgr = GarneZaPlugin.GetAppPlugin().HardwareManager;

                    // Configure is offered only for unknown targets. Disconnect is enabled when
                    // the target holds a handle (Handle >= 0). Connect needs a usable target whose
                    // ID matches the selected device and that is not already held.
                    m_configure.Enabled = ( m_target is CyUnknownTarget );
                    m_release.Enabled = ( m_target is ICyUsableTarget ) && ( ( ICyUsableTarget )m_target ).Handle >= 0;
                    m_acquire.Enabled = ( m_target is ICyUsableTarget && ( ( ICyUsableTarget )m_target ).CanUse ) && hwMgr.IdMatch( hwMgr.SelectedDevice, m_target ) != CyIdMatchType.NoMatch &&
                        !m_release.Enabled;
                }
            }

            protected override void Dispose( bool disposing )
            {
                if( disposing )
                {
                    Items.Remove( m_configure );
                    m_configure.Dispose();
                    m_configure = null;

                    Items.Remove( m_acquire );
                    m_acquire.Dispose();
                    m_acquire = null;

                    Items.Remove( m_release );
                    m_release.Dispose();
                    m_release = null;

                    m_acquireMethod = null;
                    m_releaseMethod = null;
                    m_propertyChanged = null;
                    m_target = null;
                    m_msgMgr = null;
                }

                base.Dispose( disposing );
            }

            #region Creation

            private void LayoutMenuStrip()
            {
                Items.Add( m_configure );
                Items.Add( "-" );
                Items.Add( m_acquire );
                Items.Add( m_release );
            }

            private void CreateMenuItems()
            {
                m_configure = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_configure, null, new EventHandler( Configure_Checked ) );
                m_acquire = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_connect, null, new EventHandler( Acquire_Checked ) );
                m_release = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_disconnect, null, new EventHandler( Release_Checked ) );
            }

            #endregion

            #region Event Handlers

            /// <summary>
            /// Opens the device-configuration dialog for this target's silicon ID. Afterwards it
            /// asks the channel to try identifying its unknown targets again and refreshes the
            /// form.
            /// </summary>
            void Configure_Checked( object sender, EventArgs args )
            {
                CyConfigureDeviceDialog dlg = new CyConfigureDeviceDialog( m_msgMgr );
                dlg.Configure( m_target.SiliconID );
                dlg.ShowDialog();

                m_target.Channel.TryUpdateUnknownTargets();
                m_propertyChanged();
            }

            /// <summary>
            /// The form's Connect acts on the tree selection, which is this menu's target, because
            /// the menu was opened for the selected row.
            /// </summary>
            void Acquire_Checked( object sender, EventArgs args )
            {
                m_acquireMethod();
                m_propertyChanged();
            }

            void Release_Checked( object sender, EventArgs args )
            {
                m_releaseMethod();
                m_propertyChanged();
            }

            #endregion
        }

        /// <summary>
        /// Context menu for a channel row, with the items visual identify, port acquire and
        /// configure. It works on the channel given through Selected.
        /// </summary>
        private class BrinoVexChannelMenu : ContextMenuStrip
        {
            #region Constants

            private const int STANDARD_MENU_ITEMS = 3;

            #endregion

            #region Members

            private IBrinoVexChannel m_channel;

            private System.Windows.Forms.ToolStripMenuItem m_ident;
            private System.Windows.Forms.ToolStripMenuItem m_portAcquire;
            private System.Windows.Forms.ToolStripMenuItem m_configure;

            private CyPropertyChangedDelegate m_propertyChanged;
            private PortAcquireDelegate m_acquire;

            #endregion

            #region Creation

            public BrinoVexChannelMenu( CyPropertyChangedDelegate propertyChanged, PortAcquireDelegate acquire )
            {
                m_channel = null;
                m_propertyChanged = propertyChanged;
                m_acquire = acquire;

                CreateMenuItems();
                LayoutMenuStrip();
            }

            /// <summary>
            /// Set before each Show so the handlers act on the right-clicked channel.
            /// </summary>
            public IBrinoVexChannel Selected
            {
                set
                {
                    m_channel = value;
                }
            }

            protected override void Dispose( bool disposing )
            {
                if( disposing )
                {
                    Items.Remove( m_ident );
                    m_ident.Dispose();
                    m_ident = null;

                    Items.Remove( m_portAcquire );
                    m_portAcquire.Dispose();
                    m_portAcquire = null;

                    m_configure.Dispose();
                    m_configure = null;

                    m_ident = null;
                    m_channel = null;
                    m_propertyChanged = null;
                }

                base.Dispose( disposing );
            }

            private void LayoutMenuStrip()
            {
                Items.Add( m_ident );
                Items.Add( m_portAcquire );
                Items.Add( "-" );
                Items.Add( m_configure );
            }

            /// <summary>
            /// The ImageList is only used to split the image strip and is disposed by the using
            /// block once the menu image has been taken from it.
            /// </summary>
            private void CreateMenuItems()
            {
                using( ImageList imageList = new ImageList() )
                {
                    imageList.Images.AddStrip( BrinoVexImage.VisualIdentifyEnd.ImageList );
                    m_ident = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_ident, imageList.Images[ BrinoVexImage.VisualIdentifyStart.Index ], new EventHandler( Ident_Checked ) );
                }

                m_portAcquire = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_acquire, null, new EventHandler( PortAcquire_Checked ) );
                m_configure = new System.Windows.Forms.ToolStripMenuItem( cydebugmsg.selecttarget_configure, null, new EventHandler( Mode_Checked ) );
            }

            #endregion

            #region Event Handlers

            /// <summary>
            /// Flips the check mark and copies it to the channel's VisualIdentify flag. The check
            /// belongs to the menu, not to the channel, so it is kept when the menu is opened for a
            /// different channel.
            /// </summary>
            void Ident_Checked( object sender, EventArgs args )
            {
                m_ident.Checked = !m_ident.Checked;
                m_channel.VisualIdentify = m_ident.Checked;
                m_propertyChanged();
            }

            /// <summary>
            /// Hands the channel to the form's RunPortAcquire, which reports errors and rebuilds
            /// the tree.
            /// </summary>
            void PortAcquire_Checked( object sender, EventArgs args )
            {
                m_acquire( m_channel );
            }

            /// <summary>
            /// Runs the channel's own settings step, then refreshes the form, which applies the
            /// properties of all channels first.
            /// </summary>
            void Mode_Checked( object sender, EventArgs args )
            {
                m_channel.ConfigureProperties();
                m_propertyChanged();
            }

            #endregion
        }

        #endregion
    }
}
