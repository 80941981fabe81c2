/*
 * Represents the outcome of an operation as an error id, a message, and optionally a wrapped
 * exception and a captured stack trace; ID_OK means success and any other id means failure. The
 * public constructors all lead into the protected formatting constructor, which fills in ID_FAIL,
 * no stack capture and two skipped frames when the caller does not give them. The shared Ok
 * instance and pvt_MakeErr use the raw constructor, which stores its parts as given. Instances are
 * compared by value across all four parts.
 */
using System;
using System.Diagnostics;


namespace NorleNo.Common.Base
{
[DebuggerDisplay("Message = {Message}")]
public class CyErr
{
	private const string m_okMsg = "Success!";

	private const string m_unknownFailureMsg = "Unknown failure.";

	public const int ID_OK = 0;

	public const int ID_FAIL = -1;
	
	static CyErr()
	{
					// Built once through the raw constructor, so the shared success instance has
					// neither a trace nor a wrapped exception.
					m_ok = new CyErr(ID_OK, (StackTrace)null, (Exception)null, m_okMsg); 
			}
	
	public StackTrace StackTrace
			{
		get { return m_trace; }
	}

	public bool HasStackTrace
			{
		get { return (null != m_trace); }
	}
	
	public Exception WrappedException
			{
		get { return m_exception; }
	}
	
	public bool HasWrappedException
			{
		get { return null != m_exception; }
	}

	public int ErrorId
			{
		get { return m_errId; }
	}
	
	public string Message
			{
		get { return m_msg; }
	}
	
	public static CyErr Ok
			{
		get { return m_ok; }
	}

	public static CyErr OK
			{
		get { return CyErr.Ok; }
	}
	
	/// <summary>
	/// Success is decided by the id alone, so any instance built with ID_OK counts as success, not
	/// just the shared Ok instance.
	/// </summary>
	public bool IsOk
			{
		get { return (ID_OK == m_errId); }
	}
	
	public bool IsOK
			{
		get { return IsOk; }
	}
	
	public bool IsNotOk
			{
		get { return (ID_OK != m_errId); }
	}
	
	public bool IsNotOK
			{
		get { return IsNotOk; }
	}

	/// <summary>
	/// Prefers the wrapped exception's full text over the captured trace, and gives an empty string
	/// when there is neither.
	/// </summary>
	public string LogText
			{
		get
		{
			if (HasWrappedException)
			{
				return WrappedException.ToString();
			}
			else if (HasStackTrace)
			{
				return StackTrace.ToString();
			}	

			return string.Empty;
		}
	}
	
	/// <summary>
	/// In these overloads the value 2 skips the protected constructor and the overload that called
	/// it, so a captured trace begins at the code that created the error.
	/// </summary>
	public CyErr (string msg)
		: this (ID_FAIL, false, 2, null, msg, null)
	{
	}
	
	public CyErr (int errId, string msg)
		: this (errId, false, null, msg, null)
	{
	}
	
	public CyErr (int errId, bool captureStack, string msg)
		: this (errId, captureStack, 2, null, msg, null)
	{
	}

	public CyErr (string fmt, params object [] args)
		: this (ID_FAIL, false, 2, null, fmt, args)
	{
	}
	
	public CyErr (int errId, string fmt, params object [] args)
		: this (errId, false, 2, null, fmt, args)
	{
	}
	
	public CyErr (int errId, bool captureStack, string fmt, params object [] args)
		: this (errId, captureStack, 2, null, fmt, args)
	{
	}
	
	public CyErr (Exception e)
		: this (ID_FAIL, false, 2, e, null, null)				
	{
	}

	public CyErr (int errId, Exception e)
		: this (errId, false, 2, e, null, null)
	{
	}
	
	public CyErr (int errId, bool captureStack, Exception e)
		: this (errId, captureStack, 2, e, null, null)				
	{
	}

	public CyErr (Exception e, string msg)
		: this (ID_FAIL, false, 2, e, msg, null)
	{
	}

	public CyErr (int errId, Exception e, string msg)
		: this (errId, false, 2, e, msg, null)
	{
	}
	
	public CyErr (int errId, bool captureStack, Exception e, string msg)
		: this (errId, captureStack, 2, e, msg, null)
	{
	}

	public CyErr (Exception e, string fmt, params object [] args)
		: this (ID_FAIL, false, 2, e, fmt, args)
	{
	}
	
	public CyErr (int errId, Exception e, string fmt, params object [] args)
		: this (errId, false, 2, e, fmt, args)
	{
	}
	
	public CyErr (int errId, bool captureStack, Exception e, string fmt, params object [] args)
		: this (errId, captureStack, 2, e, fmt, args)
	{
	}
	
	/// <summary>
	/// Builds the message in a fixed order: format when args is given, else use the exception's
	/// Message, else the unknown-failure text. For example, fmt "Bad {0}" with args [5] stores "Bad
	/// 5", and an exception with no message stores that exception's Message.
	/// </summary>
	protected CyErr (int errId, bool captureStack, int stackFramesToSkip, Exception e, string fmtOrMsg, object [] args)
	{
		// A message passed without args is stored as it is, so braces in it are never treated as
		// placeholders.
		if (null != args)
		{
			fmtOrMsg = string.Format (fmtOrMsg, args);
		}
	
		if (null == fmtOrMsg)
		{
			if (null != e)
			{
				fmtOrMsg = e.Message;
			}
			else
			{
				fmtOrMsg = m_unknownFailureMsg;
			}		
		}
		
		m_errId = errId;
		m_exception = e;
		m_msg = fmtOrMsg;
	
		// Without capture the trace stays null, which is what HasStackTrace and LogText test.
		if (captureStack)
		{
			m_trace = new StackTrace (stackFramesToSkip, true);
		}
	}

	/// <summary>
	/// Stores its parts without formatting, fallback or stack capture.
	/// </summary>
	protected CyErr(int errId, StackTrace stackTrace, Exception e, string msg)
	{
		m_errId = errId;
		m_trace = stackTrace;
		m_exception = e;
		m_msg = msg;
	}


	public override string ToString()
	{
		return m_msg;
	}

	/// <summary>
	/// Equal only when id, message, exception text and trace text all match. obj must be an
	/// instance of this object's runtime type or of a type derived from it, so null or an unrelated
	/// type gives false.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (!this.GetType().IsInstanceOfType(obj))
		{
			return false;
		}
		else
		{
			CyErr err = (CyErr)obj;
			if (object.ReferenceEquals(err, null))
			{
				return false;
			}

			if (m_errId == err.m_errId &&
				m_msg == err.m_msg)
			{
				string thisException = m_exception == null ? "" : m_exception.ToString();
				string otherException = err.m_exception == null ? "" : err.m_exception.ToString();
				if (thisException == otherException)
				{
					string thisTrace = m_trace == null ? "" : m_trace.ToString();
					string otherTrace = err.m_trace == null ? "" : err.m_trace.ToString();
					if (thisTrace == otherTrace)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Hashes the same four parts that Equals compares, using empty text for a missing exception or
	/// trace, so equal errors hash alike.
	/// </summary>
	public override int GetHashCode()
	{
		string exceptionText = m_exception == null ? "" : m_exception.ToString();
		string traceText = m_trace == null ? "" : m_trace.ToString();
		return m_errId.GetHashCode() ^
			exceptionText.GetHashCode() ^
			m_msg.GetHashCode() ^
			traceText.GetHashCode();
	}

	/// <summary>
	/// A null left side equals only a null right side; otherwise Equals decides.
	/// </summary>
	public static bool operator ==(CyErr a, CyErr b)
	{
		if (object.ReferenceEquals(a, null))
		{
			return object.ReferenceEquals(b, null);
		}
		else
		{
			return a.Equals(b);
		}
	}

	public static bool operator !=(CyErr a, CyErr b)
	{
		if (object.ReferenceEquals(a, null))
		{
			return !object.ReferenceEquals(b, null);
		}
		else
		{
			return !a.Equals(b);
		}
	}

	/// <summary>
	/// Creates an error from explicit parts through the raw constructor, so no message formatting,
	/// fallback or stack capture takes place.
	/// </summary>
	public static CyErr pvt_MakeErr(int errId, StackTrace stackTrace, Exception exception, string msg)
	{
		return new CyErr(errId, stackTrace, exception, msg);
	}
	
	/// <summary>
	/// Starts as ID_FAIL, so an instance built by the parameterless constructor reports failure.
	/// </summary>
	private int m_errId = ID_FAIL;
	private Exception m_exception;
	private string m_msg;				
	private StackTrace m_trace;	
	private static CyErr m_ok;
	
	private CyErr()
	{}

	
}

} // end namespace
