/*
 * Sets a home message and enables or disables the teach-class button.
 */
namespace Lightwave.Core.Views
{
    public interface IHomeView
    {
        void SetMessage(string message);
        void SetTeachClassButtonEnabled(bool isEnabled);
    }
}
