/*
 * A List<T> extended with resizing, null-skipping enumeration, in-place reordering, and
 * value-based removal and comparison. It also has hooks for two serialization schemes. The first
 * scheme stores the items as an array in a custom field before writing and inserts that array back
 * at the front during fixup. The second keeps a snapshot in m_serData, which is set before
 * writing, cleared afterwards and consumed during fixup. CyIntVector adds parsing of comma
 * separated integers.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;

namespace NorleNo.Common.Base
{
    [Serializable, CySerializable(Version=1, IsCapped=true),
     Guid("C90A4061-9FD0-4507-8625-E36FA3A4458B")]
    [DebuggerDisplay("Count={Count}")]
    [CyTypeMapperAttribute]
    // CyVector implements a List<T> type.
    // T must be serializable.
    public class CyVector<T> : List<T>, ICyEnumerable<T>, IEquatable<CyVector<T>>
    {
        #region Constructors
        public CyVector() : this(10)
        {
        }
        public CyVector(int size) : base(size)
        {
        }
		
		public CyVector(CyVector<T> other)
		{
			// Preallocating exactly the source count keeps the copy loop from regrowing the
			// buffer.
			this.Capacity = other.Count;
			for (int x = 0; x < other.Count; x++)
				this.Add(other[x]);
		}

		// NON-CYVECTOR VERSION
		public CyVector(IEnumerable<T> other)
		{
			int i = 0;
			if (other != null)
				foreach (T o in other)
				{
					this.Add(o);
					i++;
				}
		}

		public void SetSize(int newSize)
		{
			// Grows by appending default(T) or shrinks by cutting the tail. With Count 3,
			// SetSize(5) appends two defaults and SetSize(1) removes the items at indexes 1 and 2.
			if (newSize == 0)
				this.Clear();
			else if (newSize > this.Count)
			{
				if (newSize > this.Capacity)
					this.Capacity = newSize;
				int numToAdd = newSize - this.Count;
				for (int x = 0; x < numToAdd; x++)
					this.Add(default(T));
			}
			else if (newSize < this.Count)
			{
				this.RemoveRange(newSize, this.Count - newSize);
			}
		}
        #endregion

        #region NonNull functions
        public IEnumerable<T> NonNull
        {
			get
			{
				foreach (T x in this)
				{
					if (x != null)
						yield return x;
				}
			}
        }
        /// <summary>
        /// Pairs each non-null item with its index, so [a, null, b] yields (a,0) and (b,2). For a
        /// value-type T every item counts as non-null.
        /// </summary>
        public IEnumerable<CyPair<T, int>> NonNullWithIndex
        {
			get
			{
				for (int i = 0; i < this.Count; i++)
					if (this[i] != null)
						yield return new CyPair<T, int>(this[i], i);					
			}
        }
        #endregion

        #region Serialization support
        protected CyVector(CyArchiver ar)
        {
        }
        [CyOnBeforeSerialization]
        private void BeforeSerialization(CyInstanceDesc id, CyClassDesc cd)
        {
            T[] toSerialize = ToArray();
            // An empty list is stored as null, and DeserializationFixup treats null as nothing to
            // insert.
            if (toSerialize.Length == 0)
                toSerialize = null;
            id.SetCustomField(cd, "array", toSerialize);
        }
        [CyOnDeserializationFixup]
        private void DeserializationFixup(CyInstanceDesc id, CyClassDesc cd)
        {
            T[] deserialized = (T[])id.GetCustomField(cd, "array");
            // Inserting at index 0 puts restored items ahead of anything already in the list.
            if (deserialized != null)
                InsertRange(0, deserialized);
        }

		// support for serialization V2
		T[] m_serData = null;

        [CyOnBeforeSerializationV2]
        private void BeforeSerializationHookV2(CyArchiver ar)
        {
            // The copy lives in m_serData only between this hook and AfterSerializationHookV2.
            m_serData = ToArray();
        }
        [CyOnAfterSerializationV2]
        private void AfterSerializationHookV2(CyArchiver ar)
        {
            m_serData = null;
        }
		[CyOnDeserializationFixupV2]
        private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
        {
            if (m_serData != null)
            {
                this.InsertRange(0, m_serData);
                // Clearing the field after insertion keeps a repeated fixup from adding the same
                // items twice.
                m_serData = null;
            }
        }
        #endregion

		public bool RemoveValue(T value)
		{
			bool removedItem = false;
			// Walks backwards so RemoveAt does not shift items that are still to be checked. Calls
			// the default equality comparer on each item, so null entries are compared safely.
			for (int i = MaxIndex; i >= 0; i--)
				if (EqualityComparer<T>.Default.Equals(this[i], value))
				{
					removedItem = true;
					this.RemoveAt(i);
				}
			return removedItem;
		}

		public bool IsInUse(int index)
		{
			return (0 <= index && index < this.Count);			
		}

		/// <summary>
		/// This is -1 for an empty vector, so RemoveValue's loop does not run.
		/// </summary>
		public int MaxIndex { get { return this.Count - 1; } }
		public void SwapAt(int i1, int i2)
		{
            T tmp = this[i1];
			this[i1] = this[i2];
			this[i2] = tmp;
		}
		public void MoveTo(int fromIndex, int toIndex)
		{
			T val = this[fromIndex];
			// Shifts the items between the two indexes one step toward fromIndex, then puts the
			// saved value at toIndex. For [a,b,c,d], MoveTo(0,2) gives [b,c,a,d]. Equal indexes
			// leave the list unchanged.
			int delta = (fromIndex < toIndex ? 1 : -1);
			for (int i = fromIndex; i != toIndex; i += delta)
				this[i] = this[i + delta];
			this[toIndex] = val;
		}

		public void Permute(ICyRandom rand)
		{
			// If rand.Next(i, Count) returns a value in [i, Count), this is a Fisher–Yates
			// shuffle, and the last position needs no swap.
			for (int i = 0; i < this.Count - 1; i++)
				SwapAt(i, rand.Next(i, this.Count));
		}
		#region Clone support for derived class
		public static CyVector<Tval> Clone<Tval>(CyVector<Tval> incoming) where Tval : ICyCloneable<Tval>
		{
			// Null entries stay null, and every other item is replaced by its Clone(), keeping
			// count and order.
			CyVector<Tval> r = new CyVector<Tval>(incoming.Count);
			for (int i = 0; i < incoming.Count; i++)
			{
				Tval t = incoming[i];
				if (t != null)
					t = (Tval)t.Clone();
				r.Add(t);
			}
			return r;
		}
		#endregion
		#region ValueEquals support for derived class
		public static bool ValueEquals<Tval>(CyVector<Tval> one, CyVector<Tval> two, CyValueEqualsState state) where Tval : ICyValueEquals
		{
			bool eq;
			// When CyBasic.BaseValueEquals returns true, its answer in eq is final. Otherwise the
			// counts and then each pair of items are compared.
			if (CyBasic.BaseValueEquals(one, two, state, out eq))
				return eq;
			if (one.Count != two.Count)
				return false;
			for (int i = 0; i < one.Count; i++)
				if (!CyBasic.ValueEquals<Tval>(one[i], two[i], state))
					return false;
			return true;
		}
		#endregion
		
		public bool Equals(CyVector<T> other)
		{
			return base.Equals((object)other);
		}
		public bool ValueEquals(CyVector<T> other)
		{
			// A null other or a different count gives false, and two empty vectors give true.
			if (other == null || other.Count != this.Count)
				return false;
			for (int i = 0; i < this.Count; i++)
				if (!EqualityComparer<T>.Default.Equals(this[i], other[i]))
					return false;
			return true;
		}
	}

	/// <summary>
	/// An int vector.
	/// This will parse a string as a comma separated list of ints.
	/// </summary>
	/// <remarks>
	/// Overloaded the constructor because XML parser.
	/// </remarks>
	[CyXmlTypeAlias("CyIntVector")]
	[CyXmlElementName("CyIntVector")]
	public class CyIntVector : CyVector<int>
	{
		public CyIntVector(string stringIntList)
		{
			if (stringIntList != null)
			{
				string[] split = stringIntList.Split(',');
				foreach (string s in split)
				{
					int num;
					// Pieces that ParseIntegerStrict rejects are skipped instead of failing the
					// whole string.
					if (CyBasic.ParseIntegerStrict(s, out num))
						this.Add(num);
				}
			}
		}

		public CyIntVector(CyXmlParser p, XmlReader r, object parent)
		{
		}
		
	}
}
