/*
 * Builds an XML report of one application session's launch start, launch end and close times, any
 * recorded debugger sessions and the host machine's specifications, then queues it as UTF-8 bytes
 * under a fixed tag. The constructor captures the reporting level and the machine specs once.
 * Callers set the three time properties and call AddToDebuggerTimes for each session, then call
 * ReportCollectedData. ReportCollectedData writes nothing when the level is below 1.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using CyShared;
using ICSharpCode.SharpZipLib.Zip;

namespace NorleNo.Common.Base
{
    public class CyLaunchDataReporter
    {
        /// <summary>
        /// Each timestamp is converted to UTC before it is formatted with this pattern, so the text
        /// carries no zone marker and uses a 24-hour clock.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Written as the version attribute of the root element.
        /// </summary>
        private const string XML_VERSION    = "3";

        private const string CREATOR_VERSION = "creator_version";

        private const string ROOT_ELT  = "launch_close_data";
        private const string LAUNCH_ST_TIME = "launch_start_time";
        private const string LAUNCH_END_TIME = "launch_end_time";
        private const string CLOSE_TIME = "close_time";
        private const string DEBUG_TIMES    = "debugger_times";

        private const string SSN_ID = "session_id";
        private const string PRJ_ID = "project_id";

        /// <summary>
        /// Tag passed to CyDataTool.Queue along with the report bytes.
        /// </summary>
        private const string QUEUE_TAG = "Creator_launchClose_v3";

        /// <summary>
        /// A value below 1 makes ReportCollectedData return without building anything.
        /// </summary>
        private int m_reportingLevel;

        private DateTime m_launchStTime;
        private DateTime m_launchEndTime;
        private DateTime m_closeTime;

        /// <summary>
        /// Filled by AddToDebuggerTimes; each entry becomes one serialized element under
        /// debugger_times.
        /// </summary>
        private CyVector<debugger_use> m_debuggerInfo;

        private machine_specs m_specs;

        public DateTime LaunchStTime
        {
            get { return m_launchStTime; }
            set { m_launchStTime = value; }
        }

        public DateTime LaunchEndTime
        {
            get { return m_launchEndTime; }
            set { m_launchEndTime = value; }
        }

        public DateTime CloseTime
        {
            get { return m_closeTime; }
            set { m_closeTime = value; }
        }

        //------------------------------------------------------------------------
        // Default constructor
        //------------------------------------------------------------------------
        public CyLaunchDataReporter()
        {
            m_debuggerInfo = new CyVector<debugger_use>();

            // Cached here, so later changes to CyApp.ReportingLevel do not affect this instance.
            m_reportingLevel = CyApp.ReportingLevel;

            m_specs = new machine_specs();
            m_specs.CPUName = CySystemInfo.CPUDescription;
            m_specs.CPUSpeedInMHZ = CySystemInfo.CPUSpeed;
            m_specs.RAMInMB = CySystemInfo.Memory;
            m_specs.OSName = CySystemInfo.OSName;
            m_specs.OSVersion = CySystemInfo.OSInfo;
            m_specs.OSLanguage = CySystemInfo.OSLanguage;
            m_specs.DotNETVersion = CySystemInfo.ActiveDotNetVersion;
        }

        public void ReportCollectedData()
        {
            if(m_reportingLevel < 1)
            {
                return;
            }

            XmlWriterSettings settings = new XmlWriterSettings();

            settings.Indent = true;

            // Utf8StringWriter makes the XmlWriter declare UTF-8 in the XML declaration instead of
            // UTF-16, which matches the bytes queued at the end.
            StringWriter tmp = new Utf8StringWriter();

			XmlWriter dataWriter = XmlWriter.Create(tmp, settings);
	        XmlSerializerNamespaces xns = new XmlSerializerNamespaces();

	        // Mapping the empty prefix to an empty namespace stops XmlSerializer from adding xsi
	        // and xsd namespace declarations to each serialized element.
	        xns.Add("", "");

            // write the file into the output
            dataWriter.WriteStartDocument();
            dataWriter.WriteStartElement(ROOT_ELT);
            dataWriter.WriteAttributeString("version", XML_VERSION);

            //----------------------------------------------------
            // The creator version
            CyApp app = CyApp.GetCurrentApp();
            // With no current app, the creator_version element is left out.
            if(app != null)
            {
                dataWriter.WriteElementString(CREATOR_VERSION, app.AppVersion.ToString() + " " + app.AppVersionText.Trim());
            }

			string ssn_id = Environment.GetEnvironmentVariable("CY_PC_SESSION_ID");
			// The session_id element appears only when the environment variable is set.
			if (ssn_id != null)
			{
				dataWriter.WriteElementString(SSN_ID, ssn_id);

			}

            //----------------------------------------------------
            // Ok, now dump your various times
            dataWriter.WriteElementString(LAUNCH_ST_TIME, LaunchStTime.ToUniversalTime().ToString(DATE_FORMAT));
            dataWriter.WriteElementString(LAUNCH_END_TIME, LaunchEndTime.ToUniversalTime().ToString(DATE_FORMAT));
            dataWriter.WriteElementString(CLOSE_TIME, CloseTime.ToUniversalTime().ToString(DATE_FORMAT));

            //----------------------------------------------------
            // Output all of the debugger sessions
            if(m_debuggerInfo.Count != 0)
            {
                // The debugger_times wrapper is written only when at least one session was added.
                dataWriter.WriteStartElement(DEBUG_TIMES);
                // Each entry is written as a debugger_use element with open, close and project_id
                // children, following the class and field names.
                XmlSerializer dser = new XmlSerializer(typeof(debugger_use), "");
                foreach(debugger_use debugSess in m_debuggerInfo)
                {
					dser.Serialize(dataWriter, debugSess, xns);
                }
                dataWriter.WriteEndElement();
            }

            //----------------------------------------------------
            // All of the machine storage
            XmlSerializer specSer = new XmlSerializer(typeof(machine_specs), "");
			specSer.Serialize(dataWriter, m_specs, xns);

            // Closes launch_close_data, leaving machine_specs as its last child after the optional
            // debugger_times.
            dataWriter.WriteEndElement();

            // Store the file into the output buffer
            dataWriter.Close();

            // The writer is closed just before this, so its buffered output and end tags have
            // reached tmp before the string is encoded.
            UTF8Encoding encoding = new UTF8Encoding();
			CyShared.CyDataTool.Queue(encoding.GetBytes(tmp.ToString()), QUEUE_TAG);
        }

        /// <summary>
        /// This is for adding a debugging session to your metrics collection.
        /// </summary>
        /// <param name="stTime">The moment the debugger was started.</param>
        /// <param name="endTime">The moment the debugger was closed.</param>
        /// <param name="projectID">The project ID of the project that you are debugging.</param>
        /// <remarks>Date time fields MUST be in UTC at this level.</remarks>
        public void AddToDebuggerTimes(DateTime stTime, DateTime endTime, Guid projectID)
        {
            debugger_use tmp = new debugger_use();

            // ToUniversalTime treats a value of unspecified kind as local time, so a caller
            // passing UTC values of that kind will see them shifted.
            tmp.open       = stTime.ToUniversalTime().ToString(DATE_FORMAT);
            tmp.close      = endTime.ToUniversalTime().ToString(DATE_FORMAT);
            tmp.project_id = projectID;
            
            m_debuggerInfo.Add(tmp);
        }

        //------------------------------------------------------------------------
        // Utf8StringWriter
        //      String writer that reports UTF-8 as its encoding.
        //------------------------------------------------------------------------
        private class Utf8StringWriter : StringWriter
        {
            /// <summary>
            /// Only the reported encoding changes; the content is still held as a .NET string.
            /// </summary>
            public override Encoding Encoding
            {
                get { return new UTF8Encoding(); }
            }
        }

        //------------------------------------------------------------------------
        // debugger_use
        //      Defines a single instance of a debugger session.
        //------------------------------------------------------------------------
        public class debugger_use
        {
            /// <summary>
            /// Public fields, so XmlSerializer writes each one as a child element.
            /// </summary>
            public string open;
            public string close;
            public Guid project_id;
        }

        //------------------------------------------------------------------------
        // machine_specs
        //      Stores specifications about the machine.
        //------------------------------------------------------------------------
        public class machine_specs
        {
            /// <summary>
            /// Public fields, so XmlSerializer writes each one as a child element of machine_specs.
            /// </summary>
            public string CPUName;
            public uint   CPUSpeedInMHZ;
            public ulong  RAMInMB;
            public string OSName;
            public string OSVersion;
            public string OSLanguage;
            public string DotNETVersion;
        }
    }
}
