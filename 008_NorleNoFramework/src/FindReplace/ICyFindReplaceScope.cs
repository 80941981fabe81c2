using System;
using System.Collections.Generic;

namespace NorleNo.Framework.FindReplace
{
	/// <summary>
	///		Provides the domain (i.e. the scope) for Find/Replace operations.  Usually it is a single
	///		file (i.e. the active document), but many other capabilities are possible, such as all
	///		documents in solution, all projects, folders on disk etc.
	/// </summary>
	/// 
	public interface ICyFindReplaceScope : IDisposable
	{
		/// <summary>
		/// Identifies the scope independently of its display text, so lookups and comparisons
		/// should use this value rather than DisplayName.
		/// </summary>
		string Key { get; }

		/// <summary>
		/// Text shown to the user for this scope; it may differ from Key and is not meant to be
		/// used for matching.
		/// </summary>
		string DisplayName { get; }

		/// <summary>
		///		Returns true if the scope is operationally significant to the current editor state.  For
		///		example, if there are no projects loaded, and this is a SolutionScope, then this method
		///		would return false.
		/// </summary>
		/// 
		bool IsValid(CyFindReplaceState state);

		/// <summary>
		///		True if this scope supports the 'Find in Sub-folders' option.
		/// </summary>
		/// 
		bool SupportsFindInSubFolders { get; }

		/// <summary>
		///		True if this scope supports searching and replacing in multiple files.  False by, for example active-document scope.
		/// </summary>
		/// 
		bool SupportsMultiFileSearching { get; }

		/// <summary>
		///		Returns the documents that fall into the scope of this object.
		/// </summary>
		/// 
		IEnumerable<ICyFindReplaceDoc> GetDocuments();

		/// <summary>
		///		Fires when the underlying structure of the documents in the scope has changed.  For
		///		example, if the scope is project-scoped, then if documents are added or removed from
		///		the project, this event would fire.
		/// </summary>
		/// 
		event EventHandler Changed;
	}
}
