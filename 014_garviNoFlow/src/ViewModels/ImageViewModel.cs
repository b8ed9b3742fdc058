/*
 * Bindable item in an image list, holding a display name, a file path and a selection flag; each
 * setter goes through SetProperty so bound views see changes.
 */
using Spinnaker.Core;

namespace garviNo.Flow.ViewModels
{
    public class ImageViewModel: ViewModel
    {
        public ImageViewModel(string name, string path)
        {
            // Fields are set directly, so construction raises no change notifications; Selected
            // starts false.
            _name = name;
            _path = path;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                SetProperty("Name", ref _name, value);
            }
        }
        private string _path;
        public string Path
        {
            get { return _path; }
            set
            {
                SetProperty("Path", ref _path, value);
            }
        }

        private bool _selected;
        public bool Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                SetProperty("Selected", ref _selected, value);
            }
        }
    }
}
