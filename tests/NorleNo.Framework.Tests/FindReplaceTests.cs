using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;
using Xunit;

namespace NorleNo.Framework.Tests
{
    /// <summary>
    /// Edit > Find and Replace and the Find Results windows, in the framework started as the
    /// program starts it.
    /// </summary>
    public class FindReplaceTests
    {
        static FindReplaceTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "NorleNo.Framework.Tests"));
        }

        private static string WriteFile(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "FindReplaceTests", Guid.NewGuid().ToString("N"));
        }

        private static CyTextDocument Open(NorleNoFramework fwk, string path)
        {
            CyErr err;
            CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
            // Informational messages would stop the test on a message box.
            CyApp.AquireSettings<CyFindReplaceSettings>().ShowInfoMessages = false;
            return doc;
        }

        private static CyFindReplaceQuery Query(NorleNoFramework fwk, string findWhat, CyFindReplaceSearchOptions options, CyFindReplaceUseType useType)
        {
            return new CyFindReplaceQuery { FindWhat = findWhat, Options = options, UseType = useType,
                                            Scope = fwk.FindReplaceManager.Scopes.First(s => s.Key == "CurrentDocument") };
        }

        [Fact]
        public void QuickFindStartsFromTheWordAtTheCaretAndFindNextSelectsEachMatch()
        {
            string path = WriteFile(NewFolder(), "main.c", "int count;\nvoid f(void)\n{\n    count = count + 1;\n}\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyTextDocument doc = Open(fwk, path);
                doc.Editor.Select(6, 0);
                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Edit", "Quick Find")));
                CyFindReplaceForm form = Application.OpenForms.OfType<CyFindReplaceForm>().Single();
                Assert.Equal(CyFindReplaceState.FIND, form.State);
                Assert.Equal("count", form.CreateQuery().FindWhat);
                Assert.Equal("Current Document", form.CreateQuery().Scope.DisplayName);

                Button findNext = FindButton(form, "&Find Next");
                findNext.PerformClick();
                Assert.Equal("int count;\nvoid f(void)\n{\n    ".Length, doc.Editor.SelectionStart);
                Assert.Equal(5, doc.Editor.SelectionLength);
                Assert.Equal(4, doc.CurrentLine);
                findNext.PerformClick();
                Assert.Equal("int count;\nvoid f(void)\n{\n    count = ".Length, doc.Editor.SelectionStart);
                findNext.PerformClick();
                Assert.Equal(4, doc.Editor.SelectionStart);
                Assert.Equal("count", doc.Editor.SelectedText);
            }
        }

        private static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                Button found = c as Button != null && c.Text == text ? (Button)c : FindButton(c, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
