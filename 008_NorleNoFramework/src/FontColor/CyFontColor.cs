/*
 * Keeps one text style's font name, size, boldness and two colours as a value that can't change
 * after construction. It converts that value to and from a newline-separated five-part string for
 * settings. ConvertTo writes the size in the invariant culture, bold as lowercase true/false, and
 * each colour by name when it is named, otherwise as eight lowercase hex ARGB digits. ConvertFrom
 * reverses this and throws FormatException on a wrong part count, a bad number, a bad bool or an
 * unknown colour.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;

namespace NorleNo.Framework.FontColor
{
    /// <summary>
    /// The font and colour setting of one kind of text, as font/colour settings pages edit it.
    /// Settings store it as the text "font\nsize\nbold\nforeground\nbackground", e.g.
    /// "Microsoft Sans Serif\n8\nfalse\nWhite\nff963a46" (a colour by name or as ARGB hex).
    /// </summary>
    [TypeConverter(typeof(CyFontColorConverter))]
    public class CyFontColor
    {
        public CyFontColor(string fontName, float size, bool bold, Color foreground, Color background)
        {
            FontName = fontName;
            Size = size;
            Bold = bold;
            Foreground = foreground;
            Background = background;
        }

        /// <summary>
        /// All setters are private, so changing one part of a style means building a new instance.
        /// </summary>
        public string FontName { get; private set; }

        public float Size { get; private set; }

        public bool Bold { get; private set; }

        public Color Foreground { get; private set; }

        public Color Background { get; private set; }
    }

    /// <summary>
    /// Converts a CyFontColor to and from its settings text.
    /// </summary>
    public class CyFontColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Strings are accepted in addition to whatever the base TypeConverter allows.
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
            {
                return base.ConvertFrom(context, culture, value);
            }
            // Exactly five parts are needed; for example "Arial\n9.5\ntrue\nRed\nff000080" gives
            // "Arial", 9.5, true, Red and the ARGB colour 0xff000080.
            string[] parts = text.Split('\n');
            if (parts.Length != 5)
            {
                throw new FormatException("A font colour needs font, size, bold, foreground and background: " + text);
            }
            // The size is parsed in the invariant culture to match ConvertTo, so "9.5" reads the
            // same in every locale; float.Parse and bool.Parse throw FormatException on bad text.
            return new CyFontColor(parts[0], float.Parse(parts[1], CultureInfo.InvariantCulture), bool.Parse(parts[2]),
                                   ParseColor(parts[3]), ParseColor(parts[4]));
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            CyFontColor fc = value as CyFontColor;
            // Null, any value that isn't a CyFontColor, or a target type other than string falls
            // back to the base converter.
            if (fc == null || destinationType != typeof(string))
            {
                return base.ConvertTo(context, culture, value, destinationType);
            }
            return string.Join("\n", fc.FontName, fc.Size.ToString(CultureInfo.InvariantCulture), fc.Bold ? "true" : "false",
                               FormatColor(fc.Foreground), FormatColor(fc.Background));
        }

        private static Color ParseColor(string text)
        {
            int argb;
            // Hex is tried only at exactly eight characters, so a short name such as "Red" is
            // never read as a number; "ff000080" parses to a negative int whose bit pattern
            // FromArgb takes as alpha 255, blue 128.
            if (text.Length == 8 && int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
            {
                return Color.FromArgb(argb);
            }
            // Color.FromName doesn't throw for an unknown name; it returns a colour with
            // IsKnownColor false, which is turned into a FormatException here.
            Color named = Color.FromName(text);
            if (!named.IsKnownColor)
            {
                throw new FormatException("Unknown colour: " + text);
            }
            return named;
        }

        private static string FormatColor(Color color)
        {
            // Named colours are written by name; others use ToArgb in lowercase hex, so
            // FromArgb(255, 0, 0, 128) becomes "ff000080", which ParseColor reads back.
            return color.IsNamedColor ? color.Name : color.ToArgb().ToString("x8");
        }
    }
}
