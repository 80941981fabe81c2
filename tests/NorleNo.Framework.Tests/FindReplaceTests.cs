/*
 * Drives find and replace through a running framework: each test writes a file into a new
 * temporary folder, starts the framework with FrameworkTests.Start, and then checks the selection,
 * document text, results window or list of matches. Open and Query are helpers that every test
 * shares. Query always scopes the search to the current document, so the folder test puts its own
 * scope on the query afterwards. FindButton walks the form's control tree to find a button by its
 * caption, because the button may sit inside panels.
 */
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
        /// <summary>
        /// Creates any folders that the name includes before writing, so a name such as "sub/b.h"
        /// works. The full path is returned because later assertions compare it with document names
        /// and result lines.
        /// </summary>
        private static string WriteFile(string dir, string name, string text)
        {
            string path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private static CyTextDocument Open(NorleNoFramework fwk, string path)
        {
            CyErr err;
            // The error out-parameter is not inspected; the assertions that follow are what show
            // whether the file opened.
            CyTextDocument doc = (CyTextDocument)fwk.DocumentManager.OpenFile(path, out err);
            // Informational messages would stop the test on a message box.
            CyApp.AquireSettings<CyFindReplaceSettings>().ShowInfoMessages = false;
            return doc;
        }

        private static CyFindReplaceQuery Query(NorleNoFramework fwk, string findWhat, CyFindReplaceSearchOptions options, CyFindReplaceUseType useType)
        {
            // First throws if no registered scope has the key "CurrentDocument", so every search
            // that goes through this helper needs that scope to exist.
            return new CyFindReplaceQuery { FindWhat = findWhat, Options = options, UseType = useType,
                                            Scope = fwk.FindReplaceManager.Scopes.First(s => s.Key == "CurrentDocument") };
        }

        [Fact]
        public void QuickFindStartsFromTheWordAtTheCaretAndFindNextSelectsEachMatch()
        {
            // The caret offset below, 6, falls inside the first "count", which spans offsets 4 to
            // 8, so Quick Find picks up that word.
            string path = WriteFile(FrameworkTests.TempFolder(), "main.c", "int count;\nvoid f(void)\n{\n    count = count + 1;\n}\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyTextDocument doc = Open(fwk, path);
                // A zero-length selection at offset 6 places the caret inside a word without
                // selecting anything.
                doc.Editor.Select(6, 0);
                Assert.True(fwk.RaiseCommand(CyCommandID.ObtainID("Edit", "Quick Find")));
                // Single also asserts that Quick Find opened exactly one find and replace form.
                CyFindReplaceForm form = Application.OpenForms.OfType<CyFindReplaceForm>().Single();
                Assert.Equal(CyFindReplaceState.FIND, form.State);
                Assert.Equal("count", form.CreateQuery().FindWhat);
                Assert.Equal("Current Document", form.CreateQuery().Scope.DisplayName);

                Button findNext = FindButton(form, "&Find Next");
                findNext.PerformClick();
                Assert.Equal("int count;\nvoid f(void)\n{\n    ".Length, doc.Editor.SelectionStart);
                Assert.Equal(5, doc.Editor.SelectionLength);
                // CurrentLine is 1-based: offset 30 is on the fourth line.
                Assert.Equal(4, doc.CurrentLine);
                findNext.PerformClick();
                // The next match is 8 characters further on, after "count = ".
                Assert.Equal("int count;\nvoid f(void)\n{\n    count = ".Length, doc.Editor.SelectionStart);
                findNext.PerformClick();
                // No match is left after offset 38, so the search wraps to the start and finds
                // offset 4 again.
                Assert.Equal(4, doc.Editor.SelectionStart);
                Assert.Equal("count", doc.Editor.SelectedText);
            }
        }

        [Fact]
        public void ReplaceAllChangesTheDocumentInOneEditThatUndoTakesBack()
        {
            // As a whole word, "a" matches once on the first line and twice on the third; the "a"
            // inside "ab" is not a whole word.
            string text = "int a;\nint ab;\na = a + 1;\n";
            string path = WriteFile(FrameworkTests.TempFolder(), "main.c", text);
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyTextDocument doc = Open(fwk, path);
                CyFindReplaceQuery query = Query(fwk, "a", CyFindReplaceSearchOptions.MATCH_WHOLE_WORD, CyFindReplaceUseType.LITERAL);
                query.ReplaceWith = "count";
                // Execute returns the number of replacements made, here 3.
                Assert.Equal(3, fwk.FindReplaceManager.Execute(CyFindReplaceOperation.REPLACE_ALL, query));
                Assert.Equal("int count;\nint ab;\ncount = count + 1;\n", doc.Editor.Document.Text);
                // The "*" after the file name shows that the document is modified but not saved.
                Assert.Equal("main.c*", doc.TabText);
                // One undo brings back the whole original text, so all three replacements count as
                // a single edit.
                Assert.True(fwk.RaiseCommand(CyCommandIDs.EditUndo));
                Assert.Equal(text, doc.Editor.Document.Text);
            }
        }

        [Fact]
        public void FindInFilesListsEachMatchOfAFolderAndADoubleClickOpensTheFileAtIt()
        {
            string dir = FrameworkTests.TempFolder();
            WriteFile(dir, "a.c", "int x;\n");
            string nested = WriteFile(dir, Path.Combine("sub", "b.h"), "/* x */\nextern int counter;\n");
            WriteFile(dir, "notes.bin", "int counter;\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                CyApp.AquireSettings<CyFindReplaceSettings>().ShowInfoMessages = false;
                CyFindReplaceQuery query = Query(fwk, "counter", CyFindReplaceSearchOptions.SEARCH_SUB_FOLDERS, CyFindReplaceUseType.LITERAL);
                // This replaces the current-document scope that Query set with the test folder.
                query.Scope = fwk.FindReplaceManager.CreateFolderScope(dir, true);
                // Results go to the second Find Results window, which is then fetched through the
                // same option.
                query.ResultOptions = CyFindReplaceResultOptions.RESULT_WINDOW_2;
                // Only the match in b.h counts, so the .bin file was not searched.
                Assert.Equal(1, fwk.FindReplaceManager.Execute(CyFindReplaceOperation.FIND_ALL, query));

                CyFindResultsToolWindow window = (CyFindResultsToolWindow)fwk.FindReplaceManager.GetResultsWindow(CyFindReplaceResultOptions.RESULT_WINDOW_2);
                Assert.True(window.Active);
                // The header names the pattern, the options and the folder. Each match is shown as
                // path(line,column): text; column 12 is 1-based, after the 11 characters of
                // "extern int ". The summary counts two files searched, a.c and b.h.
                Assert.Equal(new[] { "Find all \"counter\", Subfolders, \"" + dir + "\"",
                                     nested + "(2,12): extern int counter;",
                                     "Total found: 1    Matching files: 1    Total files searched: 2" }, window.Lines);

                // Single also asserts that the results window holds exactly one editor pane.
                ActiproSoftware.SyntaxEditor.SyntaxEditor pane = window.Controls.OfType<ActiproSoftware.SyntaxEditor.SyntaxEditor>().Single();
                // Line index 1 is the first match line, after the header at index 0; the caret is
                // put 3 characters into it.
                pane.Caret.Offset = pane.GetFirstCharIndexFromLine(1) + 3;
                // OnMouseDoubleClick is protected on Control, so it is called through reflection
                // to stand in for a real double-click.
                typeof(Control).GetMethod("OnMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(pane, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0) });
                CyTextDocument doc = (CyTextDocument)fwk.SelectedDocument;
                // The double-click opens the matched file and makes it the selected document.
                Assert.Equal(nested, doc.CanonicalName);
                Assert.Equal("counter", doc.Editor.SelectedText);
                Assert.Equal(2, doc.CurrentLine);
            }
        }

        [Fact]
        public void MatchesFollowCaseWholeWordWildcardsAndRegularExpressions()
        {
            // The text has "led" in several cases and forms, along with "lead" and digits, so that
            // each option gives a different set of matches.
            string path = WriteFile(FrameworkTests.TempFolder(), "notes.txt", "Led led1 LED_on led\nled2 lead 42\n");
            using (NorleNoFramework fwk = FrameworkTests.Start())
            {
                Open(fwk, path);
                // Each match is turned back into its text by taking Length characters from Offset
                // in the matched block.
                Func<string, CyFindReplaceSearchOptions, CyFindReplaceUseType, string[]> find = (what, options, useType) =>
                    fwk.FindReplaceManager.FindAll(Query(fwk, what, options, useType)).Select(l => l.Block.Text.Substring(l.Offset, l.Length)).ToArray();
                // With no options the search ignores case and matches inside words: Led, led in
                // led1, LED in LED_on, led, and led in led2; "lead" never matches.
                Assert.Equal(new[] { "Led", "led", "LED", "led", "led" }, find("led", CyFindReplaceSearchOptions.NONE, CyFindReplaceUseType.LITERAL));
                // With Match Case, only the three lowercase occurrences remain.
                Assert.Equal(new[] { "led", "led", "led" }, find("led", CyFindReplaceSearchOptions.MATCH_CASE, CyFindReplaceUseType.LITERAL));
                // Only the standalone words match: led1 and LED_on are longer words, since the
                // underscore and the digit count as word characters here.
                Assert.Equal(new[] { "Led", "led" }, find("led", CyFindReplaceSearchOptions.MATCH_WHOLE_WORD, CyFindReplaceUseType.LITERAL));
                // As these results show, "?" takes one character and "#" one digit; Match Case
                // rules out "Led".
                Assert.Equal(new[] { "led1", "led2" }, find("l?d#", CyFindReplaceSearchOptions.MATCH_CASE, CyFindReplaceUseType.WILDCARD));
                // "[!l]" takes any character but lowercase l, so "L" matches, and "*" takes "_o"
                // before the final "n".
                Assert.Equal(new[] { "LED_on" }, find("[!l]ED*n", CyFindReplaceSearchOptions.MATCH_CASE, CyFindReplaceUseType.WILDCARD));
                // "^" matches at the start of each line, so the result is the first word of each
                // line; with no options, case is ignored, so "Led" matches "l".
                Assert.Equal(new[] { "Led", "led2" }, find(@"^l\w+", CyFindReplaceSearchOptions.NONE, CyFindReplaceUseType.REGEX));
                Assert.Equal(new[] { "led1", "led2" }, find(@"led\d", CyFindReplaceSearchOptions.MATCH_CASE, CyFindReplaceUseType.REGEX));
                // As a literal, "\d" is searched as plain text, so nothing matches.
                Assert.Equal(new string[0], find(@"led\d", CyFindReplaceSearchOptions.MATCH_CASE, CyFindReplaceUseType.LITERAL));
            }
        }

        /// <summary>
        /// Searches depth-first through all child controls and returns the first button whose text
        /// matches exactly, or null.
        /// </summary>
        private static Button FindButton(Control parent, string text)
        {
            foreach (Control c in parent.Controls)
            {
                // A control that is not the button is searched in turn through its own children.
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
