/*
 * Exercises the attribute control file against a small attribute table written into a temporary
 * directory. The test class is also the file's error log: LogError collects errors into a list so
 * tests can count them, while warnings are dropped. Every test reads its text through one helper,
 * which rewrites the same control file and sets name and value errors to be fatal so they show up
 * in the returned error. The tests cover reading, matching, appending, writing back, survival of
 * bad statements and the table checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using NorleNo.Common.Db.DeviceDb.Arch;
using Xunit;

namespace NorleNo.Common.Db.DeviceDb.Tests
{
    /// <summary>
    /// The attribute control file: read, matched against objects, added to, written back, and
    /// checked against the attribute table.
    /// </summary>
    public class ControlFileTests : ICyControlFileLog, IDisposable
    {
        /// <summary>
        /// Errors passed to LogError, in the order they arrive.
        /// </summary>
        private readonly List<CyErr> m_errors = new List<CyErr>();
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "NorleNo.ControlFile.Tests." + Guid.NewGuid().ToString("N"));

        public ControlFileTests()
        {
            Directory.CreateDirectory(m_dir);
            // The table allows slew with values FAST or SLOW, drive as an integer and note as a
            // string. The "#" line is a comment.
            File.WriteAllText(Path.Combine(m_dir, "attrs.txt"), "# attribute table\nslew enum FAST\nslew enum SLOW\ndrive integer\nnote string\n");
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        public CyErr LogError(CyErr err)
        {
            m_errors.Add(err);
            return err;
        }

        public CyErr LogWarning(CyErr err)
        {
            // Warnings are returned but not recorded, so only errors add to m_errors.
            return err;
        }

        /// <summary>
        /// Every call overwrites design.ctl, so a read-back after Write sees the text produced by
        /// the previous instance.
        /// </summary>
        private CyControlFile Read(string text, out CyErr err)
        {
            string file = Path.Combine(m_dir, "design.ctl");
            File.WriteAllText(file, text);
            CyControlFile cf = new CyControlFile(this, Path.Combine(m_dir, "attrs.txt"), false);
            // Makes name and value errors against the table come back in err, which the checker
            // test relies on.
            cf.NameValueErrorsFatal = true;
            err = cf.Read(file);
            return cf;
        }

        [Fact]
        public void ControlFileReadsMatchesAndWritesBack()
        {
            CyErr err;
            CyControlFile cf = Read("-- pins\nattribute slew of led* : label is FAST;\nattribute drive of clk is 4;\n", out err);
            Assert.True(err.IsOK, err.Message);
            Assert.Empty(m_errors);
            Assert.Equal(2, cf.AttributeCount);
            // Three lines: the "--" comment and the two attribute statements.
            Assert.Equal(3, cf.LineCount);

            CyControlFile.SearchRslt rslt = new CyControlFile.SearchRslt();
            // The pattern "led*" matches "led3" when the kind is "label". For "btn" nothing
            // matches and 0 is returned.
            Assert.Equal(1, cf.Match(rslt, "led3", "label"));
            Assert.Equal("FAST", rslt[0].EnumValue);
            Assert.Equal(0, cf.Match(new CyControlFile.SearchRslt(), "btn", "label"));
            rslt = new CyControlFile.SearchRslt();
            // Null filters leave only the attribute name as a condition, which finds the single
            // drive entry.
            Assert.Equal(1, cf.FindAttributes(rslt, "drive", null, null));
            Assert.Equal(4, rslt[0].IntValue);

            CyControlFileAttributeLine added = new CyControlFileAttributeLine(cf.Filename, 0, CyControlFileAttributeLine.MatchTypes.NoCase, "note", "clk", "signal");
            added.StringValue = "main clock";
            cf.AppendComment("added");
            cf.AppendAttribute(added);
            // The newly appended attribute on clk is listed as not applied.
            Assert.Equal(new[] { "clk" }, cf.AttributeNotApplied);
            cf.Write();

            CyControlFile again = Read(File.ReadAllText(cf.Filename), out err);
            Assert.True(err.IsOK, err.Message);
            Assert.Equal(3, again.AttributeCount);
            // After writing and reading again, the appended note is the third attribute, at index
            // 2.
            Assert.Equal("main clock", again[2].StringValue);
        }

        [Fact]
        public void NegativeValuesAndMatchKeywordsSurviveAWriteAndRead()
        {
            CyControlFile cf = null;
            CyErr err = null;
            // A negative value used to make the lexer loop for ever.
            Assert.True(System.Threading.Tasks.Task.Run(() =>
            {
                // Uses the attribute, csattribute and fixedattribute statement forms together with
                // a negative integer.
                cf = Read("attribute drive of a is -3;\ncsattribute drive of B : signal is 1;\nfixedattribute drive of c : signal is 2;\n", out err);
            }).Wait(10000));
            Assert.True(err.IsOK, err.Message);
            Assert.Equal(3, cf.AttributeCount);
            Assert.Equal(-3, cf[0].IntValue);

            cf.Write();
            CyControlFile again = Read(File.ReadAllText(cf.Filename), out err);
            Assert.True(err.IsOK, err.Message);
            Assert.Equal(3, again.AttributeCount);
            // The negative value is written and read back unchanged.
            Assert.Equal(-3, again[0].IntValue);
        }

        [Fact]
        public void BadStatementIsKeptAndTheStatementsAfterItLoad()
        {
            CyErr err;
            // The first statement lacks "is", yet it is still counted, and the statement after it
            // loads with its value 4.
            CyControlFile cf = Read("attribute slew of x : label FAST;\nattribute drive of clk is 4;\n", out err);
            Assert.True(err.IsOK, err.Message);
            Assert.Equal(2, cf.AttributeCount);
            Assert.Equal(4, cf[1].IntValue);

            // A numeric attribute name drops the statement from the count, but err stays OK.
            cf = Read("attribute 5 of x is 3;\nattribute drive of clk is 4;\n", out err);
            Assert.True(err.IsOK, err.Message);
            Assert.Equal(1, cf.AttributeCount);
            cf.Write();
            // The rejected statement is written back unchanged, so nothing in the user's file is
            // lost.
            Assert.Contains("attribute 5 of x is 3;", File.ReadAllText(cf.Filename));
        }

        [Fact]
        public void CheckerRejectsValuesAndNamesOutsideTheTable()
        {
            CyErr err;
            // MEDIUM is not one of the listed values for slew.
            Read("attribute slew of x : label is MEDIUM;\n", out err);
            Assert.Equal(CyControlFile.CYCF_INVALID_ATTRIBUTE_VALUE, err.ErrorId);

            // A quoted string given for the integer attribute drive is a type error.
            Read("attribute drive of x is \"strong\";\n", out err);
            Assert.Equal(CyControlFile.CYCF_INVALID_ATTRIBUTE_TYPE, err.ErrorId);

            Read("attribute colour of x is 3;\n", out err);
            Assert.Equal(CyControlFile.CYCF_INVALID_ATTRIBUTE_NAME, err.ErrorId);
            // Each of the three reads logged exactly one error.
            Assert.Equal(3, m_errors.Count);

            CyControlFile cf = new CyControlFile(this, "attrs.txt", false);
            Assert.Equal(CyControlFile.CYCF_NO_SUCH_FILE, cf.Read(Path.Combine(m_dir, "none.ctl")).ErrorId);
        }
    }
}
