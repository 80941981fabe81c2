/*
 * Runs simulated annealing over a caller-supplied solution. The number of moves per temperature,
 * the acceptance probability and the cooling schedule are all passed in as delegates. Anneal
 * repeats temperature steps until the step budget is spent, the temperature reaches the freezing
 * point, or Abort is called. Each step tries a batch of random moves, always keeping improvements
 * and keeping other moves when a seeded random draw falls below the probability delegate's value.
 * The delegates receive the annealer itself and can base their results on its exposed counters and
 * costs. A solution that only reports costs is wrapped in an adapter that supplies the trial,
 * accept and reject calls.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorleNo.Common.Base
{
    public class CySimAnnealer<MoveType>
    {
        /// <summary>
        /// Returns how many moves to try at the current temperature; it is read once at the start
        /// of each step.
        /// </summary>
        public delegate int InnerMoveLimit (CySimAnnealer<MoveType> annealer);
        /// <summary>
        /// Gives the chance of accepting a move whose cost change is zero or positive.
        /// </summary>
        public delegate double P (CySimAnnealer<MoveType> annealer, double costChange);
        /// <summary>
        /// Returns the next temperature and is called after each completed step.
        /// </summary>
        public delegate double Schedule (CySimAnnealer<MoveType> annealer);
        public delegate void StatsDel(CySimAnnealer<MoveType> annealer);

        private CyRandom m_rgen;    // the PRNG does have a state

        // State variables
        private int m_pass;
        /// <summary>
        /// Number of passes; the constructor sets it to 1 and no shown member changes it.
        /// </summary>
        private int m_maxPass;
        private int m_step;
        private int m_maxStep;
        private double m_temperature;
        private int m_moveLimit;
        private int m_goodMovesAccepted;
        private int m_badMovesAccepted;
        private int m_badMoves;
        private double m_minProbability;
        private double m_maxProbability;
        private double m_sumProbability;
        private double m_bestEverCost;
        private double m_bestStepCost;
        private double m_currentCost;

        private double m_initialTemp;
        private double m_freezingPoint;
        private bool m_isAbort = false;

        private ICySimAnnealStatefulSoln<MoveType> m_soln;
        private InnerMoveLimit m_innerMoveLimitMethod;
        private P m_probDistMethod;
        private Schedule m_annealSchedMethod;
        private StatsDel m_statsMethod;

        private bool m_bAnnealingComplete = false;
        private double m_finalTemp;
        private int m_finalStep;

        private uint m_seedUsed;

        public int Pass { get { return m_pass; } }
        public int MaxPass { get { return m_maxPass; } }
        public int Step { get { return m_step; } }
        public int MaxStep { get { return m_maxStep; } }
        /// <summary>
        /// Share of the step budget spent: step 25 with a MaxStep of 100 gives 0.25.
        /// </summary>
        public double FracBudgetConsumed { get { return (double)m_step / m_maxStep; } }
        public double Temperature { get { return m_temperature; } }
        /// <summary>
        /// The move counters cover only the current temperature step, because Anneal resets them at
        /// the start of every step.
        /// </summary>
        public int GoodMoves { get { return m_goodMovesAccepted; } }
        public int BadMoves { get { return m_badMoves; } }
        public int BadMovesAccepted { get { return m_badMovesAccepted; } }
        public int MovesAttempted { get { return m_goodMovesAccepted + m_badMoves; } }
        public int MoveLimit { get { return m_moveLimit; } }
        public int MovesAccepted { get { return m_goodMovesAccepted + m_badMovesAccepted; } }
        public int MovesRejected { get { return m_badMoves - m_badMovesAccepted; } }
        /// <summary>
        /// With no move tried yet, this is 0 divided by 0, which gives NaN.
        /// </summary>
        public double SuccessRatio { get { return (double)MovesAccepted / MovesAttempted; } }
        public double MinProbability { get { return m_minProbability; } }
        public double MaxProbability { get { return m_maxProbability; } }
        public double MeanProbability { get { return m_badMoves <= 0 ? 0.0 : m_sumProbability / m_badMoves; } }
        public double BestEverCost { get { return m_bestEverCost; } }
        public double BestStepCost { get { return m_bestStepCost; } }
        public double CurrentCost { get { return m_currentCost; } }

        /// <summary>
        /// Read at the start of each pass, so changing these between runs affects the next Anneal.
        /// </summary>
        public double InitialTemp { get { return m_initialTemp; } set { m_initialTemp = value; } }
        public double FreezingPoint { get { return m_freezingPoint; } set { m_freezingPoint = value; } }
        public bool IsAborted { get { return m_isAbort; } }

        public uint SeedUsed { get { return m_seedUsed; } }

        // Cooling schedule
        public InnerMoveLimit MoveLimitMethod { get { return m_innerMoveLimitMethod; } set { m_innerMoveLimitMethod = value; } }
        public P ProbDistMethod { get { return m_probDistMethod; } set { m_probDistMethod = value; } }
        public Schedule AnnealScheduleMethod { get { return m_annealSchedMethod; } set { m_annealSchedMethod = value; } }
        public StatsDel StatsMethod { get { return m_statsMethod; } set { m_statsMethod = value; } }

        public int FinalStep { get { return m_finalStep; } }
        public double FinalTemp { get { return m_finalTemp; } }

        // Internal wrapper that allows the client to give either a stateful or 
        // stateless soln
        private class CySimAnnealSolnAdapter : ICySimAnnealStatefulSoln<MoveType>
        {
            private ICySimAnnealSoln<MoveType> m_soln;
            /// <summary>
            /// Cost of the last accepted state, refreshed only in Accept, so each TryMove is
            /// measured against the state actually kept.
            /// </summary>
            private double m_cost;
            private CySimAnnealer<MoveType> m_annealer;

            private MoveType m_trialMove;
            private double m_trialCost;

            // The annealer sets this property after it constructs the soln; the
            // constructor for the class that uses this interface should store the annealer
            // instance for later reference.
            public CySimAnnealer<MoveType> Annealer
            {
                get { return m_annealer; }
                set { m_annealer = value; }
            }

            public CySimAnnealSolnAdapter(ICySimAnnealSoln<MoveType> soln)
            {
                m_soln = soln;
                m_cost = soln.Cost();
            }

            /// <summary>
            /// Prices the move without applying it and remembers it for Accept: a current cost of
            /// 40 and a trial cost of 43 return +3.
            /// </summary>
            public double TryMove(MoveType move)
            {
                m_trialCost = m_soln.Cost(move);
                m_trialMove = move;
                return m_trialCost - m_cost;
            }

            /// <summary>
            /// Must follow TryMove, whose move it applies, and then re-reads the cost.
            /// </summary>
            public void Accept()
            {
                m_soln.ApplyMove(m_trialMove);
                m_cost = m_soln.Cost();
                m_trialMove = default(MoveType);
            }

            public void Reject()
            {
                m_trialMove = default(MoveType);
            }

            public MoveType GenerateRandomMove(double fracBudgetConsumed, double temperature)
            {
                return m_soln.GenerateRandomMove(fracBudgetConsumed, temperature);
            }

            public void TemperatureChanged()
            {
                m_soln.TemperatureChanged();
            }

            public double Cost()
            {
                return m_soln.Cost();
            }
        }

        /// <summary>
        /// Main constructor that the others forward to; the overloads taking ICySimAnnealSoln first
        /// wrap it in the adapter.
        /// </summary>
        public CySimAnnealer(int maxStep, double initialTemp, double freezingPoint, 
            ICySimAnnealStatefulSoln<MoveType> soln, InnerMoveLimit innerMoveLimitMethod, 
            P probDistMethod, Schedule annealScheduleMethod, uint seedToUse)
        {
            m_maxStep = maxStep;
            m_maxPass = 1;
            m_initialTemp = initialTemp;
            m_freezingPoint = freezingPoint;
            m_soln = soln;
            m_innerMoveLimitMethod = innerMoveLimitMethod;
            m_probDistMethod = probDistMethod;
            m_annealSchedMethod = annealScheduleMethod;
            // A zero seed selects a fixed default, so runs given no seed still repeat exactly.
            if (seedToUse == 0)
                m_seedUsed = 114161200u;
            else
                m_seedUsed = seedToUse;
            m_rgen = new CyRandom(m_seedUsed);
            // Registers the annealer with the solution, which can then read properties such as
            // Temperature while it generates moves.
            soln.Annealer = this;
        }

        public CySimAnnealer(int maxStep, double initialTemp, double freezingPoint,
            ICySimAnnealStatefulSoln<MoveType> soln, InnerMoveLimit innerMoveLimitMethod,
            P probDistMethod, Schedule annealScheduleMethod)
            : this(maxStep, initialTemp, freezingPoint, soln, innerMoveLimitMethod,
                probDistMethod, annealScheduleMethod, 0)
        {
        }

        public CySimAnnealer(int maxStep, double initialTemp, double freezingPoint,
            ICySimAnnealSoln<MoveType> soln, InnerMoveLimit innerMoveLimitMethod,
            P probDistMethod, Schedule annealScheduleMethod)
            : this(maxStep, initialTemp, freezingPoint, 
                   new CySimAnnealSolnAdapter(soln), innerMoveLimitMethod, 
                   probDistMethod, annealScheduleMethod, 0)
        {
        }

        public CySimAnnealer(int maxStep, double initialTemp, double freezingPoint,
            ICySimAnnealSoln<MoveType> soln, InnerMoveLimit innerMoveLimitMethod,
            P probDistMethod, Schedule annealScheduleMethod, uint seedToUse)
            : this(maxStep, initialTemp, freezingPoint, new CySimAnnealSolnAdapter(soln), 
                   innerMoveLimitMethod, probDistMethod, annealScheduleMethod, seedToUse)
        {
        }

        public void Anneal()
        {
            m_isAbort = false;
            m_bAnnealingComplete = false;
            m_pass = 0;

            // Each pass restarts from InitialTemp with a fresh best-ever cost.
            while (m_pass < m_maxPass && !m_isAbort)
            {
                m_temperature = m_initialTemp;
                m_bestEverCost = double.MaxValue;
                m_step = 0;
                // With an initial temperature of 100, a freezing point of 1 and a schedule that
                // halves, steps run at 100, 50, and so on down to 1.5625. The step that would use
                // 0.78125 never starts.
                while (m_step < m_maxStep && m_temperature > m_freezingPoint && !m_isAbort)
                {
                    bool badLoopGeneration = false;
                    // Recorded before the moves, so FinalTemp is the last temperature actually
                    // used, not the one the schedule returns afterwards.
                    m_finalTemp = m_temperature;
                    // Inner loop for this temp
                    m_moveLimit = m_innerMoveLimitMethod.Invoke(this);
                    m_goodMovesAccepted = 0;
                    m_badMovesAccepted = 0;
                    m_badMoves = 0;
                    m_minProbability = 1.0;
                    m_maxProbability = 0.0;
                    m_sumProbability = 0.0;
                    m_bestStepCost = double.MaxValue;
                    m_currentCost = double.MaxValue;

                    for (int move = 0; move < m_moveLimit && !m_isAbort; move++)
                    {

                        // Unless the solmove generation gets fancy, it makes more sense for
                        // the Solution to hold on to the temperature and the fracBudgetConsumed
                        MoveType soln = m_soln.GenerateRandomMove(FracBudgetConsumed, m_temperature);
                        // A null move ends the whole run: the break below skips stats, cooling and
                        // the step count.
                        if (soln == null)
                        {
                            badLoopGeneration = true;
                            break;
                        }

                        double costChange = m_soln.TryMove(soln);
                        // Only strict improvements are taken without a test; a zero change goes
                        // through the probability test like a worsening one.
                        if (costChange < 0)
                        {
                            m_soln.Accept();
                            m_goodMovesAccepted++;
                        }
                        else
                        {
                            // The move is accepted when the draw is below probDist: with probDist
                            // 0.3, a draw of 0.25 accepts and 0.6 rejects. One draw is taken for
                            // each non-improving move.
                            double randValue = m_rgen.NextDouble();
                            double probDist = m_probDistMethod.Invoke(this, costChange);
                            m_badMoves++;
                            if (probDist < m_minProbability)
                                m_minProbability = probDist;
                            if (probDist > m_maxProbability)
                                m_maxProbability = probDist;
                            m_sumProbability += probDist;
                            if (randValue < probDist)
                            {
                                m_soln.Accept();
                                m_badMovesAccepted++;
                            }
                            else
                            {
                                m_soln.Reject();
                            }
                        }
                        // Cost is re-read after both accept and reject, so the best-cost trackers
                        // see the state actually kept.
                        m_currentCost = m_soln.Cost();
                        if (m_bestEverCost > m_currentCost)
                            m_bestEverCost = m_currentCost;
                        if (m_bestStepCost > m_currentCost)
                            m_bestStepCost = m_currentCost;
                    }
                

                    // Leaves only the temperature loop; the pass counter below still advances.
                    if (badLoopGeneration || m_isAbort)
                        break;

                    // Run the stats collector, if any
                    if (m_statsMethod != null)
                        m_statsMethod.Invoke(this);

                    // Calculate new temperature	
                    m_temperature = m_annealSchedMethod.Invoke(this);
                    // The solution is told only after the new temperature is stored, so it reads
                    // the updated Temperature.
                    m_soln.TemperatureChanged();
                    m_step++;
                }
                m_pass++;
            }
            // Cleanup
            m_soln.GenerateRandomMove(0, -1.0);
            // The cleanup call above passes temperature -1.0 and discards the move it returns.
            m_bAnnealingComplete = true;
            // Counts the steps completed in the last pass; a step cut short by a null move or by
            // abort is not counted.
            m_finalStep = m_step;
        }

        /// <summary>
        /// Only sets a flag, which every loop in Anneal checks, so the run stops after the current
        /// move.
        /// </summary>
        public void Abort()
        {
            m_isAbort = true;
        }
    }
}
