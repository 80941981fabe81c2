/*
 * Gives typed access to the library's localized strings, images and an icon stored in an embedded
 * resource. One ResourceManager, created on first use, serves every property. Each getter looks up
 * the key equal to its own name in Culture on every call, so nothing but the manager is cached
 * here. The manager is internal, so other code in the assembly can also look up keys that have no
 * property.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace NorleNo.Common.Base
{
    /// <summary>
    /// Strings and images of the base library (in MiroVikResources.resx).
    /// </summary>
    internal class MiroVikResources
    {
        /// <summary>
        /// Null until ResourceManager is first read; after that it is kept for the rest of the
        /// process.
        /// </summary>
        private static ResourceManager m_resMgr;

        /// <summary>
        /// Creates the shared manager on first read; every property below goes through this getter.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (m_resMgr == null)
                {
                    // The base name must match the name of the embedded .resources in this
                    // assembly; if it does not, the first lookup throws
                    // MissingManifestResourceException, not this constructor.
                    m_resMgr = new ResourceManager("NorleNo.Common.Base.MiroVikResources", typeof(MiroVikResources).Assembly);
                }
                return m_resMgr;
            }
        }

        /// <summary>
        /// Null by default, in which case every lookup uses the thread's current UI culture.
        /// Setting it changes what the next read of any property below returns, and keys a culture
        /// lacks fall back to the neutral resources.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null when the key is in none of the resource sets, so a property here
        /// can yield null rather than throw.
        /// </summary>
        internal static string All { get { return ResourceManager.GetString("All", Culture); } }

        internal static string CannotBeEmptyString { get { return ResourceManager.GetString("CannotBeEmptyString", Culture); } }

        internal static string CompUtilNegIllegal { get { return ResourceManager.GetString("CompUtilNegIllegal", Culture); } }

        /// <summary>
        /// The string literal, not the property name, is the key; changing one without the other,
        /// or without the resource entry, makes the getter return null.
        /// </summary>
        internal static string ContainsInvaidChar { get { return ResourceManager.GetString("ContainsInvaidChar", Culture); } }

        internal static string DashStyle { get { return ResourceManager.GetString("DashStyle", Culture); } }

        internal static string EndCap { get { return ResourceManager.GetString("EndCap", Culture); } }

        internal static string FileNotFound { get { return ResourceManager.GetString("FileNotFound", Culture); } }

        internal static string HatchBrush { get { return ResourceManager.GetString("HatchBrush", Culture); } }

        internal static string IllegalStartingChar { get { return ResourceManager.GetString("IllegalStartingChar", Culture); } }

        internal static string InvalidCyDataFileFormat { get { return ResourceManager.GetString("InvalidCyDataFileFormat", Culture); } }

        internal static string InvalidNewItemExtention { get { return ResourceManager.GetString("InvalidNewItemExtention", Culture); } }

        internal static string IoCopyError { get { return ResourceManager.GetString("IoCopyError", Culture); } }

        internal static string IoCreateDirectoryError { get { return ResourceManager.GetString("IoCreateDirectoryError", Culture); } }

        internal static string IoCreateFileStreamError { get { return ResourceManager.GetString("IoCreateFileStreamError", Culture); } }

        internal static string IoDeleteError { get { return ResourceManager.GetString("IoDeleteError", Culture); } }

        internal static string IoGetFileNameError { get { return ResourceManager.GetString("IoGetFileNameError", Culture); } }

        internal static string IoGetFullPathError { get { return ResourceManager.GetString("IoGetFullPathError", Culture); } }

        internal static string IoGetParentDirectoryError { get { return ResourceManager.GetString("IoGetParentDirectoryError", Culture); } }

        internal static string IoMoveError { get { return ResourceManager.GetString("IoMoveError", Culture); } }

        internal static string IoReadAttributesError { get { return ResourceManager.GetString("IoReadAttributesError", Culture); } }

        internal static string IoReadDirectoryContentsError { get { return ResourceManager.GetString("IoReadDirectoryContentsError", Culture); } }

        internal static string IoReadError { get { return ResourceManager.GetString("IoReadError", Culture); } }

        internal static string IoReadExistsError { get { return ResourceManager.GetString("IoReadExistsError", Culture); } }

        internal static string IoReadWriteTimeError { get { return ResourceManager.GetString("IoReadWriteTimeError", Culture); } }

        internal static string IoSetAttributesError { get { return ResourceManager.GetString("IoSetAttributesError", Culture); } }

        internal static string IoSetSafeDirectoryError { get { return ResourceManager.GetString("IoSetSafeDirectoryError", Culture); } }

        internal static string IoSetWriteTimeError { get { return ResourceManager.GetString("IoSetWriteTimeError", Culture); } }

        internal static string LineJoin { get { return ResourceManager.GetString("LineJoin", Culture); } }

        internal static string MoreColors { get { return ResourceManager.GetString("MoreColors", Culture); } }

        internal static string None { get { return ResourceManager.GetString("None", Culture); } }

        internal static string ParameterNull { get { return ResourceManager.GetString("ParameterNull", Culture); } }

        internal static string PathInvalid { get { return ResourceManager.GetString("PathInvalid", Culture); } }

        internal static string PathNotRooted { get { return ResourceManager.GetString("PathNotRooted", Culture); } }

        internal static string PathRootInvalid { get { return ResourceManager.GetString("PathRootInvalid", Culture); } }

        internal static string PathTooLong { get { return ResourceManager.GetString("PathTooLong", Culture); } }

        internal static string PenType { get { return ResourceManager.GetString("PenType", Culture); } }

        internal static string ReservedName { get { return ResourceManager.GetString("ReservedName", Culture); } }

        internal static string RootDoesNotExist { get { return ResourceManager.GetString("RootDoesNotExist", Culture); } }

        internal static string SolidBrush { get { return ResourceManager.GetString("SolidBrush", Culture); } }

        internal static string StartCap { get { return ResourceManager.GetString("StartCap", Culture); } }

        /// <summary>
        /// CannotBeEmptyString and StringCannotBeEmpty are distinct keys and may hold different
        /// texts.
        /// </summary>
        internal static string StringCannotBeEmpty { get { return ResourceManager.GetString("StringCannotBeEmpty", Culture); } }

        internal static string Weight { get { return ResourceManager.GetString("Weight", Culture); } }

        /// <summary>
        /// The Custom and Default variants are separate keys, each read on its own.
        /// </summary>
        internal static string XmlUnexpectedNodeTypeCustom { get { return ResourceManager.GetString("XmlUnexpectedNodeTypeCustom", Culture); } }

        internal static string XmlUnexpectedNodeTypeDefault { get { return ResourceManager.GetString("XmlUnexpectedNodeTypeDefault", Culture); } }

        internal static string XmlUnexpectedTypeCustom { get { return ResourceManager.GetString("XmlUnexpectedTypeCustom", Culture); } }

        internal static string XmlUnexpectedTypeDefault { get { return ResourceManager.GetString("XmlUnexpectedTypeDefault", Culture); } }

        internal static string XmlUnknownVersionCustom { get { return ResourceManager.GetString("XmlUnknownVersionCustom", Culture); } }

        internal static string XmlUnknownVersionDefault { get { return ResourceManager.GetString("XmlUnknownVersionDefault", Culture); } }

        internal static string YesButtonText { get { return ResourceManager.GetString("YesButtonText", Culture); } }

        /// <summary>
        /// Lowercase property names match lowercase keys; the lookup is case-sensitive because this
        /// class never sets IgnoreCase on the manager.
        /// </summary>
        internal static string debug { get { return ResourceManager.GetString("debug", Culture); } }

        internal static string error { get { return ResourceManager.GetString("error", Culture); } }

        internal static string info { get { return ResourceManager.GetString("info", Culture); } }

        internal static string log { get { return ResourceManager.GetString("log", Culture); } }

        internal static string warning { get { return ResourceManager.GetString("warning", Culture); } }

        /// <summary>
        /// GetObject returns the stored object, and the cast throws InvalidCastException if the
        /// entry holds another type; a missing key yields null, which the cast lets through.
        /// </summary>
        internal static Bitmap ErrorImage { get { return (Bitmap)ResourceManager.GetObject("ErrorImage", Culture); } }

        internal static Bitmap ErrorXImage { get { return (Bitmap)ResourceManager.GetObject("ErrorXImage", Culture); } }

        internal static Bitmap AscendingImage { get { return (Bitmap)ResourceManager.GetObject("AscendingImage", Culture); } }

        internal static Bitmap DescendingImage { get { return (Bitmap)ResourceManager.GetObject("DescendingImage", Culture); } }

        internal static Bitmap RowEditImage { get { return (Bitmap)ResourceManager.GetObject("RowEditImage", Culture); } }

        internal static Bitmap RowNewImage { get { return (Bitmap)ResourceManager.GetObject("RowNewImage", Culture); } }

        internal static Bitmap RowSelectedImage { get { return (Bitmap)ResourceManager.GetObject("RowSelectedImage", Culture); } }

        internal static Bitmap RowNewAndSelectedImage { get { return (Bitmap)ResourceManager.GetObject("RowNewAndSelectedImage", Culture); } }

        /// <summary>
        /// Follows the same pattern as the images, cast to Icon instead of Bitmap.
        /// </summary>
        internal static Icon ErrorIcon { get { return (Icon)ResourceManager.GetObject("ErrorIcon", Culture); } }
    }
}
