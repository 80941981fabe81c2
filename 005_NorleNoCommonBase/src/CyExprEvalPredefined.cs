/*
 * Supplies an expression context that knows only the names "true" and "false", both typed as the
 * manager's bool type. Types and values sit in two dictionaries filled together in Init and keyed
 * with ordinal, case-sensitive comparison, so "True" is not found. Lookup builds a new item per
 * hit; function calls return null and enum names return an empty string.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    // Expression context holding the predefined values true and false
    //
    internal class CyExprEvalPredefined : ICyExprContext
    {
        private Dictionary<string, CyExprType> m_type;
        private Dictionary<string, object> m_values;

        public CyExprEvalPredefined(CyExprTypeMgr mgr)
        {
            m_type = new Dictionary<string, CyExprType>(StringComparer.Ordinal);
            m_values = new Dictionary<string, object>(StringComparer.Ordinal);
            Init(mgr);
        }

        private void Init(CyExprTypeMgr mgr)
        {
            m_type.Add("true", mgr.BoolType);
            m_values.Add("true", true);
            m_type.Add("false", mgr.BoolType);
            m_values.Add("false", false);
        }

        public CyExprItem Lookup(string name, CyExprTypeMgr typeMgr, out ICyExprContext ctx)
        {
            CyExprItem item = null;
            // The context is reported as this one even when the name is unknown and null is
            // returned.
            ctx = this;

            CyExprType type;
            if (m_type.TryGetValue(name, out type))
            {
                object value = m_values[name];
                item = new CyExprItem(type, name);
                item.SetValue(value);
            }

            return item;
        }

        public CyExprItem CallFunction(string name, CyExprTypeMgr mgr, params CyExprItem[] args)
        {
            return null;
        }

        public string GetEnumName(string enumType, int enumValue)
        {
            return string.Empty;
        }
    }
}
