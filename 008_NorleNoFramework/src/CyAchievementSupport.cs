using System.Xml.Serialization;

namespace NorleNo.Framework {
    /// <summary>
    /// Key values for archievements
    /// </summary>
    /// <remarks>
    /// THE ORDER OF THE ENTRIES IS IMPORTANT!
    /// New entries must be added at the end
    /// The actual value is the position in the XML, numbered steting at 0
    /// </remarks>
    public enum CyAchievements {
        /// <summary>
        /// Persisted by position; reordering or inserting entries changes the meaning of stored
        /// achievements.
        /// </summary>
        OpenCreator,
        NewEmptyDesignPrjCreated,
        NewNonEmptyPrjCreated,
        PrjSuccessfullyBuilt,
        InstancePlaced,
        CodeExample,
        InstanceConfigured,
        ExportToIdePerformed,
        PartProgrammed,
        DebuggerRun,
        ResourceMeterUsed,
        PrjSettingsModified,
        CY_ACHIEVEMENTS_PROGRAMMED_DEVICE = PartProgrammed,
        CY_ACHIEVEMENTS_DEBUGGING = DebuggerRun
    }

    public interface ICyAchievementSupport {
        void LogAchievement(CyAchievements ac);
    }
}
