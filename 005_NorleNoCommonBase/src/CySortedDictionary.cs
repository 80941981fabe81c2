/*
 * Wraps a SortedDictionary so it can pass through the CyBasic archiver, forwarding every generic
 * and non-generic dictionary and collection member to the inner m_dict. The inner dictionary is
 * excluded from serialization; instead the serialization hooks flatten it into an array of
 * key/value pairs in sorted key order together with the comparer, and the deserialization fixups
 * rebuild a fresh SortedDictionary from them. The first scheme writes pairs and comparer as custom
 * fields on the instance description; the second keeps them in the serializable m_serData field
 * only for the span of a save or load.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [DebuggerDisplay("Count={Count}")]
    [Guid("18D7F714-CF01-404f-849E-8DFD88AC042B")]
    public class CySortedDictionary<TKey,TVal> : IDictionary<TKey,TVal>, IDictionary, ICyTryGet<TKey,TVal>
    {
        /// <summary>
        /// Snapshot used by the second serialization scheme: the flattened pairs plus the comparer,
        /// so both are archived as ordinary fields.
        /// </summary>
        [CySerializable(Version=1)]
        [CyTypeMapper]
        [Guid("DA4BFCC5-E11B-4fd3-8C63-13F3E5FC48F8")]
        class SerData
        {
            internal CyPair<TKey,TVal>[] m_pairs;
            internal IComparer<TKey> m_nonDefaultComparer;

            public SerData(CyPair<TKey,TVal>[] pairs, IComparer<TKey> cmp)
            {
                m_pairs = pairs;
                m_nonDefaultComparer = cmp;
            }

            /// <summary>
            /// Archiver constructor; the fields are filled in by the archiver itself.
            /// </summary>
            private SerData(CyArchiver ar)
            {
            }
        }

        private const string DATA_FIELD = "data";
        private const string COMPARER_FIELD = "comparer";
        private const string CAPACITY_FIELD = "capacity";

        [CyNonSerializable]
        private SortedDictionary<TKey,TVal> m_dict;
        [CyNonSerializable]
        private IComparer<TKey> m_nonDefaultComparer;
        /// <summary>
        /// Holds the snapshot only between the V2 before-serialization hook and the
        /// after-serialization hook, or until the V2 fixup has consumed it after loading; null
        /// otherwise.
        /// </summary>
        private SerData m_serData;

        #region IDictionary<key,tval> members

        public ICollection<TKey> Keys
        {
            get { return m_dict.Keys; }
        }

        public ICollection<TVal> Values
        {
            get { return m_dict.Values; }
        }

        public TVal this[TKey key]
        {
            get
            {
                return m_dict[key];
            }
            set
            {
                m_dict[key] = value;
            }
        }

        #endregion // IDictionary members

        #region ICollection<key,tval> members

        public int Count
        {
            get { return m_dict.Count; }
        }

        bool ICollection<KeyValuePair<TKey, TVal>>.IsReadOnly
        {
            get
            {
                ICollection<KeyValuePair<TKey,TVal>> temp = m_dict;
                return temp.IsReadOnly;
            }
        }

        #endregion // ICollection members

        #region IDictionary members

        bool IDictionary.IsFixedSize
        {
            get
            {
                IDictionary temp = m_dict;
                return temp.IsFixedSize;
            }
        }

        bool IDictionary.IsReadOnly
        {
            get
            {
                IDictionary temp = m_dict;
                return temp.IsReadOnly;
            }
        }

        ICollection IDictionary.Keys
        {
            get
            {
                IDictionary temp = m_dict;
                return temp.Keys;
            }
        }

        ICollection IDictionary.Values
        {
            get
            {
                IDictionary temp = m_dict;
                return temp.Values;
            }
        }

        object IDictionary.this[object key]
        {
            get
            {
                IDictionary temp = m_dict;
                return temp[key];
            }
            set
            {
                IDictionary temp = m_dict;
                temp[key] = value;
            }
        }
        #endregion

        #region ICollection members

        int ICollection.Count
        {
            get
            {
                ICollection temp = m_dict;
                return temp.Count;
            }
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                ICollection temp = m_dict;
                return temp.IsSynchronized;
            }
        }

        object ICollection.SyncRoot
        {
            get
            {
                ICollection temp = m_dict;
                return temp.SyncRoot;
            }
        }

        #endregion

        /// <summary>
        /// Exposes the wrapped dictionary itself, so changes made through it are changes to this
        /// object.
        /// </summary>
        public SortedDictionary<TKey,TVal> InnerDictionary
        {
            get { return m_dict; }
        }

        public CySortedDictionary()
        {
            m_dict = new SortedDictionary<TKey, TVal>();
            m_nonDefaultComparer = null;
        }

        public CySortedDictionary(IComparer<TKey> comparer)
        {
            m_dict = new SortedDictionary<TKey, TVal>(comparer);
            m_nonDefaultComparer = comparer;
        }

        public CySortedDictionary(IDictionary<TKey,TVal> dictionary)
        {
            m_dict = new SortedDictionary<TKey, TVal>(dictionary);
            m_nonDefaultComparer = null;
        }

        public CySortedDictionary(IDictionary<TKey,TVal> dictionary, IComparer<TKey> comparer)
        {
            m_dict = new SortedDictionary<TKey, TVal>(dictionary, comparer);
            m_nonDefaultComparer = comparer;
        }

        /// <summary>
        /// Adopts the given dictionary without copying, so both names refer to one store. Its
        /// comparer is remembered only when it is not the same object as
        /// Comparer&lt;TKey&gt;.Default, keeping m_nonDefaultComparer null for the default
        /// ordering.
        /// </summary>
        public CySortedDictionary(SortedDictionary<TKey, TVal> dictionary)
        {
            m_dict = dictionary;
            m_nonDefaultComparer = null;
            if (dictionary.Comparer != Comparer<TKey>.Default)
            {
                m_nonDefaultComparer = dictionary.Comparer;
            }
        }

        /// <summary>
        /// Builds a new wrapper with the same comparer and adds each pair; keys and values
        /// themselves are not cloned, so reference-type values are shared with the original.
        /// </summary>
        public CySortedDictionary<TKey, TVal> ShallowClone()
        {
            CySortedDictionary<TKey, TVal> clone;
            clone = new CySortedDictionary<TKey, TVal>(m_nonDefaultComparer);

            foreach (KeyValuePair<TKey, TVal> kvp in this)
            {
                clone.Add(kvp.Key, kvp.Value);
            }

            return clone;
        }

        /// <summary>
        /// Leaves m_dict unset; a deserialization fixup must run before the object is used.
        /// </summary>
        protected CySortedDictionary(CyArchiver ar)
        {
        }

        #region CyBasic pass-through methods
        /// <summary>
        /// First scheme: stores the pair array and the comparer as custom fields named "data" and
        /// "comparer" on the instance description.
        /// </summary>
        [CyOnBeforeSerialization]
        private void BeforeSerializationHook(CyInstanceDesc inst, CyClassDesc cd)
        {
            CyPair<TKey,TVal>[] array = CpyToArray();

            inst.SetCustomField(cd, DATA_FIELD, array);
            inst.SetCustomField(cd, COMPARER_FIELD, m_nonDefaultComparer);
        }

        /// <summary>
        /// Second scheme: builds the snapshot with the cycle check enabled;
        /// AfterSerializationHookV2 drops it again once saving is done.
        /// </summary>
        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            CyPair<TKey, TVal>[] array = CpyToArray(true, ar);

            m_serData = new SerData(array, m_nonDefaultComparer);
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            m_serData = null;
        }

        private CyPair<TKey, TVal>[] CpyToArray()
        {
            return CpyToArray(false, null);
        }

        /// <summary>
        /// Returns null, not an empty array, when the dictionary is empty; CpyFromArray treats null
        /// as no pairs. Enumeration follows sorted key order, so the array is written sorted. With
        /// checking on, each key is passed to the cycle-check helper, built with
        /// CyDictionaryCyclesAreOkay.HasAttribute as its type test, before it is copied.
        /// </summary>
        private CyPair<TKey, TVal>[] CpyToArray(bool checkForCycles, CyArchiver ar)
        {
            CyPair<TKey, TVal>[] array = null;
            if (Count > 0)
            {
                CyDictCycleCheckHelper<TKey> checker = null;
                if (checkForCycles)
                {
                    checker = CyDictCycleCheckHelper<TKey>.Create(ar, new Func<System.Type, bool>(CyDictionaryCyclesAreOkay.HasAttribute), this);
                }

                array = new CyPair<TKey, TVal>[Count];
                int ii = 0;
                foreach (KeyValuePair<TKey, TVal> kvp in this)
                {
                    if (checker != null)
                    {
                        checker.DoCheck(kvp.Key);
                    }

                    array[ii++] = new CyPair<TKey, TVal>(kvp.Key, kvp.Value);
                }
            }
            return array;
        }

        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD)
        {

            // The comparer must be restored before CpyFromArray, which uses it to create the new
            // dictionary.
            m_nonDefaultComparer = (IComparer<TKey>)inst.GetCustomField(oldCD, COMPARER_FIELD);
            CyPair<TKey,TVal>[] pairs = (CyPair<TKey, TVal>[])inst.GetCustomField(oldCD, DATA_FIELD);

            CpyFromArray(pairs);
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            // Reads from m_serData, which the archiver must already have restored; it is cleared
            // afterwards so the snapshot does not outlive loading.
            m_nonDefaultComparer = m_serData.m_nonDefaultComparer;

            CpyFromArray(m_serData.m_pairs);

            m_serData = null;
        }

        /// <summary>
        /// Always replaces m_dict with a new dictionary using the stored comparer, or the default
        /// order when it is null. Pairs go in through Add, so a repeated key makes SortedDictionary
        /// throw ArgumentException.
        /// </summary>
        private void CpyFromArray(CyPair<TKey, TVal>[] pairs)
        {
            if (m_nonDefaultComparer != null)
            {
                m_dict = new SortedDictionary<TKey, TVal>(m_nonDefaultComparer);
            }
            else
            {
                m_dict = new SortedDictionary<TKey, TVal>();
            }

            if (pairs != null && pairs.Length > 0)
            {
                for (int ii = 0; ii < pairs.Length; ii++)
                {
                    CyPair<TKey, TVal> pair = pairs[ii];

                    m_dict.Add(pair.First, pair.Second);
                }
            }
        }

        #endregion // CyBasic pass-through methods

        /// <summary>
        /// Accepts any object whose type is this type or derives from it. The result then comes
        /// from SortedDictionary.Equals, which compares references, so two wrappers are equal only
        /// when they share one inner dictionary, such as two built from the same SortedDictionary.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (!this.GetType().IsAssignableFrom(obj.GetType()))
            {
                return false;
            }

            // cast it now that we know it's safe to do so
            CySortedDictionary<TKey, TVal> otherDict
                = (CySortedDictionary<TKey, TVal>)obj;

            return this.m_dict.Equals(otherDict.m_dict);
        }

        /// <summary>
        /// Matches Equals by hashing the inner dictionary's identity.
        /// </summary>
        public override int GetHashCode()
        {
            return m_dict.GetHashCode();
        }

        public override string ToString()
        {
            return m_dict.ToString();
        }

        #region IDictionary members

        public bool ContainsValue(TVal value)
        {
            return m_dict.ContainsValue(value);
        }

        /// <summary>
        /// Overwrites the value when the key is present and inserts it otherwise, so unlike Add it
        /// never throws on an existing key.
        /// </summary>
        public void AddOrReplace(TKey key, TVal value)
        {
            if (m_dict.ContainsKey(key))
            {
                m_dict[key] = value;
            }
            else
            {
                m_dict.Add(key, value);
            }
        }

        /// <summary>
        /// CyBasic.BaseValueEquals is consulted first and, when it returns true, its out value is
        /// the answer. Otherwise the counts must match and every key of obj1 must be found in obj2
        /// with a value that CyBasic.ValueEquals accepts; with equal counts this means both hold
        /// the same key set. Example: {a:1, b:2} against {a:1, c:2} has equal counts but fails at
        /// key b.
        /// </summary>
        public static bool ValueEquals<TxVal>(
              CySortedDictionary<TKey, TxVal> obj1
            , CySortedDictionary<TKey, TxVal> obj2
            , CyValueEqualsState state
        ) where TxVal : ICyValueEquals
        {
            bool base_ret;
            if (CyBasic.BaseValueEquals(obj1, obj2, state, out base_ret))
            {
                return base_ret;
            }

            if (obj1.Count != obj2.Count)
            {
                return false;
            }

            TxVal val2;
            foreach (KeyValuePair<TKey, TxVal> pair1 in obj1)
            {
                if (!obj2.TryGetValue(pair1.Key, out val2))
                {
                    return false;
                }

                if (!CyBasic.ValueEquals(pair1.Value, val2, state))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion // IDictionary members

        #region ICollection members

        /// <summary>
        /// Throws on an existing key, as SortedDictionary.Add does; use AddOrReplace to overwrite.
        /// </summary>
        public void Add(TKey key, TVal value)
        {
            m_dict.Add(key, value);
        }

        public bool ContainsKey(TKey key)
        {
            return m_dict.ContainsKey(key);
        }

        public bool Remove(TKey key)
        {
            return m_dict.Remove(key);
        }

        public bool TryGetValue(TKey key, out TVal value)
        {
            return m_dict.TryGetValue(key, out value);
        }

        void ICollection<KeyValuePair<TKey,TVal>>.Add(KeyValuePair<TKey, TVal> item)
        {
            ICollection<KeyValuePair<TKey,TVal>> temp = m_dict;
            temp.Add(item);
        }

        public void Clear()
        {
            m_dict.Clear();
        }

        bool ICollection<KeyValuePair<TKey,TVal>>.Contains(KeyValuePair<TKey, TVal> item)
        {
            ICollection<KeyValuePair<TKey,TVal>> temp = m_dict;
            return temp.Contains(item);
        }

        void ICollection<KeyValuePair<TKey,TVal>>.CopyTo(KeyValuePair<TKey, TVal>[] array, int arrayIndex)
        {
            ICollection<KeyValuePair<TKey,TVal>> temp = m_dict;
            temp.CopyTo(array, arrayIndex);
        }

        bool ICollection<KeyValuePair<TKey,TVal>>.Remove(KeyValuePair<TKey, TVal> item)
        {
            ICollection<KeyValuePair<TKey,TVal>> temp = m_dict;
            return temp.Remove(item);
        }

        #endregion // ICollection members

        #region IEnumerable<KeyValuePair<key,tval>> members

        public IEnumerator<KeyValuePair<TKey, TVal>> GetEnumerator()
        {
            return m_dict.GetEnumerator();
        }
        #endregion // IEnumerable<KeyValuePair<key,tval>> members 

        #region IDictionary members 

        void IDictionary.Add(object key, object value)
        {
            IDictionary temp = m_dict;
            temp.Add(key, value);
        }

        void IDictionary.Clear()
        {
            IDictionary temp = m_dict;
            temp.Clear();
        }

        bool IDictionary.Contains(object key)
        {
            IDictionary temp = m_dict;
            return temp.Contains(key);
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            IDictionary temp = m_dict;
            return temp.GetEnumerator();
        }

        void IDictionary.Remove(object key)
        {
            IDictionary temp = m_dict;
            temp.Remove(key);
        }

        #endregion // IDictionary members

        #region ICollection members

        void ICollection.CopyTo(Array array, int index)
        {
            ICollection temp = m_dict;
            temp.CopyTo(array, index);
        }

        #endregion

        #region IEnumerable members

        IEnumerator IEnumerable.GetEnumerator()
        {
            IEnumerable temp = m_dict;
            return temp.GetEnumerator();
        }

        #endregion

        #region ICyTryGet<TKey,TVal> members

        bool ICyTryGet<TKey, TVal>.TryGetValue(TKey key, out TVal value)
        {
            return TryGetValue(key, out value);
        }

        #endregion
    }
}
