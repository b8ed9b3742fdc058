/*
 * Handles the presenter role: disconnection, offering the role, role and language changes, and an
 * IsPresenter flag.
 */
namespace Lightwave.Core.Views
{
    public interface IPresenterView
    {
        void ShowPresenterDisconnectionMessage();
        void OfferPresenter();
        void HandlePresenterChanged();
        bool IsPresenter
        {
            get;
            set;
        }
        void HandleLanguageChanged();
    }
}
