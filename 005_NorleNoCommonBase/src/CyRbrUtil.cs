/*
 * Static helpers that convert between the four projection directions and the two Manhattan
 * orientations. RIGHT and DOWN count as moving away from the origin, and LEFT and UP as moving
 * toward it. Any other input value maps to NONE.
 */
namespace NorleNo.Common.Base {

	static public class CyRbrUtil {

		/// <summary>
		/// Holds the four real directions, leaving out NONE and any other member of the enum.
		/// </summary>
		static public readonly CyProjectionDirection[]
			NontrivialDirections =
				new CyProjectionDirection[] {
					CyProjectionDirection.LEFT,
					CyProjectionDirection.RIGHT,
					CyProjectionDirection.UP,
					CyProjectionDirection.DOWN
				};

		static public readonly CyManhattanOrientation[]
			NontrivialOrientations =
				new CyManhattanOrientation[] {
					CyManhattanOrientation.HORIZONTAL,
					CyManhattanOrientation.VERTICAL
				};

		/// <summary>
		/// Swaps HORIZONTAL and VERTICAL; NONE and any other value give NONE.
		/// </summary>
		internal static CyManhattanOrientation InvertOrientation(
			CyManhattanOrientation orientation) {

			switch (orientation) {

				case CyManhattanOrientation.HORIZONTAL:
					return CyManhattanOrientation.VERTICAL;

				case CyManhattanOrientation.VERTICAL:
					return CyManhattanOrientation.HORIZONTAL;

				default:
					return CyManhattanOrientation.NONE;
			}
		}

		/// <summary>
		/// Inverse of OrientationForDirection: for each of the four directions, feeding back the
		/// orientation and flag it produced returns the same direction. Example: VERTICAL with true
		/// gives DOWN.
		/// </summary>
		internal static CyProjectionDirection GetDirectionForOrientation(
			CyManhattanOrientation orientation,
			bool awayFromOrigin) {

			if (orientation == CyManhattanOrientation.VERTICAL) {
				return awayFromOrigin ?
					CyProjectionDirection.DOWN : CyProjectionDirection.UP;
			}

			if (orientation == CyManhattanOrientation.HORIZONTAL) {
				return awayFromOrigin ?
					CyProjectionDirection.RIGHT : CyProjectionDirection.LEFT;
			}

			return CyProjectionDirection.NONE;
		}

		internal static CyManhattanOrientation OrientationForDirection(
			CyProjectionDirection dir) {

			bool awayFromOrigin;
			return OrientationForDirection(dir, out awayFromOrigin);
		}

		/// <summary>
		/// awayFromOrigin is assigned on every path, and it is false for NONE or any unknown value.
		/// </summary>
		internal static CyManhattanOrientation OrientationForDirection(
			CyProjectionDirection dir,
			out bool awayFromOrigin) {

			switch (dir) {

				case CyProjectionDirection.LEFT:
					awayFromOrigin = false;
					return CyManhattanOrientation.HORIZONTAL;

				case CyProjectionDirection.RIGHT:
					awayFromOrigin = true;
					return CyManhattanOrientation.HORIZONTAL;

				case CyProjectionDirection.UP:
					awayFromOrigin = false;
					return CyManhattanOrientation.VERTICAL;

				case CyProjectionDirection.DOWN:
					awayFromOrigin = true;
					return CyManhattanOrientation.VERTICAL;

				default:
					awayFromOrigin = false;
					return CyManhattanOrientation.NONE;
			}
		}

		/// <summary>
		/// Flips within the same axis, so reversing any of the four directions twice gives back the
		/// original.
		/// </summary>
		internal static CyProjectionDirection ReverseDirection(
			CyProjectionDirection direction) {

			switch (direction) {

				case CyProjectionDirection.LEFT:
					return CyProjectionDirection.RIGHT;

				case CyProjectionDirection.RIGHT:
					return CyProjectionDirection.LEFT;

				case CyProjectionDirection.UP:
					return CyProjectionDirection.DOWN;

				case CyProjectionDirection.DOWN:
					return CyProjectionDirection.UP;

				default:
					return CyProjectionDirection.NONE;
			}
		}
	}
}
