/*
 * A Dictionary with hooks for the project's archiver and two helpers. Before saving, the entries
 * are copied into an array of pairs; when loading, they are added back from that array. The
 * version-1 hooks pass the array as the custom field "data". The version-2 hooks keep it in
 * m_serData, which is cleared after saving and after the fixup. ShallowClone and AddOrReplace are
 * the two helpers.
 */
using System;
using System.Collections.Generic;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The project's dictionary type.
    /// </summary>
    [Serializable]
    [CySerializable(Version = 1)]
    [CyTypeMapper]
    [System.Runtime.InteropServices.Guid("9173302F-0BFB-4AAC-A603-048E8BF9A321")]
    public class CyDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// The entries while the dictionary is archived or cloned; the base Dictionary is not
        /// archived itself.
        /// </summary>
        private CyPair<TKey, TValue>[] m_serData;

        public CyDictionary()
        {
        }

        public CyDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        /// <summary>
        /// Leaves the dictionary empty; the entries are added in a fixup hook.
        /// </summary>
        protected CyDictionary(CyArchiver ar)
        {
        }

        private CyPair<TKey, TValue>[] CpyToArray()
        {
            // The array is sized to Count and filled in enumeration order.
            CyPair<TKey, TValue>[] pairs = new CyPair<TKey, TValue>[Count];
            int i = 0;
            foreach (KeyValuePair<TKey, TValue> kvp in this)
                pairs[i++] = new CyPair<TKey, TValue>(kvp.Key, kvp.Value);
            return pairs;
        }

        private void CpyFromArray(CyPair<TKey, TValue>[] pairs)
        {
            // Add throws ArgumentException on a key already present, so repeated keys in the
            // array, or keys already in the dictionary, stop the load.
            foreach (CyPair<TKey, TValue> pair in pairs)
                Add(pair.First, pair.Second);
        }

        [CyOnBeforeSerialization]
        private void BeforeSerialization(CyInstanceDesc inst, CyClassDesc cd)
        {
            inst.SetCustomField(cd, "data", CpyToArray());
        }

        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc inst, CyClassDesc cd)
        {
            CpyFromArray((CyPair<TKey, TValue>[])inst.GetCustomField(cd, "data"));
        }

        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            m_serData = CpyToArray();
        }

        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            // Drops the copy once the save is done.
            m_serData = null;
        }

        [CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            CpyFromArray(m_serData);
            // Cleared once the entries are back in the dictionary.
            m_serData = null;
        }

        /// <summary>
        /// A copy with the same comparer; keys and values are shared, not copied.
        /// </summary>
        public CyDictionary<TKey, TValue> ShallowClone()
        {
            // The clone keeps the comparer, so keys that collided before still collide; with
            // OrdinalIgnoreCase, "A" and "a" stay one key.
            CyDictionary<TKey, TValue> clone = new CyDictionary<TKey, TValue>(Comparer);
            foreach (KeyValuePair<TKey, TValue> kvp in this)
            {
                clone.Add(kvp.Key, kvp.Value);
            }
            return clone;
        }

        /// <summary>
        /// Adds the key, or overwrites its value when present.
        /// </summary>
        public void AddOrReplace(TKey key, TValue value)
        {
            // Unlike Add, the indexer setter does not throw when the key exists.
            this[key] = value;
        }
    }
}
