/*
 * Checks GetTextRange on a short document. The range returned for a 1-based line number skips the
 * line's leading and trailing whitespace.
 */
using ActiproSoftware.SyntaxEditor;
using NorleNo.Common.Base.Controls;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    [Collection("WinForms")]
    public class CySyntaxEditorTests
    {
        [Fact]
        public void GetTextRangeTrimsTheLine()
        {
            using (CySyntaxEditor editor = new CySyntaxEditor())
            {
                editor.Document.Text = "  int x;\t\r\nfoo\r\n   \r\n";
                TextRange line1 = editor.GetTextRange(1);
                Assert.Equal("int x;", editor.Document.Text.Substring(line1.StartOffset, line1.Length));
                TextRange line2 = editor.GetTextRange(2);
                Assert.Equal("foo", editor.Document.Text.Substring(line2.StartOffset, line2.Length));
                // A line of only whitespace gives an empty range, and a line number past the end
                // gives the range at offset zero.
                Assert.True(editor.GetTextRange(3).IsZeroLength);
                Assert.Equal(new TextRange(0, 0), editor.GetTextRange(9));
            }
        }
    }
}
