using System;
using System.Collections.Generic;
using System.Drawing;
using NorleNo.Common.Base;
using NorleNo.Framework.DocumentManager;
using NorleNo.Framework.FindReplace;

namespace NorleNo.Framework {
    /// <summary>
    /// Input events that an editor canvas can act on.
    /// </summary>
    public enum CyEditorCanvasTriggers {
        KeyDown,
        KeyUp,
        MouseDown,
        MouseMove,
        MouseUp,
        MouseClick,
        MouseDoubleClick,
        MouseWheel,
        SteelMouseWheel,
        Dragging,
    }

    /// <summary>
    /// Starts and ends a canvas action such as a drag.
    /// </summary>
    public interface ICyEditorCanvas {
        void RequestStart(CyEditorCanvasAction action);
        void RequestEnd(CyEditorCanvasAction action);
    }

    /// <summary>
    /// Creates and opens documents of one editor type, found by the file extensions it supports.
    /// </summary>
    public interface ICyEditorFactory : IDisposable {
        bool SupportsFindReplace { get; }
        ICyFindReplaceDoc CreateFindReplaceProxyDoc(string canonicalFileName);

        string Filter { get;}
        /// <summary>
        /// The bool tells whether the file was opened, and err carries the reason when it was not.
        /// </summary>
        bool OpenFile(string pathname, out ICyDocument document, out CyErr err);
        bool NewFileFromTemplate(string filename, string templateFile, out ICyDocument document, out CyErr err);

        // This is used when we are launching from external requests, etc.
        ICyDocument NewFile(string filename, string canonicalName, out CyErr err);

        // This is used by UI to get the specific type of edit
        // file handled by this factory.  This should be defined if 
        // the factory also handles EditorGroup (for extension)
        string FileTypeHandled { get; }

        // Get the extensions for files associated with this editor
        IEnumerable<string> Extensions { get; }
        /// <summary>
        /// Raised when Extensions changes, so callers should not cache the extension list.
        /// </summary>
        event EventHandler ExtensionsHandledChanged;
        bool ProvidesDefaultFilter { get; }
    }

    public interface ICyPrivateDocProxy : IDisposable {
        ICyDocument Document {
            get;
        }
    }

    /// <summary>
    /// Popup control used by the debugger to show variable values next to the text.
    /// </summary>
    public interface ICyIntelliPromptControl {
        event EventHandler SizeChanged;

        Point Location { get; set; }
        Size Size { get; }
        Size MaximumSize { get; set; }
        bool Visible { get; }
        bool IsEditing { get; }
        
        void Hide();
        void Show();
        void Clear();
    }

    /// <summary>
    /// Templates are passed as plain objects and compared only through IsMatchingTemplate.
    /// </summary>
    public interface ICySheetTemplateHelper {
        object LaunchSheetTemplatePicker(object selectedTemplate);
        IEnumerable<object> GetTemplates();
        void SetSelectedTemplate(object template);
        bool IsMatchingTemplate(object template1, object template2);
        string DisplayMember { get; }
        object GetDefaultSheetTemplate(IEnumerable<object> templates);
        string GetTitleForSheetTemplate(object obj);
    }
}
