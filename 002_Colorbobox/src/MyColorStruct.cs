using System.Drawing;

namespace Colorbobox
{
    /// <summary>
    /// One colour stop of the bar: its colour, its place as a share (0..1) of the bar, and that
    /// place in pixels along a bar of the given length.
    /// </summary>
    public struct MyColorStruct
    {
        public Color iColor;
        public float iPercent;
        public PointF iPoint;

        public MyColorStruct(Color color, float percent, float barLength)
        {
            iColor = color;
            iPercent = percent;
            iPoint = new PointF(percent * barLength, 0);
        }
    }
}
