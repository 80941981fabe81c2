using System.Drawing;


namespace Colorbobox
{
    /// <summary>
    /// Value holder for a marker on a color bar: a horizontal position paired with a color. It does
    /// no range checking, so any int is accepted as the position.
    /// </summary>
    public class ColorBarObject
    {
        private int leftLocation;
        private Color color;
        /// <summary>
        /// Gets or sets the left location.
        /// </summary>
        /// <value>
        /// The left location.
        /// </value>
        public int LeftLocation
        {
            get { return leftLocation; }
            set { leftLocation = value; }
        }

        /// <summary>
        /// Gets or sets the m color.
        /// </summary>
        /// <value>
        /// The m color.
        /// </value>
        public Color mColor
        {
            get { return color; }
            set { color = value; }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ColorBarObject"/> class.
        /// </summary>
        /// <param name="mLeftLocation">The m left location.</param>
        /// <param name="mColor">Color of the m.</param>
        public ColorBarObject(int mLeftLocation, Color mColor)
        {
            this.LeftLocation = mLeftLocation;
            this.mColor = mColor;
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Output depends on Color.ToString, which shows a name for known colors and ARGB
            // components otherwise.
            return "LeftLocation：" + LeftLocation + "，mColor：" + mColor;
        }
    }
}
