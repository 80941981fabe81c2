/*
 * Hosts a dockable output panel that keeps one pane per output display category and shows only the
 * pane chosen in a toolbar combo box. AddOutputLog registers each pane: it gives the pane the
 * shared coloring language, adds its category text to the combo and hooks double-click so a
 * clicked line can jump to document locations. The category, clear, copy, select-all and
 * double-click paths all find the current pane the same way. They range-check the combo's selected
 * index, parse that item's text back into the display enum, then look the pane up in the
 * dictionary. IsValid uses the same lookup to enable commands only when the selected pane holds
 * text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.UIStudio.Bar;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.JalneMex;
using NorleNo.Common.Base;

namespace NorleNo.Framework
{
    public class CyOutputToolWindow : CyToolWindow, ICyCommandTarget
    {
        private static readonly CyCommandID m_outputCategoriesID = CyCommandID.ObtainID("Output", "Category");
        private static readonly CyCommandID m_btnClearID = CyCommandID.ObtainID("Output", "ClearAll");
        private static readonly Guid m_guid = new Guid("BF56A45C-4420-48a2-AFC3-605C8C0574A0");
        private static readonly CyUniqueID m_images = new CyUniqueID("Output Window", m_guid, "Images");
        /// <summary>
        /// Keys are the enum values that the combo item texts parse back to, so each pane's
        /// Category text must name a member of the display enum.
        /// </summary>
        private CyDictionary<CyAutoFwkOutputDisplay, CyOutputWindowPane> m_boxes;
        private CyToolBar m_toolbar;
        private CyComboBoxCommand m_categoriesCmd;
        private CyButtonCommand m_btnClear;
        private NorleNoFramework m_framework;
        private CyLogLanguage m_language;

        public CyLogLanguage Language
        {
            get
            {
                return m_language;
            }
        }

        public CyOutputToolWindow(NorleNoFramework framework, CyUniqueID id)
            : base(framework, id, "Output")
        {
            m_framework = framework;
            // Launch help for Output window help topic
            AddHelp("understanding_norleno/framework/Output_Window.htm");   
            // New instances of this window dock along the bottom edge of the framework's dock
            // manager by default.
            GlobalDefaultDockInfo = new CyDefaultDockInfo(m_framework.DockManager, DockOperationType.Bottom);
       
            // A single language instance is shared by every pane that is added later, so coloring
            // rules added here or through AddLanguageExpression apply to all of them.
            m_language = new CyLogLanguage();

            m_categoriesCmd = CyComboBoxCommand.Obtain(m_framework, m_outputCategoriesID, "Show output from: ");
            m_categoriesCmd.CanCustomizeCreate = false;
            m_categoriesCmd.Style = BarComboBoxCommandStyle.DropDownList;
            
            m_btnClear = CyButtonCommand.Obtain(m_framework, m_btnClearID, Resource1.FRCLearAll);
            m_btnClear.Image = Resource1.clear_all;
            m_btnClear.Text = Resource1.FRCLearAll;

            m_toolbar = new CyToolBar(m_framework);
            m_toolbar.CommandLinks.Add(new BarLabelLink("Output", "CategoryLabel", "Show output from: ", -1, false));
            m_toolbar.CommandLinks.Add(m_categoriesCmd.CreateCommandLink(false));
            m_toolbar.CommandLinks.Add(m_btnClear.CreateCommandLink(false));
            m_toolbar.Dock = DockStyle.Top;
            // OutputCategoryClicked later clears Controls and adds this toolbar back after the
            // chosen pane.
            Controls.Add(m_toolbar);

            // Register command handlers
            m_framework.RegisterCommandHandler(m_outputCategoriesID, this, OutputCategoryClicked);
            m_framework.RegisterCommandHandler(m_btnClearID, this, ClearAllClicked);
            m_framework.RegisterCommandHandler(CyCommandIDs.EditCopy, this, CopyClicked, true);
            m_framework.RegisterCommandHandler(CyCommandIDs.EditSelectAll, this, SelectAllClicked, true);
     
            m_boxes = new CyDictionary<CyAutoFwkOutputDisplay, CyOutputWindowPane>();
            m_language.AddDefaultColoringRules();
        }

        #region Form Event Handlers

        /// <summary>
        /// Cancelling the close and only hiding the form keeps the instance alive, so it can be
        /// shown again without being rebuilt.
        /// </summary>
        void m_findForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
            ((Form)sender).Visible = false;
        }
        #endregion


        // helper function to fetch output display type from the index
        private CyAutoFwkOutputDisplay GetOutputDisplayTypeFromIndex(int index)
        {
            // Enum.Parse throws ArgumentException when the item text names no enum member, which
            // is why callers range-check the index before calling this.
            return (CyAutoFwkOutputDisplay)Enum.Parse(typeof(CyAutoFwkOutputDisplay), m_categoriesCmd.Items[index].ToString());
        }

        private void OutputCategoryClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            // The index is range checked before it is parsed, so an index of -1 (nothing selected)
            // does nothing.
            if (index >= 0 && index < m_categoriesCmd.Items.Count &&
                m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out pane))
            {
                // Adding the toolbar after the pane gives it the higher child index, and WinForms
                // lays out docked controls from the highest index down, so the top-docked toolbar
                // takes its strip before the pane is placed.
                Controls.Clear();
                Controls.Add(pane.Pane);
                Controls.Add(m_toolbar);
            }
        }

        private void ClearAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            ClearAll();
        }

        /// <summary>
        /// Only the pane for the current category is cleared; panes for other categories keep their
        /// text.
        /// </summary>
        internal void ClearAll()
        {
            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count &&
                m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out pane))
            {
                pane.Clear();
            }
        }

        private void CopyClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count &&
                m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out pane))
            {
                // Copies whatever is selected in the pane's current view, and does nothing when no
                // category is selected.
                pane.Pane.SelectedView.CopyToClipboard();
            }
        }

        private void SelectAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count &&
                m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out pane))
            {
                pane.Pane.SelectedView.Selection.SelectAll();
            }
        }

        private void SetSelectedoutputLog(CyOutputWindowPane log)
        {
            // IndexOf returns -1 when the category is not in the combo, which leaves nothing
            // selected, so OutputCategoryClicked then does nothing.
            int index = m_categoriesCmd.Items.IndexOf(log.Category);
            // Null event arguments are acceptable here because OutputCategoryClicked never reads
            // them.
            m_categoriesCmd.SelectedIndex = index;
            OutputCategoryClicked(this, null);
        }

        /// <summary>
        /// Does nothing if no pane was registered for the display.
        /// </summary>
        public void SetSelectedDisplay(CyAutoFwkOutputDisplay display)
        {
            CyOutputWindowPane log;
            if (m_boxes.TryGetValue(display, out log))
            {
                SetSelectedoutputLog(log);
            }
        }

        internal CyAutoFwkOutputDisplay GetSelectedDisplay()
        {
            // Unlike the command handlers, this performs no range check, so callers must first
            // make sure a category is selected.
            return GetOutputDisplayTypeFromIndex(m_categoriesCmd.SelectedIndex);
        }

        internal CyOutputWindowPane GetSelectedOutputLog()
        {
            CyAutoFwkOutputDisplay display = GetSelectedDisplay();
            return m_boxes[display];
        }

        public void AddOutputLog(CyAutoFwkOutputDisplay dispCategory, CyOutputWindowPane log, bool isDefault)
        {
            log.Language = m_language;
            m_boxes.Add(dispCategory, log);
            // The combo lists the pane's Category text, not the enum key, and the parse step maps
            // that text back to the key.
            m_categoriesCmd.Items.Add(log.Category);

            log.Pane.MouseDoubleClick += new MouseEventHandler(Pane_MouseDoubleClick);
            // A default log is selected and swapped into view at once, so the window shows it
            // without user action.
            if (isDefault)
            {
                m_categoriesCmd.SelectedIndex = m_categoriesCmd.Items.IndexOf(log.Category);
                OutputCategoryClicked(this, new CyCommandClickedEventArgs(null,null, null, m_outputCategoriesID));
            }
        }

        void Pane_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            SyntaxEditor rtf = (SyntaxEditor)sender;
            // The caret's display line is converted to a document line index because the pane's
            // indexer is keyed by document line.
            DisplayLine currLine = rtf.SelectedView.CurrentDisplayLine;
            int docLine = currLine.DocumentLineIndex;
            GoToError(docLine);
        }

        private bool GoToError(int docLine)
        {
            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            if (index >= 0 && index < m_categoriesCmd.Items.Count &&
                m_boxes.TryGetValue(GetOutputDisplayTypeFromIndex(index), out pane))
            {
                // The indexer returns the locations linked to that output line, or null when the
                // line has none.
                IEnumerable<CyDocLoc> locs = pane[docLine];
                
                if (locs != null)
                {
                    List<CyDocLoc> locsList = new List<CyDocLoc>(locs);
                    // The location manager receives a List copy of the locations, and its callback
                    // takes a document together with its locations and moves to them.
                    m_framework.DocLocMgr.HandleDocLocs(locsList,
                                                        true,
                                                        true,
                                                        delegate(ICyLocDocument doc, List<CyDocLoc> fileLocs)
                                                        {
                                                            doc.GoToLocs(fileLocs);
                                                        });
                    return true;
                }
            }
            // Returns false when no category is selected, no pane matches or the line has no
            // locations; the double-click handler ignores the result.
            return false;
        }

        public void AddLanguageExpression(Color color, string name, string startPattern, bool isBold)
        {
            // The rule goes into the shared language, so it affects every pane given that language
            // in AddOutputLog.
            m_language.AddColoringRule(color, name, startPattern, isBold);          
        }

        public override bool IsValid(CyCommandID commandId)
        {
            if (commandId == m_outputCategoriesID)              
            { 
                // The category combo stays enabled even when no pane exists or the current pane is
                // empty.
                return true; 
            }

            CyOutputWindowPane pane;
            int index = m_categoriesCmd.SelectedIndex;
            // As the handlers do, this checks the range before parsing, so an empty selection
            // falls through to the base class without throwing.
            if (index >= 0 && index < m_categoriesCmd.Items.Count)
            {
                CyAutoFwkOutputDisplay type = GetOutputDisplayTypeFromIndex(index);
                if (m_boxes.TryGetValue(type, out pane))
                {
                    if (commandId == CyCommandIDs.EditSelectAll)
                    {
                        // Select-all also requires normal selection mode, while copy and clear
                        // only require the document to be non-empty.
                        return pane != null &&  pane.Pane != null && pane.Pane.Document != null && pane.Pane.Document.Length > 0 && pane.Pane.IsSelectionModeEnabled(SelectionModes.Normal);
                    }
                    if (commandId == CyCommandIDs.EditCopy)
                    {
                        return pane != null && pane.Pane != null && pane.Pane.Document != null && pane.Pane.Document.Length > 0;
                    }
                    if (commandId == m_btnClearID)
                    {
                        return pane != null && pane.Pane != null && pane.Pane.Document != null && pane.Pane.Document.Length > 0;
                    }
                }
            }
            // Other commands, and cases where no pane is selected or found, fall back to the base
            // class.
            return base.IsValid(commandId);
        }

        /// <summary>
        /// Keeps only the output-log displays whose pane is, by reference, one registered here, in
        /// input order; a pane shared by two displays appears twice.
        /// </summary>
        public List<CyOutputWindowPane> GetMyOutputLogs(IEnumerable<ICyStsMsgDisp> displays)
        {
            List<CyOutputWindowPane> result = new List<CyOutputWindowPane>();
            foreach (ICyStsMsgDisp d in displays)
            {
                if (d is CyStsMsgDispOutputLog)
                {
                    CyStsMsgDispOutputLog log = (CyStsMsgDispOutputLog)d;
                    CyOutputWindowPane pane = log.Log;
                    foreach (CyOutputWindowPane w in m_boxes.Values)
                    {
                        if (object.ReferenceEquals(pane, w))
                        {
                            result.Add(pane);
                            break;
                        }
                    }
                }
            }
            return result;
        }
    }
}
