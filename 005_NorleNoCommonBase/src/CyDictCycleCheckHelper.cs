using System;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Used by a dictionary's V2 before-serialization hook: a key that is itself being written
    /// leads back to the dictionary, so on reading it would be put in the dictionary before it is
    /// complete. Such a key is refused unless its type says cycles are okay.
    /// </summary>
    internal class CyDictCycleCheckHelper<TKey>
    {
        private CyArchiver m_ar;
        private Func<Type, bool> m_cyclesAreOkay;
        private object m_dict;

        private CyDictCycleCheckHelper(CyArchiver ar, Func<Type, bool> cyclesAreOkay, object dict)
        {
            m_ar = ar;
            m_cyclesAreOkay = cyclesAreOkay;
            m_dict = dict;
        }

        /// <summary>
        /// Returns null when keys of type TKey cannot lead back to the dictionary.
        /// </summary>
        public static CyDictCycleCheckHelper<TKey> Create(CyArchiver ar, Func<Type, bool> cyclesAreOkay, object dict)
        {
            if (ar == null || typeof(TKey).IsValueType || typeof(TKey) == typeof(string))
                return null;
            return new CyDictCycleCheckHelper<TKey>(ar, cyclesAreOkay, dict);
        }

        public void DoCheck(TKey key)
        {
            if (key == null || !m_ar.IsBeingSerialized(key) || m_cyclesAreOkay(key.GetType()))
                return;
            string msg = string.Format("Key {0} of {1} leads back to the dictionary while it is archived.",
                key, m_dict.GetType().Name);
            throw new CySerializationException(msg);
        }
    }
}
