namespace NorleNo.Common.Base
{
    /// <summary>
    /// This class gets loaded initially when our environment runs.  We can then use this class
    /// to conveniently touch to trigger loading types in our environment (so that they are
    /// visited by the CyTypeMapper object).
    /// </summary>
    public static class CyTypeMapperTouch
    {
        /// <summary>
        /// This is intentionally empty. Calling it only forces this assembly's types to load.
        /// </summary>
        public static void Touch()
        {
        }
    }
}
