/*
 * Measures elapsed wall-clock time, keeping a running total and the most recent interval between
 * latches. The constructor picks a clock once, either raw Stopwatch timestamps scaled to TimeSpan
 * ticks or DateTime.UtcNow, and then starts timing at once. Latch closes the current interval,
 * adds it to the total and opens the next one. Suspend stops accumulation until Resume sets a
 * fresh reference point, and Start restarts with zeroed times. Results print through the current
 * app's message manager when an app exists, otherwise to the console.
 */
#region Using directives

using System;
using System.Diagnostics;

#endregion

namespace NorleNo.Common.Base
{
    public class CyProfTimer
    {
        private string  m_label;
        private bool    m_isActive;
        /// <summary>
        /// Set only in the constructor; it decides which of the two prior-time fields Latch and
        /// Resume use.
        /// </summary>
        private bool    m_isHighRes;

        private TimeSpan    m_total;
        private TimeSpan    m_slice;

        #region Native DateTime version
        private DateTime    m_priorTime;
        #endregion

        #region Stopwatch version
        private double  m_highResFactor;
        private long    m_highResPriorTime;
        #endregion
        
        public string Label { get { return m_label; } set { m_label = value; } }
        public TimeSpan TotalTimeSpan { get { return m_total; } }

        // The time measured during the last 'Latch'.
        public TimeSpan LatchTimeSpan { get { return m_slice; } }
        public bool IsHighRes { get { return m_isHighRes; } }

        public CyProfTimer() : this(string.Empty) {}
        public CyProfTimer(string label)
            : this(label, false)
        { }

        /// <summary>
        /// The preferred timing method is to use the Stopwatch because it is quick and has the fine grain
        /// resolution.  If the Stopwatch has no high resolution counter (its frequency is 1000) this
        /// defaults to the slower DateTime.UtcNow method.  The use of the DateTime method can also be
        /// forced by setting the forceDateTimeMethod value to 'true'.
        /// </summary>
        /// <param name="label"></param>
        /// <param name="forceDateTimeMethod"></param>
        public CyProfTimer(string label, bool forceDateTimeMethod)
        {
            long    freq        = System.Diagnostics.Stopwatch.Frequency;
            bool    useStopWatch;

            // A frequency of exactly 1000 counts per second is taken to mean there is no
            // high-resolution counter.
            if (forceDateTimeMethod || freq == 1000)
            {
                useStopWatch    = false;
            }
            else
            {
                // Converts raw Stopwatch counts to 100-ns TimeSpan ticks; for example, a frequency
                // of 3,000,000 gives about 3.333, so 3,000,000 counts become 10,000,000 ticks,
                // which is one second.
                m_highResFactor = ((1.0 / freq) * 10000000);
                useStopWatch    = true;
            }
            m_isHighRes = useStopWatch;

            Start(label);
        }

        public void Start()
        {
            Start(null);
        }
        public void Start(string label)
        {
            if (label != null)
            {
                m_label        = label;
            }
            m_isActive      = true;

            // Start discards any earlier total, so restarting never carries over previously
            // measured time.
            m_total         = default(TimeSpan);
            m_slice         = default(TimeSpan);

            if (m_isHighRes)
            {
                m_highResPriorTime  = Stopwatch.GetTimestamp();
            }
            else
                m_priorTime = DateTime.UtcNow; 
        }

        /// <summary>
        /// Leaves the timer inactive, so later Latch calls only move the reference time and add
        /// nothing until Start or Resume runs.
        /// </summary>
        public void Reset()
        {
            m_isActive      = false;

            m_total         = default(TimeSpan);
            m_slice         = default(TimeSpan);

            m_priorTime         = default(DateTime);
            m_highResPriorTime  = 0;
        }

        public void Stop()
        {
            Stop(true);
        }
        /// <summary>
        /// Stop latches but leaves the timer active, so a later Latch keeps adding to the total.
        /// </summary>
        public void Stop(bool isPrintTimeSpan)
        {
            Latch();
            
            if (isPrintTimeSpan)
            {
                PrintTimeSpan(null, TotalTimeString(""));
            }
        }

        public void Latch()
        {
            Latch(null);
        }
        /// <summary>
        /// The reference time moves even while inactive, but the slice and total change only when
        /// active.
        /// </summary>
        public void Latch(string tag)
        {
            if (m_isHighRes)
            {
                long    curTime     = Stopwatch.GetTimestamp();

                if (m_isActive)
                    {
                    long    dif     = curTime - m_highResPriorTime;
                            // The cast truncates fractional ticks, so each slice may lose up to
                            // one tick.
                            dif     = (long)(dif * m_highResFactor);

                    m_slice         = TimeSpan.FromTicks(dif);
                    m_total         += m_slice;
                    }

                m_highResPriorTime  = curTime; 
            }
            else
            {
                DateTime curTime    = DateTime.UtcNow; 

                if (m_isActive)
                {
                    m_slice     = curTime.Subtract(m_priorTime);
                    m_total     += m_slice;
                }
                m_priorTime     = curTime;
            }

            if (tag != null)
            {
                PrintTimeSpan(tag, LatchTimeString(""));
            }
        }

        public void Suspend(string tag)
        {
            // Latching first counts the time up to the suspension before accumulation stops.
            Latch(tag);
            m_isActive  = false;
        }
        public void Suspend()
        {
            Suspend(null);
        }
        /// <summary>
        /// Resetting the reference point excludes the suspended period; the slice is cleared but
        /// the total is kept.
        /// </summary>
        public void Resume()
        {
            if (m_isHighRes)
            {
                m_highResPriorTime  = Stopwatch.GetTimestamp();
            }
            else
            {
                m_priorTime         = DateTime.UtcNow;
            }

            m_isActive              = true;
            m_slice                 = new TimeSpan();
        }

        public void SuspendAndClear()
        {
            // Suspend adds the final interval first, and ClearTimes then zeroes everything,
            // leaving the timer inactive with empty times.
            Suspend();
            ClearTimes();
        }

        public void ClearTimes()
        {
            m_slice     = new TimeSpan();
            m_total     = new TimeSpan();
        }

        public void PrintTimeSpan(string tag, string duration)
        {
            // A null or empty tag omits the tag from the message.
            string  labelTag    = string.IsNullOrEmpty(tag) ? string.Format("CyProfTimer: {0}: {1} sec",        Label, duration) :
                                                              string.Format("CyProfTimer: {0} {2}: {1} sec",    Label, duration, tag);

            CyApp   app         = CyApp.GetCurrentApp();

            if (app != null)
            {
                CyApp.CurrentMsgMgr.WriteLine(labelTag);
            }
            else
                Console.WriteLine(labelTag);
        }

        public string TotalTimeString(string suffix)
        {
            return FormatTimeSpan(TotalTimeSpan, suffix);
        }
        public string LatchTimeString(string suffix)
        {
            return FormatTimeSpan(LatchTimeSpan, suffix);
        }
        public string FormatTimeSpan(TimeSpan span, string suffix)
        {
            double  seconds = span.TotalSeconds;

            // Format to work nicely in selection light edit fields.
            // (Alignment of widths).
            return string.Format("{0,14:F7}{1}", seconds, suffix);
        }
    }
}
