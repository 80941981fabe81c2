/*
 * Keeps keys and values in two parallel CyVector lists, where entry i of one pairs with entry i of
 * the other, and every lookup goes through the key list's IndexOf. Create appends without checking
 * for an existing key, while Insert replaces an existing value or appends.
 */
namespace NorleNo.Common.Base {
	public class CyPairMap<K,V> {
		CyVector<K> m_key;CyVector<V> m_value; 

		public int Size{get{ return m_key.Count; }}

		public CyPairMap() : this(0) {}
		public CyPairMap(int size) { 
			m_key=new CyVector<K>(size); 
			m_value= new CyVector<V>(size); 
		}

		public void Create(K key, V value) { 
			m_key.Add(key); 
			m_value.Add(value); 
		}
		public void Insert(K key, V value) { 
			int pos=m_key.IndexOf(key); 
			if(pos>=0)	{ 
				m_value[pos]=value; 
			} else	{ 
				Create(key,value);
			}
		}
		/// <summary>
		/// A missing key returns default(V), which looks the same as a stored default value.
		/// </summary>
		public V Locate(K key) { 
			int pos=m_key.IndexOf(key); 
			if(pos<0){ 
				return default(V); 
			} else	{ 
				return m_value[pos];
			}
		}
		public void Remove(K key) {  
			int pos=m_key.IndexOf(key); 
			if(pos>=0) { 
				m_key.RemoveAt(pos); 
				m_value.RemoveAt(pos); 
			}
		}

		protected K GetAtKey(int index) { return m_key[index]; }
		protected V GetAtValue(int index) { return m_value[index]; }
	}
}
