/*
 * Exercises the file-format and OS helpers against real files in a temporary directory. Covered
 * are hex-file read, edit and write; CSV records; INI values; path conversion and escaping;
 * path-dictionary XML; temp files; and child-process output. xUnit builds a new instance for each
 * test, so the constructor gives every test its own empty directory and Dispose deletes it
 * recursively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class FoundationFilesTests : IDisposable
    {
        /// <summary>
        /// A GUID suffix keeps parallel test runs from sharing a directory.
        /// </summary>
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "FoundationFiles_" + Guid.NewGuid().ToString("N"));

        public FoundationFilesTests()
        {
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// Writes the lines into the test directory and returns the full path, so each test names
        /// only the file.
        /// </summary>
        private string WriteFile(string name, params string[] lines)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllLines(path, lines);
            return path;
        }

        [Fact]
        public void HexFileIsReadModifiedAndWritten()
        {
            string path = WriteFile("a.hex", ":020000040001F9", ":0400100001020304E2", ":00000001FF");
            CyHexFile hex;
            Assert.True(CyHexFile.Read(path, out hex).IsOk);
            // The asserted span of 0x10010 to 0x10013 covers the four data bytes. The expected
            // checksum of 10 equals 1+2+3+4, the sum of those bytes.
            Assert.Equal(0x10010u, hex.FindMinAddress());
            Assert.Equal(0x10013u, hex.FindMaxAddress());
            Assert.Equal((ushort)10, hex.Checksum());

            // Writes 0xBEEF over two bytes starting at 0x10011, low byte first, as the byte array
            // below shows (EF then BE).
            Assert.True(hex.SetValueAtAddress(0x10011, 0xBEEF, 2, true));
            // Two bytes at 0x10013 would reach 0x10014, which lies beyond the data, so the write
            // is refused and nothing changes.
            Assert.False(hex.SetValueAtAddress(0x10013, 0xBEEF, 2, true));
            // Five bytes are asked for from 0x10010. The fifth address holds no data, so it comes
            // back as the fill value 0xFF.
            Assert.Equal(new byte[] { 0x01, 0xEF, 0xBE, 0x04, 0xFF }, hex.ToByteArray(0x10010, 5, 0xFF));

            StringWriter sw = new StringWriter();
            Assert.True(hex.Write(sw).IsOk);
            string written = Path.Combine(m_dir, "b.hex");
            File.WriteAllText(written, sw.ToString());
            CyHexFile again;
            Assert.True(CyHexFile.Read(written, out again).IsOk);
            // The written text, read back, must hold the same four edited bytes.
            Assert.Equal(hex.ToByteArray(0x10010, 4, 0), again.ToByteArray(0x10010, 4, 0));
        }

        [Fact]
        public void HexFileWithBadChecksumIsRefused()
        {
            // The data record differs from the valid one in the previous test only in its last
            // checksum digit (E3 instead of E2).
            string path = WriteFile("bad.hex", ":0400100001020304E3", ":00000001FF");
            CyHexFile hex;
            CyErr err = CyHexFile.Read(path, out hex);
            Assert.True(err.IsNotOk);
            Assert.Contains("Line 1 is invalid", err.Message);
            // On failure the out parameter is null, and the message names the offending line.
            Assert.Null(hex);
        }

        [Fact]
        public void CsvRecordsKeepQuotedCommasAndLineBreaks()
        {
            TextReader r = new StringReader("a, b ,\"c,\"\"d\"\"\"\n\"multi\nline\",x\n");
            // Spaces around an unquoted field are dropped. Inside quotes a comma is kept and a
            // doubled quote becomes one literal quote.
            Assert.Equal(new[] { "a", "b", "c,\"d\"" }, CyCsvFile.GetNextRecord(r));
            // A line break inside quotes stays in the field as Environment.NewLine, and the record
            // goes on until the closing quote.
            Assert.Equal(new[] { "multi" + Environment.NewLine + "line", "x" }, CyCsvFile.GetNextRecord(r));
            // Null marks the end of the input.
            Assert.Null(CyCsvFile.GetNextRecord(r));
        }

        [Fact]
        public void CsvUnbalancedQuoteThrows()
        {
            // A quote still open when input ends raises FormatException instead of returning a
            // partial record.
            Assert.Throws<FormatException>(() => CyCsvFile.GetNextRecord(new StringReader("a,\"open\nstill open")));
        }

        [Fact]
        public void IniValuesAreWrittenAndRead()
        {
            CyINIFile ini = new CyINIFile(Path.Combine(m_dir, "a.ini"));
            Assert.True(ini.WriteValue("Probe", "Clock", "1.5 MHz"));
            Assert.True(ini.WriteValue("Probe", "Mode", "SWD"));
            Assert.Equal("1.5 MHz", ini.GetValue("Probe", "Clock"));
            // A second instance on the same path still reads the value, so WriteValue has stored
            // it in the file.
            Assert.Equal("SWD", new CyINIFile(Path.Combine(m_dir, "a.ini")).GetValue("Probe", "Mode"));
            Assert.Equal("none", ini.GetValue("Probe", "Missing", "none"));
        }

        [Fact]
        public void PathManagerConvertsPaths()
        {
            // The ".." after "sub" is collapsed, so the path resolves to m_dir/x/f.c.
            CyAbsPath file = CyAbsPath.Create(Path.Combine(m_dir, "sub", "..", "x", "f.c")).Value;
            Assert.Equal(Path.Combine(m_dir, "x", "f.c"), file.ToString());
            CyAbsPath oldDir = CyAbsPath.Create(m_dir).Value;
            CyAbsPath newDir = CyAbsPath.Create(Path.Combine(m_dir, "moved")).Value;
            // Rebasing keeps the part below the old directory: x/f.c moves under "moved".
            Assert.Equal(Path.Combine(m_dir, "moved", "x", "f.c"), CyPathMgr.ChangeStartingDir(file, oldDir, newDir).Value.ToString());

            // Backslashes become forward slashes, the trailing separator is dropped and the space
            // is escaped with a backslash.
            Assert.Equal("C:/My\\ Dir", CyPathMgr.EscapePathForMake("C:\\My Dir\\", new[] { ' ', '\\' }));
            CyPathMgr mgr = new CyPathMgr();
            // Both sides go through MakeSlashesUniform, so the check holds whichever separator the
            // platform uses.
            Assert.Equal(CyPathUtil.MakeSlashesUniform("a/my dir/f.c"),
                mgr.UnescapePathFromMake("a/my\\ dir/f.c", new List<char> { ' ' }).Value.ToString());

            IEqualityComparer<string> cmp = mgr;
            // As an equality comparer, the manager treats two spellings of one location as equal
            // after ".." is resolved.
            Assert.True(cmp.Equals(Path.Combine(m_dir, "x", "f.c"), Path.Combine(m_dir, "y", "..", "x", "f.c")));
            Assert.True(CyAbsPath.Create("relative/path").IsNotOk);
        }

        [Fact]
        public void PathDictionaryReadsBackAgainstItsSchema()
        {
            // An app instance is built first; the test keeps no reference to it.
            new CyApp(new string[0]);
            CyPathDictionary<int> dict = new CyPathDictionary<int>(m_dir);
            // The key is relative to the dictionary's root, yet the read-back copy is indexed by
            // the full path under m_dir.
            dict.Add(Path.Combine("src", "main.c"), 3);
            StringWriter xml = new StringWriter();
            Assert.True(dict.GenerateXml(xml));
            CyPathDictionary<int> back = CyPathDictionary<int>.ParseXml(new StringReader(xml.ToString()));
            Assert.Equal(3, back[Path.Combine(m_dir, "src", "main.c")]);
        }

        [Fact]
        public void PathManagerTempFileIsRemovedOnDispose()
        {
            CyAbsPath tmp;
            // The returned object owns the temp file, and disposing it deletes the file.
            IDisposable owner = new CyPathMgr().CreateTempFile(out tmp);
            Assert.True(File.Exists(tmp.ToString()));
            owner.Dispose();
            Assert.False(File.Exists(tmp.ToString()));
        }

        [Fact]
        public void ProcessOutputIsCaptured()
        {
            string stdOut, stdErr;
            // Needs a POSIX shell at /bin/sh. The command writes one word to each stream, so the
            // two captured texts can be told apart.
            CyErr err = CyProcess.RunProcess("/bin/sh", "-c \"echo out; echo err 1>&2\"", out stdOut, out stdErr);
            Assert.True(err.IsOk, err.Message);
            Assert.Equal("out", stdOut.Trim());
            Assert.Equal("err", stdErr.Trim());

            err = CyProcess.RunProcess("/bin/sh", "-c \"exit 3\"", out stdOut, out stdErr);
            // A non-zero exit code is carried in ErrorId.
            Assert.Equal(3, err.ErrorId);
            // A program that does not exist yields a not-OK result rather than an exception.
            Assert.True(CyProcess.RunProcess("/nonexistent/program", "", out stdOut, out stdErr).IsNotOk);
        }
    }
}
