using Gtk;

namespace FlowLinux
{
    internal class MainClass
    {
        public static void Main(string[] args)
        {
            // GTK must be initialised before any window or web view is created.
            Application.Init();

            FlowMainWindow win = new FlowMainWindow();
            win.Show();
            Application.Run();
        }
    }
}
