/*
 * Writes report bookmark markup. Each section opens with an indented PRIDERA start tag that
 * carries a name, optional info text, an optional icon keyword and an optional expanded flag, and
 * a matching end tag closes it. When the caller passes DEFAULT_ICON, the icon is picked from the
 * section name by a case-insensitive whole-string match against a fixed table, and the chosen enum
 * value is then turned into the keyword written to the file. The number of leading spaces comes
 * from the CyPrintStyle's Indent, and a null style writes none. The class keeps no nesting state,
 * so the caller must pair each WriteStart with a WriteEnd and raise or lower the style's indent
 * itself.
 */
using System;
using System.IO;
using NorleNo.Common.Base;

namespace NorleNo.Common.Db.DeviceDb.Arch
{
    /// <summary>
    /// class for writing out PLC2 style report bookmark information in UltraPad .cyrep files
    /// </summary>
    public class CyBookmarkWriter
    {
        /// <summary>
        /// Icon choices for a bookmark; several values share one output keyword, so the enum is
        /// finer-grained than what reaches the file.
        /// </summary>
        public enum Icons
        {
            /// <summary>
            /// Zero, so it is also what an unset field holds; WriteStart replaces it with a lookup
            /// on the report name before any keyword is written.
            /// </summary>
            DEFAULT_ICON = 0,   /**< the default icon based upon report name                    */
            /// <summary>
            /// Suppresses the icon attribute, because IconToString maps it to an empty string.
            /// </summary>
            NO_ICON,            /**< no icon to be used                                         */

            TECHM_ICON,         /**< techm icon base*/
            TECHM_INITIAL_ICON, /**< techm initial mapping icon */
            TECHM_L2M_ICON,     /**< techm logic2mem mapping icon */
            TECHM_GCLOCK_ICON,  /**< techm global clock selection icon */
            TECHM_GCONTROL_ICON,/**< techm global control selection icon */
            TECHM_OPT_ICON,     /**< techm optimization icon */
            TECHM_EQNS_ICON,    /**< techm equations icon */
            TECHM_IOCELLS_ICON, /**< techm io cells icon */
            TECHM_MACRO_ICON,   /**< techm macro cells icon */
            TECHM_MAPPING_ICON, /**< techm mapping summary icon */
            TECHM_IOREG_ICON,   /**< techm io regs icon */
            TECHM_CLUSTER_ICON, /**< techm cluster mem icon */
            TECHM_CHANNEL_ICON, /**< techm channel mem icon */
            TECHM_PLL_ICON,     /**< techm pll icon */

            PLACE_ICON,         /**< placement icon base */
            PLACE_CLUSTER_ICON, /**< place cluster memory icon */
            PLACE_CHANNEL_ICON, /**< place channel memory icon*/
            PLACE_IO_ICON,      /**< place io block icon */
            PLACE_LB_ICON,      /**< place lb icon */
            PLACE_SUMMARY_ICON, /**< placement summary icon */
            PLACE_CLBSUMMARY_ICON,   /**< place lb summary icon */
            PLACE_IOBSUMMARY_ICON,   /**< place iob summary icon */
            PLACE_IOAMPSUMMARY_ICON, /**< place ioampere summary icon */
            PLACE_CHIPSUMMARY_ICON,  /**< chip usage summary icon */

            ROUTING_ICON,       /**< routing icon */
            ROUTE_UTIL_ICON,    /**< routing util icon */

            TIMING_ICON,        /**< timing icon base */
            TIMING_USER_ICON,   /**< timing user icon */
            TIMING_PRE_ICON,    /**< timing pre icon */
            TIMING_TCO_ICON,    /**< timing tco icon */
            TIMING_TS_ICON,     /**< timing ts icon */
            TIMING_TSCS_ICON,   /**< timing tscs icon */
            TIMING_TCOEA_ICON,  /**< timing tcoea icon */
            TIMING_TCOER_ICON,  /**< timing tcoer icon */
            TIMING_TPD_ICON,    /**< timing tpd icon */
            TIMING_TEA_ICON,    /**< timing tea icon */
            TIMING_TER_ICON,    /**< timing ter icon */

            PINOUT_ICON,        /**< pinout icon */
            DRC_ICON,           /**< drc icon */

            BITSTREAM_ICON      /**< bitstream icon */
        }

        /// <summary>
        /// Destination for all output; it is stored as given, and this class never flushes or
        /// closes it.
        /// </summary>
        private TextWriter m_strm;

        public CyBookmarkWriter(TextWriter strm)
        {
            m_strm = strm;
        }

        /// <summary>
        /// Produces a single line, for example with style.Indent 2, name "Placement", DEFAULT_ICON,
        /// empty description and expanded true: two spaces then &lt;PRIDERA name="Placement"
        /// icon="FILE_RPT_PLACEMENT" expanded&gt;.
        /// </summary>
        public void WriteStart(String name, CyPrintStyle style, Icons icon, String description, bool expanded)
        {
            OutputIndent(style);
            m_strm.Write("<PRIDERA name=\"{0}\"", name);
            // Null and empty descriptions are treated alike, so the info attribute appears only
            // for real text.
            if (description != null && description != "") m_strm.Write(" info=\"{0}\"", description);

            // If the icon type isn't specified via arguments then perform some default logic based upon the name of the report
            if (icon == Icons.DEFAULT_ICON) icon = FindDefaultIcon(name);
            // FindDefaultIcon never returns DEFAULT_ICON, so at this point an empty string comes
            // only from NO_ICON or a value with no case in IconToString.
            String icon_str = IconToString(icon);
            if (icon_str != null && icon_str != "") m_strm.Write(" icon=\"{0}\"", icon_str);

            // Written as a bare attribute with no value.
            if (expanded) m_strm.Write(" expanded");
            // Ends the start tag and the line, so nested bookmarks each begin on their own line.
            m_strm.WriteLine(">");
        }

        /// <summary>
        /// These shorter overloads all funnel into the five-argument form, filling in an empty
        /// description and expanded false.
        /// </summary>
        public void WriteStart(String name, CyPrintStyle style, Icons icon, String description)
        {
            WriteStart(name, style, icon, description, false);
        }

        public void WriteStart(String name, CyPrintStyle style, Icons icon)
        {
            WriteStart(name, style, icon, "", false);
        }

        public void WriteStart(String name, CyPrintStyle style)
        {
            WriteStart(name, style, Icons.DEFAULT_ICON, "" /*description*/, false);
        }

        /// <summary>
        /// Passes a null style, so this bookmark is written with no indentation regardless of
        /// nesting depth.
        /// </summary>
        public void WriteStart(String name)
        {
            WriteStart(name, null, Icons.DEFAULT_ICON, "" /*description*/, false);
        }

        /// <summary>
        /// Indent should match the style passed to the corresponding WriteStart so that the start
        /// and end tags line up.
        /// </summary>
        public void WriteEnd(CyPrintStyle style)
        {
            OutputIndent(style);
            m_strm.WriteLine("</PRIDERA>");
        }

        /// <summary>
        /// Null style again, so no indentation; this pairs naturally with WriteStart(name).
        /// </summary>
        public void WriteEnd()
        {
            WriteEnd(null);
        }

        //
        // Private
        //
        private static bool StringMatches(String s1, String s2)
        {
            // A case-insensitive, culture-sensitive compare of whole strings, so "tpd" matches
            // "TPD" but "TPD paths" does not; a null name matches none of the literals.
            return String.Compare(s1, s2, true) == 0;
        }

        /// <summary>
        /// Tried top to bottom with the first match winning; every comparison is an exact match, so
        /// the order only matters if two entries ever compare equal.
        /// </summary>
        private static Icons FindDefaultIcon(String str)
        {
            // Technology Mapping
            if (StringMatches(str, "DESIGN EQUATIONS")) return Icons.TECHM_EQNS_ICON;

            // Pinout
            if (StringMatches(str, "PINOUT INFORMATION")) return Icons.PINOUT_ICON;

            // Timing
            if (StringMatches(str, "Timing Path Analysis")) return Icons.TIMING_ICON;
            // Example: name "Tpd" returns TIMING_TPD_ICON, which IconToString turns into
            // FILE_RPT_TIMING_TPD.
            if (StringMatches(str, "TPD")) return Icons.TIMING_TPD_ICON;
            if (StringMatches(str, "TCO")) return Icons.TIMING_TCO_ICON;
            if (StringMatches(str, "TSU")) return Icons.TIMING_TS_ICON;
            if (StringMatches(str, "TSCS")) return Icons.TIMING_TSCS_ICON;
            if (StringMatches(str, "TEA")) return Icons.TIMING_TEA_ICON;
            if (StringMatches(str, "TER")) return Icons.TIMING_TER_ICON;
            // Exact matching means "TCOEA" is not caught by the earlier "TCO" test.
            if (StringMatches(str, "TCOEA")) return Icons.TIMING_TCOEA_ICON;
            if (StringMatches(str, "TCOER")) return Icons.TIMING_TCOER_ICON;

            // Routing
            if (StringMatches(str, "ROUTING RESOURCE UTILIZATION")) return Icons.ROUTE_UTIL_ICON;

            if (StringMatches(str, "Global Clock Selection")) return Icons.TECHM_GCLOCK_ICON;
            if (StringMatches(str, "IO Register Formation")) return Icons.TECHM_IOREG_ICON;
            if (StringMatches(str, "Global Control Selection")) return Icons.TECHM_GCONTROL_ICON;
            if (StringMatches(str, "Logic To Memory Mapping")) return Icons.TECHM_L2M_ICON;
            if (StringMatches(str, "Technology Mapping")) return Icons.TECHM_ICON;
            // Maps to the shared TECHM_ICON, which yields the same keyword as the other
            // technology-mapping values.
            if (StringMatches(str, "Initial Mapping")) return Icons.TECHM_ICON;
            if (StringMatches(str, "Technology mapping summary")) return Icons.TECHM_MAPPING_ICON;
            // These listing reports all take the equations icon and so get the FILE_RPT_EQUATION
            // keyword.
            if (StringMatches(str, "IO cell listing")) return Icons.TECHM_EQNS_ICON;
            if (StringMatches(str, "Macrocell listing")) return Icons.TECHM_EQNS_ICON;
            if (StringMatches(str, "Cluster memory listing")) return Icons.TECHM_EQNS_ICON;
            if (StringMatches(str, "Channel memory listing")) return Icons.TECHM_EQNS_ICON;
            if (StringMatches(str, "Clock/PLL listing")) return Icons.TECHM_EQNS_ICON;
            if (StringMatches(str, "Design rule checks")) return Icons.DRC_ICON;

            // Placement
            if (StringMatches(str, "Logic block placement")) return Icons.PLACE_LB_ICON;
            if (StringMatches(str, "Cluster memory placement")) return Icons.PLACE_CLUSTER_ICON;
            if (StringMatches(str, "Channel memory placement")) return Icons.PLACE_CHANNEL_ICON;
            if (StringMatches(str, "IO cell placement")) return Icons.PLACE_IO_ICON;
            if (StringMatches(str, "Placement summary")) return Icons.PLACE_SUMMARY_ICON;
            if (StringMatches(str, "Cluster Block Placement summary")) return Icons.PLACE_CLBSUMMARY_ICON;
            if (StringMatches(str, "IO Block Placement summary")) return Icons.PLACE_IOBSUMMARY_ICON;
            if (StringMatches(str, "IO Ampere Usage summary")) return Icons.PLACE_IOAMPSUMMARY_ICON;
            if (StringMatches(str, "Chip resource summary")) return Icons.PLACE_CHIPSUMMARY_ICON;
            // The bare "Placement" section name; longer placement names are matched above.
            if (StringMatches(str, "Placement")) return Icons.PLACE_ICON;

            if (StringMatches(str, "Bitstream Assembly")) return Icons.BITSTREAM_ICON;

            // Unrecognised names get no icon attribute rather than a default one.
            return Icons.NO_ICON;
        }

        /// <summary>
        /// Writes style.Indent spaces, for example 4 gives four spaces; a zero or negative Indent
        /// writes nothing.
        /// </summary>
        private void OutputIndent(CyPrintStyle style)
        {
            if (null != style)
            {
                int amt = style.Indent;
                for (int i = 0; i < amt; i++) m_strm.Write(' ');
            }
        }

        /// <summary>
        /// Converts an icon into the keyword written in the icon attribute. Every value except
        /// DEFAULT_ICON and NO_ICON has a case, and any other integer cast to Icons falls through
        /// to the empty string.
        /// </summary>
        private static string IconToString(Icons icon)
        {
            // NO_ICON would reach the empty-string return even without this test, since it has no
            // case.
            if (icon != Icons.NO_ICON)
                switch (icon)
                {
                    // Technology Mapping
                    case Icons.TECHM_ICON:
                    case Icons.TECHM_INITIAL_ICON:
                    case Icons.TECHM_L2M_ICON:
                    case Icons.TECHM_GCLOCK_ICON:
                    case Icons.TECHM_GCONTROL_ICON:
                    case Icons.TECHM_OPT_ICON:
                    case Icons.TECHM_IOCELLS_ICON:
                    case Icons.TECHM_MACRO_ICON:
                    case Icons.TECHM_CLUSTER_ICON:
                    case Icons.TECHM_CHANNEL_ICON:
                    case Icons.TECHM_PLL_ICON:
                    case Icons.TECHM_IOREG_ICON:
                        // All technology-mapping values share this keyword except the equations
                        // and mapping-summary ones.
                        return "FILE_RPT_TECHM";

                    case Icons.TECHM_EQNS_ICON:
                        return "FILE_RPT_EQUATION";

                    // Summary-style reports from several stages (mapping, chip summary, routing
                    // utilisation) share the utilisation keyword.
                    case Icons.TECHM_MAPPING_ICON:
                        return "FILE_RPT_UTILIZATION";
                    // Placement
                    case Icons.PLACE_ICON:
                    case Icons.PLACE_CLUSTER_ICON:
                    case Icons.PLACE_CHANNEL_ICON:
                    case Icons.PLACE_IO_ICON:
                    case Icons.PLACE_LB_ICON:
                    case Icons.PLACE_SUMMARY_ICON:
                    case Icons.PLACE_CLBSUMMARY_ICON:
                    case Icons.PLACE_IOBSUMMARY_ICON:
                    case Icons.PLACE_IOAMPSUMMARY_ICON:
                        return "FILE_RPT_PLACEMENT";

                    // The chip summary uses the utilisation keyword rather than the placement one
                    // used by the rest of its group.
                    case Icons.PLACE_CHIPSUMMARY_ICON:
                        return "FILE_RPT_UTILIZATION";

                    // Routing
                    case Icons.ROUTING_ICON:
                        return "FILE_RPT_ROUTE";

                    case Icons.ROUTE_UTIL_ICON:
                        return "FILE_RPT_UTILIZATION";

                    // Timing
                    case Icons.TIMING_ICON:
                        return "FILE_RPT_TIMING";
                    // User and pre timing reports both map to the constraints keyword.
                    case Icons.TIMING_USER_ICON:
                        return "FILE_RPT_CONSTRAINTS";
                    case Icons.TIMING_PRE_ICON:
                        return "FILE_RPT_CONSTRAINTS";
                    case Icons.TIMING_TCO_ICON:
                        return "FILE_RPT_TIMING_TCO";
                    case Icons.TIMING_TS_ICON:
                        return "FILE_RPT_TIMING_TS";
                    case Icons.TIMING_TSCS_ICON:
                        return "FILE_RPT_TIMING_TSCS";
                    case Icons.TIMING_TCOEA_ICON:
                        return "FILE_RPT_TIMING_TCOEA";
                    case Icons.TIMING_TCOER_ICON:
                        return "FILE_RPT_TIMING_TCOER";
                    case Icons.TIMING_TPD_ICON:
                        return "FILE_RPT_TIMING_TPD";
                    case Icons.TIMING_TEA_ICON:
                        return "FILE_RPT_TIMING_TEA";
                    case Icons.TIMING_TER_ICON:
                        return "FILE_RPT_TIMING_TER";

                    case Icons.PINOUT_ICON:
                        return "FILE_RPT_PINOUT";

                    case Icons.DRC_ICON:
                        return "FILE_RPT_DRC";

                    case Icons.BITSTREAM_ICON:
                        return "FILE_RPT_BITSTREAM";

                }

            // Reached for NO_ICON, DEFAULT_ICON and any unlisted value; WriteStart then leaves out
            // the icon attribute.
            return "";
        }
    }
}
