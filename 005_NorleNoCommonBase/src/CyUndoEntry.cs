/*
 * Holds one undo record: an action, the object it applies to, a modified flag and a payload of
 * type T, all public fields set by the constructor.
 */
namespace NorleNo.Common.Base
{
    public class CyUndoEntry<T>
    {
        public CyUndoAction m_action;
        public ICyUndoObj m_obj;
        public bool m_isModified = false;
        public T m_data;

        public CyUndoEntry (CyUndoAction action, ICyUndoObj obj, bool isModified, T data)
        {
            m_action = action;
            m_obj = obj;
            m_isModified = isModified;
            m_data = data;
        }
    }
}
