/*
 * Builds the list of property descriptors for a pen's settings, each seeded with the matching
 * value from a default pen and tagged with the caller's category.
 */
using System.Drawing;

namespace NorleNo.Common.Base.Controls {

    public static class CyPenPropDescriptor {
        public static ICyEnumerable<CyPropDescriptor> GetPenDescriptors( Pen defValue, string category ) {
            // A null default falls back to the shared black pen, so every descriptor still gets a
            // starting value.
            Pen defValueVal = ( defValue == null ) ? Pens.Black : defValue;

            CyVector<CyPropDescriptor> descriptors = new CyVector<CyPropDescriptor>();
            descriptors.Add( new CyLineJoinPropDescriptor( defValueVal.LineJoin, MiroVikResources.LineJoin, category ) );
            descriptors.Add( new CyLineWeightPropDescriptor( defValueVal.Width, category, MiroVikResources.Weight ) );
            // The same descriptor type serves both caps; apart from the value and label, the
            // boolean argument is what tells the start-cap descriptor from the end-cap one.
            descriptors.Add( new CyLineCapPropertyDescriptor( defValueVal.StartCap, MiroVikResources.StartCap, true, category ) );
            descriptors.Add( new CyLineCapPropertyDescriptor( defValueVal.EndCap, MiroVikResources.EndCap, false, category ) );
            descriptors.Add( new CyDashStylePropDescriptor( defValueVal.DashStyle, MiroVikResources.DashStyle, category ) );
            // The pen type descriptor also receives the default pen's brush, alongside its pen
            // type.
            CyPenTypePropertyDescriptor tmpVar = new CyPenTypePropertyDescriptor( defValueVal.PenType, defValueVal.Brush, MiroVikResources.PenType, category,"Pen Type" );
            descriptors.Add( tmpVar );
            return descriptors;
        }
    }
}
