/*
 * Lists the gallery images found by BaseImageUtils once at construction and lets the user mark one
 * of them, remembering its full path in ExternalResource. selectGalleryImage matches entries by
 * name and updates every entry's Selected flag; resetVM clears the chosen path and all selections.
 * Language changes are routed to ChangeStringsLocalization, which has no strings to update here.
 */
using garviNo.FlowUtils.Services;
using FlowDomain;
using System.Collections.Generic;
using System.IO;
using System.Resources;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBContentGalleryViewModel : TBViewModel
    {
        List<ImageViewModel> _galleryImagePaths = new List<ImageViewModel>();

        private string _externalResource;

        public TBContentGalleryViewModel()
            : base()
        {
            InitilaizeGallery();
        }

        public string ExternalResource
        {
            get
            {
                return _externalResource;
            }
        }

        public IEnumerable<ImageViewModel> GalleryImagePaths
        {
            get
            {
                // Yields the entries built at construction; callers see the list's current
                // contents each time they enumerate.
                lock (GalleryImagePaths)
                {
                    foreach (ImageViewModel imagePath in this._galleryImagePaths)
                        yield return imagePath;
                }
            }
        }

        private void InitilaizeGallery()
        {
            string[] images = BaseImageUtils.GetGalleryImagePaths();
            foreach (string imagePath in images)
            {
                if (!string.IsNullOrWhiteSpace(imagePath))
                {
                    string fullImagePath = imagePath;
                    // The name is the part of the path after the first Gallery folder marker, so
                    // C:\img\Gallery\cats\a.png gives cats\a.png on Windows.
                    string toCompare = "Gallery" + Path.DirectorySeparatorChar;
                    var lastFolderIndex = fullImagePath.IndexOf(toCompare);
                    string fileName = fullImagePath.Substring(lastFolderIndex + toCompare.Length);

                    ImageViewModel image = new ImageViewModel(fileName, fullImagePath);
                    _galleryImagePaths.Add(image);
                }
            }
            this.RaisePropertyChanged(() => this.GalleryImagePaths);
        }

        public void selectGalleryImage(string selectedImage)
        {
            foreach (ImageViewModel image in _galleryImagePaths)
            {
                // All entries whose name equals selectedImage are selected and the rest cleared;
                // with duplicate names the last match's path wins, and with no match
                // ExternalResource keeps its old value.
                if (image.Name.CompareTo(selectedImage) == 0)
                {
                    _externalResource = image.Path;
                    image.Selected = true;
                }
                else
                {
                    image.Selected = false;
                }
            }
        }

        public void UpdateViewModel(FlowQuestionDefinition questionDefinition)
        {
        }

        public void resetVM()
        {
            this._externalResource = string.Empty;
            this.RaisePropertyChanged(() => this.ExternalResource);

            foreach (ImageViewModel image in this._galleryImagePaths)
                image.Selected = false;
            this.RaisePropertyChanged(() => this.GalleryImagePaths);
        }

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
        }
    }
}
