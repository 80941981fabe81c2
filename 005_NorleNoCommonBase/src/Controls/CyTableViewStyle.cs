/*
 * Sparse set of visual properties: a property is stored only once assigned, and an unassigned one
 * reads as its type's default. Combine layers an element's values over a base style, which is how
 * the full default from CreateDefault fills the gaps. Every assignment raises StyleChanged with
 * the property that changed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace NorleNo.Common.Base.Controls
{
    /// <summary>
    /// Look of a table element. A property left unset falls back to the style it is combined
    /// with (see CyTableViewElement.CombineStyles); the table's default style sets them all.
    /// </summary>
    public class CyTableViewStyle
    {
        public enum CyProperties
        {
            All, Padding, BorderColor, BorderStyle, BorderSides, Font, ForeColor, BackColor,
            SelectionForeColor, SelectionBackColor, UnfocusedSelectionForeColor, UnfocusedSelectionBackColor,
            DisabledForeColor, DisabledBackColor, Alignment, LineAlignment, LineWrap, NullValue, ShowDisabledOnReadonly
        }

        /// <summary>
        /// The presence of a key, not its value, marks a property as set. Assigning a default
        /// value, even null, still overrides the base in Combine.
        /// </summary>
        private Dictionary<CyProperties, object> m_values = new Dictionary<CyProperties, object>();

        public event EventHandler<CyTableViewStyleChangedEventArgs> StyleChanged;

        public CyTableViewStyle()
        {
        }

        public CyTableViewStyle(CyTableViewStyle other)
        {
            // Copies the values only; StyleChanged handlers stay with other. The values are not
            // cloned, so both styles share the same objects, such as a Font.
            if (other != null)
            {
                m_values = new Dictionary<CyProperties, object>(other.m_values);
            }
        }

        internal static CyTableViewStyle CreateDefault()
        {
            CyTableViewStyle s = new CyTableViewStyle();
            // Every property is assigned here, so a style combined over this one never falls back
            // to default(T).
            s.Padding = new Padding(2);
            s.BorderColor = SystemColors.ControlLight;
            s.BorderStyle = ButtonBorderStyle.Solid;
            s.BorderSides = CyTableViewBorderSides.Right | CyTableViewBorderSides.Bottom;
            s.Font = SystemFonts.MessageBoxFont;
            s.ForeColor = SystemColors.WindowText;
            s.BackColor = SystemColors.Window;
            s.SelectionForeColor = SystemColors.HighlightText;
            s.SelectionBackColor = SystemColors.Highlight;
            s.UnfocusedSelectionForeColor = SystemColors.ControlText;
            s.UnfocusedSelectionBackColor = SystemColors.Control;
            s.DisabledForeColor = SystemColors.GrayText;
            s.DisabledBackColor = SystemColors.Control;
            s.Alignment = StringAlignment.Near;
            s.LineAlignment = StringAlignment.Center;
            s.LineWrap = false;
            // Storing null still records NullValue as set.
            s.NullValue = null;
            s.ShowDisabledOnReadonly = false;
            return s;
        }

        /// <summary>
        /// Values set on <paramref name="top"/> win; the rest come from <paramref name="bottom"/>.
        /// </summary>
        internal static CyTableViewStyle Combine(CyTableViewStyle top, CyTableViewStyle bottom)
        {
            // If either argument is null, the other argument itself is returned, not a copy, so
            // changes to the result change that style.
            if (top == null)
            {
                return bottom;
            }
            if (bottom == null)
            {
                return top;
            }
            // The copy starts from bottom, and top's keys overwrite it. Neither input changes, and
            // the new style has no StyleChanged handlers. Example: if top sets only ForeColor and
            // bottom sets ForeColor and BackColor, the result has top's ForeColor and bottom's
            // BackColor.
            CyTableViewStyle result = new CyTableViewStyle(bottom);
            foreach (KeyValuePair<CyProperties, object> pair in top.m_values)
            {
                result.m_values[pair.Key] = pair.Value;
            }
            return result;
        }

        private T Get<T>(CyProperties p)
        {
            object o;
            // An unset key, or a stored value of another type, gives default(T): for example
            // Color.Empty for a color or false for a bool. A stored null reads as null for
            // reference types.
            return m_values.TryGetValue(p, out o) && o is T ? (T)o : default(T);
        }

        private void Set(CyProperties p, object value)
        {
            // The event is raised even when the value is unchanged, and it names only the
            // property, never an element.
            m_values[p] = value;
            EventHandler<CyTableViewStyleChangedEventArgs> handler = StyleChanged;
            if (handler != null)
            {
                handler(this, new CyTableViewStyleChangedEventArgs(null, p));
            }
        }

        /// <summary>
        /// Each property reads and writes one CyProperties key through Get and Set.
        /// </summary>
        public Padding Padding { get { return Get<Padding>(CyProperties.Padding); } set { Set(CyProperties.Padding, value); } }
        public Color BorderColor { get { return Get<Color>(CyProperties.BorderColor); } set { Set(CyProperties.BorderColor, value); } }
        public ButtonBorderStyle BorderStyle { get { return Get<ButtonBorderStyle>(CyProperties.BorderStyle); } set { Set(CyProperties.BorderStyle, value); } }
        public CyTableViewBorderSides BorderSides { get { return Get<CyTableViewBorderSides>(CyProperties.BorderSides); } set { Set(CyProperties.BorderSides, value); } }
        public Font Font { get { return Get<Font>(CyProperties.Font); } set { Set(CyProperties.Font, value); } }
        public Color ForeColor { get { return Get<Color>(CyProperties.ForeColor); } set { Set(CyProperties.ForeColor, value); } }
        public Color BackColor { get { return Get<Color>(CyProperties.BackColor); } set { Set(CyProperties.BackColor, value); } }
        public Color SelectionForeColor { get { return Get<Color>(CyProperties.SelectionForeColor); } set { Set(CyProperties.SelectionForeColor, value); } }
        public Color SelectionBackColor { get { return Get<Color>(CyProperties.SelectionBackColor); } set { Set(CyProperties.SelectionBackColor, value); } }
        public Color UnfocusedSelectionForeColor { get { return Get<Color>(CyProperties.UnfocusedSelectionForeColor); } set { Set(CyProperties.UnfocusedSelectionForeColor, value); } }
        public Color UnfocusedSelectionBackColor { get { return Get<Color>(CyProperties.UnfocusedSelectionBackColor); } set { Set(CyProperties.UnfocusedSelectionBackColor, value); } }
        public Color DisabledForeColor { get { return Get<Color>(CyProperties.DisabledForeColor); } set { Set(CyProperties.DisabledForeColor, value); } }
        public Color DisabledBackColor { get { return Get<Color>(CyProperties.DisabledBackColor); } set { Set(CyProperties.DisabledBackColor, value); } }
        public StringAlignment Alignment { get { return Get<StringAlignment>(CyProperties.Alignment); } set { Set(CyProperties.Alignment, value); } }
        public StringAlignment LineAlignment { get { return Get<StringAlignment>(CyProperties.LineAlignment); } set { Set(CyProperties.LineAlignment, value); } }
        public bool LineWrap { get { return Get<bool>(CyProperties.LineWrap); } set { Set(CyProperties.LineWrap, value); } }
        public object NullValue { get { return Get<object>(CyProperties.NullValue); } set { Set(CyProperties.NullValue, value); } }
        public bool ShowDisabledOnReadonly { get { return Get<bool>(CyProperties.ShowDisabledOnReadonly); } set { Set(CyProperties.ShowDisabledOnReadonly, value); } }
    }
}
