namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// This class embodies the common aspects of control file lines.
    /// </summary>
    public abstract class CyControlFileLine
    {
        /// <summary>
        /// Line number within the control file, used in error messages such as "file: 12: ...".
        /// </summary>
        private uint m_nLineNumber;

        public uint Number
        {
            get { return m_nLineNumber; }
            set { m_nLineNumber = value; }
        }

        public abstract string Text { get; }

        /// <summary>
        /// Returns the line's text, as supplied by each subclass.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }

        protected CyControlFileLine()
        {
        }

    }
}
