namespace NorleNo.Common.Base
{
    // ========================================================================
    // Interface to allow Simulated anneal to run on a variety of solutions.
    // A solution would implement this interface.
    // ========================================================================
    public interface ICySimAnnealSoln <MoveType>
    {
        /// <summary>
        /// fracBudgetConsumed is the share of the annealing budget used up so far, given together
        /// with the current temperature.
        /// </summary>
        MoveType   GenerateRandomMove(double fracBudgetConsumed, double temperature);
        void       TemperatureChanged();
        double     Cost();
        /// <summary>
        /// Cost of the solution if the move were applied, without applying it.
        /// </summary>
        double     Cost(MoveType move);
        void       ApplyMove(MoveType move);
    }

    // ========================================================================
    // Stateful solution support. Solutions keeping a lot of context should be 
    // implementing this additional interface to aid with fast move selections 
    // (i.e., ones that can't be cost-evaluated without applying the move). 
    // The additional methods added for this purpose allow the solution keep 
    // state which can help speed things up.
    // ========================================================================
    public interface ICySimAnnealStatefulSoln<MoveType>
    {
        /// <summary>
        /// Solution that keeps its own state and is annealed by a CySimAnnealer.
        /// </summary>
        CySimAnnealer<MoveType> Annealer
        {
            get;
            set;
        }
        
        MoveType GenerateRandomMove(double fracBudgetConsumed, double temperature);
        void     TemperatureChanged();
        /// <summary>
        /// A move is tried and left pending; Accept keeps it and Reject undoes it.
        /// </summary>
        double   TryMove(MoveType move);
        void     Accept();
        void     Reject();
        double   Cost();
}
}
