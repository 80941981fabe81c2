namespace NorleNo.Common.Transport.GUI
{
    /// <summary>
    /// A combo box entry: the value it stands for and the text shown for it.
    /// </summary>
    public class CyComboItem<T>
    {
        public readonly T Item;
        private readonly string m_text;

        public CyComboItem(T item, string text)
        {
            Item = item;
            m_text = text;
        }

        public override string ToString()
        {
            return m_text;
        }
    }
}
