using System;
using System.Windows.Forms;

namespace LanveTec
{
    static class Program
    {
        /**
         * The main entry point for the application.
         */
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Must be called before any window is created, otherwise it throws.
            Application.SetCompatibleTextRenderingDefault(false);

            // Standing alone, the program is its own host: its version names the registry key
            // that holds the AutoDock and AutoDockTools folders.
            Version version = typeof(Program).Assembly.GetName().Version;
            AutoDockPaths.isAutoDockPresent(version.Major, version.Minor);

            Application.Run(new AutoDockUI());

        }
    }
}
