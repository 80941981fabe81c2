namespace NorleNo.Common.Base
{
    /// <summary>
    /// A point in the source text: file name, line and column.
    /// </summary>
    public class position
    {
        public string filename;
        public int line;
        public int column;

        public position()
        {
            line = 1;
            column = 0;
        }

        public position(position other)
        {
            copy(other);
        }

        public void copy(position other)
        {
            filename = other.filename;
            line = other.line;
            column = other.column;
        }

        /// <summary>
        /// Moves down count lines, to the start of the line.
        /// </summary>
        public void lines(int count)
        {
            column = 0;
            line += count;
        }

        public static position operator +(position p, int width)
        {
            position res = new position(p);
            res.column += width;
            return res;
        }

        public static position operator ++(position p)
        {
            return p + 1;
        }

        public override string ToString()
        {
            return (filename != null ? filename + ":" : "") + line + "." + column;
        }
    }
}
