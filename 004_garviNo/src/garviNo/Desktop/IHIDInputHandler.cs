/*
 * Declares initialization and a cursor refresh at integer x and y.
 */
namespace garviNo.Desktop
{
    public interface IHIDInputHandler
    {
        void Initialize();

        void RefreshCursor(int x, int y);
    }
}
