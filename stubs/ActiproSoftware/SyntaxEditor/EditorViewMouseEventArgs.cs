// Stand-in for the syntax editor's view mouse arguments: a cancelable mouse event with hit-test result.
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class EditorViewMouseEventArgs : MouseEventArgs
    {
        public EditorViewMouseEventArgs(MouseEventArgs e, SyntaxEditorHitTestTarget target)
            : base(e.Button, e.Clicks, e.X, e.Y, e.Delta)
        {
            HitTestResult = new HitTestResult(target);
        }

        public HitTestResult HitTestResult { get; private set; }
        public bool Cancel { get; set; }
        public bool ResetClickCount { get; set; }
    }

    public class HitTestResult
    {
        public HitTestResult(SyntaxEditorHitTestTarget target)
        {
            Target = target;
        }

        public SyntaxEditorHitTestTarget Target { get; private set; }
    }
}
