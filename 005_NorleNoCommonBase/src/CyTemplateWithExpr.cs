/*
 * Expands template text against an expression context: ExpandStringWithExpr stores the type
 * manager and context, then runs the base expansion, whose Lookup and Evaluate callbacks read
 * them, so that call must come first.
 */
namespace NorleNo.Common.Base
{
#pragma warning disable 1591

    public class CyTemplateWithExpr : CyTemplate
    {
        public string ExpandStringWithExpr(string contents, CyExprTypeMgr mgr, ICyExprContext ctx)
        {
            m_mgr = mgr;
            m_ctx = ctx;
            return ExpandStringImpl(contents, ctx);
        } 

        protected override string Lookup(string paramName)
        {
            // Parameter x is looked up as $x; an unknown name yields null.
            string name = "$" + paramName;
            ICyExprContext parent;
            CyExprItem item = m_ctx.Lookup(name, m_mgr, out parent);
            if (item == null)
                return null;

            // Evaluated where it was found, as the evaluator does with the names it reads.
            if (!item.IsEvaluated)
                CyExprEval.Create(m_mgr).Evaluate(item, parent);

            // An error value yields its message text instead of a value.
            if (item.ValueType.IsErrorType)
                return item.GetValueAsError().Message;

            return item.GetValueAsString();
        }

        protected override string Evaluate(string contents)
        {
            const string desc = "CyTemplate";
            // Uses a new type manager, not the stored one, with the stored context.
            ICyExprEval eval = CyExprEval.Create(new CyExprTypeMgr(desc));
            return eval.Interpolate(contents, m_ctx);
        }

        private CyExprTypeMgr m_mgr; 
        private ICyExprContext m_ctx;
    }

#pragma warning restore 1591
}
