/*
 * Declares the calls that show a drag image in a rectangle, change its image and hide it.
 */
namespace garviNo.Cornerstone.Configuration
{
    public interface IDragDropHandler
    {
        void ShowDraggableImage(int x, int y, int width, int height, string imagePath);
        void HideDraggableImage();
        void UpdateDraggableImage(string imagePath);
    }
}
