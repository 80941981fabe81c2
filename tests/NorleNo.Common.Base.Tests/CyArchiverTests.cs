/*
 * Round-trip tests for CyArchiver: a graph of the project's serialisable types is written in each
 * archive format and read back, or copied with Clone, and is then checked for shared-object
 * identity. Further tests cover a fixup hook, struct arrays and two kinds of corrupt input. Write
 * and Read each wrap a single call in BeginSession and EndSession, and Read passes no archive
 * type, so the tests rely on the archiver telling the format from the bytes.
 */
using System;
using System.IO;
using NorleNo.Common.Base;
using Xunit;

namespace NorleNo.Common.Base.Tests
{
    public class CyArchiverTests
    {
        // A graph of the project's own serialisable classes: a shared object, an array, an enum
        // value and two kinds of dictionary, all under one vector.
        private static CyVector<object> MakeGraph()
        {
            // This one instance goes into the vector twice and into the dictionary under the key
            // shared, so a correct copy keeps all three references pointing at one new object.
            CyArchiveVersion shared = new CyArchiveVersion(7);
            CySortedDictionary<string, CyArchiveVersion> dict = new CySortedDictionary<string, CyArchiveVersion>();
            dict.Add("shared", shared);
            dict.Add("other", new CyArchiveVersion(9));
            CyVector<object> graph = new CyVector<object>();
            graph.Add(shared);
            graph.Add(shared);
            graph.Add(new int[] { 1, 2, 3 });
            graph.Add(CyRegisterAccess.RW);
            graph.Add(dict);
            graph.Add("text");
            CyDictionary<int, string> plainDict = new CyDictionary<int, string>();
            plainDict.Add(1, "one");
            graph.Add(plainDict);
            return graph;
        }

        private static void CheckGraph(CyVector<object> orig, object copyObj)
        {
            CyVector<object> copy = Assert.IsType<CyVector<object>>(copyObj);
            Assert.NotSame(orig, copy);
            Assert.Equal(orig.Count, copy.Count);
            CyArchiveVersion shared = Assert.IsType<CyArchiveVersion>(copy[0]);
            // NotSame proves that the copy is a new object and not a reuse of the original.
            Assert.NotSame(orig[0], shared);
            Assert.Equal(7, shared.Version);
            Assert.Same(shared, copy[1]);
            Assert.Equal(new int[] { 1, 2, 3 }, (int[])copy[2]);
            Assert.Equal(CyRegisterAccess.RW, copy[3]);
            CySortedDictionary<string, CyArchiveVersion> dict = Assert.IsType<CySortedDictionary<string, CyArchiveVersion>>(copy[4]);
            Assert.Equal(2, dict.Count);
            Assert.Same(shared, dict["shared"]);
            Assert.Equal(9, dict["other"].Version);
            Assert.Equal("text", copy[5]);
            Assert.Equal("one", Assert.IsType<CyDictionary<int, string>>(copy[6])[1]);
        }

        private static byte[] Write(CyArchiveType type, object obj)
        {
            MemoryStream mem = new MemoryStream();
            CyArchiver ar = new CyArchiver(mem, type);
            ar.BeginSession();
            ar.Serialize(obj);
            ar.EndSession();
            return mem.ToArray();
        }

        private static object Read(byte[] bytes)
        {
            CyArchiver ar = new CyArchiver(new MemoryStream(bytes));
            ar.BeginSession();
            object obj = ar.Deserialize();
            ar.EndSession();
            return obj;
        }

        [Theory]
        [InlineData(CyArchiveType.BINARY_V2)]
        [InlineData(CyArchiveType.GZIP_XML)]
        public void GraphRoundTrips(CyArchiveType type)
        {
            CyVector<object> graph = MakeGraph();
            CheckGraph(graph, Read(Write(type, graph)));
        }

        [Fact]
        public void CloneCopiesGraph()
        {
            CyVector<object> graph = MakeGraph();
            CheckGraph(graph, CyArchiver.Clone(graph));
        }

        [Fact]
        public void FixupHookRestoresPoint()
        {
            // CyPointF keeps its value in a non-serialised field; only its fixup hook brings it back.
            CyVector<CyPointF> points = new CyVector<CyPointF>();
            points.Add(new CyPointF(1.5f, -2f));
            CyVector<CyPointF> copy = (CyVector<CyPointF>)Read(Write(CyArchiveType.BINARY_V2, points));
            Assert.Equal(1.5f, copy[0].X);
            Assert.Equal(-2f, copy[0].Y);
        }

        [Theory]
        [InlineData(CyArchiveType.XML)]
        [InlineData(CyArchiveType.GZIP_XML)]
        [InlineData(CyArchiveType.BINARY)]
        [InlineData(CyArchiveType.BINARY_V2)]
        public void StructsInAnArrayRoundTrip(CyArchiveType type)
        {
            CyPointF[] points = { new CyPointF(1.5f, -2f), new CyPointF(3f, 4f) };
            CyPointF[] copy = (CyPointF[])Read(Write(type, points));
            Assert.Equal(1.5f, copy[0].X);
            Assert.Equal(4f, copy[1].Y);
        }

        [Fact]
        public void TruncatedStreamFails()
        {
            byte[] bytes = Write(CyArchiveType.BINARY_V2, MakeGraph());
            // Keeping only the first half of the bytes cuts the archive in the middle, and reading
            // must fail with a message about reaching the end of the archive.
            Array.Resize(ref bytes, bytes.Length / 2);
            CySerializationException e = Assert.Throws<CySerializationException>(() => Read(bytes));
            Assert.Contains("end of the archive", e.Message);
        }

        [Fact]
        public void UnknownClassIdFails()
        {
            // An archive of null ends in the null header; put an instance of class id 99 there.
            byte[] bytes = Write(CyArchiveType.BINARY_V2, null);
            // tInstance replaces the null marker, so the reader next expects a class id.
            bytes[bytes.Length - 1] = (byte)CyArchiver.SerV2Types.tInstance;
            MemoryStream mem = new MemoryStream();
            mem.Write(bytes, 0, bytes.Length);
            // The four bytes of the int 99, in the machine's byte order, follow as that class id,
            // and the reader is expected to reject it as unknown.
            mem.Write(BitConverter.GetBytes(99), 0, 4);
            CySerializationException e = Assert.Throws<CySerializationException>(() => Read(mem.ToArray()));
            Assert.Contains("id 99", e.Message);
        }
    }
}
