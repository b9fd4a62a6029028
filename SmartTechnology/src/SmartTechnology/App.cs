using System;
using System.Windows;

namespace SmartTechnology
{
    /// <summary>
    /// The program's start: the WPF application and its main window.
    /// </summary>
    public sealed class App : Application
    {
        [STAThread]
        public static void Main()
        {
            App app = new App();
            MainWindow window;
            try
            {
                window = new MainWindow();
            }
            catch (SystemException e)
            {
                // MainWindow has restarted the program over a damaged settings file.
                if (e.Message == "SilentlyShutDown")
                    return;
                throw;
            }
            app.Run(window);
        }
    }
}
