/*
 * Packs a stream into a data-file format and unpacks it again. WriteFile gzips the input, XORs the
 * leading bytes of the compressed body with KEY_STR and writes HEADER_STR in front. ReadFile
 * checks that header, undoes the XOR and gunzips into a MemoryStream, while IsValidCyDataFile only
 * compares the header. XOR with the same key is its own inverse, so both directions use the same
 * masking loop.
 */
using System.IO;
using ICSharpCode.SharpZipLib.GZip;
using System;
using System.Text;

namespace NorleNo.Common.Base
{
  public static class CyDataFile
  {
    /// <summary>
    /// Header written before every body; ReadFile and IsValidCyDataFile reject a file whose first
    /// bytes differ from it.
    /// </summary>
    private static byte[] HEADER_STR = Encoding.ASCII.GetBytes("PSOCCREATORDATAFILE");
    private static byte[] KEY_STR = Encoding.ASCII.GetBytes("Galdenia");

    public static void WriteFile(Stream inStrm, Stream outStrm)
    {
      MemoryStream memStrm = new MemoryStream();
      GZipOutputStream inZipStrm = new GZipOutputStream(memStrm);

      byte[] buffer = new byte[1024];
      int read;

      while((read = inStrm.Read(buffer, 0, buffer.Length)) > 0)
      {
          inZipStrm.Write(buffer, 0, read);
      }

      // Closing finishes the gzip stream so its trailer is in memStrm before the bytes are taken;
      // ToArray still works on a closed MemoryStream.
      inZipStrm.Close();

      // ToArray returns only the bytes written to memStrm, without the unused tail of the internal
      // array.
      buffer = memStrm.ToArray();

      // Only the first KEY_STR.Length bytes are masked, or fewer when the compressed body is
      // shorter than the key.
      int count = Math.Min(KEY_STR.Length, buffer.Length);

      for(int i = 0; i < count; i++)
      {
        buffer[i] = (byte) (buffer[i] ^ KEY_STR[i]);
      }

      outStrm.Write(HEADER_STR, 0, HEADER_STR.Length);
      outStrm.Write(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// On success returns a stream positioned at 0. A header mismatch or a body that will not
    /// decompress gives null with a format error; other exceptions, such as a missing file, give
    /// null with an error built from the exception.
    /// </summary>
    public static Stream ReadFile(string filename, out CyErr err)
    {
      err = CyErr.OK;

      string canonical = CyPathUtil.MakeSlashesUniform(filename);

      Stream outStream = null;

      try
      {
        FileStream inStream = new FileStream(canonical, FileMode.Open, FileAccess.Read);
        byte[] file_str = new byte[HEADER_STR.Length];

        inStream.Read(file_str, 0, HEADER_STR.Length);

        bool isValid = true;

        for(int i = 0; i < HEADER_STR.Length; i++)
        {
          if(file_str[i] != HEADER_STR[i])
          {
            isValid = false;
            break;
          }
        }

        if(isValid)
        {
          // The body is everything after the header.
          byte[] buffer = new byte[inStream.Length - HEADER_STR.Length];
          inStream.Read(buffer, 0, (int) inStream.Length - HEADER_STR.Length);

          int count = Math.Min(KEY_STR.Length, buffer.Length);

          for(int i = 0; i < count; i++)
          {
            buffer[i] = (byte) (buffer[i] ^ KEY_STR[i]);
          }

          MemoryStream ms = new MemoryStream(buffer);

          try
          {
            // Unpacked here, so that a damaged (e.g. truncated) body is reported as a file of the
            // wrong format instead of failing in the caller's reads.
            outStream = new MemoryStream();
            new GZipInputStream(ms).CopyTo(outStream);
            outStream.Position = 0;
          }
          catch(Exception)
          {
            outStream = null;
            err = new CyErr(MiroVikResources.InvalidCyDataFileFormat);
          }
        }
        else
        {
          err = new CyErr(MiroVikResources.InvalidCyDataFileFormat);
        }

        inStream.Close();
      }
      catch(Exception e)
      {
        err = new CyErr(e);		
      }

      return outStream;
    }

    /// <summary>
    /// True only when the file exists, opens and starts with HEADER_STR; the body is not checked,
    /// and any failure gives false.
    /// </summary>
    public static bool IsValidCyDataFile(string filename)
    {
      CyErr err = CyErr.OK;
      bool isValid = false;

      string canonical = CyPathUtil.MakeSlashesUniform(filename);

      if(CyFile.Exists(canonical, out err))
      {
        try
        {
          FileStream inStream = new FileStream(canonical, FileMode.Open, FileAccess.Read);
          byte[] file_str = new byte[HEADER_STR.Length];

          inStream.Read(file_str, 0, HEADER_STR.Length);

          inStream.Close();

          isValid = true;

          for(int i = 0; i < HEADER_STR.Length; i++)
          {
            if(file_str[i] != HEADER_STR[i])
            {
              isValid = false;
              break;
            }
          }
        }
        catch(Exception e)
        {
          err = new CyErr(e);
        }
      }

      return isValid;
    }
  }
}
