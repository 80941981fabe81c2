/*
 * Drives the multi-entry archiver over a zip held in memory. Two entries are added in one update,
 * then in a second update one is overwritten and the other deleted. The remaining names, lookup by
 * name in any case and the stored version are then checked. Every change happens between
 * BeginUpdate and EndUpdate.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyMultiArchiverTests
    {
        private static void Ok(CyErr err)
        {
            Assert.True(err.IsOk, err.Message);
        }

        [Fact]
        public void EntriesAreAddedUpdatedAndDeleted()
        {
            // Start from an empty zip file.
            MemoryStream file = new MemoryStream();
            // IsStreamOwner is false, so disposing the zip writer leaves the MemoryStream open for
            // the archiver.
            using (ZipOutputStream zip = new ZipOutputStream(file) { IsStreamOwner = false })
            {
                zip.Finish();
            }
            CyMultiArchiver ma;
            Ok(CyMultiArchiver.Create(file, out ma));

            Ok(ma.BeginUpdate());
            Ok(ma.CommitEntry("first", new CyArchiveVersion(1)));
            Ok(ma.CommitEntry("second", new CyArchiveVersion(2)));
            Ok(ma.EndUpdate());
            Assert.Equal(2, ma.EntryCount);

            Ok(ma.BeginUpdate());
            Ok(ma.CommitEntry("first", new CyArchiveVersion(3)));
            Ok(ma.DeleteEntry("second"));
            Ok(ma.EndUpdate());

            Assert.Equal(new string[] { "first" }, ma.EntryNames);
            Assert.False(ma.EntryExists("second"));
            CyArchiveVersion first;
            // FIRST finds the entry stored as first, so name lookup ignores case. Its version is
            // 3, from the second update.
            Ok(ma.GetEntry("FIRST", out first));
            Assert.Equal(3, first.Version);
            Assert.True(ma.GetEntry("second", out first).IsNotOk);
        }
    }
}
