// blockitem.cs
// abstract syntax tree classes for block items

using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace NorleNo.Common.Base.CParser
{
    [DebuggerDisplay("{Code()}")]
    public class CyCBlockItemList : CyCLineList<CyCBlockItem>
    {
        public override string Code(CyPrintStyle style)
        {
            StringBuilder text = new StringBuilder();

	        IEnumerator<CyCBlockItem> itr = (IEnumerator<CyCBlockItem>)this.GetEnumerator();
	        bool caseActive = false;
	        while (itr.MoveNext()) 
            {
		        // keep track of case statements
		        const bool CASE    = true;
		        const bool NO_CASE = false;
		        bool isCaseStmt = (itr.Current is CyCCaseStmt || itr.Current is CyCDefaultStmt);
		
		        // handle line separation and indenting
		        text.Append(Separator);

		        // Once a case or default label has been seen, each later label drops one indent
		        // level before printing. The indent stays lowered for the rest of the list.
		        if (caseActive && isCaseStmt) 
                {
			        // left shift these case statements to look good
                    style.DecrIndent();
                    text.Append(style.IndentText);
                }
		        else 
                {
                    text.Append(style.IndentText);
                }

		        // The style's indent is shared and changed by this loop, so each item prints with
		        // whatever level the earlier items left behind.
		        text.Append(itr.Current.Code(style));

		        // keep track of case situation
		        caseActive = (caseActive || isCaseStmt) ? CASE : NO_CASE;
	        }

	        // just in case the case statement was last in the list
	        if (caseActive) 
            {
		        style.DecrIndent();
            }

            return text.ToString();
        }
    }
}
