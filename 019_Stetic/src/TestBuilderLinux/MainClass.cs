/*
 * Initializes GTK before any widget exists, reads command-line arguments, builds and shows the
 * main window, then runs the main loop until it quits.
 */
using Gtk;
using garviNo.TestBuilder;

namespace TestBuilderLinux
{
    internal class MainClass
    {
        public static void Main(string[] args)
        {
            Application.Init();

            TBApplication.RetrieveCommandLineArgs();

            MainWindow win = new MainWindow();
            win.Show();
            Application.Run();
        }
    }
}
