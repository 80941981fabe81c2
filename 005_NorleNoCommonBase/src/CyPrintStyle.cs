using System;
using System.Diagnostics;
using System.IO;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Represents a style to print for a given indent.
	/// </summary>
	[CySerializable(Version = 1)]
	[DebuggerDisplay("Indent={Indent} Level={Level}")]
	public class CyPrintStyle
	{
		/// <summary>
		/// Represents the number of spaces by defult.
		/// </summary>
		public const int INDENTLEN = 4;
		/// <summary>
		/// Shared by all callers: the length of the last console line written, so the next line can
		/// blank out leftover characters.
		/// </summary>
		private static int lastCoutLen = 0;

		private CyPrintStyleLevel m_level;
		private int m_indent;

		/// <summary>
		/// Gets or sets the indent.
		/// </summary>
		/// <value>The indent.</value>
		public int Indent { get { return m_indent; } set { m_indent = value; } }

		/// <summary>
		/// Gets or sets the level.
		/// </summary>
		/// <value>The level.</value>
		public CyPrintStyleLevel Level { get { return m_level; } set { m_level = value; } }

		/// <summary>
		/// Gets the indent text.
		/// </summary>
		/// <value>The indent text.</value>
		public string IndentText { get { return "".PadLeft(Indent); } }

		/// <summary>
		/// Initializes a new instance of the CyPrintStyle class.
		/// </summary>
		protected CyPrintStyle(CyArchiver ar)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPrintStyle"/> class.
		/// </summary>
		public CyPrintStyle()
			: this(0, CyPrintStyleLevel.EVERYTHING)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPrintStyle"/> class.
		/// </summary>
		/// <param name="initialIndent">Initial indent.</param>
		public CyPrintStyle(int initialIndent)
			: this(initialIndent, CyPrintStyleLevel.EVERYTHING)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPrintStyle"/> class.
		/// </summary>
		/// <param name="intialIndent">Intial indent.</param>
		/// <param name="level">Level.</param>
		public CyPrintStyle(int intialIndent, CyPrintStyleLevel level)
		{
			m_indent = intialIndent;
			m_level = level;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CyPrintStyle"/> class.
		/// </summary>
		/// <param name="style">Style.</param>
		public CyPrintStyle(CyPrintStyle style)
			: this(style.m_indent, style.m_level)
		{
		}

		/// <summary>
		/// Increment the indent.
		/// </summary>
		public void IncrIndent()
		{
			m_indent += INDENTLEN;
		}

		/// <summary>
		/// Decrement the indent.
		/// </summary>
		public void DecrIndent()
		{
			// No lower bound is enforced; a negative indent prints nothing in PrintIndent but
			// breaks IndentText.
			m_indent -= INDENTLEN;
		}

		/// <summary>
		/// Lesses the detail.
		/// </summary>
		public void LessDetail()
		{
			// Steps one level down toward BOTTOMLINE; BOTTOMLINE is the floor and stays unchanged.
			switch (m_level)
			{
				case CyPrintStyleLevel.BOTTOMLINE:
					{
						break;
					}
				case CyPrintStyleLevel.SUMMARIES:
					{
						m_level = CyPrintStyleLevel.BOTTOMLINE;
						break;
					}
				case CyPrintStyleLevel.DETAILS:
					{
						m_level = CyPrintStyleLevel.SUMMARIES;
						break;
					}
				case CyPrintStyleLevel.EVERYTHING:
					{
						m_level = CyPrintStyleLevel.DETAILS;
						break;
					}
				case CyPrintStyleLevel.MORETHANTHAT:
					{
						m_level = CyPrintStyleLevel.EVERYTHING;
						break;
					}
			}
		}

		/// <summary>
		/// Mores the detail.
		/// </summary>
		public void MoreDetail()
		{
			// Steps one level up toward MORETHANTHAT, which is the ceiling and stays unchanged.
			switch (m_level)
			{
				case CyPrintStyleLevel.BOTTOMLINE:
					{
						m_level = CyPrintStyleLevel.SUMMARIES;
						break;
					}
				case CyPrintStyleLevel.SUMMARIES:
					{
						m_level = CyPrintStyleLevel.DETAILS;
						break;
					}
				case CyPrintStyleLevel.DETAILS:
					{
						m_level = CyPrintStyleLevel.EVERYTHING;
						break;
					}
				case CyPrintStyleLevel.EVERYTHING:
					{
						m_level = CyPrintStyleLevel.MORETHANTHAT;
						break;
					}
				case CyPrintStyleLevel.MORETHANTHAT:
					{
						break;
					}
			}
		}

		/// <summary>
		/// Print the current indent.
		/// </summary>
		/// <param name="dst">The dst.</param>
		public void PrintIndent(TextWriter dst)
		{
			PrintIndent(dst, Indent);
		}

		/// <summary>
		/// Prints the indent.
		/// </summary>
		/// <param name="dst">The dst.</param>
		/// <param name="style">The style.</param>
		public static void PrintIndent(TextWriter dst, CyPrintStyle style)
		{
			PrintIndent(dst, style.Indent);
		}

		/// <summary>
		/// Print an indentation.
		/// </summary>
		/// <param name="dst">The dst.</param>
		/// <param name="indent">The indent.</param>
		public static void PrintIndent(TextWriter dst, int indent)
		{
			for (int i = 0; i < indent; i++)
			{
				dst.Write(" ");
			}
		}

		/// <summary>
		/// Prints a header with the appropriate indentation.
		/// </summary>
		/// <param name="dst">The dst.</param>
		/// <param name="style">The style.</param>
		/// <param name="header">The header.</param>
		public static void PrintHeader(TextWriter dst, CyPrintStyle style, string header)
		{
			// BOTTOMLINE prints nothing, SUMMARIES only a blank line, and every more detailed
			// level the header framed by dashed lines.
			switch (style.Level)
			{
				case CyPrintStyleLevel.BOTTOMLINE:
					{
						break;
					}
				case CyPrintStyleLevel.SUMMARIES:
					{
						dst.WriteLine();
						break;
					}
				default:
					{
						string line = "------------------------------------------------------------";
						dst.WriteLine();
						PrintIndent(dst, style);
						dst.WriteLine(line);
						PrintIndent(dst, style);
						dst.WriteLine(header);
						PrintIndent(dst, style);
						dst.WriteLine(line);
						break;
					}
			}
		}

		/// <summary>
		/// Outputs a to console.
		/// </summary>
		/// <param name="str">String.</param>
		/// <param name="eol">Eol.</param>
		protected static void Cout(string str, char eol)
		{
			if (str == null)
			{
				str = "";
			}
			int len = str.Length;
			Console.Write(str);
			// Pads with spaces up to the previous line's length: after a 10 char status, writing
			// "ok" adds 8 spaces so no old text remains after the carriage return.
			for (int i = len; i < lastCoutLen; ++i)
			{
				Console.Write(' ');
			}
			Console.Write(eol);
			lastCoutLen = len;
		}

		/// <summary>
		/// Cout's status to the console.
		/// </summary>
		/// <param name="str">The string to output.</param>
		public static void CoutStatus(string str)
		{
			// The carriage return leaves the cursor on the same line, so the next status
			// overwrites this one.
			Cout(str, '\r');
		}

		/// <summary>
		/// Cout's formated status to the console.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		public static void CoutStatus(string format, params object[] args)
		{
			Cout(string.Format(format, args), '\r');
		}

		/// <summary>
		/// Cout's message to the console.
		/// </summary>
		/// <param name="str">The string to output.</param>
		public static void CoutMessage(string str)
		{
			Cout(str, '\n');
		}

		/// <summary>
		/// Cout's a formated message to the console.
		/// </summary>
		/// <param name="format">The format.</param>
		/// <param name="args">The args.</param>
		public static void CoutMessage(string format, params object[] args)
		{
			Cout(string.Format(format, args), '\n');
		}
	}
}
