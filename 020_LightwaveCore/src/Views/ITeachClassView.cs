/*
 * Shows class details or that no class was found, toggles waiting, goes to the main screen, and
 * handles a class that cannot start.
 */
namespace Lightwave.Core.Views
{
    public interface ITeachClassView
    {
        void HandleCantStartClass();
        void NavigateToMainScreen();
        void SetNoLogicalClassFound();
        void SetLogicalClassInfo(string className, string classTime, string classPeriod);
        void Waiting(bool wait);
    }
}
