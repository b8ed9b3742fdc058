/*
 * Two navigation calls: back to the home screen or the teach-class screen.
 */
namespace Lightwave.Core.Views
{
    public interface IEndClassView
    {
        void NavigateToHomeScreen();
        void NavigateToTeachClassScreen();
    }
}
