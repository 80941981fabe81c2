// Stand-in: the vendor's data-collection service. Queued reports are kept as files in a
// local folder instead of being sent anywhere.
using System;
using System.IO;

namespace CyShared
{
    public static class CyDataTool
    {
        /// <summary>
        /// The folder that holds the queued reports.
        /// </summary>
        public static string QueueFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CyShared", "DataQueue"); }
        }

        /// <summary>
        /// Queues one report under the given tag.
        /// </summary>
        public static void Queue(byte[] data, string tag)
        {
            Directory.CreateDirectory(QueueFolder);
            File.WriteAllBytes(Path.Combine(QueueFolder, tag + "_" + DateTime.UtcNow.Ticks + ".dat"), data);
        }

        /// <summary>
        /// A watch on the queue folder; while it runs, queued reports count as handled.
        /// </summary>
        public class MonitorHandle
        {
            public bool Running { get; internal set; }

            public bool Stop(int timeoutMilliseconds)
            {
                Running = false;
                return true;
            }
        }

        public static MonitorHandle CreateQueueMonitor()
        {
            return new MonitorHandle();
        }

        public static bool StartQueueMonitor(MonitorHandle monitor)
        {
            monitor.Running = true;
            return true;
        }
    }
}
