/*
 * Wraps a single-line syntax editor with an IntelliPrompt member list, plus a button docked on its
 * right, in one control. Text, Font and MemberListData pass straight through to the inner editor.
 * The inner editor's TextChanged and GotFocus events are raised again as this control's
 * TextChanged and TextControGotFocus. The button opens a CySyntaxDialog on the current text and,
 * on OK, writes the edited text back as a single line.
 */
using System;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;

namespace NorleNo.Common.Base.Controls
{
  /// <summary>
  /// Class that represents a text field hosted on a datagrid view cell.  It is a single textbox whose contents can be
  /// viewed in a parent document
  /// </summary>
  public class CyDGVLargeTextEditingControl : UserControl
  {
    #region Fields
    private readonly object m_lock = new object();
    private ToolTip m_toolTip;
    private System.ComponentModel.IContainer components = null;
    private CySingleLineSyntaxEditorWithIntellisence m_textControl;
    private Button m_button;
    #endregion

    #region Events
    /// <summary>
    /// Backing delegate for TextControGotFocus; subscribers are added and removed under m_lock and
    /// called through OnTextControlGotFocus.
    /// </summary>
    private event EventHandler m_textControGotFocus;
    #endregion

    #region Event Wrappers
    public event EventHandler TextControGotFocus
    {
      add { lock (m_lock) m_textControGotFocus += value; }
      remove { lock (m_lock) m_textControGotFocus -= value; }
    }
    #endregion

    #region Properties
    public IntelliPromptMemberListItem[] MemberListData
    {
      get { return m_textControl.MemberListData; }
      set { m_textControl.MemberListData = value; }
    }

    public override string Text
    {
      get { return m_textControl.Text; }
      set { m_textControl.Text = value; }
    }

    public override System.Drawing.Font Font
    {
      get { return base.Font; }
      set
      {
        // Both fonts are set so the inner editor matches this.Font, which the dialog is later
        // given.
        base.Font = value;
        m_textControl.Font = value;
      }
    }

    public bool IntellisenceListVisible
    {
      get
      {
        return m_textControl.IntelliPrompt.MemberList.Visible;
      }
    }
    #endregion

    public CyDGVLargeTextEditingControl()
    {
      InitializeComponent();

      // Handlers are attached after InitializeComponent because that is where m_button and
      // m_textControl are created.
      m_button.Click += new EventHandler(m_button_Click);

      m_textControl.TextChanged += new EventHandler(m_textControl_TextChanged);
      m_textControl.GotFocus += new EventHandler(m_textControl_GotFocus);

      m_toolTip = new ToolTip();
      m_toolTip.SetToolTip(m_button, "Open Text Editor");
    }

    private void PerformDispose()
    {
      // A new delegate on the same method and instance compares equal, so these lines remove the
      // handlers the constructor added.
      m_button.Click -= new EventHandler(m_button_Click);

      m_textControl.TextChanged -= new EventHandler(m_textControl_TextChanged);
      m_textControl.GotFocus -= new EventHandler(m_textControl_GotFocus);

      m_textControl.Dispose();
      m_toolTip.Dispose();
    }

    private void m_button_Click(object sender, EventArgs e)
    {
      CySyntaxDialog dialog = new CySyntaxDialog();
      dialog.DocumentText = m_textControl.Text;
      dialog.DocumentFont = this.Font;
      dialog.MemberListData = m_textControl.MemberListData;
      dialog.ShowIntellisenceOnEnter = true;
      
      if (dialog.ShowDialog() == DialogResult.OK)
      {
        string newText = dialog.DocumentText;
        // Singleline editor, so remove all newlines.  
        newText = newText.Replace(System.Environment.NewLine, " ");
        m_textControl.Text = newText;
      }
    }

    private void m_textControl_TextChanged(object sender, EventArgs e)
    {
      // Re-raises the inner editor's change as this control's TextChanged, so code that watches
      // this control sees typed edits.
      this.OnTextChanged(e);
    }

    public void SelectAll()
    {
      m_textControl.SelectedView.Selection.SelectAll();
    }

    public void DeselectAll()
    {
      // Clears the selection by moving the caret to the end of the document.
      m_textControl.SelectedView.Selection.MoveToDocumentEnd();
    }

    public void ShowIntelliPrompt()
    {
      m_textControl.ShowIntelliPrompt();
    }

    protected virtual void OnTextControlGotFocus(EventArgs e)
    {
      CyBasic.RaiseEvent(m_textControGotFocus, this, e);
    }

    private void m_textControl_GotFocus(object sender, EventArgs e)
    {
      OnTextControlGotFocus(EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        PerformDispose();
      }
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      Document document = new Document();
      VisualStudio2005SyntaxEditorRenderer renderer = new VisualStudio2005SyntaxEditorRenderer();
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(typeof(CyDGVLargeTextEditingControl));
      m_textControl = new CySingleLineSyntaxEditorWithIntellisence();
      m_button = new Button();
      this.SuspendLayout();
      // 
      // m_textControl
      // 
      m_textControl.AcceptsTab = false;
      m_textControl.Dock = DockStyle.Fill;
      document.Multiline = false;
      m_textControl.Document = document;
      m_textControl.HideSelection = true;
      m_textControl.IndicatorMarginVisible = false;
      m_textControl.Location = new System.Drawing.Point(0, 0);
      m_textControl.MemberListData = new IntelliPromptMemberListItem[0];
      m_textControl.Name = "m_textControl";
      renderer.Border = new ActiproSoftware.Drawing.SimpleBorder(ActiproSoftware.Drawing.SimpleBorderStyle.None,
                                                                 System.Drawing.Color.Empty);
      renderer.ResetAllPropertiesOnSystemColorChange = false;
      m_textControl.Renderer = renderer;
      m_textControl.SelectionMarginWidth = 6;
      m_textControl.Size = new System.Drawing.Size(200, 25);
      m_textControl.TabIndex = 0;
      // 
      // m_button
      // 
      m_button.Dock = DockStyle.Right;
      m_button.Image = (System.Drawing.Image)resources.GetObject("m_button.Image");
      m_button.Location = new System.Drawing.Point(200, 0);
      m_button.Name = "m_button";
      m_button.Size = new System.Drawing.Size(25, 25);
      m_button.TabIndex = 1;
      m_button.UseVisualStyleBackColor = true;
      m_button.TabStop = false;
      // 
      // CyDGVLargeTextEditingControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(m_textControl);
      this.Controls.Add(m_button);
      this.Name = "CyDGVLargeTextEditingControl";
      this.Size = new System.Drawing.Size(225, 25);
      this.ResumeLayout(false);
    }
  }
}
