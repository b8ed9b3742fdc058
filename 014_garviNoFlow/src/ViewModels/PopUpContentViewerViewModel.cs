/*
 * Holds the visibility flag and the content view model for a content-viewer pop-up, which starts
 * hidden with a new ContentViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class PopUpContentViewerViewModel : ViewModel
    {
        private bool _show;

        private ContentViewModel _contentViewModel;

        public PopUpContentViewerViewModel()
        {
            ContentViewModel = new ContentViewModel();
            Show = false;
        }

        public bool Show
        {
            get { return _show; }
            set { SetProperty(ref _show, value); }
        }

        public ContentViewModel ContentViewModel
        {
            get { return _contentViewModel; }
            set { SetProperty(ref _contentViewModel, value); }
        }

        #region ClickCommand
        public void ClickCloseButton()
        {
            // Writes the field and raises the notification directly, so the notification is sent
            // even when the pop-up is already hidden.
            _show = false;
            RaisePropertyChanged("Show");
        }
        #endregion
    }
}
