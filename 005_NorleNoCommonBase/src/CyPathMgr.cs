using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Threading;
using System.Diagnostics;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Path manager that converts between given, absolute, relative and macro-based stored paths,
    /// and compares path strings by their parsed CySysPath form.
    /// </summary>
    public class CyPathMgr : IEqualityComparer<String>
    {
        private const String GUID = "d0a43403-92c2-455b-87a7-3f96b880f2ba"; 

        private readonly Dictionary<String, CySysPath> m_macros = new Dictionary<string, CySysPath>();
        /// <summary>
        /// Macro names are limited to ASCII letters, digits and underscore; SetMacro ignores any
        /// other name.
        /// </summary>
        private static readonly Regex MacroName = new Regex(@"^[a-zA-Z0-9_]+$", RegexOptions.Compiled);
        /// <summary>
        /// Matches a macro reference in its stored form, e.g. "${PROJ}", the same shape
        /// CalculateMacroName produces.
        /// </summary>
        private static readonly Regex HasMacros = new Regex(@"(\${[a-zA-Z0-9_]+})", RegexOptions.Compiled);
        /// <summary>
        /// Backslash is listed so EscapePathForMake can turn it into '/', while space, tab and '%'
        /// get a backslash in front.
        /// </summary>
        private static readonly Char[] SPECIAL_MAKE_CHARS = new Char[] { ' ', '\t', '%', '\\'};
        public static readonly Char[] ESCAPE_BACKSLASH_FOR_MAKE = new Char[] {'\\'};
        private readonly ReaderWriterLock m_lock = new ReaderWriterLock();
        private readonly Dictionary<String, String> m_givenToNormalized = new Dictionary<String, String>();
        private readonly Dictionary<String, CySysPath> m_normalToPathObj = new Dictionary<String, CySysPath>();
       
        /// <summary>
        /// Example: "PROJ" becomes "${PROJ}"; the result is the key used in m_macros.
        /// </summary>
        public static String CalculateMacroName(String name)
        {
            return "${" + name + "}";
        }

        /// <summary>
        /// An invalid name is dropped without error; a valid one replaces any earlier value under
        /// the same name.
        /// </summary>
        public void SetMacro(String name, CySysPath value)
        {
            Match match = MacroName.Match(name);

            if (match.Success)
            {
                name = CalculateMacroName(name);

                m_macros[name] = value;
            }
        }

        /// <summary>
        /// Rebases a path from oldDir onto newDir by swapping the leading oldDir text. Example:
        /// C:\A\b\c.txt with oldDir C:\A and newDir D:\X gives D:\X\b\c.txt.
        /// </summary>
        public static CyRsltOrErr<CyAbsPath> ChangeStartingDir(CyAbsPath canonicalPath, CyAbsPath oldDir, CyAbsPath newDir)
        {
            String path = canonicalPath.ToString();
            String oldDirStr = oldDir.ToString();
            String newDirStr = newDir.ToString();

            // The path does not live in the old dir, don't change anything.
            if (!oldDir.IsDescendant(canonicalPath))
            {
                return new CyRsltOrErr<CyAbsPath>(canonicalPath);
            }

            // Create an updated path.
            return CyAbsPath.Create(newDirStr + path.Substring(oldDirStr.Length));
        }

        /// <summary>
        /// Parses a path string as TActual and returns it as TReturn, caching both the
        /// given-to-normalized mapping and the parsed object so a repeated string skips parsing.
        /// </summary>
        internal CyRsltOrErr<TReturn> ConvertInternal<TReturn, TActual>(String path)
            where TReturn : CyPath
            where TActual : CySysPath
        {
            CySysPath existingPathObj = null;
            CyErr err = CyErr.Ok;
            
            // The lock only guards the two cache dictionaries; parsing runs outside it, so two
            // threads may parse the same string and the later write wins.
            lock (m_lock)
            {
                String normalizedPath = null;

                //
                // Map the path to its normalized string.  If the path does not exist in the
                // map, that means we end up parsing the given path again below.  Avoid this
                // reparse by reusing the already parsed object.
                //

                if (this.m_givenToNormalized.TryGetValue(path, out normalizedPath))
                {
                    //
                    // Given the normalized path, see if there is an existing CySysPath object
                    // we can use.
                    //

                    this.m_normalToPathObj.TryGetValue(normalizedPath, out existingPathObj);
                }
            }

            if (existingPathObj != null)
            {
                //
                // It so happens that a valid generic CySysPath object exists, but its
                // precise type is either a CyAbsPath or a CyRelPath.  Make sure our caller
                // expects the same type of path as the one we've found.  If there is
                // a mismatch, report an error.
                //

                if (existingPathObj as TActual == null)
                {
                    err = new CyErr("Requested an absolute path but provided a relative path, or requested a relative path but provided an absolute path.");
                }
            }
            else
            {
                try
                {
                    //
                    // This is where the "magic" for ascertaining the type of path happens.
                    //

                    bool classifyAsRel = false; ;

                    // When TActual is CyAbsPath the string is always parsed as absolute, even if
                    // it is not rooted, so a bad path fails inside CyAbsPath.Create.
                    if (typeof(TActual) == typeof(CyAbsPath))
                    {
                        // If the path generically indicates it represents an absolute path,
                        // then we want to classify it as a CyAbsPath.  This allows malformed
                        // paths (paths that don't conform to either rules for defining CyAbsPath
                        // or CyRelPath) to be classified as CyAbsPath (since it was declared as
                        // being on object before declaring it as CyRelPath.
                    }
                    else if (typeof(TActual) == typeof(CyRelPath) ||
                             String.IsNullOrEmpty(path) || !System.IO.Path.IsPathRooted(path))
                    {
                        // If path is a floating relative path, classify as a relative
                        // path.
                        classifyAsRel = true;
                    }

                    if (classifyAsRel)
                    {
                        CyRsltOrErr<CyRelPath> relPathWrapper = CyRelPath.Create(path);

                        if (relPathWrapper.IsOk)
                        {
                            existingPathObj = relPathWrapper.Value;

                            lock (this.m_lock)
                            {
                                //
                                // Cache the path to its normalized representation.  Also cache the
                                // CySysPath object that was created for uses further below.
                                //

                                this.m_givenToNormalized[path] = existingPathObj.ToString();
                                this.m_normalToPathObj[existingPathObj.ToString()] = existingPathObj;
                            }
                        }
                        else
                        {
                            err = relPathWrapper.Error;
                        }
                    }
                    else
                    {
                        CyRsltOrErr<CyAbsPath> absPathWrapper = CyAbsPath.Create(path);

                        if (absPathWrapper.IsOk)
                        {

                            existingPathObj = absPathWrapper.Value;

                            lock (this.m_lock)
                            {
                                //
                                // Cache the path to its normalized representation.  Also cache the
                                // CySysPath object that was created for uses further below.
                                //

                                this.m_givenToNormalized[path] = existingPathObj.ToString();
                                this.m_normalToPathObj[existingPathObj.ToString()] = existingPathObj;
                            }
                        }
                        else
                        {
                            err = absPathWrapper.Error;
                        }
                    }

                }
                catch (Exception ex)
                {
                    err = new CyErr(ex);
                }
            }


            if (err.IsOk)
            {
                return new CyRsltOrErr<TReturn>(existingPathObj as TReturn);
            }
            else
            {
                return new CyRsltOrErr<TReturn>(err);
            }
        }

        /// <summary>
        /// Builds a stored path for path relative to anchor, optionally with macro values replaced
        /// by macro names.
        /// </summary>
        internal CyRsltOrErr<CyPerPath> ConvertInternal(CyAbsPath path, CyAbsPath anchor, CyPersistentFlags flags)
        {
            CyErr err = CyErr.Ok;

            bool wantsMacros = (flags & CyPersistentFlags.UseMacros) != 0;
            bool refusesMacros = (flags & CyPersistentFlags.NoMacros) != 0;

            if (wantsMacros && refusesMacros)
            {
                err = new CyErr("Conflicting flags: UseMacros and NoMacros are both set.");
            }

            if (err.IsOk)
            {
                String relPath;

                // Paths on different roots cannot be made relative, so the absolute text is kept.
                if (!String.Equals(path.Root, anchor.Root, StringComparison.OrdinalIgnoreCase))
                {
                    // There are two absolute paths with no overlaps at all:
                    // much different drives on Windows, or different authorities on UNIX.
                    // This function will not do anything in this case.
                    relPath = path.ToString();
                }
                else
                {
                    //
                    // This is where the magic happens:
                    //
                    // Divide both paths into 2 pieces: the "general" part and the "relevant" part.
                    // The general part is the root (e.g on UNIX authority + leading slash, or on windows
                    // drive + leading slash, or UNC root), while the relevant part is the individual segments
                    // of the path minus the initial slash.
                    //
                    // Example:
                    //            C:\Path\To\My\File.txt
                    //            variable part: {Path,To,My,File.txt}
                    //
                    // Now discover the longest common relevant prefix between the two paths.
                    //
                    // Example:
                    //          Path1 -> C:\Path\To\Some\File.txt
                    //          Path2 -> C:\Path\To\Long\Dir\AFile.txt
                    //
                    //          relevant(Path1) -> {Path,To,Some,File.txt}
                    //          relevant(Path2) -> {Path,To,Long,Dir,AFile.txt}
                    //
                    //          relative costs:   {..,..,..,Some,File.txt}
                    //
                    // Return the relative path:
                    //            ..\..\..\Some\File.txt
                    //

                    List<String> segments1 = GatherRelevantSegments(path);
                    List<String> segments2 = GatherRelevantSegments(anchor);

                    List<String> relativeCosts = new List<String>();

                    int longestCommonOverlap = 0;

                    // True until the first differing segment; after it every remaining anchor
                    // segment adds one "..".
                    bool foundMismatch = true;

                    // Example: path segments {A,B,x.txt} and anchor {A,C,D} give overlap 1 and
                    // costs {..,..}, so the result is ..\..\B\x.txt.
                    for (int i = 0; i < segments2.Count; i++)
                    {
                        if (foundMismatch && i < segments1.Count &&
                            String.Equals(segments1[i], segments2[i], StringComparison.OrdinalIgnoreCase))
                        {
                            longestCommonOverlap++;
                        }
                        else
                        {
                            if (!foundMismatch)
                            {
                                relativeCosts.Add("..");
                            }
                            else
                            {
                                foundMismatch = false;
                                relativeCosts.Add("..");
                            }
                        }
                    }

                    // With no shared segment the stored path stays absolute rather than climbing
                    // to the root.
                    if (longestCommonOverlap == 0)
                    {
                        // There are no overlaps.  That means indirecting from anchor to path is of the same costs
                        // as going straight to path.
                        relPath = path.ToString();
                    }
                    else if (longestCommonOverlap == segments1.Count)
                    {
                        // This is true if both paths are the same.
                        if (relativeCosts.Count == 0)
                        {
                            relativeCosts.Add(".");
                        }

                        relPath = String.Join(path.DirectorySeparator.ToString(), relativeCosts.ToArray());
                    }
                    else
                    {
                        // Add the remaining parts of path1 to path 2 (the relative costs.
                        for (int i = longestCommonOverlap; i < segments1.Count; i++)
                        {
                            relativeCosts.Add(segments1[i]);
                        }

                        relPath = String.Join(path.DirectorySeparator.ToString(), relativeCosts.ToArray());
                    }
                }

                //
                // Macros can be substituted at any point in the string, they can also contain path separators.
                //
                if ((flags & CyPersistentFlags.UseMacros) != 0)
                {
                    // Replacement runs in dictionary order on plain text, so a macro whose value
                    // contains another macro's value can hide it depending on order.
                    foreach (KeyValuePair<String, CySysPath> macro in m_macros)
                    {
                        String macroName = macro.Key;

                        CySysPath macroVal = macro.Value;

                        relPath = relPath.Replace(macroVal.ToString(), macroName);
                    }
                }

                return CyPerPath.Create(relPath);
            }
            else
            {
                return new CyRsltOrErr<CyPerPath>(err);
            }
        }

        /// <summary>
        /// Returns the path segments after the root: one leading segment is skipped normally, two
        /// for a UNC root.
        /// </summary>
        internal static List<String> GatherRelevantSegments(CySysPath path)
        {
            List<String> rslt = new List<String>();

            //
            // Since UNC roots appear as 2 components when calling String.Split()
            // don't report those first 2 components.
            //
            int uncPrefixed = path.HasUncRoot ? 2 : 1;

            int i = 0;

            foreach (string segment in path.Segments)
            {
                // The counter only rises while skipping, so every segment after the root part is
                // kept.
                if (i < uncPrefixed)
                {
                    // Skip the root segments.
                    i++;
                    continue;
                }

                rslt.Add(segment);
            }

            return rslt;
        }

        /// <summary>
        /// Turns a stored path back into an absolute one: macros are expanded first, then a
        /// relative result is joined onto anchor.
        /// </summary>
        internal CyRsltOrErr<CyAbsPath> Convert(CyPerPath path, CyAbsPath anchor)
        {
            CyRsltOrErr<CySysPath> expandedRslt = ExpandMacros(path);

            CyRsltOrErr<CyAbsPath> rslt;

            if (expandedRslt.IsOk && !expandedRslt.Value.HasRoot)
            {
                CyRelPath relPath = expandedRslt.Value as CyRelPath;
                rslt = anchor.AppendInternal<CyAbsPath>(relPath);
            }
            else if (expandedRslt.IsOK && expandedRslt.Value.HasRoot)
            {
                CyAbsPath val = expandedRslt.Value as CyAbsPath;
                rslt = new CyRsltOrErr<CyAbsPath>(val);
            }
            else
            {
                rslt = new CyRsltOrErr<CyAbsPath>(expandedRslt.Error);
            }


            return rslt;
        }

        private CyRsltOrErr<CySysPath> ExpandMacros(CyPerPath path)
        {
            //
            // Find the macros in the path and translate them to their absolute
            // equivalent.
            //

            MatchCollection matchMacros = HasMacros.Matches(path.ToString());

            String expandedMacroPath = path.ToString();

            foreach (Match capture in matchMacros)
            {
                CySysPath replacementPath;

                // An unknown macro name stays in the text unchanged, so the path is parsed with
                // the literal "${...}" still in it.
                if (this.m_macros.TryGetValue(capture.Value, out replacementPath))
                {
                    expandedMacroPath = expandedMacroPath.Replace(capture.Value, replacementPath.ToString());
                }
            }


            CyRsltOrErr<CySysPath> pathRslt = CySysPath.Convert(expandedMacroPath);

            return pathRslt;
        }

        /// <summary>
        /// Example: "C:\My Dir\" becomes "C:/My\ Dir", since the backslashes turn into '/' and the
        /// trailing '/' is trimmed.
        /// </summary>
        public static String EscapePathForMake(String path, Char[] makeSpecialChars)
        {
            StringBuilder outputString = new StringBuilder();
           
            int curPathIndex = 0;

            int newPathIndex;

            while ((newPathIndex = path.IndexOfAny(makeSpecialChars, curPathIndex)) >= 0)
            {
                outputString.Append(path.Substring(curPathIndex, newPathIndex - curPathIndex));

                if (path[newPathIndex] == '\\')
                {
                    // Backslashes are unnormalized to forward slashes.
                    outputString.Append('/');
                }
                else
                {
                    //Escape other make-special characters.
                    outputString.Append('\\');
                    outputString.Append(path[newPathIndex]);
                }

                curPathIndex = newPathIndex + 1;
            }

            if (curPathIndex < path.Length)
            {
                outputString.Append(path.Substring(curPathIndex));
            }

            //Remove trailing slashes.
            while (outputString.Length > 0 && outputString[outputString.Length-1] == '/')
            {
                outputString.Remove(outputString.Length - 1, 1);
            }

            return outputString.ToString();
        }

        /// <summary>
        /// Drops a backslash only when it precedes one of makeSpecialChars; otherwise the backslash
        /// is kept.
        /// </summary>
        public CyRsltOrErr<CySysPath> UnescapePathFromMake(String makePath, List<Char> makeSpecialChars)
        {
            StringBuilder outputString = new StringBuilder();
            int curPathIndex = 0;

            Char[] backslashChar =  new Char[] {'\\'};
                       
            int newPathIndex;

            while ((newPathIndex = makePath.IndexOfAny(backslashChar, curPathIndex)) >= 0)
            {                
                // A backslash that is the last character is dropped as an escaping one is, and
                // the text before it is still appended.
                if (newPathIndex == makePath.Length - 1 ||
                    makeSpecialChars.Contains(makePath[newPathIndex + 1]))
                {
                    //Unescape make-special characters.
                    outputString.Append(makePath.Substring(curPathIndex, newPathIndex - curPathIndex));
                }
                else
                {
                    // The "+ 1" keeps the backslash itself in the output.
                    outputString.Append(makePath.Substring(curPathIndex, newPathIndex - curPathIndex + 1));
                }
                
                curPathIndex = newPathIndex + 1;
            }

            if (curPathIndex < makePath.Length)
            {
                outputString.Append(makePath.Substring(curPathIndex));
            }

            return CySysPath.Convert(outputString.ToString());
        }

        /// <summary>
        /// Picks an unused name in the temp folder and creates a directory there; the returned
        /// object is null if the path cannot be built.
        /// </summary>
        public IDisposable CreateTempDirectory(out CyAbsPath rslt)
        {
            rslt = null;
            String tempfileName = null;
            CyTempPath tempPath = null;

            try
            {
                bool exists = false;

                int threadID;
                int procID;
                String tempRandomName;
                do
                {
                    threadID = Thread.CurrentThread.ManagedThreadId;
                    procID = Process.GetCurrentProcess().Id;
                    // ChangeExtension with null removes the dot part GetRandomFileName adds,
                    // leaving a name with no extension.
                    tempRandomName = System.IO.Path.ChangeExtension("cytmp_" + procID + "_" + threadID + "_" + System.IO.Path.GetRandomFileName(),null);
                    tempfileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tempRandomName);

                    exists = Directory.Exists(tempfileName) || File.Exists(tempfileName);
                }
                while (exists);

                
                Directory.CreateDirectory(tempfileName);
            }
            catch(Exception)
            {

            }

            CyRsltOrErr<CyAbsPath> rsltWrapper = CyAbsPath.Create(tempfileName);

            if (rsltWrapper.IsOk)
            {
                rslt = rsltWrapper.Value;
                tempPath = new CyTempPath(tempfileName);
            }
            

            return tempPath;
        }

        public IDisposable CreateTempDirectory(out CySysPath rslt)
        {
            CyAbsPath tempRslt;
            IDisposable tempObj = CreateTempDirectory(out tempRslt);
            rslt = tempRslt;
            return tempObj;
        }

        /// <summary>
        /// The stream is closed right away and the file is created without DeleteOnClose, so it
        /// stays on disk for the caller.
        /// </summary>
        public IDisposable CreateTempFile(out CyAbsPath absPath)
        {
            FileStream tempSream;
            IDisposable tempPath = CreateTempFile(false, out absPath, out tempSream);
            if (tempSream != null)
            {
                tempSream.Close();
            }
            return tempPath;
        }

        /// <summary>
        /// The returned stream is opened with DeleteOnClose, so the file goes away when the stream
        /// is closed.
        /// </summary>
        public IDisposable CreateTempFile(out CyAbsPath absPath, out FileStream stream)
        {
            return CreateTempFile(true, out absPath, out stream);
        }

        private IDisposable CreateTempFile(bool deleteOnClose, out CyAbsPath absPath, out FileStream stream)
        {
            String tempfileName = null;
            CyTempPath tempPath = null;
            absPath = null;
            stream = null;

            try
            {
                bool exists=false;

                int threadID;
                int procID;
                String tempRandomName;

                do
                {
                    threadID = Thread.CurrentThread.ManagedThreadId;
                    procID = Process.GetCurrentProcess().Id;
                    tempRandomName = System.IO.Path.ChangeExtension("cytmp_" + procID + "_" + threadID + "_" + System.IO.Path.GetRandomFileName(),null);
                    tempfileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tempRandomName);

                    exists = Directory.Exists(tempfileName) || File.Exists(tempfileName);
                }
                while (exists);
                

                FileOptions options = FileOptions.None;

                if (deleteOnClose)
                {
                    options |= FileOptions.DeleteOnClose;
                }

                // CreateNew fails if the name was taken after the exists check, rather than
                // opening someone else's file; the method then returns null.
                stream = new FileStream(tempfileName, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1, options);
            }
            catch (Exception)
            {
                stream = null;
                return null;
            }

            CyRsltOrErr<CyAbsPath> rsltWrapper = CyAbsPath.Create(tempfileName);

            if (rsltWrapper.IsOk)
            {
                absPath = rsltWrapper.Value;
                tempPath = new CyTempPath(tempfileName, stream);
            }

            return tempPath;
        }


        // Constructor:
        static CyPathMgr()
        {
            CyApp app = CyApp.GetCurrentApp();

            if (app != null)
            {
                app.DataRepository.Add(GUID, new CyPathMgr());
            }
        }

        /// <summary>
        /// Returns the registered instance, creating and registering one if missing; returns null
        /// when there is no current app.
        /// </summary>
        public static CyPathMgr GetAppPlugin()
        {
            CyPathMgr rslt = null;

            CyApp app = CyApp.GetCurrentApp();

            if (app != null)
            {
                Object obj;

                if (app.DataRepository.TryGetValue(GUID, out obj))
                {
                    rslt = obj as CyPathMgr;
                }
                else
                {
                    rslt = new CyPathMgr();
                    app.DataRepository.Add(GUID, rslt);
                }
            }

            return rslt;
        }

        #region IEqualityComparer<string> Members

        /// <summary>
        /// Compares two strings by their parsed path objects, so different spellings of one path
        /// count as equal.
        /// </summary>
        bool IEqualityComparer<string>.Equals(string x, string y)
        {
            CySysPath xPath = CySysPath.Convert(x).Value;
            
            CySysPath yPath = CySysPath.Convert(y).Value;
            
            return xPath == yPath;
        }

        int IEqualityComparer<string>.GetHashCode(string obj)
        {
            return CySysPath.Convert(obj).Value.GetHashCode();
        }

        #endregion
    }
}
