using Gtk;

namespace DesktopLinux
{
    /// <summary>
    /// The Desktop program's main window; closing it ends the program.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
            : base(WindowType.Toplevel)
        {
            Title = "Desktop";
            SetDefaultSize(640, 400);
            Add(new Label("Desktop"));
            DeleteEvent += (sender, e) => Gtk.Application.Quit();
        }
    }
}
