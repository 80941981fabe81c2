using System;
using System.Xml.Serialization;

namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// This structure tites an IO ownerwith its physical characteristics
    /// </summary>
    public class CyDSILocation : IEquatable<CyDSILocation>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="column">Which column on which port</param>
        /// <param name="side">determine if it's the top or bottom side</param>
        /// <param name="pin">the pin number</param>
        public CyDSILocation(byte column, DSISide side, byte pin)
        {
            Column = column;
            Pin = pin;
            Side = side;
        }

        /// <summary>
        /// The following enums are used to represent an IO ports physical location.
        /// </summary>
        public enum DSISide
        {
            TOP,
            BOTTOM,
        }
        public readonly byte Column;
        public readonly DSISide Side;
        public readonly byte Pin;

        public override string ToString()
        {
            return "<" + Column + ", " + Side + ", " + Pin + ">";
        }

        public override bool Equals(object obj)
        {
            // A non-CyDSILocation or null becomes null and compares unequal.
            return Equals(obj as CyDSILocation);
        }

        public override int GetHashCode()
        {
            // Packs the fields into separate bit ranges, e.g. pin 2, column 3, BOTTOM gives
            // 0x20031; equal locations therefore hash equally, as Equals requires.
            return (Pin << 16) | (Column << 4) | (int)Side;
        }

        public bool Equals(CyDSILocation other)
        {
            return
                other != null &&
                Column == other.Column &&
                Side == other.Side &&
                Pin == other.Pin;
        }
    }
}
