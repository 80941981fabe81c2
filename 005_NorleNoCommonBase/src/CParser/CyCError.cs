/*
 * Builds a parser error from a message, an optional location object and an optional exception.
 * Every public constructor funnels into the protected one. That constructor keeps the bare message
 * as Description. When the location is a CyCSymbol, it also records the symbol's line, offset and
 * text length for highlighting; otherwise these stay -1.
 */
namespace NorleNo.Common.Base.CParser
{
    public class CyCError
    {
	    public CyCError(System.Exception e) : this((string)null, (object)null, e)
	    {
	    }

	    public CyCError(string msg) : this(msg, (object)null, (System.Exception)null)
	    {
	    }

	    public CyCError(string msg, object info) : this(msg, info, (System.Exception)null)
	    {
	    }

        protected CyCError(string msg, object info, System.Exception e)
        {
            // A null message falls back to the exception's message.
            string msg2 = (msg ?? e.Message);
            m_description = msg2;
            if (info is CyCSymbol && info != null)
            {
                CyCSymbol symbol = info as CyCSymbol;
                msg2 = string.Format("line={0} offset={1} : {2}", symbol.Line, symbol.LineOffset, msg2);
                m_lineNum = symbol.Line;
                m_lineOffset = symbol.LineOffset;
                m_hightlightLen = symbol.Text.Length;
            }

            msg2 = "ERROR: " + msg2;
            m_msg = new CyErr(e, msg2);
        }

	    private CyErr m_msg;

	    public CyErr Error
	    {
		    get
		    {
			    return m_msg;
		    }
	    }

	    private string m_description = string.Empty;

	    public string Description
	    {
		    get
		    {
			    return m_description;
		    }
	    }

        public int LineNum
        {
            get { return m_lineNum; }
        }
        public int LineOffset
        {
            get { return m_lineOffset; }
        }
        public int HighlightLen
        {
            get { return m_hightlightLen; }
        }

        private int m_lineNum = -1;
        private int m_lineOffset = -1;
        private int m_hightlightLen = -1;
    }
}
