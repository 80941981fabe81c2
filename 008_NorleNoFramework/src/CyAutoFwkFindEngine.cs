using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NorleNo.Common.Base;
using NorleNo.Framework.FindReplace;
using NorleNo.JalneMex;

namespace NorleNo.Framework
{
    /// <summary>
    /// The automation face of the Find and Replace engine: one search, run step by step or all at
    /// once in the scope it was made for. FindNext and Replace give a null result when nothing
    /// more is found. The editor has no bookmarks, so BookmarkAll is refused.
    /// </summary>
    public class CyAutoFwkFindEngine : ICyAutoFwkFindEngine
    {
        private readonly CyFindReplaceMgr m_mgr;
        private readonly CyFindReplaceQuery m_query;
        private bool m_cancelled;

        public CyAutoFwkFindEngine(CyFindReplaceMgr mgr, CyFindReplaceQuery query)
        {
            m_mgr = mgr;
            m_query = query;
        }

        public CyAutoErr Cancel()
        {
            m_cancelled = true;
            return CyAutoErr.Ok;
        }

        public CyAutoErr FindNext(out CyAutoFwkFindResult result)
        {
            result = null;
            if (m_cancelled)
            {
                return Cancelled();
            }
            result = Show(m_mgr.FindNext(m_query));
            return CyAutoErr.Ok;
        }

        /// <summary>
        /// Replaces the selection when it is a match, then finds the next one.
        /// </summary>
        public CyAutoErr Replace(out CyAutoFwkFindResult result)
        {
            result = null;
            if (m_cancelled)
            {
                return Cancelled();
            }
            m_mgr.ReplaceSelection(m_query);
            result = Show(m_mgr.FindNext(m_query));
            return CyAutoErr.Ok;
        }

        public CyAutoErr FindAll(out List<string> results, params string[] extensions)
        {
            results = null;
            if (m_cancelled)
            {
                return Cancelled();
            }
            results = m_mgr.FindAll(WithExtensions(extensions)).Select(Describe).ToList();
            return CyAutoErr.Ok;
        }

        public CyAutoErr BookmarkAll(params string[] extensions)
        {
            return new CyAutoErr(new NotSupportedException("The editor has no bookmarks."));
        }

        /// <summary>
        /// Replaces every match; the results are the matches as they were before.
        /// </summary>
        public CyAutoErr ReplaceAll(out List<string> results, params string[] extensions)
        {
            results = null;
            if (m_cancelled)
            {
                return Cancelled();
            }
            CyFindReplaceQuery query = WithExtensions(extensions);
            IList<CyFindReplaceLocation> found = m_mgr.FindAll(query);
            results = found.Select(Describe).ToList();
            m_mgr.ReplaceAll(query, found);
            return CyAutoErr.Ok;
        }

        private static CyAutoErr Cancelled()
        {
            return new CyAutoErr(new OperationCanceledException("The search was cancelled."));
        }

        /// <summary>
        /// The query, over only the files with one of the extensions ("c", ".c" or "*.c") when any
        /// are given.
        /// </summary>
        private CyFindReplaceQuery WithExtensions(string[] extensions)
        {
            if (extensions == null || extensions.Length == 0)
            {
                return m_query;
            }
            ICyFindReplaceScope scope = m_query.Scope;
            HashSet<string> wanted = new HashSet<string>(extensions.Select(e => "." + e.TrimStart('*', '.')), StringComparer.OrdinalIgnoreCase);
            return new CyFindReplaceQuery
            {
                FindWhat = m_query.FindWhat,
                ReplaceWith = m_query.ReplaceWith,
                Options = m_query.Options,
                UseType = m_query.UseType,
                ResultOptions = m_query.ResultOptions,
                Scope = new CyFindReplaceScope(scope.Key, scope.DisplayName, scope.SupportsMultiFileSearching, scope.SupportsFindInSubFolders,
                    scope.IsValid, () => scope.GetDocuments().Where(d => wanted.Contains(Path.GetExtension(d.Name)))),
            };
        }

        private CyAutoFwkFindResult Show(CyFindReplaceLocation location)
        {
            if (location == null)
            {
                return null;
            }
            m_mgr.ShowQuickFindResults(location);
            return ToResult(location);
        }

        private static CyAutoFwkFindResult ToResult(CyFindReplaceLocation location)
        {
            CyRsltOrErr<IList<CyDocLoc>> locs = location.Document.GetDocLoc(location.Block, location.Offset, location.Length);
            string[] lineColumn = locs.IsOk ? locs.Value[0].Info.Split(',') : new string[0];
            int line, column;
            return new CyAutoFwkFindResult
            {
                FileName = location.Document.Name,
                Line = lineColumn.Length > 0 && int.TryParse(lineColumn[0], out line) ? line : 0,
                Column = lineColumn.Length > 1 && int.TryParse(lineColumn[1], out column) ? column : 0,
                Text = location.Block.Text.Substring(location.Offset, location.Length),
            };
        }

        /// <summary>
        /// A match as the Find Results window lists it: "file(line,column): text of the line".
        /// </summary>
        private static string Describe(CyFindReplaceLocation location)
        {
            CyAutoFwkFindResult result = ToResult(location);
            return result.FileName + "(" + result.Line + "," + result.Column + "): " + location.Block.GetLineText(location.Offset);
        }
    }
}
