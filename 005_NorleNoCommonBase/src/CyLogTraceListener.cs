/*
 * Routes every Write and WriteLine to a log file in the temp folder, flushing after each call so
 * the file stays current while the process runs. One lock guards the shared writer, so calls from
 * several threads do not interleave inside one message.
 */
using System.IO;
using System.Diagnostics;
using System.Reflection;

namespace NorleNo.Common.Base
{
    public class CyLogTraceListener : TraceListener
    {
        private TextWriter   m_log;
        private readonly object m_lock = new object();

        public CyLogTraceListener() : base()
        {
            string log;
            
            // For an entry assembly named App in process 4120 the file is App-4120.log, so two
            // processes running at once write to different files.
            log = string.Format("{0}-{1}.log", Assembly.GetEntryAssembly().GetName().Name, Process.GetCurrentProcess().Id);
            
            log = Path.Combine(Path.GetTempPath(), log);
            lock (m_lock)
            {
                m_log = new StreamWriter(log);
            }
        }

        public override void Write(string message)
        {
            lock (m_lock)
            {
                m_log.Write(message);
                m_log.Flush();
            }
        }

        public override void WriteLine(string message)
        {
            lock (m_lock)
            {
                m_log.WriteLine(message);
                m_log.Flush();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_log.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
