/*
 * Declares a single initialization call for window launchers that takes no arguments.
 */
namespace garviNo.Desktop
{
    public interface IWindowLauncher
    {
        void InitWindowLaunchers();
    }
}
