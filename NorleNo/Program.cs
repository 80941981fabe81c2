using System;
using System.Windows.Forms;
using NorleNo.Common.Base;
using NorleNo.Framework;

namespace NorleNo
{
    /// <summary>
    /// Starts the IDE: the application object with the command line, the splash, the framework and
    /// its plug-ins, the default perspective, then the main window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            CyApp app = new CyApp(args);
            app.IsGraphical = true;
            // Mono sets up its font system on first use, which is not safe from two threads at
            // once: use it here, as a form does, before the splash screen's thread does.
            new Form().Dispose();
            CySplashScreen.ShowSplashScreen();
            CySplashScreen.SetMessage("Loading...");

            using (NorleNoFramework fwk = new NorleNoFramework())
            {
                app.AppForm = fwk.Form;
                app.MessageManager.AddAttendedDisplay(new CyStsMsgDispMessageBox(fwk.Form));
                NorleNoFramework.MainFramework = fwk;
                fwk.LoadPlugins();
                fwk.StartNewPerspective(NorleNoFramework.DefaultPerspectiveName);
                CySplashScreen.CloseSplashScreen();
                Application.Run(fwk.Form);
            }
            CyApp.SaveAllSettings();
        }
    }
}
