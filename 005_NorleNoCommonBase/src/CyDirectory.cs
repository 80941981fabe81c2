/*
 * Wraps System.IO directory operations so that failures come back as CyErr values, built by
 * CyIo.ConvertException, instead of exceptions. IsValidPartialPath, IsValidPath and
 * RenameLengthCheck check paths before use. Copy recurses through Exists, CreateDirectory and
 * CyFile.Copy. Move and both Delete overloads first call SetSafeWorkingDirectory so the process
 * working directory is not left inside the tree being changed. The listing methods hand back empty
 * arrays on failure, so loops over their results run zero times instead of meeting null.
 */
using System;
using System.IO;
using System.Threading;

namespace NorleNo.Common.Base
{
  public static class CyDirectory
  {
    /// <summary>
    /// Checks for things like ending in a trailing DirectoryCharacter, invalid characters, etc
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static CyErr IsValidPartialPath(string path)
    {
      // Null or empty fails first, before path.Contains could be called on null.
      if (String.IsNullOrEmpty(path))
        return new CyErr(MiroVikResources.StringCannotBeEmpty);

      char[] invalidChars = Path.GetInvalidPathChars();

      // Only the first invalid character found is reported, in the order GetInvalidPathChars lists
      // them.
      for (int i = 0; i < invalidChars.Length; i++)
      {
        char c = invalidChars[i];

        if (path.Contains(c.ToString()))
        {
          return new CyErr(MiroVikResources.ContainsInvaidChar + " [" + c + "]");
        }
      }

      // A path System.IO treats as rooted must also pass CyPathUtil.IsRooted and have an existing
      // root; an unrooted path skips both checks.
      if (Path.IsPathRooted(path))
      {
        if (!CyPathUtil.IsRooted(path))
          return new CyErr(MiroVikResources.PathRootInvalid);

        try
        {
          string root = Path.GetPathRoot(path);

          if (!Directory.Exists(root))
          {
            return new CyErr(MiroVikResources.RootDoesNotExist);
          }
        }
        catch (Exception e)
        {
          return CyIo.ConvertException(e, MiroVikResources.IoReadExistsError, path);
        }


      }

      // Trailing separators are trimmed so the last component is tested even for a directory path;
      // e.g. C:\dir\CON.txt\ gives CON for the ReservedNames match.
      string name =
        Path.GetFileNameWithoutExtension(
          path.TrimEnd(new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }));

      if (CyFile.ReservedNames.IsMatch(name))
        return new CyErr(MiroVikResources.ReservedName);

      return CyErr.Ok;
    }

    /// <summary>
    /// Adds to IsValidPartialPath the requirement that CyPathUtil.IsRooted accepts the path, so
    /// relative paths fail here.
    /// </summary>
    public static CyErr IsValidPath(string path)
    {
      CyErr err = IsValidPartialPath(path);

      if (err.IsNotOK)
        return err;

      // case not handled:  double back slash at start, rooted without being fully qualified
      if (!CyPathUtil.IsRooted(path))
      {
        return new CyErr(MiroVikResources.PathNotRooted);
      }

      return CyErr.OK;
    }

    /// <summary>
    /// Do not call this function if the CWD has been changed since the program start
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    public static CyErr CreateDirectory(string directory)
    {
      CyErr err;

      try
      {
        // Directory.CreateDirectory also creates missing parents and succeeds when the directory
        // already exists, so OK does not mean a new directory was made.
        Directory.CreateDirectory(directory);
        err = CyErr.OK;
      }
      catch (Exception e)
      {
        err = CyIo.ConvertException(e, MiroVikResources.IoCreateDirectoryError, directory);
      }

      return err;
    }

    /// <summary>
    /// Returns false both for a missing directory and when the check throws; only err tells the two
    /// apart. A path naming a file gives false with OK.
    /// </summary>
    public static bool Exists(string canonicalName, out CyErr err)
    {
      bool ret;

      try 
      {
        err = CyErr.OK;
        ret = Directory.Exists(canonicalName);
      }
      catch (Exception e)
      {
        err = CyIo.ConvertException(e, MiroVikResources.IoReadExistsError, canonicalName);
        ret = false;
      }

      return ret;
    }

    /// <summary>
    /// Copies into a directory that does not exist by creating it. 
    /// Overwrites existing files.  
    /// Destination dst should not be contained inside of src 
    /// nor visa versa.
    /// </summary>
    /// <param name="src"></param>
    /// <param name="dst"></param>
    /// <returns></returns>
    public static CyErr Copy(string src, string dst)
    {
      return Copy(src, dst, false);
    }

    /// <summary>
    /// Stops at the first failure and returns it, leaving whatever was already copied in place.
    /// </summary>
    public static CyErr Copy(string src, string dst, bool makeFilesWritable)
    {
      if (string.IsNullOrEmpty(dst))
      {
        return new CyErr(string.Format(MiroVikResources.ParameterNull, "dst"));
      }

      // The trailing separator makes dst + Path.GetFileName(file) a child path; e.g. dst C:\out
      // becomes C:\out\, and C:\in\a.txt is copied to C:\out\a.txt.
      if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
        dst += Path.DirectorySeparatorChar;

      CyErr err;

      bool exists = Exists(dst, out err);

      if (!err.IsOK)
        return err;

      if (!exists)
      {
        err = CreateDirectory(dst);

        if (!err.IsOK)
          return err;
      }

      string[] fileEntries;

      try
      {
        fileEntries = Directory.GetFileSystemEntries(src);
      }
      catch (Exception e)
      {
        return CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, src);
      }

      foreach (string file in fileEntries)
      {
        // Exists tests for a directory, so false with an OK error means the entry is handled as a
        // file.
        exists = Exists(file, out err);

        if (!err.IsOK)
          return err;

        if (exists)
        {
          // Check for and copy child directories.
          err = Copy(file, dst + Path.GetFileName(file), makeFilesWritable);

          if (err.IsNotOK)
            return err;
        }
        else
        {
          // Copy the resource file to the destination directory
          string newFileName;

          try
          {
            newFileName = dst + Path.GetFileName(file);
          }
          catch (Exception e)
          {
            return CyIo.ConvertException(e, MiroVikResources.IoGetFileNameError, file);
          }

          err = CyFile.Copy(file, newFileName, true);

          if (!err.IsOK)
          {
            return err;
          }

          if (makeFilesWritable)
          {
            try
            {
              // get rid of read-only flag if it's set
              FileInfo info = new FileInfo(newFileName);
              info.Attributes &= ~System.IO.FileAttributes.ReadOnly;
            }
            catch (Exception e)
            {
              return CyIo.ConvertException(e, MiroVikResources.IoSetAttributesError, newFileName);
            }
          }
        }
      }
      return CyErr.Ok;
    }

    /// <summary>
    /// Moves a complete directory folder and its contents.
    /// Destination directory should not already exist.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <returns></returns>
    public static CyErr Move(string source, string destination)
    {
      CyErr err = CyErr.Ok;
      // If moving the working directory out of source fails, Directory.Move is not attempted and
      // that error is returned.
      err = SetSafeWorkingDirectory(source);
      if (err.IsOk)
      {
        try
        {
          Directory.Move(source, destination);
        }
        catch (Exception e)
        {
          err = CyIo.ConvertException(e, MiroVikResources.IoMoveError, source, destination);
        }
      }

      return err;
    }

    /// <summary>
    /// Moves the current working directory of the process to the parent of the directory
    /// currently being modified if the current working directory is contained within it.
    /// </summary>
    /// <param name="directoryBeingModified"></param>
    /// <returns></returns>
    private static CyErr SetSafeWorkingDirectory(string directoryBeingModified)
    {
      string oldDirectory = Directory.GetCurrentDirectory();

      CyErr err;
      // Each path is made canonical against its own drive root, so the comparison below works on
      // CyPathUtil's canonical form of both.
      string canonicalOldDirectoryPath = (new CyPathUtil()).CreateCanonical(oldDirectory, Directory.GetDirectoryRoot(oldDirectory), out err);
      if (!err.IsOk)
      {
        return err;
      }

      string canonicalDirectoryPath = (new CyPathUtil()).CreateCanonical(directoryBeingModified, Directory.GetDirectoryRoot(directoryBeingModified), out err);
      if (!err.IsOk)
      {
        return err;
      }

      // A substring test: the working directory moves to the target's parent whenever its
      // canonical text contains the target's, e.g. working directory C:\proj\sub with target
      // C:\proj.
      if (canonicalOldDirectoryPath.Contains(canonicalDirectoryPath))
      {
        try
        {
          // Directory.GetParent gives null for a root, in which case FullName throws and the catch
          // returns the error.
          DirectoryInfo parentDirectory = Directory.GetParent(canonicalDirectoryPath);
          Directory.SetCurrentDirectory(parentDirectory.FullName);
        }
        catch(Exception e)
        {
          return CyIo.ConvertException(e, MiroVikResources.IoSetSafeDirectoryError);
        }
      }

      return CyErr.OK;
    }

    /// <summary>
    /// Only works if the directory is empty.
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    public static CyErr Delete(string directory)
    {
      CyErr err = CyErr.Ok;
      // A directory that does not exist yields OK with nothing deleted; an error from Exists is
      // returned as is.
      if (Exists(directory, out err) && err.IsOK)
      {
        err = SetSafeWorkingDirectory(directory);
        if (err.IsOk)
        {
          try
          {
            Directory.Delete(directory);
          }
          catch (Exception e)
          {
            err = CyIo.ConvertException(e, MiroVikResources.IoDeleteError, directory);
          }
        }
      }

      return err;
    }

    public static CyErr Delete(string directory, bool recursive)
    {
      CyErr err = null;

      // Up to three attempts, ending at the first success. A failed delete waits 100 ms before the
      // next try, a failed working-directory change retries at once, and the last error is
      // returned.
      for (int i = 1; i <= 3 && (err == null || err.IsNotOK); i++)
      {
        err = SetSafeWorkingDirectory(directory);
        if (err.IsOk)
        {
          try
          {
            Directory.Delete(directory, recursive);
            err = CyErr.Ok;
          }
          catch (Exception e)
          {
            err = CyIo.ConvertException(e, MiroVikResources.IoDeleteError, directory);
            Thread.Sleep(100);
          }
        }
      }
      return err;
    }

    public static CyErr DeleteContents(string directory)
    {
      CyErr err;
      // If listing fails, files is empty, the loop never runs and the listing error is returned.
      string[] files = GetFileSystemEntries(directory, out err);

      for (int i = 0; i < files.Length; ++i)
      {
        string file = files[i];

        // Directories go to the retrying recursive Delete, everything else to CyFile.Delete; the
        // first failure stops the loop and leaves later entries in place.
        if (Exists(file, out err))
        {
          err = Delete(file, true);

          if (!err.IsOk)
            break;
        }
        else
        {
          if (!err.IsOK)
            break; // freak exception since GetFileSystemEntries worked

          err = CyFile.Delete(file);

          if (!err.IsOk)
            break;
        }
      }

      return err;
    }

    public static CyErr GetDirectories(string directory, out string[] dirs)
    {
      CyErr err;

      try
      {
        dirs = Directory.GetDirectories(directory);
        err = CyErr.Ok;
      }
      catch (Exception e)
      {
        dirs = new string[0]; // workaround for internal check
        err = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, directory);
      }

      return err;
    }
    public static CyErr GetFiles(string directory, out string[] files)
    {
      CyErr err;

      try
      {
        files = Directory.GetFiles(directory);
        err = CyErr.Ok;
      }
      catch (Exception e)
      {
        files = new string[0]; // workaround for internal check
        err = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, directory);
      }

      return err;
    }
    public static CyErr GetFiles(string directory, string searchPattern, SearchOption searchOption, out string[] files)
    {
      CyErr err;

      try
      {
        files = Directory.GetFiles(directory, searchPattern, searchOption);
        err = CyErr.Ok;
      }
      catch (Exception e)
      {
        files = new string[0]; // workaround for internal check
        err = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, directory);
      }

      return err;
    }

    /// <summary>
    /// Returns the entries and passes the error out, with an empty array on failure.
    /// </summary>
    public static string[] GetFileSystemEntries(string directory, out CyErr errors)
    {
      string[] files;

      try
      {
        errors = CyErr.Ok;
        files = Directory.GetFileSystemEntries(directory);
      }
      catch (Exception e)
      {
        errors = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, directory);
        files = new string[0];
      }

      return files;
    }

    /// <summary>
    /// info is null on failure; Directory.GetParent also returns null with OK for a root.
    /// </summary>
    public static CyErr GetParent(string path, out DirectoryInfo info)
    {
      CyErr err;

      try
      {
        info = Directory.GetParent(path);
        err = CyErr.Ok;
      }
      catch (Exception e)
      {
        info = null;
        err = CyIo.ConvertException(e, MiroVikResources.IoGetParentDirectoryError, path);
      }

      return err;
    }

    /// <summary>
    /// Checks that renaming originalName to newName keeps every path in the tree under the limits:
    /// newName and each nested directory under 248, each file under 260, once lengthened by the
    /// rename. Both names are first normalised by CheckPathNameValidity.
    /// </summary>
    public static CyErr RenameLengthCheck(string originalName, string newName)
    {
      {
        CyRsltOrErr<string> rsltOrErr = CheckPathNameValidity(originalName);

        if (!rsltOrErr.IsOk)
          return rsltOrErr.Error;

        originalName = rsltOrErr.Value;
      }

      {
        CyRsltOrErr<string> rsltOrErr = CheckPathNameValidity(newName);

        if (!rsltOrErr.IsOk)
          return rsltOrErr.Error;

        newName = rsltOrErr.Value;
      }

      if (!(newName.Length < 248))
      {
        return new CyErr(MiroVikResources.PathTooLong, newName,
          248);
      }

      int extraLen = newName.Length - originalName.Length;

      // DFS
      System.Collections.Generic.Stack<string> dirToVisit = new System.Collections.Generic.Stack<string>();

      // The stack holds directories still to list; the first listing failure or too-long path ends
      // the walk.
      dirToVisit.Push(originalName);

      while (dirToVisit.Count > 0)
      {
        string dir = dirToVisit.Pop();

        string[] files;
        string[] dirs;

        try
        {
          files = Directory.GetFiles(dir);
          dirs = Directory.GetDirectories(dir);
        }
        catch (Exception e)
        {
          CyErr err = CyIo.ConvertException(e, MiroVikResources.IoReadDirectoryContentsError, dir);
          return err;
        }

        // files don't go on the stack

        foreach (string f in files)
        {
          if (!(f.Length + extraLen < 260))
          {
            CyErr err = new CyErr(MiroVikResources.PathTooLong, f,
              260);
            return err;
          }
        }

        foreach (string d in dirs)
        {
          if (!(d.Length + extraLen < 248))
          {
            CyErr err = new CyErr(MiroVikResources.PathTooLong, d,
              248);
            return err;
          }

          dirToVisit.Push(d);
        }
      }

      return CyErr.Ok;
    }

    /// <summary>
    /// Adds a trailing separator, turns a relative name into a full path against the current
    /// directory, then applies IsValidPath; on failure the message is prefixed with that path.
    /// </summary>
    private static CyRsltOrErr<string> CheckPathNameValidity(string pathName)
    {
      if (!pathName.EndsWith(Path.DirectorySeparatorChar.ToString()))
      {
        pathName += Path.DirectorySeparatorChar;
      }

      try
      {
        if (!Path.IsPathRooted(pathName))
        {
          pathName = Path.GetFullPath(pathName);
        }
      }
      catch (Exception e)
      {
        return new CyRsltOrErr<string>(CyIo.ConvertException(e, MiroVikResources.IoGetFullPathError, pathName));
      }

      CyErr check = IsValidPath(pathName);

      if (check.IsNotOk)
        return new CyRsltOrErr<string>(new CyErr(pathName + ": " + check.Message));

      return new CyRsltOrErr<string>(pathName);
    }

    public static bool IsWritable(string dirPath)
    {
      bool isWritable;

      try 
      {
        // A random name avoids an existing file, and DeleteOnClose removes the probe when the
        // using block disposes it. Any exception, not only a permission error, gives false.
        string filepath = Path.Combine(dirPath, Path.GetRandomFileName());

        using (FileStream fs = File.Create(filepath, 1, FileOptions.DeleteOnClose))
        {}

        isWritable = true;
      }
      catch
      {
        isWritable = false;
      }

      return isWritable;
    }

    public static string CreateTempDirectory(out CyErr error)
    {
      // Path.GetRandomFileName will return a random, cryptographically strong, 
      // file or directory name for applications that require a unique 
      // temporary file or directory name
      string tempdirpath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      // The path is returned even when creation fails, so callers must check error before using
      // it.
      error = CreateDirectory(tempdirpath);
      return tempdirpath;
    }

    public static bool IsDirectory(CyAbsPath canonicalPath)
    {
      // No try/catch here: an exception from File.GetAttributes, such as for a missing path,
      // reaches the caller.
      FileAttributes attr = File.GetAttributes(canonicalPath.ToString());
      return (attr & FileAttributes.Directory) == FileAttributes.Directory;
    }
  }
}
