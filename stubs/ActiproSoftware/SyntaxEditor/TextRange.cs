// Stand-in for the syntax editor's TextRange: a span of document offsets [FirstOffset, EndOffset).
namespace ActiproSoftware.SyntaxEditor
{
    public struct TextRange
    {
        private readonly int m_start;
        private readonly int m_end;

        public TextRange(int startOffset, int endOffset)
        {
            m_start = startOffset;
            m_end = endOffset;
        }

        public int StartOffset { get { return m_start; } }
        public int EndOffset { get { return m_end; } }
        public int FirstOffset { get { return System.Math.Min(m_start, m_end); } }
        public int LastOffset { get { return System.Math.Max(m_start, m_end); } }
        public int Length { get { return LastOffset - FirstOffset; } }
        public bool IsZeroLength { get { return m_start == m_end; } }
    }
}
