/*
 * Wraps common file operations so that failures come back as CyErr values instead of exceptions.
 * Most I/O wrappers catch any exception, convert it through CyIo.ConvertException with a resource
 * message and the paths involved, and return CyErr.OK on success. Other results travel through out
 * parameters or CyRsltOrErr. It also validates file names and new-item extensions, detects whether
 * a stream decodes as UTF-8, and compares two files by content or by last write time.
 * DeleteIfExists builds on Exists, while the local-time variants and CompareDateTimes go through
 * the UTC methods.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
    public static class CyFile
    {
        /// <summary>
        /// Checks a candidate file name in order and returns the first failure: empty, leading
        /// whitespace, trailing dot or whitespace, a character the platform rejects in file names,
        /// then a reserved device name. Each message names the offending character where there is
        /// one.
        /// </summary>
        public static CyErr IsValidName(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return new CyErr(MiroVikResources.CannotBeEmptyString);
            }

            // Bug 34734: check 1st and last char for error conditions
	        if (Char.IsWhiteSpace (filename [0])) {
		        return new CyErr (MiroVikResources.IllegalStartingChar + " [" + filename[0] + "]");
	        }
	        // A name such as "report." or "report " is rejected here by its last character.
	        if (filename [filename.Length - 1]=='.' || Char.IsWhiteSpace(filename [filename.Length - 1])) {
		        return new CyErr (MiroVikResources.ContainsInvaidChar + " [" + filename[filename.Length - 1] + "]");
	        }
            
	        // The set of invalid characters comes from the running platform, so the same name can
	        // pass on one system and fail on another.
	        char[] myFileNameChars = Path.GetInvalidFileNameChars();
            foreach (char invalidChar in myFileNameChars)
            {
                if (filename.Contains(invalidChar.ToString()))
                {
                    return new CyErr(MiroVikResources.ContainsInvaidChar + " [" + invalidChar + "]");
                }
            }

            // Bug 41203: check if it's a reserved windows name
            string fileNameOnly = Path.GetFileNameWithoutExtension(filename);
            // The extension is removed first, and the pattern also allows a trailing dot part. So
            // "con.txt" becomes "con" and "aux.tar.gz" becomes "aux.tar", and both match.
            if (ReservedNames.IsMatch(fileNameOnly))
            {
                return new CyErr(MiroVikResources.ReservedName);
            }

            return CyErr.OK;
        }

        /// <summary>
        /// Rejects the four listed extensions regardless of case and accepts anything else; the
        /// value must include the leading dot and must not be null.
        /// </summary>
        public static CyErr IsValidNewItemExtention(string extention)
        {
            if (extention.Equals(".cysch", StringComparison.OrdinalIgnoreCase) ||
                extention.Equals(".cysym", StringComparison.OrdinalIgnoreCase) ||
                extention.Equals(".cywrk", StringComparison.OrdinalIgnoreCase) ||
                extention.Equals(".cyproj", StringComparison.OrdinalIgnoreCase))
            {
                return new CyErr(MiroVikResources.InvalidNewItemExtention);
            }

            return CyErr.OK;
        }

        /// <summary>
        /// Chooses between UTF-8 and Encoding.Default by decoding the whole stream with a UTF-8
        /// decoder that throws on invalid bytes. The stream must be readable and seekable. The byte
        /// order mark check reads from the current position, then the stream is rewound to the
        /// start. It is left where decoding stopped, and the reader is not disposed, so the stream
        /// stays open for the caller.
        /// </summary>
        public static Encoding GetEncoding(FileStream stream)
        {
            bool hasUTF8ByteOrderMark = false;
            Encoding encoding;
            // Determine the byte order mark of the incoming file.
            byte[] utf8bom = Encoding.UTF8.GetPreamble();
            byte[] filebom = new byte[utf8bom.Length];
            // A stream shorter than the preamble, or one whose first bytes differ from it, is
            // treated as having no UTF-8 byte order mark.
            if (utf8bom.Length == stream.Read(filebom, 0, utf8bom.Length))
            {
                hasUTF8ByteOrderMark = true;
                for (int i = 0; i < utf8bom.Length; i++)
                {
                    if (filebom[i] != utf8bom[i])
                    {
                        hasUTF8ByteOrderMark = false;
                    }
                }
            }
            stream.Seek(0, SeekOrigin.Begin);
            try
            {//Use a utf8 encoding that throws on invalid data.
                // The first argument makes the encoding write a byte order mark only when the file
                // had one; the second makes invalid bytes raise DecoderFallbackException.
                Encoding utf8NoBom = new UTF8Encoding(hasUTF8ByteOrderMark, true);
                StreamReader sr = new StreamReader(stream, utf8NoBom, detectEncodingFromByteOrderMarks: true);
                char[] buffer = new char[4096];
                // Reading to the end makes the decoder see every byte; CurrentEncoding is read
                // only afterwards, once the reader has done its byte order mark detection on the
                // first read.
                while (sr.Read(buffer, 0, buffer.Length) != 0)
                {//decode the file in this loop
                }
                encoding = sr.CurrentEncoding;
            }
            catch (DecoderFallbackException)
            {// Not UTF-8 set defualt code page
                // Reached only for bytes that are not valid UTF-8; other exceptions, such as read
                // failures, are not caught and reach the caller.
                encoding = Encoding.Default;
            }
            return encoding;
        }

        /// <summary>
        /// Compares two files byte by byte and gives true when their contents are identical. Paths
        /// equal after CyPathUtil.MakeSlashesUniform count as the same file and return true without
        /// opening anything. Differing lengths return false before any byte is read.
        /// </summary>
        public static CyRsltOrErr<bool> Compare (string file1, string file2) {
	        string sFile1 = CyPathUtil.MakeSlashesUniform(file1);
	        string sFile2 = CyPathUtil.MakeSlashesUniform(file2);
	        if (sFile1 == sFile2)
	        {
		        return new CyRsltOrErr<bool>(true);
	        }
	
	        try {
		        FileStream f1 = new FileStream(sFile1, FileMode.Open, FileAccess.Read);
		        try {
			        FileStream f2 = new FileStream(sFile2, FileMode.Open, FileAccess.Read);
			        try {

				        long length = f1.Length;

				        if (length != f2.Length) {
					        return new CyRsltOrErr<bool>(false);
                        }
				
				        // Both streams advance in step, so the i-th byte of one is compared with
				        // the i-th byte of the other.
				        for (long i=0;i<length; i++) {
					        int bigSpan1 = f1.ReadByte ();
					        int bigSpan2 = f2.ReadByte ();
					        if (bigSpan1 != bigSpan2)
						        return new CyRsltOrErr<bool>(false);
				        }
				        return new CyRsltOrErr<bool>(true);
			        }
			        finally {
				        if (f2 != null)
					        f2.Dispose ();
			        }
		        }
		        finally {
			        if (f1 != null)
				        f1.Dispose ();
		        }
	        }
	        catch (Exception e) {
		        // Any failure opening or reading either file, such as a missing file, becomes the
		        // error result rather than false.
		        return new CyRsltOrErr<bool>(new CyErr (e));
	        }
        }

        /// <summary>
        /// These overloads default to no overwriting and to FileAttributes.Normal on the copy.
        /// </summary>
        public static CyErr Copy (string file1, string file2)
        {
            return Copy(file1, file2, false);
        }

        public static CyErr Copy (string file1, string file2, FileAttributes attrs)
        {
            return Copy(file1, file2, false, attrs);
        }

        public static CyErr Copy(string file1, string file2, bool overwrite)
        {
            return Copy(file1, file2, overwrite, FileAttributes.Normal);
        }

        /// <summary>
        /// Copies first, then sets attributes on the destination. When the second step fails, the
        /// copy already exists and stays on disk, but an error is still returned.
        /// </summary>
        public static CyErr Copy(string file1, string file2, bool overwrite, FileAttributes attrs)
        {
            try
            {
                File.Copy(file1, file2, overwrite);
            }
            catch (Exception e)
            {
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoCopyError, file1, file2);
                return err;
            }
            try
            {
                File.SetAttributes(file2, attrs);
            }
            catch ( Exception e )
            {
                CyErr err = CyIo.ConvertException ( e, MiroVikResources.IoSetAttributesError, file2 );
                return err;
            }

            return CyErr.OK;
        }

        public static CyErr Move(string source, string destination)
        {
            try
            {
                File.Move(source, destination);
            }
            catch (Exception e)
            {
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoMoveError, source, destination);
                return err;
            }
            return CyErr.OK;
        }

        /// <summary>
        /// On failure, info keeps DateTime.MinValue from the UTC call and is not converted.
        /// </summary>
        public static CyErr GetLastWriteTimeLocal(string file, out DateTime info)
        {
            CyErr err = GetLastWriteTimeUtc(file, out info);
            if (err.IsOK)
                info = info.ToLocalTime();
            return err;
        }

        public static CyErr GetLastWriteTimeUtc(string file, out DateTime info)
        {
            try
            {
                // File.GetLastWriteTimeUtc does not throw for a missing file but returns a fixed
                // placeholder time, so a missing file is not reported as an error here.
                info = System.IO.File.GetLastWriteTimeUtc(file);
            }
            catch (Exception e)
            {

                info = DateTime.MinValue;
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoReadWriteTimeError, file);
                return err;
            }
            return CyErr.OK;
        }

        /// <summary>
        /// Succeeds when the file is absent. An empty path returns the error from Exists instead of
        /// OK, and a failing delete returns the converted exception.
        /// </summary>
        public static CyErr DeleteIfExists(string file)
        {
            CyErr rtnCode;
            try
            {
                bool exists = Exists(file, out rtnCode);
                if (exists)
                    File.Delete(file);
                
            }
            catch (Exception e)
            {
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoDeleteError, file);
                return err;
            }
            return rtnCode;
        }

        /// <summary>
        /// File.Delete does not throw when the file is missing, so a missing file also gives OK.
        /// </summary>
        public static CyErr Delete(string file)
        {
            CyErr rtnCode;
            try
            {
                File.Delete(file);
                rtnCode = CyErr.OK;
            }
            catch (Exception e)
            {
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoDeleteError, file);
                rtnCode = err;
            }
            return rtnCode;
        }

        /// <summary>
        /// Returns FileAttributes.Normal both for a path that is not an existing file, with errors
        /// set to OK, and after a failure, with errors set. Callers must check errors to tell these
        /// apart. A directory path also yields Normal, because File.Exists is false for
        /// directories.
        /// </summary>
        public static FileAttributes GetAttributes(string path, out CyErr errors)
        {
            try
            {
                errors = CyErr.OK;
                if (File.Exists(path))
                {
                    return File.GetAttributes(path);
                }
            }
            catch (Exception e)
            {
                errors = CyIo.ConvertException(e, MiroVikResources.IoReadAttributesError, path);
            }
            return FileAttributes.Normal;
        }
        public static CyErr SetAttributes(string path, FileAttributes attrs)
        {
            try
            {
                File.SetAttributes(path, attrs);
            }
            catch (Exception e)
            {
                CyErr err = CyIo.ConvertException(e, MiroVikResources.IoSetAttributesError, path);
                return err;
            }

            return CyErr.OK;
        }

        /// <summary>
        /// Returns the opened stream, which the caller must dispose, or null with err set when
        /// construction throws.
        /// </summary>
        public static FileStream Create ( string path, FileMode mode, 
                                                FileAccess fileAccess, out CyErr err) {
	        try {
		        err = CyErr.OK; 
		        return new FileStream (path, mode, fileAccess );
	        }
	        catch (Exception e) {
                CyErr rtnCode =
                    CyIo.ConvertException(e, MiroVikResources.IoCreateFileStreamError, path);
                err = rtnCode;
                return null;
	        }
        }

        /// <summary>
        /// Returns false with an error for a null or empty path, and false with a converted error
        /// when the check throws. A missing file returns false with err set to OK.
        /// </summary>
        public static bool Exists ( string canonicalName, out CyErr err ) {

            bool fileExists = true;
            err = CyErr.OK;
            if ( string.IsNullOrEmpty ( canonicalName ) ) {
	            err = new CyErr ( "The file path provided is empty." );
	            fileExists = false ;
            }
            if (fileExists) {
	            try {
		            err = CyErr.OK ;
		            fileExists = System.IO.File.Exists ( canonicalName );
	            }
	            catch (Exception e) {
                    CyErr rtnCode = CyIo.ConvertException(e, MiroVikResources.IoReadExistsError, canonicalName);
                    err = rtnCode;
		            fileExists = false ;
	            }
            }
            return fileExists;
        }

        /// <summary>
        /// ToUniversalTime treats an unspecified kind as local time and yields a UTC kind, so the
        /// value passes the kind check in SetLastWriteTimeUtc.
        /// </summary>
        public static CyErr SetLastWriteTimeLocal(string canonicalName, DateTime fileTime)
        {
            return SetLastWriteTimeUtc(canonicalName, fileTime.ToUniversalTime());
        }

        public static CyErr SetLastWriteTimeUtc(string canonicalName, DateTime fileTime)
        {
	        try {
                // Local or unspecified times are refused rather than converted; callers holding
                // local time go through SetLastWriteTimeLocal.
                if (fileTime.Kind != DateTimeKind.Utc)
                {
	                return new CyErr(MiroVikResources.IoSetWriteTimeError, canonicalName);
                }
		        System.IO.File.SetLastWriteTimeUtc ( canonicalName, fileTime.ToUniversalTime());
                return CyErr.Ok;
	        }
            catch ( Exception e )
            {
		        CyErr rtnCode = CyIo.ConvertException ( e, MiroVikResources.IoSetWriteTimeError, canonicalName );
                return rtnCode;
	        }
        }

        /// <summary>
        /// Returns the file's lines as split by File.ReadAllLines, or null with err set on failure.
        /// </summary>
        public static string[] ReadAllText ( string file, out CyErr err)
        {
	        try {
		        err = CyErr.OK;
		        return File.ReadAllLines ( file ) ;
	        }
	        catch ( Exception e ) {
		        err = CyIo.ConvertException ( e, MiroVikResources.IoReadError, file );
		        return null;
	        }
			
        }

        /// <summary>
        /// On failure content is set to an empty string, so callers must check the returned error
        /// rather than the content.
        /// </summary>
        public static CyErr ReadAllText(string file, out string content)
        {
            try
            {
                content = File.ReadAllText(file);
            }
            catch (Exception e)
            {
                CyErr rtnCode = CyIo.ConvertException(e, MiroVikResources.IoReadError, file);
                content = string.Empty;
                return rtnCode;
            }
            return CyErr.Ok;
        }

        /// <summary>
        /// Creates the file, or replaces its whole content if it exists.
        /// </summary>
        public static CyErr WriteAllText(string file, string content)
        {
            try
            {
                File.WriteAllText(file, content);
            }
            catch (Exception e)
            {
                CyErr rtnCode = CyIo.ConvertException(e, MiroVikResources.IoReadError, file);
                return rtnCode;
            }
            return CyErr.Ok;
        }

        // use this function only when you don't care about the exact difference between the 
        // times to the millisec rather than in days, hours, minutes or secs. 
        public static CyRsltOrErr<int> CompareDateTimes(string file1, string file2)
        {
	        // Returns the sign of comparing the two UTC write times as -1, 0 or 1; for example, 1
	        // when file1 was written later. If either lookup fails, that error is returned, and
	        // the second file is read only when the first lookup succeeded.
	        CyRsltOrErr<int> rslt = new CyRsltOrErr<int>(-1);
	        DateTime date1;
	        CyErr err = GetLastWriteTimeUtc(file1, out date1);
	        if (err.IsOK) {
                DateTime date2;
		        err = GetLastWriteTimeUtc(file2, out date2);
		        if( err.IsOK) {
			        rslt = new CyRsltOrErr<int>((int)(date1.CompareTo(date2)));
		        }
	        }
	        if (err.IsNotOK) {
		        rslt = new CyRsltOrErr<int>(err);
	        }
	        return rslt;
        }

        /// <summary>
        /// Matches a whole name that is one of the device names, optionally followed by a dot and
        /// anything, ignoring case. COM1 to COM9 and LPT1 to LPT9 match, but COM0 and COM10 do not.
        /// </summary>
        internal static readonly Regex ReservedNames = new Regex(@"^(CON|PRN|AUX|NUL|COM[1-9]|LPT[1-9])(\..*)?$",
                                                RegexOptions.IgnoreCase
                                                | RegexOptions.ExplicitCapture
                                                | RegexOptions.Compiled
                                                | RegexOptions.CultureInvariant);
    }
}
