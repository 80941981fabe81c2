/*
 * Holds one value of type T together with parent, left and right links and a red/black color, so
 * tree code in the same assembly can rewire and recolor nodes through the internal accessors while
 * callers only read Data. Every comparison forwards to the stored value's own CompareTo, either
 * against another node's value, a T, or a key of type K.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;

namespace NorleNo.Common.Base
{
	[DebuggerDisplay("Data={Data} Left={pvt_Left != null ? pvt_Left.Data : default(T)} Right={pvt_Right != null ? pvt_Right.Data : default(T)}")]

	[CySerializable(Version = 1)]
	[CyTypeMapper()]
	[Guid("CA4C5205-40D0-4954-8627-FDC384B340E2")]
	public class CyRBNode<T, K> where T : IComparable<K>, IComparable<T>
	{
		#region data

		[CyNonSerializable]
		private CyRBNode<T, K> m_parent;

		[CyNonSerializable]
		private CyRBNode<T, K> m_left;

		[CyNonSerializable]
		private CyRBNode<T, K> m_right;

		[CyNonSerializable]
		private CyRBNodeColor m_color;
		private T m_data;

		#endregion

		#region accessors

		public T Data { get { return m_data; } }

		internal CyRBNodeColor pvt_NodeColor { get { return m_color; } set { m_color = value; } }
		internal CyRBNode<T, K> pvt_Parent { get { return m_parent; } set { m_parent = value; } }
		internal CyRBNode<T, K> pvt_Left { get { return m_left; } set { m_left = value; } }
		internal CyRBNode<T, K> pvt_Right { get { return m_right; } set { m_right = value; } }

		#endregion

		#region construction

		public CyRBNode(T data)
		{
			m_data = data;
		}

		/// <summary>
		/// Ignores the archiver and starts with default(T) as data; the color stays at the enum's
		/// zero value and all links stay null.
		/// </summary>
		protected CyRBNode(CyArchiver ar)
			: this(default(T))
		{
		}

		#endregion

		#region mofication

		public void pvt_SetData(T data)
		{
			m_data = data;
		}

		internal bool pvt_IsRed()
		{
			return m_color == CyRBNodeColor.RED;
		}

		internal bool pvt_IsBlack()
		{
			return m_color == CyRBNodeColor.BLACK;
		}

		/// <summary>
		/// Clears only the parent link; children and color keep their values.
		/// </summary>
		internal void pvt_Disowned()
		{
			m_parent = null;
		}

		#endregion

		#region comparison

		/// <summary>
		/// Reads other.m_data directly, so a null other throws NullReferenceException.
		/// </summary>
		public int CompareTo(CyRBNode<T, K> other)
		{
			return m_data.CompareTo(other.m_data);
		}

		public virtual int CompareTo(T other)
		{
			return m_data.CompareTo(other);
		}

		/// <summary>
		/// Lets a search compare a node against a bare key without first building a T.
		/// </summary>
		public virtual int CompareTo(K other)
		{
			return m_data.CompareTo(other);
		}

		#endregion

		#region printing

		public void Print(TextWriter dst)
		{
			dst.Write("CyRBNode [{0}]", m_data.ToString());
		}

		public override string ToString()
		{
			// Invariant culture keeps numbers and dates formatted the same whatever the current
			// locale.
			return Convert.ToString(m_data, CultureInfo.InvariantCulture);
		}

		#endregion
	}
}
