/*
 * Declares a Start and Stop pair with no arguments or results.
 */
namespace garviNo.Desktop
{
    public interface ISoftwareUpdateManager
    {
        void Start();          
        void Stop();
    }
}
