/*
 * Bar styling helpers: a renderer that uses the default Windows color scheme, and a keyboard
 * shortcut whose text spells out the modifiers and shows the Oemplus key as a plus sign.
 */
namespace NorleNo.Framework
{
	using System;
	using ActiproSoftware.UIStudio.Bar;

	public class CyBarRenderer : Office2003BarRenderer
	{
		public CyBarRenderer()
		{
			this.BaseColorSchemeType = ActiproSoftware.Drawing.WindowsColorSchemeType.Default;
		}
	}

	public class CyBarKeyBoardShortcut : BarKeyboardShortcut
	{
		public CyBarKeyBoardShortcut( string mode, System.Windows.Forms.Keys chordKey, System.Windows.Forms.Keys key )
			: base(mode, chordKey, key)
		{}

		/// <summary>
		/// The modifiers are spelled out and the Oemplus key is shown as "+". For example, Ctrl+Shift+Oemplus
		/// gives "Ctrl+Shift++", and any other key code is named as the base class names it.
		/// </summary>
		public static string GetKeyString( System.Windows.Forms.Keys key )
		{
			bool bControl	= (key & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control;
			bool bShift		= (key & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift;
			bool bAlt		= (key & System.Windows.Forms.Keys.Alt) == System.Windows.Forms.Keys.Alt;
			string symbol = null;
			// Masking with KeyCode drops the modifier bits, so the switch sees only the key
			// itself. The modifiers are always written in the order Ctrl, Shift, Alt.
			switch (key & System.Windows.Forms.Keys.KeyCode)
			{
				case System.Windows.Forms.Keys.Oemplus:
					symbol = "+";
					break;
				default:
					symbol = BarKeyboardShortcut.GetKeyString(key & System.Windows.Forms.Keys.KeyCode);
					break;
			}
			return (bControl ? "Ctrl+" : String.Empty) + (bShift ? "Shift+" : String.Empty) + (bAlt ? "Alt+" : String.Empty) + symbol;
		}

		public override string ToString()
		{
			// With a chord, both parts are named only by the base class helper, so the Oemplus
			// substitution above is not applied to chorded shortcuts.
			if (this.ChordKey != System.Windows.Forms.Keys.None)
			{
				string ret = String.Format("{0}, {1}",
											BarKeyboardShortcut.GetKeyString(this.ChordKey),
											BarKeyboardShortcut.GetKeyString(this.Key));
				return ret;
			}
			return GetKeyString(this.Key);
		}
	}
}
