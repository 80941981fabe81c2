/*
 * Times named application actions and can record those timings into CSV-like files. Each
 * CyLogAction value indexes parallel arrays that hold a label, a level, an explicit-enable flag
 * and a lazily created CyProfTimer. Every public timing call goes through GrabTimer, which returns
 * null, making the call a no-op, unless the action's level is at most ActiveLevel or the action
 * was explicitly enabled. Finished raises the action's hit count and, once
 * ProcessPerformanceLoggingData has loaded instructions, writes the elapsed time for matching
 * action and hit-count pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// The values are used directly as array indices: the distinct values run 0 through 41, with
    /// DeviceSelectorOpen last at 41.
    /// </summary>
    public enum CyLogAction : int {
        TestLogMgrLvl0,
        TestLogMgrLvl3,
        TestLogMgrLoop,

        CreateProject,
        WorkspaceLoad,
        DataSheetGeneration,
        GenerateApi,
        Build,
        Rebuild,
        Clean,

        FullDebug,
        DebugProgram,
        DebugPerspChange,
        /// <summary>
        /// These aliases take the values 10, 11 and 12, so they share the slots, timers and hit
        /// counts of the three members above. PreviewMove then continues at 13.
        /// </summary>
        LOG_ACTION_DEBUG_SESSION = FullDebug,
        LOG_ACTION_PROGRAM_HARDWARE = DebugProgram,
        LOG_ACTION_START_DEBUGGER = DebugPerspChange,

        PreviewMove,
        PreviewPaste,
        CommitMove,
        CommitPaste,
        GDECopy,
        GDEPaste,
        PasteIntoTarget,
        PushOntoUndo,

        DragEnterSymbol,
        SetupDragDropShape,
        CreateInstShape,
        InsertInst,
        DragDropSymbol,
        DoBindInst,
        CreateMaster,
        Undo,
        UndoStopSession,
        ConnMakeUpToDate,
        ConnProcessScrum,
        GetMergeCandidates,
        StoppingSession,
        MakeAllUpToDate,
        WireCleanup,
        MergeWires,

        ElabSchMgr,
        BGElab,
        AppLaunch,
        DependencyCrawl,
        DeviceSelectorOpen
    }
    public class CyLogMgr
    {
        private string[] m_labelMap;
        private int[] m_levelMap;
        /// <summary>
        /// Must be one more than the highest enum value (41 + 1 = 42). A new enum member without
        /// raising this makes InitMap index past the arrays in the constructor.
        /// </summary>
        private int m_actionLength = 42;
        /// <summary>
        /// Counts every GrabTimer call that returned a timer, including each Latching call; nothing
        /// shown resets it.
        /// </summary>
        private int m_activeUseCount;
        /// <summary>
        /// Defaults to 0, so only TestLogMgrLvl0 is active until the level is raised or actions are
        /// enabled. Setting it to 3 activates every action, since all levels are 0 or 3.
        /// </summary>
        private int m_activeLevel;
        private bool[] m_isActiveMap;
        private CyProfTimer[] m_timers;
        /// <summary>
        /// Keyed by enum value, so an alias and its original share one count.
        /// </summary>
        private Dictionary<CyLogAction, int> m_hitCounts;
        /// <summary>
        /// Stays null until ProcessPerformanceLoggingData succeeds; while null, Finished only times
        /// and counts.
        /// </summary>
        private CyPerformanceLoggingData m_loggingData;


        public int ActiveLevel { get { return m_activeLevel; } set { m_activeLevel = value; } }
        public int ActiveUseCount { get { return m_activeUseCount; } }

        public CyLogMgr() {
            // Must run before any other map use, since InitMap writes into the arrays it creates.
            CreateMaps();
            m_isActiveMap = new bool[m_actionLength];
            m_timers = new CyProfTimer[m_actionLength];
            m_hitCounts = new Dictionary<CyLogAction, int>();

            // GetValues also yields the alias values, which just rewrite 0 into existing keys.
            foreach (CyLogAction action in Enum.GetValues(typeof (CyLogAction)))
            {
                m_hitCounts[action] = 0;
            }
        }

        private void InitMap(CyLogAction action, string label, int level) {
            m_levelMap[(int)action] = level;
            m_labelMap[(int)action] = label;
        }

        private void CreateMaps() {
            // Labels are passed to each timer's constructor when GrabTimer first creates it. Some
            // labels are descriptive phrases rather than the enum name.
            m_levelMap = new int[m_actionLength];
            m_labelMap = new string[m_actionLength];


            int f = 0;
            f = f + 1; InitMap(CyLogAction.TestLogMgrLvl0, "TestLogMgrLvl0.", 0);
            f = f + 1; InitMap(CyLogAction.TestLogMgrLvl3, "TestLogMgrLvl3.", 3);
            f = f + 1; InitMap(CyLogAction.TestLogMgrLoop, "TestLogMgrLoop.", 3);

            f = f + 1; InitMap(CyLogAction.CreateProject, "CreateProject.", 3);
            f = f + 1; InitMap(CyLogAction.WorkspaceLoad, "WorkspaceLoad.", 3);
            f = f + 1; InitMap(CyLogAction.DataSheetGeneration, "Generate project datasheet", 3);
            f = f + 1; InitMap(CyLogAction.GenerateApi, "Generate Application", 3);
            f = f + 1; InitMap(CyLogAction.Build, "Build", 3);
            f = f + 1; InitMap(CyLogAction.Rebuild, "Rebuild", 3);
            f = f + 1; InitMap(CyLogAction.Clean, "Clean", 3);

            //debug menu
            f = f + 1; InitMap(CyLogAction.FullDebug, "FullDebug.", 3);
            f = f + 1; InitMap(CyLogAction.DebugProgram, "DebugProgram.", 3);
            f = f + 1; InitMap(CyLogAction.DebugPerspChange, "DebugPerspChange.", 3);

            //copy/paste
            f = f + 1; InitMap(CyLogAction.PreviewMove, "PreviewMove.", 3);
            f = f + 1; InitMap(CyLogAction.PreviewPaste, "PreviewPaste.", 3);
            f = f + 1; InitMap(CyLogAction.CommitMove, "CommitMove.", 3);
            f = f + 1; InitMap(CyLogAction.CommitPaste, "CommitPaste.", 3);
            f = f + 1; InitMap(CyLogAction.GDECopy, "GDECopy.", 3);
            f = f + 1; InitMap(CyLogAction.GDEPaste, "GDEPaste.", 3);
            f = f + 1; InitMap(CyLogAction.PasteIntoTarget, "PasteIntoTarget.", 3);
            f = f + 1; InitMap(CyLogAction.PushOntoUndo, "PushOntoUndo.", 3);


            //drag drop
            f = f + 1; InitMap(CyLogAction.DragEnterSymbol, "DragEnterSymbol.", 3);
            f = f + 1; InitMap(CyLogAction.SetupDragDropShape, "SetupDragDropShape.", 3);
            f = f + 1; InitMap(CyLogAction.CreateInstShape, "CreateInstShape.", 3);
            f = f + 1; InitMap(CyLogAction.InsertInst, "InsertInst.", 3);
            f = f + 1; InitMap(CyLogAction.DragDropSymbol, "DragDropSymbol.", 3);
            f = f + 1; InitMap(CyLogAction.DoBindInst, "DoBindInst.", 3);
            f = f + 1; InitMap(CyLogAction.CreateMaster, "CreateMaster.", 3);

            //sym connectivity
            f = f + 1; InitMap(CyLogAction.Undo, "Undo.", 3);
            f = f + 1; InitMap(CyLogAction.UndoStopSession, "UndoStopSession.", 3);
            f = f + 1; InitMap(CyLogAction.ConnMakeUpToDate, "ConnMakeUpToDate.", 3);
            f = f + 1; InitMap(CyLogAction.ConnProcessScrum, "ConnProcessScrum.", 3);
            f = f + 1; InitMap(CyLogAction.GetMergeCandidates, "GetMergeCandidates.", 3);
            f = f + 1; InitMap(CyLogAction.StoppingSession, "StoppingSession.", 3);
            f = f + 1; InitMap(CyLogAction.MakeAllUpToDate, "MakeAllUpToDate.", 3);
            f = f + 1; InitMap(CyLogAction.WireCleanup, "WireCleanup.", 3);
            f = f + 1; InitMap(CyLogAction.MergeWires, "MergeWires.", 3);

            //other
            f = f + 1; InitMap(CyLogAction.ElabSchMgr, "ElabSchMgr.", 3);
            f = f + 1; InitMap(CyLogAction.BGElab, "BGElab.", 3);
            f = f + 1; InitMap(CyLogAction.AppLaunch, "AppLaunch.", 3);
            f = f + 1; InitMap(CyLogAction.DependencyCrawl, "DependencyCrawl.", 3);
            f = f + 1; InitMap(CyLogAction.DeviceSelectorOpen, "DeviceSelectorOpen.", 3);
        }
        /// <summary>
        /// An explicit enable makes the action active regardless of its level; disabling only
        /// removes that override, so the level test can still activate it.
        /// </summary>
        public void EnableAction(CyLogAction action) {
            m_isActiveMap[(int)(action)] = true;
        }
        public void DisableAction(CyLogAction action) {
            m_isActiveMap[(int)(action)] = false;
        }

        public void Starting(CyLogAction action) {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;
            timer.Start();
        }
        public void Finished(CyLogAction action) {
            Finished(action, true);
        }

        /// <summary>
        /// The hit count rises only when the action is active. For example, the third active
        /// Finished call for Build gives count 3, which is then matched against loaded rows naming
        /// Build with count 3.
        /// </summary>
        public void Finished(CyLogAction action, bool isPrintTimeSpan)
        {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;

            timer.Stop(isPrintTimeSpan);
            m_hitCounts[action] = m_hitCounts[action] + 1;

            if (m_loggingData != null)
            {
                // The value written is the timer's total-time text with surrounding whitespace
                // trimmed.
                m_loggingData.Log(action, m_hitCounts[action], timer.TotalTimeString(string.Empty).Trim());
            }
        }
        public void Latching(CyLogAction action, string tag) {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;
            timer.Latch(tag);
        }
        public void Reset(CyLogAction action) {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;
            timer.Reset();
        }
        public void Suspend(CyLogAction action) {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;
            timer.Suspend();
        }
        public void Resume(CyLogAction action) {
            CyProfTimer timer = GrabTimer(action);
            if (timer == null)
                return;
            timer.Resume();
        }
        /// <summary>
        /// These static forms let callers pass a possibly null manager; Reset, Suspend and Resume
        /// have no such forms.
        /// </summary>
        public static void Starting(CyLogMgr lm, CyLogAction action) {
            if (lm != null)
                lm.Starting(action);
        }
        public static void Finished(CyLogMgr lm, CyLogAction action) {
            if (lm != null)
                lm.Finished(action);
        }
        public static void Latching(CyLogMgr lm, CyLogAction action, string tag) {
            if (lm != null)
                lm.Latching(action, tag);
        }

        /// <summary>
        /// Gives the action's timer only when it is active, creating and caching it on first use so
        /// later calls keep the same accumulated state.
        /// </summary>
        private CyProfTimer GrabTimer(CyLogAction actionAsEnum) {
            int rank = m_levelMap[(int)(actionAsEnum)];
            bool isActive = false;
            if (rank <= m_activeLevel)
                isActive = true;
            if (m_isActiveMap[(int)actionAsEnum])
                isActive = true;
            if (!isActive)
                return null;
            m_activeUseCount++;
            CyProfTimer t = m_timers[(int)(actionAsEnum)];
            if (t == null) {
                t = new CyProfTimer(m_labelMap[(int)(actionAsEnum)]);
                m_timers[(int)(actionAsEnum)] = t;
            }
            return t;
        }

        /// <summary>
        /// Enables the loop action explicitly so it runs at any ActiveLevel, then starts it,
        /// latches 20 times, and finishes it, which also raises its hit count.
        /// </summary>
        public void RunLoop(int n)
        {
            EnableAction(CyLogAction.TestLogMgrLoop);

            Starting(CyLogAction.TestLogMgrLoop);
            for (int i = 0; i < 20; i++)
            {
                Latching(CyLogAction.TestLogMgrLoop, "latching");
            }
            Finished(CyLogAction.TestLogMgrLoop);
        }

        /// <summary>
        /// A later call replaces earlier data, and a failed load sets it back to null, turning file
        /// logging off.
        /// </summary>
        public void ProcessPerformanceLoggingData(string ionputDataFile)
        {
            m_loggingData = CyPerformanceLoggingData.Create(ionputDataFile);
        }

        private class CyPerformanceLoggingData
        {
            /// <summary>
            /// Each entry holds the output file path, action, hit count and row id, in that order.
            /// </summary>
            private readonly List<Tuple<string, CyLogAction, int, string>> m_loggingActions;

            internal static CyPerformanceLoggingData Create(string inputDataFile)
            {
                CyPerformanceLoggingData loggingInstance;

                try
                {
                    var lines = File.ReadAllLines(inputDataFile);
                    var loggingData = new List<Tuple<string, CyLogAction, int, string>>();
                    for (var i = 0; i < lines.Length; i++)
                    {
                        // Each line is expected as "outputPath,Action,hitCount,rowId". Blank lines
                        // split into no parts and are skipped. A line with fewer than four parts,
                        // an unknown action name or a non-numeric count throws, and the catch
                        // below then discards the whole file.
                        var parts = lines[i].Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length > 0)
                        {
                            var outputFilePath = parts[0].Trim();
                            var actionAsString = parts[1].Trim();
                            var hitCountString = parts[2].Trim();
                            var rowId = parts[3].Trim();

                            var action = (CyLogAction) Enum.Parse(typeof (CyLogAction), actionAsString);
                            var hitCount = Int32.Parse(hitCountString);
                            loggingData.Add(Tuple.Create(outputFilePath, action, hitCount, rowId));
                        }
                    }

                    loggingInstance = new CyPerformanceLoggingData(loggingData);
                }
                catch (Exception)
                {
                    CyApp.CurrentMsgMgr.WriteLine("Invalid performance logging data provided.");
                    loggingInstance = null;
                }
                
                return loggingInstance;
            }

            private CyPerformanceLoggingData(List<Tuple<string, CyLogAction, int, string>> actions)
            {
                m_loggingActions = actions;
            }

            /// <summary>
            /// Every loaded row whose action and hit count both match is processed, so one Finished
            /// call can update several files or rows.
            /// </summary>
            internal void Log(CyLogAction action, int hitCount, string time)
            {
                foreach (var instr in m_loggingActions)
                {
                    var outputFile = instr.Item1;
                    var instrAction = instr.Item2;
                    var instrHitCount = instr.Item3;
                    var instrRowId = instr.Item4;

                    if (instrAction == action && instrHitCount == hitCount)
                    {
                        try
                        {
                            string[] lines;
                            if (File.Exists(outputFile))
                            {
                                lines = File.ReadAllLines(outputFile);
                                var foundId = false;
                                for (var i = 0; i < lines.Length; i++)
                                {
                                    var l = lines[i];
                                    // The row id is compared with the first comma field exactly,
                                    // and only the first matching line is updated. The time
                                    // becomes a new trailing column, so "r1,0.5" becomes
                                    // "r1,0.5,0.7".
                                    var rowParts = l.Split(new[] {","}, StringSplitOptions.None);
                                    if (rowParts[0] == instrRowId)
                                    {
                                        lines[i] = string.Join(",", new List<string>(rowParts){time});
                                        foundId = true;
                                        break;
                                    }
                                }

                                // An id not present yet is appended as a new line "rowId,time".
                                if (!foundId)
                                {
                                    var final = new List<string>(lines);
                                    final.Add(string.Join(",", instrRowId, time));
                                    lines = final.ToArray();
                                }
                            }
                            else
                            {
                                // A missing output file is created with just that single line.
                                lines = new[] {string.Join(",", instrRowId, time)};
                            }

                            // The whole file is rewritten on each matching entry.
                            File.WriteAllLines(outputFile, lines);
                        }
                        catch (Exception)
                        {
                            CyApp.CurrentMsgMgr.WriteLine("Failed to log performance data for {0}.", instrRowId);
                        }
                    }
                }
            }
        }
    }
}
