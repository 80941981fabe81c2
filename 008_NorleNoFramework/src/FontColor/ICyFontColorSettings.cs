using System.Collections.Generic;

namespace NorleNo.Framework.FontColor
{
	/// <summary>
	///		This interface is used to represent an arbitrary set of selectable text coloring/font
	///		attributes that are used for some part of the IDE.  There are two 'levels' - where one group
	///		may contain many 'children' within itself and each of which has its own font/color attributes.
	/// </summary>
	/// 
	public interface ICyFontColorSettings
	{
		/// <summary>
		///		Store the settings so that they can be recalled later.
		/// </summary>
		/// 
		void Save();

		/// <summary>
		///		Reload the settings.
		/// </summary>
		/// 
		void Reset();

		/// <summary>
		///		Used to uniquely represent this group's settings in a collection of them.
		/// </summary>
		/// 
		string Key { get; }

		/// <summary>
		///		A list of all 'child' keys that make up the font/color attributes for this group.
		/// </summary>
		/// 
		IEnumerable<string> SettingKeys { get; }

		/// <summary>
		///		Provides the font/color attribute information for a single font/color attribute setting.
		/// </summary>
		/// 
		CyFontColor this[string key] { get; set; }

		/// <summary>
		///		Get the display name for the given setting within this group.
		/// </summary>
		/// 
		string DisplayName(string key);

		/// <summary>
		///		Indicates whether the setting can be disabled for the given setting within this group.
		/// </summary>
		/// 
		CyFontColorGroup.EnablementOpts Enablement(string key);

		/// <summary>
		///		Returns the default font/color attributes for the given setting.
		/// </summary>
		/// 
		CyFontColor GetDefault(string key);
	}
}
