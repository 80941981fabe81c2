namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Kinds of the values of the target's variables.
    /// </summary>
    public class CyVariableType
    {
        /// <summary>
        /// Whether an integer is read with a sign.
        /// </summary>
        public enum BaseType
        {
            SIGNED_INTEGER,
            UNSIGNED_INTEGER,
        }
    }
}
