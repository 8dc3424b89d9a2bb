using System;
using System.Windows.Forms;

namespace SharpDesktop
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Configuration config = new Configuration();
            // Backups left behind mean that the last run did not end cleanly
            VirtualDesktopController controller = new VirtualDesktopController(config, WindowRecovery.HasBackups());

            Application.Run(new Pager(config, controller));
            // Runs only after the pager closes, so windows hidden on other desktops become visible
            // again before exit.
            controller.RestoreDesktop();
        }
    }
}
