/*
 * Manages the documents shown in the framework's dock manager. OpenFile finds an already open
 * document by canonical name or asks the editor factory chosen for the file to open one, then
 * shows it and raises FileOpened. The constructor creates the Save and Save As buttons, registers
 * this object as the target for File Open, Save, Save All and Close All Documents, and hooks the
 * main window's Closing event. Before documents close, PromptShouldClose asks about the modified
 * files and Close then closes them. Global restrictions are flags shared by all open documents,
 * each of which is told when they change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.UIStudio.Dock;
using NorleNo.Common.Base;
using NorleNo.Framework.SCCMgr;

namespace NorleNo.Framework
{
    /// <summary>
    /// Opens, saves and closes documents through the editor factories, and handles the File
    /// Open/Save commands and Close All Documents. It adds the source control options page for
    /// the files it manages.
    /// </summary>
    public class CyDocumentManager : ICyCommandTarget
    {
        private readonly NorleNoFramework m_framework;
        private readonly CyEditorFactoryMaster m_factories;
        /// <summary>
        /// Filters for the Open dialog; the default filters are listed before these, then All
        /// Files.
        /// </summary>
        private readonly List<string> m_openFilters = new List<string>();
        private readonly List<string> m_defaultFilters = new List<string>();

        public CyDocumentManager(NorleNoFramework framework, CyEditorFactoryMaster factories)
        {
            m_framework = framework;
            m_factories = factories;
            // Save uses image 2 of the File image strip; Save As has no image.
            CySaveButtonCmd.Obtain(framework, CyCommandIDs.FileSave, "&Save", 2, framework.FileImageID);
            CySaveButtonCmd.Obtain(framework, CyCommandIDs.FileSaveAs, "Save &As...", -1, framework.FileImageID);
            framework.RegisterCommandHandler(CyCommandIDs.FileOpen, this, OpenClicked);
            framework.RegisterCommandHandler(CyCommandIDs.FileSave, this, SaveClicked);
            framework.RegisterCommandHandler(CyCommandIDs.FileSaveAll, this, SaveAllClicked);
            framework.RegisterCommandHandler(CyCommandIDs.WindowCloseAllDocuments, this, CloseAllClicked);
            // Closing is hooked so unsaved documents can stop the main window from closing.
            framework.Closing += Framework_Closing;
            // The lambda builds the source control page from the settings acquired when the
            // framework calls it.
            framework.RegisterOptionsPage(f => new CyOptionsTreeNode("Source Control",
                new CySCCPropertyEditor(CyApp.AquireSettings<CySCCSettings>()), CyHelpTopics.OptionsSourceControl));
        }

        /// <summary>
        /// A file was opened in a new document.
        /// </summary>
        public event EventHandler<CyDocumentEventArgs> FileOpened;

        internal void pvt_AddOpenFileFilter(string filter)
        {
            m_openFilters.Add(filter);
        }

        internal void pvt_AddDefaultOpenFilter(string filter)
        {
            m_defaultFilters.Add(filter);
        }

        /// <summary>
        /// Restrictions on every open document, e.g. no editing while debugging.
        /// </summary>
        public CyDocRestrictions GlobalRestrictions { get; private set; }

        public void AddGlobalRestriction(CyDocRestrictions restriction)
        {
            // Flags combine: adding B to A gives A|B, and removing B leaves A. Every open document
            // is told even when the flag was already set or already clear.
            GlobalRestrictions |= restriction;
            Array.ForEach(GetOpenDocuments(), d => d.RestrictionsUpdated(false));
        }

        public void RemoveGlobalRestriction(CyDocRestrictions restriction)
        {
            GlobalRestrictions &= ~restriction;
            Array.ForEach(GetOpenDocuments(), d => d.RestrictionsUpdated(false));
        }

        public ICyDocument GetSelectedDocument()
        {
            return m_framework.SelectedDocument;
        }

        public ICyDocument FindOpenDocumentByCanonicalName(string canonicalName)
        {
            // Case is ignored, so a name that differs only in case still matches.
            return GetOpenDocuments().FirstOrDefault(d => string.Equals(d.CanonicalName, canonicalName, StringComparison.OrdinalIgnoreCase));
        }

        public ICyDocument[] GetOpenDocuments()
        {
            // Active documents that do not implement ICyDocument are left out. The array is a
            // snapshot, so later closes do not change it.
            return ((DockManager)m_framework.DockManager).ActiveDocuments.OfType<ICyDocument>().ToArray();
        }

        /// <summary>
        /// Shows the file's document, opening it with the factory for its type if it is not open.
        /// </summary>
        public ICyDocument OpenFile(string fileName, out CyErr err)
        {
            err = CyErr.OK;
            ICyDocument doc = GetOpenDocuments().FirstOrDefault(d => string.Equals(d.CanonicalName, fileName, StringComparison.OrdinalIgnoreCase));
            if (doc == null)
            {
                ICyEditorFactory factory = m_factories.GetFactory(fileName);
                if (factory == null)
                {
                    err = new CyErr("No editor is registered for \"{0}\".", fileName);
                    return null;
                }
                // A factory may report success without a document. Both cases return null with the
                // error the factory set.
                if (!factory.OpenFile(fileName, out doc, out err) || doc == null)
                {
                    return null;
                }
                // Shown first, so those told of the opening find it among the open documents.
                doc.ShowDoc(true);
                doc.OpenedInDocMgr();
                CyBasic.RaiseEvent(FileOpened, this, new CyDocumentEventArgs(doc.CanonicalName));
            }
            // An already open document is only brought forward; a newly opened one was already
            // shown above.
            doc.ShowDoc(true);
            return doc;
        }

        /// <summary>
        /// Asks to save the modified files: Yes saves them, No drops the changes, Cancel keeps
        /// them open (false), as does a file that Yes could not save.
        /// </summary>
        public bool PromptShouldClose(IEnumerable<ICyLoadedFile> files)
        {
            List<ICyLoadedFile> modified = files.Where(f => f.IsModified).ToList();
            // With nothing modified, no prompt is shown and closing goes ahead.
            if (modified.Count == 0)
            {
                return true;
            }
            string names = string.Join(Environment.NewLine, modified.Select(f => f.ShortName));
            switch (MessageBox.Show(m_framework.Form, "Save changes to the following files?" + Environment.NewLine + names, CyApp.GetCurrentApp().ProductName, MessageBoxButtons.YesNoCancel))
            {
                case DialogResult.Yes:
                    modified.ForEach(f => f.Save());
                    // If three files were modified and one still is after Save, the result is
                    // false and nothing is closed.
                    return modified.All(f => !f.IsModified);
                case DialogResult.No:
                    return true;
                default:
                    return false;
            }
        }

        public void Close(IEnumerable<ICyLoadedFile> files)
        {
            // Only loaded files that are documents are closed. The list is copied first so that
            // closing cannot change the sequence being walked.
            foreach (ICyDocument doc in files.OfType<ICyDocument>().ToList())
            {
                doc.CloseDoc();
            }
        }

        /// <summary>
        /// The main window closes: modified documents are prompted for before any plug-in is
        /// asked, and Cancel keeps the window open.
        /// </summary>
        private void Framework_Closing(object sender, FormClosingEventArgs e)
        {
            // A cancel set by an earlier handler is kept, and no prompt is shown.
            if (!e.Cancel && !PromptShouldClose(GetOpenDocuments()))
            {
                e.Cancel = true;
            }
        }

        private void OpenClicked(object sender, CyCommandClickedEventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Duplicates are removed by whole filter string, keeping the first. Defaults
                // {Text|*.txt} and opens {Text|*.txt, Xml|*.xml} give Text|*.txt|Xml|*.xml|All
                // Files (*.*)|*.*.
                dialog.Filter = string.Join("|", m_defaultFilters.Concat(m_openFilters).Distinct().Concat(new[] { "All Files (*.*)|*.*" }));
                if (dialog.ShowDialog(m_framework.Form) == DialogResult.OK)
                {
                    CyErr err;
                    OpenFile(dialog.FileName, out err);
                    // OpenFile has already shown the document on success; only a failure is
                    // reported, with the file name and the error message.
                    if (err.IsNotOk)
                    {
                        fmk.ErrorOpeningFile(CyApp.CurrentMsgMgr, dialog.FileName, err.Message);
                    }
                }
            }
        }

        private void SaveClicked(object sender, CyCommandClickedEventArgs e)
        {
            // Save goes to the selected document only, with no check that it is modified.
            if (m_framework.SelectedDocument != null)
            {
                m_framework.SelectedDocument.Save();
            }
        }

        private void SaveAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            foreach (ICyDocument doc in GetOpenDocuments().Where(d => d.IsModified))
            {
                doc.Save();
            }
        }

        private void CloseAllClicked(object sender, CyCommandClickedEventArgs e)
        {
            ICyDocument[] docs = GetOpenDocuments();
            if (PromptShouldClose(docs))
            {
                Close(docs);
            }
        }

        /// <summary>
        /// Commands registered with this object run their handler directly, with nothing added.
        /// </summary>
        public void Execute(EventHandler<CyCommandClickedEventArgs> handler, object sender, CyCommandClickedEventArgs e)
        {
            handler(sender, e);
        }

        public bool IsValid(CyCommandID commandId)
        {
            if (commandId == CyCommandIDs.FileOpen)
            {
                return true;
            }
            if (commandId == CyCommandIDs.FileSave)
            {
                return m_framework.SelectedDocument != null && m_framework.SelectedDocument.IsModified;
            }
            if (commandId == CyCommandIDs.FileSaveAll)
            {
                return GetOpenDocuments().Any(d => d.IsModified);
            }
            // Every other id, including Close All Documents, is valid whenever a document is open.
            // Save needs a modified selected document, and Save All needs any modified document.
            return GetOpenDocuments().Length > 0;
        }
    }
}
