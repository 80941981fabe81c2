namespace NorleNo.Common.Db.DeviceDb.Catalog
{
    /// <summary>
    /// This object exists to store the mapping of terminals per trigger group.
    /// The index of the array is the trigger_mux_test_tg_ctl group that signal
    /// appears in.
    /// </summary>
    public class CyTriggerGroup
    {
        public readonly CyFixedFunction[] Inputs;
        public readonly CyFixedFunction[] Outputs;

        /// <summary>
        /// Sizes fix the number of groups; slots start null until filled.
        /// </summary>
        public CyTriggerGroup(int inputs, int outputs)
        {
            Inputs = new CyFixedFunction[inputs];
            Outputs = new CyFixedFunction[outputs];
        }
    }
}
