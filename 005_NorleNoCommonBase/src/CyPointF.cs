using System;
using System.Diagnostics;
using System.Drawing;

namespace NorleNo.Common.Base {
	/// <summary>
	/// The live value is kept in m_point, which is excluded from serialization; m_serX and m_serY
	/// carry it through version 2 archives.
	/// </summary>
	[System.Runtime.InteropServices.GuidAttribute("1D7E76FE-A9C1-4949-A126-47F7D686B872")]
	[DebuggerDisplay("X={X}, Y={Y}")]
	[CySerializable( Version=1)]
	 [CyTypeMapperAttribute]
	public struct CyPointF {
		[CyNonSerializable()]
		PointF m_point;

		/// <summary>
		/// NaN marks these as not holding a value outside a serialize or deserialize pass.
		/// </summary>
		float m_serX;  //used for archive version 2+
		float m_serY;  //used for archive version 2+

		public PointF PointF {
			get { return m_point; }
			set { m_point = value; }
		}

		public float X {
			get { return m_point.X; }
			set { m_point.X = value; }
		}

		public float Y {
			get { return m_point.Y; }
			set { m_point.Y = value; }
		}

		public CyPointF(float x, float y) {
			m_point = new PointF(x, y);
			m_serX = m_serY = float.NaN;//using NaN as unitialized value
		}

		public CyPointF(PointF point) {
			m_point = point;
			m_serX = m_serY = float.NaN;//using NaN as unitialized value
		}

		/// <summary>
		/// Fields are filled later by the deserialization fixup hooks, so only defaults are set
		/// here.
		/// </summary>
		public CyPointF(CyArchiver ar) {
			this = new CyPointF(0f, 0f);
			m_serX = m_serY = float.NaN;//using NaN as unitialized value
		}
		
		[CyOnBeforeSerialization()]
		void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd) {
			//save member to archive with different allias.
			//old version archives don't have allias and the read
			//will use the deserialization fixup hook.
			id.SetCustomField(cd, "px", X); 
			// Written under "px"/"py" so version 1 readers find them through Fixup.
			id.SetCustomField(cd, "py", Y);
		}


		[CyOnDeserializationFixup()]
		void Fixup(CyInstanceDesc id, CyClassDesc cd) {

			//Read custom fields for archive version 1
			X = (float) id.GetCustomField(cd, "px");
			Y = (float) id.GetCustomField(cd, "py");
		}

		[CyOnBeforeSerializationV2()]
		void BeforeSerializationHookV2(CyArchiver ar) 
		{
			// Copied just before writing because m_point itself is not serialized.
			m_serX = X;
			m_serY = Y;
		}

		[CyOnAfterSerializationV2()]
		void AfterSerializationHookV2(CyArchiver ar) 
		{
			//Reset temporary value
			m_serX = m_serY=float.NaN;//using NaN as unitialized value
		}

		[CyOnDeserializationFixupV2()]
		void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD) {
			// Restores the point from the fields read out of a version 2 archive.
			X = m_serX;
			Y = m_serY;

			//Reset temporary value
			m_serX = m_serY=float.NaN;//using NaN as unitialized value
		}

	}
}
