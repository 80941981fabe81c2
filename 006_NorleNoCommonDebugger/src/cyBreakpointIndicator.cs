/*
 * Draws a breakpoint in an editor margin. Each indicator wraps one breakpoint at a line of one
 * file and works out its image and colors from the breakpoint's current state each time they are
 * asked for. GetImageIndex maps that state to one of 24 tiles of an image strip, and
 * GetDisplayImage returns that tile. The constructor loads the colors from the indicator settings
 * once and subscribes to SettingsSaving so later saves refresh them; Dispose removes that
 * subscription. The image list is a static field shared by all indicators and rebuilt by each
 * constructor.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Common.Base.Controls;
using NorleNo.Common.Debugger.Properties;
using NorleNo.Framework.DocumentManager;
using NorleNo.Common.Debugger.Controls;

namespace NorleNo.Common.Debugger
{
    /// <summary>
    /// Shows the document name and line in the debugger's variable views.
    /// </summary>
    [DebuggerDisplay("*CanonicalDocName={CanonicalDocName}, *LineNumber={LineNumber}")]
    public class CyBreakpointIndicator : Framework.CyMarginIndicator, ICySpanIndicator, IDisposable
    {
        #region images

        /// <summary>
        /// Three tests narrow the choice. First the breakpoint is conditional or plain, then it is
        /// in error, enabled or disabled, and last the hardware/temporary pair picks one of four
        /// images. A backend error wins over the enabled flag. For example, a software, temporary,
        /// enabled breakpoint with no condition and hit count 1 gets SoftwareBreakpointTemp.
        /// </summary>
        public static int GetImageIndex(CyBreakpoint bpt)
        {
            int index;
            // A hit count of 1 counts as plain, and only values above 1 count as conditional. A
            // null Condition also differs from string.Empty, so it counts as conditional too.
            if ((bpt.Condition != string.Empty)||(bpt.HitCount > 1))
            {
                if (bpt.BackendData == CyReturnedBreakPoint.DATA_ERROR)
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTempConditionError.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.BreakpointConditionError.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTempConditionError.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpointConditionError.Index;
                    }
                }
                else if (bpt.Enabled)
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTempCondition.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.BreakpointCondition.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTempCondition.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpointCondition.Index;
                    }
                }
                else
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTempDisabledCondition.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.BreakpointDisabledCondition.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTempDisabledCondition.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpointDisabledCondition.Index;
                    }
                }
            }
            else
            {
                if (bpt.BackendData == CyReturnedBreakPoint.DATA_ERROR)
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTempError.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.BreakpointError.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTempError.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpointError.Index;
                    }
                }
                else if (bpt.Enabled)
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTemp.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.Breakpoint.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTemp.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpoint.Index;
                    }
                }
                else
                {
                    if ((bpt.Hardware == true) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.BreakpointTempDisabled.Index;
                    }
                    else if ((bpt.Hardware == true) && (bpt.Temporary == false))
                    {
                        index = GarneZaImage.BreakpointDisabled.Index;
                    }
                    else if ((bpt.Hardware == false) && (bpt.Temporary == true))
                    {
                        index = GarneZaImage.SoftwareBreakpointTempDisabled.Index;
                    }
                    else
                    {
                        index = GarneZaImage.SoftwareBreakpointDisabled.Index;
                    }
                }
            }

            return index;
        }

        #endregion

        #region constructor

        /// <summary>
        /// The full name is split into its parts: "C:\src\main.c" gives PersistentName "main.c" and
        /// CanonicalAnchor "C:\src".
        /// </summary>
        public CyBreakpointIndicator(CyBreakpoint bpt, string fullname, int lineNumber)
            :base(lineNumber)
        {
            m_images = new ImageList();
            // AddStrip cuts the strip into tiles of the list's ImageSize, so each GarneZaImage
            // Index used below addresses one tile of this strip.
            m_images.Images.AddStrip( GarneZaImage.Breakpoint.ImageList ); 

            PersistentName = Path.GetFileName(fullname);
            CanonicalAnchor = Path.GetDirectoryName(fullname);

            m_bpt = bpt;
            // The document finds the breakpoint of its mark through this.
            DocumentData = bpt;

            IndicatorSettings.SettingsSaving += new SettingsSavingEventHandler(Default_SettingsSaving);
            // The handler is called once by hand so the colors are set before the first paint, not
            // only after the next settings save.
            Default_SettingsSaving(this, new CancelEventArgs());
        }

        #endregion

        #region ICySpanIndicator Members

        public CySpanIndicatorType Type
        {
            get { return CySpanIndicatorType.Breakpoint; }
        }

        #endregion

        #region accessors

        public CyBreakpoint Breakpoint
        {
            get
            {
                return m_bpt; 
            }
        }

        #endregion

        #region properties

        public Color ForeGround
        {
            get
            {
                // Hardware is read on each call, so changing the breakpoint's type switches
                // between the two color pairs without building a new indicator.
                return (m_bpt.Hardware) ? m_frontColor : m_swFrontColor;
            }
        }
        public Color BackGround
        {
            get
            {
                return (m_bpt.Hardware) ? m_backColor : m_swBackColor;
            }
        }

        public override int Precedence
        {
            get
            {
                // A fixed value that every breakpoint indicator returns.
                return Int32.MaxValue - 3;
            }
        }

        #endregion

        #region settings

        private Properties.CyIndicatorSettings IndicatorSettings
        {
            get
            {
                // The settings are fetched on every access rather than stored in a field.
                return CyApp.AquireSettings<CyIndicatorSettings>();
            }
        }
        /// <summary>
        /// Runs on every settings save and copies both color pairs, so ForeGround and BackGround
        /// follow changes the user makes.
        /// </summary>
        protected void Default_SettingsSaving(object sender, CancelEventArgs e)
        {
            m_backColor = IndicatorSettings.Breakpoint.Background;
            m_frontColor = IndicatorSettings.Breakpoint.Foreground;

            m_swBackColor = IndicatorSettings.SoftwareBreakpoint.Background;
            m_swFrontColor = IndicatorSettings.SoftwareBreakpoint.Foreground;
        }
        #endregion

        public override Image GetDisplayImage()
        {
            int imageIndex = GetImageIndex(m_bpt);

            // Polls every 10 ms, blocking the calling thread, until the shared list exists and
            // holds at least imageIndex images.
            while ((m_images == null) || (m_images.Images.Count < imageIndex))
            {
                Thread.Sleep(10);
            }

            return m_images.Images[imageIndex];
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            // Suppresses the finalizer so the cleanup doesn't run a second time.
            GC.SuppressFinalize(this);
        }

        ~CyBreakpointIndicator()
        {
            // Passes false, so the settings object isn't touched during finalization.
            Dispose(false);
        }

        protected virtual void Dispose(bool wasUser)
        {
            if (wasUser)
            {
                // A new delegate with the same target and method is equal to the one added in the
                // constructor, so this removes that subscription.
                IndicatorSettings.SettingsSaving -= new SettingsSavingEventHandler(Default_SettingsSaving);
            }
        }
        #endregion

        private Color m_backColor;
        private Color m_frontColor;

        private Color m_swBackColor;
        private Color m_swFrontColor;

        private CyBreakpoint m_bpt;
        /// <summary>
        /// Static, so it is shared by every indicator. Each constructor replaces it with a new list
        /// built from the same strip.
        /// </summary>
        private static ImageList m_images;
    }
}
