using System.IO;
using System.Text;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Helper class to wrap TextWriter class. Normalizes any \n coming in with \r\n.
    /// Delegates calls on to another TextWriter using the Decorator design pattern.
    /// </summary>
    public class CyTextWriterHelper : TextWriter
    {
#pragma warning disable 1591
        /// <summary>
        /// Protected member to store the encoding for the derived class for the
        /// Encoding property. Derived classes must initialize this member.
        /// The derived class must set it before any WriteLine or Write functions are called.
        /// </summary>
        protected Encoding m_encoding;
        /// <summary>
        /// Gets last character written to a stream
        /// </summary>
        protected char m_lastChar;
        /// <summary>
        /// Stream to pipe to
        /// </summary>
        protected TextWriter m_strm;
        /// <summary>
        /// Used to make this class not do anything when Newline is ok as it came in.
        /// Sonetimes we are piping XML characters and we don't want this class to mess with the underlying stream.
        /// </summary>
		protected bool m_bPassThrough;
#pragma warning restore 1591

        /// <summary>
        /// Gets the Encoding to used, must initialize m_encoding to use this property.
        /// </summary>
        public override Encoding Encoding
        {
            get { return m_encoding; }
        }

        /// <summary>
        /// Stream getter
        /// </summary>
        public TextWriter Stream 
        {
            get { return m_strm; }
        }

        /// <summary>
        /// Constructor that takes a TextWriter to pipe to
        /// </summary>
        /// <param name="outstrm">Stream to pipe to.</param>
        public CyTextWriterHelper(TextWriter outstrm) {
            m_encoding = outstrm.Encoding;

            // Translation only happens when the target's NewLine is CRLF; otherwise text passes
            // through unchanged.
            m_bPassThrough = (outstrm.NewLine != "\r\n");
            m_strm = outstrm;
            m_lastChar = '\0';
        }

        /// <summary> Writes out stream with corrected new lines. <see cref="TextWriter.Write(string)" />
        /// </summary>
        /// <param name="value">Output value.</param>
        public override void Write(string value)
        {
            if (m_bPassThrough)
            {
                if (value != null)
                {
                    m_strm.Write(value);
                }
                return;
            }

            // A null string writes nothing.
            int lenOfValue = value == null ? 0 : value.Length;

            char currChar;
            for (int i = 0; i < lenOfValue; i++)
            {
                currChar = value[i];
                switch (currChar)
                {
                    case '\n' : 
                        // Adds '\r' only when one was not just written, so "\r\n" stays as it is
                        // and a lone "\n" becomes "\r\n". m_lastChar carries across calls, so a
                        // pair split between two writes is still seen.
                        if (m_lastChar != '\r') m_strm.Write('\r'); 
                        m_strm.Write('\n');
                        break;
                    default: m_strm.Write(currChar); 
                        break;
                }
                m_lastChar = currChar;
            }
        }

        private void LocalWriteLine()
        {
            // Uses the target's own NewLine and skips translation; '\n' recorded as the last char
            // stops a following '\n' from being doubled with '\r'.
            m_strm.WriteLine();
            m_lastChar = '\n';
        }

#region TextWriter delegate methods all eventually call Write() so we don't need additional delegation.
        /// <summary> Writes out char value to stream, see <see cref="TextWriter.Write(char)" />
        /// </summary>
        /// <param name="value">Output value.</param>
        public override void Write(char value)
        {
            Write(new string(value, 1));
        }

        /// <summary> Writes out char[] value to stream, see <see cref="TextWriter.Write(char[])" />
        /// </summary>
        /// <param name="value">Output value.</param>
        public override void Write(char[] value)
        {
            Write(new string(value));
        }

        /// <summary> Writes out char[]  to stream, see <see cref="TextWriter.Write(char[], int, int)" />
        /// </summary>
        /// <param name="value">Output value.</param>
        /// <param name="index">Starting offset.</param>
        /// <param name="count">Number of chars.</param>
        public override void Write(char[] value, int index, int count)
        {
            // Copies the slice so it passes through the same translation as whole arrays.
            char[] realValue = new char[count];

            System.Array.Copy(value, index, realValue, 0, count);
            Write(realValue);
        }

        /// <summary> Writes out char[]  to stream, see <see cref="TextWriter.Write(string, object[])" />
        /// </summary>
        public override void Write(string format, params object[] arg)
        {
            string value = string.Format(format, arg);

            Write(value);
        }

        /// <summary> Writes out char[]  to stream, see <see cref="TextWriter.Write(string,object)" />
        /// </summary>
        public override void Write(string format, object arg0)
        {
            string value = string.Format(format, arg0);

            Write(value);
        }

        /// <summary> Writes out char[]  to stream, see <see cref="TextWriter.Write(string,object,object)" />
        /// </summary>
        public override void Write(string format, object arg0, object arg1)
        {
            string value = string.Format(format, arg0, arg1);

            Write(value);
        }

        /// <summary> Writes out char[]  to stream, see <see cref="TextWriter.Write(string,object,object,object)" />
        /// </summary>
        public override void Write(string format, object arg0, object arg1,
            object arg2)
        {
            string value = string.Format(format, arg0, arg1, arg2);

            Write(value);
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(string)" />
        /// </summary>
        public override void WriteLine()
        {
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(char)" />
        /// </summary>
        /// <param name="value">Output value.</param>
        public override void WriteLine(char value)
        {
            Write(new string(value, 1));
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(char[])" />
        /// </summary>
        /// <param name="value">Output value.</param>
        public override void WriteLine(char[] value)
        {
            Write(new string(value));
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(char[], int, int)" />
        /// </summary>
        /// <param name="value">Output value.</param>
        /// <param name="index">Start index of char[].</param>
        /// <param name="count">Ending index.</param>
        public override void WriteLine(char[] value, int index, int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Goes through Write(char), so each character gets newline translation with the
                // state kept between them.
                Write(value[i + index]);
            }
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(string, object[])"/>
        /// </summary>
        public override void WriteLine(string format, params object[] arg)
        {
            string value = string.Format(format, arg);
            Write(value);
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(string, object)"/>
        /// </summary>
        public override void WriteLine(string format, object arg0)
        {
            string value = string.Format(format, arg0);
            Write(value);
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(string, object,object)"/>
        /// </summary>
        public override void WriteLine(string format, object arg0, object arg1)
        {
            string value = string.Format(format, arg0, arg1);
            Write(value);
            LocalWriteLine();
        }

        /// <summary>
        /// <see cref="TextWriter.WriteLine(string,object,object,object)"/>
        /// </summary>
        public override void WriteLine(string format, object arg0, object arg1,
            object arg2)
        {
            string value = string.Format(format, arg0, arg1, arg2);
            Write(value);
            LocalWriteLine();
        }
#endregion TextWriter delegate methods

        /// <summary>
        /// Delegates call to m_strm.Flush()
        /// <see cref="TextWriter.Flush()" />
        /// </summary>
        public override void Flush()
        {
            m_strm.Flush();
        }
        /// <summary>
        /// Disposes this writer, which closes the underlying stream.
        /// <see cref="TextWriter.Close()" />
        /// </summary>
        public override void Close()
        {
            // Dispose in the base class calls Dispose(true), which also closes the wrapped writer.
            base.Dispose();
        }

        /// <summary> Cleanup, see <see cref="TextWriter.Dispose(bool)" />
        /// <see cref="TextWriter.Dispose()" />
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_strm.Close();
            base.Dispose(disposing);
        }
    }
}
