/*
 * Wraps a System.Drawing.RectangleF and adds static helpers for centre and edge midpoints and for
 * growing a rectangle to include a point. The rectangle field is marked CyNonSerializable, so its
 * four values travel through hooks instead. The first set of hooks writes and reads them as named
 * custom fields. The V2 hooks copy them into a SerData object before serialization, clear it
 * afterwards, and read them back from it during fixup.
 */
using System;

namespace NorleNo.Common.Base
{
   [CyTypeMapper]
   [CySerializable(Version = 1)]
   [System.Runtime.InteropServices.Guid("ED62428C-CEB0-4f3d-B154-80F0CF456206")]
   public struct CyRectangleF
   {
      /// <summary>
      /// Nested serializable snapshot of the rectangle used by the V2 hooks; it holds only the four
      /// float values.
      /// </summary>
      [CySerializable(Version = 1)]
      [CyTypeMapper]
      [System.Runtime.InteropServices.Guid("B81C2C7C-BBFB-420a-8859-B57E46EE403D")]
      private class SerData
      {
         public SerData(System.Drawing.RectangleF rect)
         {
            m_x = rect.X;
            m_y = rect.Y;
            m_w = rect.Width;
            m_h = rect.Height;
         }

         private SerData(CyArchiver ar) {}

         internal float m_x;
         internal float m_y;
         internal float m_w;
         internal float m_h;
      }

      public static CyRectangleF Empty { get { return m_empty; } }

      public System.Drawing.PointF Center { get { return GetCenterCenter(m_rectangle); } }
      public System.Drawing.RectangleF RectangleF { get { return m_rectangle; } set { m_rectangle = value; } }
      public static System.Drawing.PointF GetCenterCenter(System.Drawing.RectangleF rect)
      {
         // For example, X=10, Y=20, Width=4, Height=6 gives the point (12, 23).
         return new System.Drawing.PointF(rect.X + (rect.Width / 2), rect.Y + (rect.Height / 2));
      }
      public static System.Drawing.PointF GetRightCenter(System.Drawing.RectangleF rect)
      {
         return new System.Drawing.PointF(rect.Right, rect.Y + rect.Height / 2);
      }
      public static System.Drawing.PointF GetLeftCenter(System.Drawing.RectangleF rect)
      {
         return new System.Drawing.PointF(rect.Left, rect.Y + rect.Height / 2);
      }
      public static System.Drawing.PointF GetCenterTop(System.Drawing.RectangleF rect)
      {
         return new System.Drawing.PointF(rect.X + rect.Width / 2, rect.Top);
      }
      public static System.Drawing.PointF GetCenterBottom(System.Drawing.RectangleF rect)
      {
         return new System.Drawing.PointF(rect.X + rect.Width / 2, rect.Bottom);
      }

      /// <summary>Expands rect to include point.</summary>
      public static System.Drawing.RectangleF Union(System.Drawing.RectangleF rect, System.Drawing.PointF point)
      {
         // The point becomes a zero-size rectangle, and Union takes the min and max of both
         // bounds. For example, (0,0,10,10) with point (15,5) gives (0,0,15,10).
         return System.Drawing.RectangleF.Union(rect, new System.Drawing.RectangleF(point, System.Drawing.SizeF.Empty));
      }
      public CyRectangleF(System.Drawing.RectangleF rectangle)
      {
         m_rectangle = rectangle;
         m_serData = null;
      }
      public CyRectangleF(System.Drawing.PointF center, float width, float height)
      {
         // Shifts the origin by half the size so that center is the middle. For example, center
         // (5,5) with 4x2 gives (3,4,4,2).
         m_rectangle = new System.Drawing.RectangleF(center.X - width / 2, center.Y - height / 2, width, height);
         m_serData = null;
      }
      /// <summary>
      /// Starts from an empty rectangle; the fixup hooks then supply the real values.
      /// </summary>
      public CyRectangleF(CyArchiver ar)
         : this(System.Drawing.RectangleF.Empty)
      {}

      [CyOnBeforeSerialization]
      private void BeforeSerialize(CyInstanceDesc id, CyClassDesc cd)
      {
         // The key names here must match the ones Fixup reads.
         id.SetCustomField(cd, "px", m_rectangle.X);
         id.SetCustomField(cd, "py", m_rectangle.Y);
         id.SetCustomField(cd, "width", m_rectangle.Width);
         id.SetCustomField(cd, "height", m_rectangle.Height);
      }

      [CyOnDeserializationFixup]
      private void Fixup(CyInstanceDesc id, CyClassDesc cd)
      {
         // Each cast unboxes, so the stored value must be a boxed float or an InvalidCastException
         // is thrown.
         m_rectangle.X = (float)id.GetCustomField(cd, "px");
         m_rectangle.Y = (float)id.GetCustomField(cd, "py");
         m_rectangle.Width = (float)id.GetCustomField(cd, "width");
         m_rectangle.Height = (float)id.GetCustomField(cd, "height");
      }

      [CyOnBeforeSerializationV2]
      private void BeforeSerializationHookV2(CyArchiver ar)
      {
         // Copies the rectangle into a reference-type holder that the V2 archiver can serialize in
         // place of m_rectangle.
         m_serData = new SerData(m_rectangle);
      }

      [CyOnAfterSerializationV2]
      private void AfterSerializationHookV2(CyArchiver ar)
      {
         // Drops the snapshot so that it exists only while serialization runs.
         m_serData = null;
      }

      [CyOnDeserializationFixupV2]
      private void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD)
      {
         // Expects m_serData to have been restored by deserialization; it is cleared once the
         // values are copied.
         m_rectangle.X = m_serData.m_x;
         m_rectangle.Y = m_serData.m_y;
         m_rectangle.Width = m_serData.m_w;
         m_rectangle.Height = m_serData.m_h;
         m_serData = null;
      }

      private static CyRectangleF m_empty = new CyRectangleF(System.Drawing.RectangleF.Empty);

      [CyNonSerializable]
      private System.Drawing.RectangleF m_rectangle;

      /// <summary>
      /// Null except between the V2 before- and after-serialization hooks, or until the V2 fixup.
      /// </summary>
      [CyArchiverStructMemberRefOk] 
      private SerData m_serData;
   }
}
