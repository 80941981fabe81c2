/*
 * Stores objects as individually named entries of a zip archive, each serialized with CyArchiver,
 * and reads them back. Failures are reported as CyErr values rather than thrown. An instance wraps
 * one ZipFile over a caller's stream. Reads go through EntryExists and GetEntry, while changes
 * must be bracketed: BeginUpdate, then CommitEntry or DeleteEntry calls, then EndUpdate, which
 * writes them. The static ReadEntry and WriteEntry each open a short-lived ZipFile over a stream
 * for a single entry and put the stream back at its original position. Serialization is handed to
 * a nested data source that the zip library pulls from when an update is committed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace NorleNo.Common.Base
{
    public class CyMultiArchiver 
    {
        private const int m_defaultLevel = 1;
        /// <summary>
        /// Lookups through FindEntry ignore case, so "Settings" finds an entry stored as
        /// "settings".
        /// </summary>
        private const bool m_ignoreCase = true;

        private readonly ZipFile m_zip;
        private static readonly CompressionMethod m_defaultMethod = CompressionMethod.Deflated;

        public IEnumerable<string> EntryNames
        {
            get
            {
                foreach (ZipEntry entry in m_zip)
                {
                    yield return entry.Name;
                }
            }
            
        }

        /// <summary>
        /// Any exception while reading the count is reported as zero entries rather than
        /// propagated.
        /// </summary>
        public long EntryCount
        {
            get
            {
                try
                {
                    return m_zip.Count;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        private CyMultiArchiver(ZipFile zip)
        {
            m_zip = zip;
        }

        public static CyErr Create(Stream file, out CyMultiArchiver ma)
        {
            ma = null;
            try
            {
                // IsStreamOwner is false, so closing the archive leaves the caller's stream open;
                // the caller still owns and disposes it.
                ma = new CyMultiArchiver(
                    new ZipFile(file) {IsStreamOwner = false});
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        public bool EntryExists(string entryName)
        {
            // An entry name with illegal characters is answered with false rather than an error.
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return false;
            int idx = m_zip.FindEntry(entryName, m_ignoreCase);
            return (idx >= 0);
        }

        public CyErr GetEntry(string entryName, out object obj)
        {
            obj = null;

            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return err;

            try
            {
                // A negative index from FindEntry means no entry matches, even when case is
                // ignored.
                long idx = m_zip.FindEntry(entryName, m_ignoreCase);
                if (idx < 0)
                {
                    return new CyErr("Unable to find entry '{0}'.", entryName);
                }

                using (Stream s = m_zip.GetInputStream(idx))
                {
                    CyArchiver ar = new CyArchiver(s);
                    // Deserialization runs between BeginSession and EndSession on the entry's
                    // decompressed stream, which is disposed afterwards.
                    ar.BeginSession();
                    obj = ar.Deserialize();
                    ar.EndSession();
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }
            return err;
        }

        public CyErr GetEntry<T>(string entryName, out T obj)
        {
            obj = default(T);
            object ret;
            CyErr err = GetEntry(entryName, out ret);
            if (err.IsNotOk)
                return err;
            try
            {
                // A failed cast becomes a CyErr that names the stored type and the requested type,
                // instead of an exception.
                obj = (T)ret;
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to convert '{0}' to requested type '{1}'.", ret.GetType().Name,
                                 typeof (T).Name);
            }
            return CyErr.Ok;
        }

        public CyErr BeginUpdate()
        {
            try
            {
                // Must be called before CommitEntry or DeleteEntry, because those changes reach
                // the stream only when EndUpdate commits them.
                m_zip.BeginUpdate();
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        public CyErr CommitEntry(string entryName, object obj)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return err;
            try
            {
                // Only a data source is queued here; the object is serialized when the zip library
                // asks that source for its data during the commit.
                m_zip.Add(new CyMultiArchiverDataSource(obj), entryName, m_defaultMethod);
                
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        public CyErr DeleteEntry(string entryName)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return err;
            try
            {
                m_zip.Delete(entryName);
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        private class CyMultiArchiverDataSource : IStaticDataSource
        {
            private object m_obj;
            /// <summary>
            /// Holds the exception from a failed GetSource so that WriteEntry can report it after
            /// CommitUpdate, whether or not the commit propagates it.
            /// </summary>
            private Exception m_serializationException;

            public Exception SerializationException
            {
                get { return m_serializationException; }
            }

            public CyMultiArchiverDataSource(object obj)
            {
                m_obj = obj;
            }

            public Stream GetSource()
            {
                MemoryStream mem = new MemoryStream();
                try
                {
                    // Every object is written in BINARY_V2 format into memory.
                    CyArchiver arch = new CyArchiver(mem, CyArchiveType.BINARY_V2);
                    arch.BeginSession();
                    arch.Serialize(m_obj);
                    arch.EndSession();

                    // The stream must be rewound because it sits at its end after serialization,
                    // and the zip library reads the source from its current position.
                    mem.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception e)
                {
                    m_serializationException = e;
                    // Re-throw so the ZipFile class can catch it.
                    throw;
                }
                return mem;
            }
        }

        public CyErr EndUpdate()
        {
            try
            {
                // Writes all queued CommitEntry and DeleteEntry changes, so serialization of
                // committed objects happens during this call.
                m_zip.CommitUpdate();
            }
            catch (Exception e)
            {
                return new CyErr(e);
            }
            return CyErr.Ok;
        }

        public static CyErr GetFileSection<T>(string file, string section, out T data)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // The file is opened read-only and closed by the using block whatever ReadEntry
                // returns.
                using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                {
                    err = ReadEntry(stream, section, out data);
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
                // data is assigned here because the out parameter is still unset when the
                // FileStream constructor itself throws.
                data = default(T);
            }
            return err;
        }

        public static CyErr WriteEntryToFile<T>(string file, string section, T data)
        {
            CyErr err = CyErr.Ok;
            try
            {
                // OpenOrCreate keeps an existing archive's other entries, and ReadWrite is needed
                // because WriteEntry commits its update back to this stream.
                using (FileStream stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                {
                    err = WriteEntry(stream, section, data);
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e);
            }
            return err;
        }

        public static CyErr ReadEntry(FileStream file, string entryName, out object obj)
        {
            // The caller's position is saved and restored in finally, so reading an entry leaves
            // the stream where it was.
            long position = file.Position;
            obj = null;

            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return err;

            try
            {
                using (ZipFile zip = new ZipFile(file))
                {
                    // Set before the using block disposes the ZipFile, so the caller's file stays
                    // open afterwards.
                    zip.IsStreamOwner = false;
                    err = ReadEntry(file.Name, zip, entryName, out obj);
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e, string.Format("Unable to read from file, '{0}'. {1}", file.Name, e.Message));
            }
            finally
            {
                // The seek is skipped when the stream can no longer be read, as happens once it is
                // closed.
                if (file.CanRead)
                {
                    file.Seek(position, SeekOrigin.Begin);
                }
            }
            return err;
        }

        public static CyErr ReadEntry<T>(FileStream file, string entryName, out T obj)
        {
            obj = default(T);
            object ret;
            CyErr err = ReadEntry(file, entryName, out ret);
            if (err.IsNotOk)
                return err;
            try
            {
                obj = (T) ret;
            }
            catch (Exception e)
            {
                return new CyErr(e, "Unable to convert '{0}' to requested type '{1}'.", ret.GetType().Name,
                                 typeof (T).Name);
            }
            return CyErr.Ok;
        }

        public static CyErr WriteEntry(Stream file, string entryName, object obj)
        {
            CyErr err = IsValidEntryName(entryName);
            if (err.IsNotOk)
                return err;

            // Saved after validation; the finally block seeks back to it even on the early returns
            // inside the try.
            long position = file.Position;
            try
            {
                using (ZipFile zip = new ZipFile(file))
                {
                    zip.IsStreamOwner = false;

                    zip.BeginUpdate();

                    // Any existing entry with this name is removed first, so WriteEntry replaces
                    // the entry rather than adding a second one.
                    ZipEntry entry = zip.GetEntry(entryName);
                    if (entry != null)
                    {
                        zip.Delete(entry);
                    }

                    CyMultiArchiverDataSource ds = new CyMultiArchiverDataSource(obj);

                    zip.Add(ds, entryName, m_defaultMethod);

                    zip.CommitUpdate();

                    // Serialization ran inside CommitUpdate. If it failed, the recorded exception
                    // is reported even though the commit completed.
                    if (ds.SerializationException != null)
                    {
                        err = new CyErr(ds.SerializationException, "Unable to add entry '{0}' due to a serialization error: {1}",
                            entryName, ds.SerializationException.Message);
                        return err;
                    }
                }
            }
            catch (Exception e)
            {
                err = new CyErr(e, "Unexpected exception when processing archive");
                return err;
            }
            finally
            {
                // As in ReadEntry, the stream may already be closed after a failure, so the seek
                // is guarded.
                if (file.CanSeek)
                {
                    file.Seek(position, SeekOrigin.Begin);
                }
            }
            return CyErr.Ok;
        }

        private static CyErr IsValidEntryName(string entryName)
        {
            // Path.GetInvalidFileNameChars includes '/', so a nested name such as "cfg/a" is
            // rejected with '/' reported, and only flat entry names pass.
            int idx = entryName.IndexOfAny(Path.GetInvalidFileNameChars());
            if (idx >= 0)
                return new CyErr("Illegal character '{0}' in entry name '{1}'", entryName[idx], entryName);
            return CyErr.Ok;
        }

        private static CyErr ReadEntry(string filePath, ZipFile zip, string entryName, out object obj)
        {
            obj = null;
            try
            {
                // A missing entry, a directory entry and a non-file entry each get their own
                // "Malformed file" message naming the file and the entry.
                ZipEntry entry = zip.GetEntry(entryName);
                if (entry == null)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' does not exist.", filePath, entryName);
                }

                if (entry.IsDirectory)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' is a directory but should be a file.", filePath, entryName);        
                }

                if (!entry.IsFile)
                {
                    return new CyErr("Malformed file, '{0}'. The entry '{1}' is not a file but should be.", filePath, entryName);        
                }

                using (Stream s = zip.GetInputStream(entry))
                {
                    CyArchiver ar = new CyArchiver(s);
                    ar.BeginSession();
                    obj = ar.Deserialize();
                    ar.EndSession();
                }
            }
            catch (Exception e)
            {
                // Exceptions while opening or deserializing the entry are wrapped together with
                // the file path and the original message.
                return new CyErr(e, string.Format("Unable to read from file, '{0}'. {1}", filePath, e.Message));
            }
            return CyErr.Ok;
        }
    }
}
