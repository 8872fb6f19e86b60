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

            Application.Run(new AutoDockUI());

        }
    }
}
