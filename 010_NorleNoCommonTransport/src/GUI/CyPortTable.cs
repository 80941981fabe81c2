/*
 * A WinForms user control that wraps a one-column, read-only table view whose rows carry CyPort
 * objects in their Tag. It reports port changes and selections through two events. Ports come from
 * the app plugin's transport manager: every channel of every channel manager is turned into ports
 * for the supported protocols, and only ports whose name contains a fixed identifier are kept.
 * Hardware changes are marshalled to the UI thread and announced through UpdateChanged. A user
 * selection releases the previous port's channel, acquires the new one and raises SelectionChanged
 * with the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Transport.Settings;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Common.Transport.GUI
{
  /// <summary>
  /// Displays all supported transport channels
  /// </summary>
  public class CyPortTable : UserControl
  {
    private bool IsBootloader;
    private BrinoVexMgr m_transportMgr;
    private NorleNo.Common.Base.Controls.CyTableView<NorleNo.Common.Base.Controls.CyTableViewRowSelector> m_tableView;
    private ICollection<CyAutoDbgProtocol> m_supportedProtocols;
    private ICyPortTableSettings m_tableSettings;
    private ICyProtocolFilterSetting m_filterSettings;

    [Description("Event is raised when selection is changed."), Category("Action")]
    public event EventHandler<CyPortSelectionChangedArgs> SelectionChanged;

    [Description("Event is raised when there is a change in the list of ports"), Category("Action")]
    public event EventHandler<CyPortSelectionChangedArgs> UpdateChanged;

    /// <summary>
    /// The passed delegate is attached to UpdateChanged, not SelectionChanged. The table view is
    /// created before HardwareChanged is subscribed, because the handler reads m_tableView. The
    /// closing TransportChanged call raises an initial UpdateChanged before the constructor
    /// returns.
    /// </summary>
    public CyPortTable(ICollection<CyAutoDbgProtocol> supportedProtocols, 
                       EventHandler<CyPortSelectionChangedArgs> selectionChangedDelegate, 
                       ICyPortTableSettings tableSettings, 
                       ICyProtocolFilterSetting filterSettings)
    {
      m_supportedProtocols = supportedProtocols;
      m_tableSettings = tableSettings;
      m_filterSettings = filterSettings;

      UpdateChanged += selectionChangedDelegate;
      InitializeComponent();
      // Forces this control and its handle to be created before any hardware event can arrive.
      CreateControl();
      CreateTableView();

      var app = BrinoVexPlugin.GetAppPlugin();
      m_transportMgr = app.TransportManager;
      m_transportMgr.HardwareChanged += TransportChangedHandler;
      TransportChanged();
    }

    public CyPortTable(ICollection<CyAutoDbgProtocol> supportedProtocols, 
                       EventHandler<CyPortSelectionChangedArgs> selectionChangedDelegate, 
                       ICyPortTableSettings tableSettings)
      : this(supportedProtocols, selectionChangedDelegate, tableSettings, null)
    {
    }

    private void CreateTableView()
    {
      m_tableView = new CyTableView<CyTableViewRowSelector>();
      var images = new ImageList();
      images.ColorDepth = ColorDepth.Depth32Bit;
      images.Images.AddStrip(BrinoVexImage.DebugTarget.ImageList);
			m_tableView.Images.AddImage(images.Images[BrinoVexImage.DebugChannel.Index]);
      m_tableView = new CyTableView<CyTableViewRowSelector>();
      m_tableView.Parent = this;
      m_tableView.Dock = DockStyle.Fill;
      m_tableView.RowHeadersVisible = false;
      m_tableView.ColumnHeadersVisible = false;
      m_tableView.DefaultCellStyle.BorderStyle = ButtonBorderStyle.None;
      m_tableView.BackColor = SystemColors.ControlLightLight;
      m_tableView.CurrentCellRequired = false;
      var column = new CyTableViewColumn();
      column.SizeMode = CyTableViewSizeMode.Fill;
      column.Readonly = true;
			m_tableView.Columns.Add(column);
      m_tableView.Selection.SelectionChanged += TableViewSelectionChanged;
    }

    public void SaveSettings()
    {
      // Saves only when a selected row has a non-null Tag; otherwise the stored port name is left
      // unchanged.
      if (null != m_tableView.Selection && null != m_tableView.Selection.SelectedItem && null != m_tableView.Selection.SelectedItem.Tag)
      {
        m_tableSettings.SelectedPort = (m_tableView.Selection.SelectedItem.Tag as CyPort).Name;
      }
    }

    public void ApplyFilter()
    {
      // Without filter settings, every row keeps its current visibility.
      if (null != m_filterSettings)
      {
        foreach (var row in m_tableView.Rows) UpdateRowVisibility(row);
      }
    }

    private void TransportChangedHandler(object sender, EventArgs args)
    {
      // When called off the UI thread, the refresh is queued to the table view's thread with
      // BeginInvoke and runs asynchronously.
      if (m_tableView.InvokeRequired) m_tableView.BeginInvoke(new Action(TransportChanged));
      else TransportChanged();
    }

    private void TableViewSelectionChanged(object sender, CyTableViewSelectionEventArgs<CyTableViewRow> e)
    {
      // Reselecting the same row does nothing, so its channel is not released and reacquired.
      if (e.CurrentSelectedItem == e.PreviousSelectedItem) return;
      // The old channel is released before the new one is acquired.
      if (null != e.PreviousSelectedItem)
      {
        var port = (CyPort)e.PreviousSelectedItem.Tag;
        port.UnacquireChannel();
      }
      // try to aquire new port
      CyPort newPort = null;
      CyErr err = CyErr.Ok;
      if (null != e.CurrentSelectedItem)
      {
        newPort = (CyPort)e.CurrentSelectedItem.Tag;
        // A failed acquire is not thrown; its CyErr travels in the event args along with the port.
        // Clearing the selection reports a null port with CyErr.Ok.
        err = newPort.AcquireChannel();
      }
      var args = new CyPortSelectionChangedArgs(newPort, err);
      CyBasic.RaiseEvent(SelectionChanged, this, args);
    }

    private void TransportChanged()
    {
      // transports changed
      var transports = GetTransports();
      // GetTransports keeps only ports whose name contains this same identifier. As a result,
      // UpdateChanged is raised once, with the first returned port and CyErr.Ok; with no ports, it
      // is raised with a null port and a null error.
      if (transports.Count > 0)
      {
        foreach (var t in transports)
        {
            if (t.Name.Contains("1A81_2228")) // store the bootloader port to be the default choice
            {
                var defaultargs = new CyPortSelectionChangedArgs(t, CyErr.Ok);
                CyBasic.RaiseEvent(UpdateChanged, this, defaultargs);
                break;
            }
            else
            {
                var args = new CyPortSelectionChangedArgs(null, null);
                CyBasic.RaiseEvent(UpdateChanged, this, args);
            }
        }
      }
      else
      {
          var args = new CyPortSelectionChangedArgs(null, null);
          CyBasic.RaiseEvent(UpdateChanged, this, args);
      }
    }

    /// <summary>
    /// Flattens every channel of every channel manager into ports for the supported protocols,
    /// keeping enumeration order.
    /// </summary>
    private List<CyPort> GetTransports()
    {
      var items = new List<CyPort>();
      foreach (var mgr in m_transportMgr.ChannelManagers)
      {
        foreach (var channel in mgr.Channels)
        {
          foreach (var t in CyPort.CreateTranportFromChannel(channel, m_supportedProtocols))
          {
              if (t.Name.Contains("1A81_2228")) // Check the PrivoNo3/5's bootlaoder port
                  items.Add(t);
          }
        }
      }
      return items;
    }

    private CyTableViewRow AddRow(CyPort transport, bool select)
    {
      var row = new CyTableViewRow();
			row.Cells.Add(new CyTableViewTextCell(false, transport.Name));
      row.Tag = transport;
      row.ImageIndex = 0;
			m_tableView.Rows.Add(row);
      UpdateRowVisibility(row);
      if (select)
      {
        m_tableView.Selection.SelectedItem = row;
      }
      return row;
    }

    private void UpdateRowVisibility(CyTableViewRow row)
    {
      if (null != m_filterSettings)
      {
        CyPort port = (CyPort)row.Tag;
        bool visible = port.MatchFilter(m_filterSettings);
        row.Visible = visible;
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Unsubscribing stops the transport manager from calling into, and holding a reference to,
      // the disposed control.
      m_transportMgr.HardwareChanged -= TransportChangedHandler;
      m_transportMgr = null;
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      this.SuspendLayout();
      // 
      // BrinoVexTable
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "BrinoVexTable";
      this.ResumeLayout(false);
    }
    #endregion
  }

  /// <summary>
  /// Port is null when the selection is cleared or no port was found. Err is CyErr.Ok for a cleared
  /// selection and null in the no-port notifications from TransportChanged.
  /// </summary>
  public class CyPortSelectionChangedArgs : EventArgs
  {
    public readonly CyPort Port;
    public readonly CyErr Err;

    public CyPortSelectionChangedArgs(CyPort port, CyErr err)
    {
      Port = port;
      Err = err;
    }
  }
}
