using System.Collections.Generic;
using NorleNo.Common.Base;

namespace NorleNo.Framework.FindReplace
{
	/// <summary>
	///		The Find Results window shows all results we find after searching.
	/// </summary>
	/// 
	public interface ICyFindResultsToolWindow
	{
		/// <summary>
		///		Removes all displayed info.
		/// </summary>
		/// 
		void Clear();

		/// <summary>
		///		Add a header object which usually contains information about the starting point of a search
		///		(e.g. folder we started at).
		/// </summary>
		/// 
		void AddHeaderInfo(string info);

		/// <summary>
		///		Displays this window if it is currently hidden.  If <paramref name="focus"/> is true, also sets focus to the window.
		/// </summary>
		/// 
		void ForceDisplay(bool focus);

		/// <summary>
		///		User wants to show the find results window.  Not an explicit call to show it - which normally means if it is already
		///		visible, do nothing.  If this is a user activation, then it should be shown no matter what.
		/// </summary>
		/// 
		void UserActivate(bool focus);

		/// <summary>
		///		Adds text to the results display, which has no associated document (hence no location).
		/// </summary>
		/// 
		void AddText(string text);

		/// <summary>
		///		Adds a result item to the find results window.  Each item must have a 
		///		Document Location (<see cref="CyDocLoc"/>) associated with it (all of
		///		which are supplied via <paramref name="docLocs"/>.  The caller should
		///		embed this result text with markup (&lt;&lt;0;&gt;&gt;...&lt;&lt;/0&gt;&gt;) if they want to further compose the output.
		/// </summary>
		/// 
		void AddResult(string text, int startOffset, int matchLength, IEnumerable<CyDocLoc> docLocs);

		/// <summary>
		///		Returns the text of each displayed item.
		/// </summary>
		/// 
		IEnumerable<string> Lines { get; }
	}
}
