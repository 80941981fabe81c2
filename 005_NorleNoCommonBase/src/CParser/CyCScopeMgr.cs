using System.Collections.Generic;

namespace NorleNo.Common.Base.CParser
{
    /// <summary>
    /// Names declared in the nested block scopes being walked; the outermost (file) scope always
    /// exists.
    /// </summary>
    public class CyCScopeMgr
    {
        private List<HashSet<string>> m_scopes = new List<HashSet<string>>();

        public CyCScopeMgr()
        {
            EnterScope();
        }

        public void EnterScope()
        {
            m_scopes.Add(new HashSet<string>());
        }

        /// <summary>
        /// Drops the names declared in the innermost scope.
        /// </summary>
        public void ExitScope()
        {
            m_scopes.RemoveAt(m_scopes.Count - 1);
        }

        public void AddDeclaredVar(string name)
        {
            m_scopes[m_scopes.Count - 1].Add(name);
        }

        /// <summary>
        /// True when the name is declared in the innermost scope or any scope around it.
        /// </summary>
        public bool IsDeclared(string name)
        {
            foreach (HashSet<string> scope in m_scopes)
            {
                if (scope.Contains(name))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
