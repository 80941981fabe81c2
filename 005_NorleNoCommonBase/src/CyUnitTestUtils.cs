using System;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Per-test helpers; the test's temporary folder is removed when the test ends.
    /// </summary>
    public class CyUnitTestUtils : IDisposable
    {
        private readonly string m_tempDir;

        public CyUnitTestUtils(CyHarness harness)
        {
            m_tempDir = GetTestTempPath(harness.SuiteName, harness.FixtureName, harness.TestName, null);
        }

        /// <summary>
        /// A path under the temp folder for the test (suite\fixture\test), with the file name
        /// appended when one is given.
        /// </summary>
        public static string GetTestTempPath(string suite, string fixture, string test, string fileName)
        {
            string dir = Path.Combine(Path.GetTempPath(), "CyTest", Clean(suite), Clean(fixture), Clean(test));
            return string.IsNullOrEmpty(fileName) ? dir : Path.Combine(dir, fileName);
        }

        private static string Clean(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = (name ?? string.Empty).Replace(c, '_');
            }
            return name;
        }

        public void Dispose()
        {
            if (Directory.Exists(m_tempDir))
            {
                Directory.Delete(m_tempDir, true);
            }
        }
    }
}
