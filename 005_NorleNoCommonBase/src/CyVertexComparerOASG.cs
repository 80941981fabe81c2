/*
 * Orders vertices by X+Y, then by X; for example (1,2) precedes (2,1), and both precede (0,4).
 */
namespace NorleNo.Common.Base
{
   public class CyVertexComparerOASG : System.Collections.Generic.IComparer<CyVertex>
   {
      public int Compare(CyVertex v0, CyVertex v1)
      {
         int xy0 = v0.X + v0.Y;
         int xy1 = v1.X + v1.Y;
         int result = xy0.CompareTo(xy1);
         if (0 == result)
            result = v0.X.CompareTo(v1.X);
         return result;
      }
   }
}
