/*
 * Gives typed static access to the framework's strings and bitmaps in the Resource1 resource set,
 * all through one ResourceManager that is created on first use. Each property looks up its value
 * under a key equal to its own name each time it is read. Strings therefore follow the current UI
 * culture at the moment of the call, and nothing is cached except the manager itself.
 */
using System.Drawing;
using System.Resources;

namespace NorleNo.Framework
{
    /// <summary>
    /// The framework's strings and image strips (Resource1.resx); the image strips are blank
    /// placeholders of 16x16 images.
    /// </summary>
    internal static class Resource1
    {
        /// <summary>
        /// Null until ResourceManager is first read, then reused for every lookup.
        /// </summary>
        private static ResourceManager m_resourceManager;

        internal static ResourceManager ResourceManager
        {
            // The base name must equal the namespace-qualified name of the embedded resources;
            // otherwise the first lookup through this manager throws
            // MissingManifestResourceException.
            get { return m_resourceManager ?? (m_resourceManager = new ResourceManager("NorleNo.Framework.Resource1", typeof(Resource1).Assembly)); }
        }

        /// <summary>
        /// GetString returns null for a key that is absent, so a renamed resource entry shows up as
        /// a null string rather than an exception.
        /// </summary>
        internal static string MainMenuText { get { return ResourceManager.GetString("MainMenuText"); } }
        internal static string Environment { get { return ResourceManager.GetString("Environment"); } }
        internal static string General { get { return ResourceManager.GetString("General"); } }
        internal static string SupportText { get { return ResourceManager.GetString("SupportText"); } }
        internal static string ZoomCmdText { get { return ResourceManager.GetString("ZoomCmdText"); } }
        internal static string ZoomInCmdText { get { return ResourceManager.GetString("ZoomInCmdText"); } }
        internal static string ZoomOutCmdText { get { return ResourceManager.GetString("ZoomOutCmdText"); } }
        internal static string ZoomToPageCmdText { get { return ResourceManager.GetString("ZoomToPageCmdText"); } }
        internal static string ZoomToSelectionCmdText { get { return ResourceManager.GetString("ZoomToSelectionCmdText"); } }
        internal static string ZoomToPageText { get { return ResourceManager.GetString("ZoomToPageText"); } }
        internal static string ZoomToSelectionText { get { return ResourceManager.GetString("ZoomToSelectionText"); } }
        /// <summary>
        /// Keys are matched case-sensitively as written, so "FRCLearAll" must match the resource
        /// entry's casing exactly.
        /// </summary>
        internal static string FRCLearAll { get { return ResourceManager.GetString("FRCLearAll"); } }
        internal static string JapaneseLanguageTranslationsCmdText { get { return ResourceManager.GetString("JapaneseLanguageTranslationsCmdText"); } }
        internal static string ChineseLanguageTranslationCmdText { get { return ResourceManager.GetString("ChineseLanguageTranslationCmdText"); } }
        internal static string GccMainHelpCmdTxt { get { return ResourceManager.GetString("GccMainHelpCmdTxt"); } }
        /// <summary>
        /// Each data collection level has a text and a separate title entry; the pairs are looked
        /// up independently, so a missing title doesn't affect its text.
        /// </summary>
        internal static string DataCollectionLvl1 { get { return ResourceManager.GetString("DataCollectionLvl1"); } }
        internal static string DataCollectionLvl1Title { get { return ResourceManager.GetString("DataCollectionLvl1Title"); } }
        internal static string DataCollectionLvl2 { get { return ResourceManager.GetString("DataCollectionLvl2"); } }
        internal static string DataCollectionLvl2Title { get { return ResourceManager.GetString("DataCollectionLvl2Title"); } }
        internal static string DataCollectionLvl3 { get { return ResourceManager.GetString("DataCollectionLvl3"); } }
        internal static string DataCollectionLvl3Title { get { return ResourceManager.GetString("DataCollectionLvl3Title"); } }
        /// <summary>
        /// GetObject returns null for a missing key, and the cast throws InvalidCastException if
        /// the entry isn't a Bitmap.
        /// </summary>
        internal static Bitmap bar1 { get { return (Bitmap)ResourceManager.GetObject("bar1"); } }
        internal static Bitmap bar2 { get { return (Bitmap)ResourceManager.GetObject("bar2"); } }
        /// <summary>
        /// Each image strip is returned whole as a single Bitmap.
        /// </summary>
        internal static Bitmap ViewImages { get { return (Bitmap)ResourceManager.GetObject("ViewImages"); } }
        internal static Bitmap DocumentImages { get { return (Bitmap)ResourceManager.GetObject("DocumentImages"); } }
        internal static Bitmap ZoomImages { get { return (Bitmap)ResourceManager.GetObject("ZoomImages"); } }
        internal static Bitmap clear_all { get { return (Bitmap)ResourceManager.GetObject("clear_all"); } }
    }
}
