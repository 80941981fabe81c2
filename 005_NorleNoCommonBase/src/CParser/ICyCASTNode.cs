            /*
             * Defines how C syntax tree nodes render themselves as code text, and how they accept
             * a CyCVisitor for themselves and for their children.
             */
            namespace NorleNo.Common.Base.CParser
            {
			    public interface ICyCCode
			    {
				    string Code();
				    string Code(CyPrintStyle style);
			    }

			    public interface ICyCASTNode : ICyCCode
			    {
				    void Accept(CyCVisitor visitor);
				    void AcceptChildren(CyCVisitor visitor);
			    }
            }
