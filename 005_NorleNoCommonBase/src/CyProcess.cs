using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace NorleNo.Common.Base
{
	/// <summary>
	/// Provides static methods used to control a Windows process.
	/// </summary>
	public static class CyProcess
	{
		/// <summary>
		/// Different types of console events
		/// </summary>
		/// <remarks>
		/// This list is truncated from http://msdn.microsoft.com/library/en-us/dllproc/base/generateconsolectrlevent.asp
		/// </remarks>
		public enum ConsoleEventType : uint
		{
			/// <summary>
			/// The CTRL+C signal is received by the console process group.
			/// </summary>
			CTRL_C_EVENT,
			/// <summary>
			/// The CTRL+BREAK signal is received by the console process group.
			/// </summary>
			CTRL_BREAK_EVENT
		}

		[System.Runtime.InteropServices.DllImport("Kernel32.DLL", SetLastError = true)]
		static extern bool GenerateConsoleCtrlEvent(
			uint dwCtrlEvent,
			uint dwProcessGroupId
			);

		/// <summary>
		/// Sends a console event to the application.
		/// </summary>
		/// <param name="evtype">The type of event to send.</param>
		/// <returns></returns>
		public static CyErr SendConsoleEvent(ConsoleEventType evtype)
		{
			CyErr err = CyErr.OK;

			// A process group id of zero sends the event to every process sharing this console,
			// including the caller itself.
			if (!GenerateConsoleCtrlEvent((uint) evtype, 0))
			{
				// The Win32 error text is read right after the failed call, before any other API
				// can overwrite the last error.
				err = new CyErr(new System.ComponentModel.Win32Exception(System.Runtime.InteropServices.Marshal.GetLastWin32Error()).Message);
			}
			return err;
		}

		/// <summary>
		/// Escape an argument so it can be passed unmodified in a Windows application command line.
		/// </summary>
		/// <param name="input">The argument to pass to a Windows program in its command line.</param>
		public static string EscapeArgument(string input)
		{
			// --> I think windows command-line escaping is actually a bit different.
			// This is based on quoting works in the .NET environment.  Windows uses the VC runtime and such to parse commandline.

			bool needsDoubleQuotes = input.Length == 0 || (input.IndexOfAny(new char[] { ' ', '\t', '\"' }) != -1);
			// Arguments with no space, tab or quote pass through untouched; an empty argument
			// becomes "" so it still counts as one argument.
			if (needsDoubleQuotes)
			{
				// Backslashes before a quote are doubled and the quote escaped: a\"b becomes
				// a\\\"b, so the parser yields a backslash then a literal quote.
				string quoted = ArgQuotePattern.Replace(input,
					delegate(Match match)
					{
						string slashes = match.Groups[1].Value;
						return slashes + slashes + "\\\"";
					}
				);

				int trailingBackslashes = 0;
				// Trailing backslashes are doubled because the closing quote added next would
				// otherwise be escaped by them: "dir\" becomes "dir\\".
				for (int i = quoted.Length - 1; i >= 0 && quoted[i] == '\\'; i--)
				{
					trailingBackslashes++;
				}
				if (trailingBackslashes != 0)
				{
					quoted += new string('\\', trailingBackslashes);
				}

				input = '"' + quoted + '"';
			}

			return input;
		}

		/// <summary>
		/// Creates a command-line from a list of command-line argument.
		/// </summary>
		/// <param name="args">List of arguments to generate a command-line from.</param>
		public static string MakeCommandLine(IEnumerable<string> args)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string arg in args)
			{
				// A separator goes only between arguments, so an empty list gives an empty command
				// line.
				if (sb.Length != 0)
				{
					sb.Append(' ');
				}
				sb.Append(EscapeArgument(arg));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="filename">Filename of the build tool (ie exe).</param>
		/// <param name="args">Command line arguments of the build tool.</param>
		/// <param name="stdOut">Out parameter of the standard output of the command.</param>
		/// <param name="stdErr">Out parameter of the standard error of the command.</param>
		/// <seealso cref="CyErr"/>
		public static CyErr RunProcess(string filename, string args, out string stdOut, out string stdErr)
		{
			// A timeout of -1 makes WaitForExit wait without limit.
			return RunProcess(filename, args, -1, out stdOut, out stdErr);
		}

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="filename">Filename of the build tool (ie exe).</param>
		/// <param name="args">Command line arguments of the build tool.</param>
		/// <param name="workingDir">Working directory of the executable.</param>
		/// <param name="stdOut">Out parameter of the standard output of the command.</param>
		/// <param name="stdErr">Out parameter of the standard error of the command.</param>
		/// <seealso cref="CyErr"/>
		public static CyErr RunProcess(string filename, string args, string workingDir, out string stdOut, out string stdErr)
		{
			return RunProcess(filename, args, workingDir, -1, out stdOut, out stdErr);
		}

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="filename">Filename of the build tool (ie exe).</param>
		/// <param name="args">Command line arguments of the build tool.</param>
		/// <param name="timeout">Maximum amount of time (in ms) to wait for the process to run.</param>
		/// <param name="stdOut">Out parameter of the standard output of the command.</param>
		/// <param name="stdErr">Out parameter of the standard error of the command.</param>
		/// <seealso cref="CyErr"/>
		public static CyErr RunProcess(string filename, string args, int timeout, out string stdOut, out string stdErr)
		{
			return RunProcess(filename, args, null, timeout, out stdOut, out stdErr);
		}

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="filename">Filename of the build tool (ie exe).</param>
		/// <param name="args">Command line arguments of the build tool.</param>
		/// <param name="workingDir">Working directory of the executable.</param>
		/// <param name="timeout">Maximum amount of time (in ms) to wait for the process to run.</param>
		/// <param name="stdOut">Out parameter of the standard output of the command.</param>
		/// <param name="stdErr">Out parameter of the standard error of the command.</param>
		/// <seealso cref="CyErr"/>
		public static CyErr RunProcess(string filename, string args, string workingDir, int timeout, out string stdOut, out string stdErr)
		{
			// capture build output so it doesn't get displayed
			StringBuilder outSb = new StringBuilder();
			StringBuilder errSb = new StringBuilder();

			// The null check drops the final null Data event that marks the end of each stream.
			CyErr err = RunProcess(filename, args, workingDir, timeout, delegate(object s, DataReceivedEventArgs e) { if (e.Data != null) outSb.AppendLine(e.Data); }, delegate(object s, DataReceivedEventArgs e) { if (e.Data != null) errSb.AppendLine(e.Data); });

			stdOut = outSb.ToString();
			stdErr = errSb.ToString();

			return err;
		}

		/// <summary>
		/// Execute a process with an output and error handler.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="args">The args.</param>
		/// <param name="stdout">The handler for standard out.</param>
		/// <param name="stderr">The handler for standard error.</param>
		public static CyErr RunProcess(string filename, string args, DataReceivedEventHandler stdout, DataReceivedEventHandler stderr)
		{
			return RunProcess(filename, args, null, -1, stdout, stderr);
		}

		/// <summary>
		/// Execute a process with an output and error handler.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="args">The args.</param>
		/// <param name="workingDir">The working directory.</param>
		/// <param name="stdout">The handler for standard out.</param>
		/// <param name="stderr">The handler for standard error.</param>
		public static CyErr RunProcess(string filename, string args, string workingDir, DataReceivedEventHandler stdout, DataReceivedEventHandler stderr)
		{
			return RunProcess(filename, args, workingDir, -1, stdout, stderr);
		}

		/// <summary>
		/// Execute a process with an output and error handler.
		/// </summary>
		/// <param name="filename">The filename.</param>
		/// <param name="args">The args.</param>
		/// <param name="workingDir">The working directory.</param>
		/// <param name="timeout">The number of milliseconds to wait for the process to exit.</param>
		/// <param name="stdout">The handler for standard out.</param>
		/// <param name="stderr">The handler for standard error.</param>
		public static CyErr RunProcess(string filename, string args, string workingDir, int timeout, DataReceivedEventHandler stdout, DataReceivedEventHandler stderr)
		{
			// Exceptions from start, wait or kill are caught below and reported through this
			// result.
			CyErr err = CyErr.OK;

			try
			{
				using (System.Diagnostics.Process p = new System.Diagnostics.Process())
				{
					p.StartInfo.FileName = filename;
					p.StartInfo.Arguments = args;
					if (!string.IsNullOrEmpty(workingDir))
					{
						p.StartInfo.WorkingDirectory = workingDir;
					}
					// Output redirection needs UseShellExecute off; the shell launcher cannot
					// redirect streams.
					p.StartInfo.UseShellExecute = false;
					p.StartInfo.CreateNoWindow = true;
					p.StartInfo.RedirectStandardOutput = true;
					p.StartInfo.RedirectStandardError = true;

					// Capture build output so it doesn't get displayed
					StringBuilder stdErrSb = new StringBuilder();
					// stderr text is collected here as well so a non-zero exit code can be
					// reported with it; the given stderr handler must not be null.
					DataReceivedEventHandler errSbHandler = delegate(object s, DataReceivedEventArgs e) { stdErrSb.AppendLine(e.Data); stderr.Invoke(s, e); };

					p.OutputDataReceived += stdout;
					p.ErrorDataReceived += errSbHandler;

					p.Start();
					// The async readers start only after Start; calling them earlier throws.
					p.BeginOutputReadLine();
					p.BeginErrorReadLine();

					// With a finite timeout the process is killed if still running, then waited on
					// without limit so ExitCode becomes readable.
					p.WaitForExit(timeout);

					if (!p.HasExited)
					{
						p.Kill();
					}
					// The parameterless wait also lets the async output and error readers drain
					// before the buffers are read.
					p.WaitForExit();

					p.ErrorDataReceived -= stdout;
					p.OutputDataReceived -= errSbHandler;

					// Only a non-zero exit code counts as failure; a killed process reports
					// whatever exit code the kill produced.
					if (p.ExitCode != 0)
					{
						err = new CyErr(p.ExitCode, stdErrSb.ToString());
					}
				}
			}
			catch (Exception ex)
			{
				err = new CyErr(ex.Message);
			}

			return err;
		}

		/// <summary>
		/// Captures the run of backslashes immediately before each double quote so EscapeArgument
		/// can double it.
		/// </summary>
		static Regex ArgQuotePattern = new Regex(@"(\\*)""", RegexOptions.Compiled | RegexOptions.CultureInvariant);
	}
}
