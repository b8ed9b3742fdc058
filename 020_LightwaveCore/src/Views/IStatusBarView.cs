/*
 * Gets the whole status bar state in one update call.
 */
namespace Lightwave.Core.Views
{
    public interface IStatusBarView
    {
        void SendStatusBarUpdate(StatusBarViewState state);
    }
}
