            namespace NorleNo.Common.Base.RubberBandRouter {
                /// <summary>
                /// Each corner and the next value (mod 4) are adjacent corners, e.g. NorthEast (3)
                /// wraps to NorthWest (0).
                /// </summary>
                public enum CyVertexLocation {
                    NorthWest = 0, // the obvious naming protocol is interupted due to having to start the enumeration at zero
                    SouthWest = 1,
                    SouthEast = 2,
                    NorthEast = 3,
                }
            }
