/*
 * Represents one gallery picture for data binding: a display name, the full file path and a
 * selection flag, each written through SetProperty so bound views are notified. The gallery view
 * models create these from image paths and flip Selected when the user picks an entry.
 */
using garviNo.Cornerstone.Domain;

namespace garviNo.TestBuilder.ViewModels
{
    public class ImageViewModel : Spinnaker.Core.ViewModel
    {
        private string _name;
        private string _path;
        private bool _selected;


        public ImageViewModel(string name, string path)
        {
            _name = name;
            _path = path;
        }

        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                this.SetProperty(() => this.Name, ref _name, value);
            }
        }

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                this.SetProperty(() => this.Path, ref _path, value);
            }
        }

        public bool Selected 
        {
            get
            {
                return _selected;
            }
            set
            {
                this.SetProperty(() => this.Selected, ref _selected, value);
            }
        }
    }
}
