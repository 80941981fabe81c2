/*
 * Lets a generic linked list pass through the archiver by flattening its nodes into an array and
 * rebuilding the list from it afterwards. Two sets of hooks do this. The first set passes the
 * array as a custom field named "array". The second set keeps it in m_serData only while an
 * archive pass runs. In both, CpyToArray builds the array before writing and CpyFromArray appends
 * its items after reading.
 */
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [Guid("B3858667-193F-4956-8320-5AEDDA3D35A5")]
    [CyTypeMapper]
    [CySerializable(Version=1, IsCapped=true)]
    public class CyLinkedList<T> : System.Collections.Generic.LinkedList<T>, ICyEnumerable<T>
    {
        /// <summary>
        /// Holds the flattened items only between the V2 before and after hooks, or until the V2
        /// fixup has used them.
        /// </summary>
        T[] m_serData;

        public CyLinkedList()
            :base() 
        {}
        public CyLinkedList(System.Collections.Generic.IEnumerable<T> collection)
            : base(collection)
        {}
        /// <summary>
        /// Leaves the list empty; a fixup hook fills it later.
        /// </summary>
        protected CyLinkedList(CyArchiver ar)
        {}

        [CyOnBeforeSerialization]
        void BeforeSerialization(CyInstanceDesc id, CyClassDesc cd)
        {
            T[] arr = CpyToArray();
            id.SetCustomField(cd, "array", arr);
        }
        [CyOnDeserializationFixup]
        void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            T[] arr = (T[])id.GetCustomField(cd, "array");
            CpyFromArray(arr);
        }

        [CyOnBeforeSerializationV2]
        void BeforeSerializationV2(CyArchiver ar)
        {
            m_serData = CpyToArray();
        }
        [CyOnAfterSerializationV2]
        void AfterSerializationV2(CyArchiver ar)
        {
            // Clearing the array here means the list does not keep a second copy of its items
            // after writing.
            m_serData = null;
        }
        [CyOnDeserializationFixupV2]
        void DeserializationFixupV2(CyInstanceDesc id, CyClassDesc cd)
        {
            CpyFromArray(m_serData);
            m_serData = null;
        }

        private void CpyFromArray(T[] arr)
        {
            if (arr != null)
            {
                for (int i = 0; i < arr.Length; ++i)
                {
                    T value = arr[i];
                    // AddLast in array order restores the items in their original order.
                    base.AddLast(value);
                }
            }
        }
        private T[] CpyToArray()
        {
            // An empty list gives null, not a zero-length array. CpyFromArray treats null as
            // nothing to add, so an empty list comes back empty.
            T[] arr = Count > 0 ? new T[Count] : null;
            if (arr != null)
                base.CopyTo(arr, 0);

            return arr;
        }
    }
}
