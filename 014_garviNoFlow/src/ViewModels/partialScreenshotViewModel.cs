using System;
using System.Drawing;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils;


/**
 * this ViewModel is the model for a new window with a picture and a region selector.
 *
 * As soon as the model is opened, the picture is shown and the user can select the crop area. Accept/Cancel buttons are shown too.
 *
 * Once accepted/refused, the current flow will go back on.
 */
namespace garviNo.Flow.ViewModels
{
	/// <summary>
	/// Shows a screenshot, lets the user choose a crop region, saves the crop and reports the
	/// outcome through the callbacks supplied by setActionData.
	/// </summary>
	public class PartialScreenshotViewModel : FlowViewModel
	{
		// we need to wait until the view is ready before setting image
		bool isViewReady;
		/// <summary>
		/// Holds a file name passed in before OnViewReady; it is shown and cleared once the view is
		/// ready.
		/// </summary>
		string waitingFilename;


		// this are the callbacks that are started when the user click on "Cancel" or "Select"
		Action<String> successCallback;
		Action cancelCallback;
		string currentFileName;  

        public PartialScreenshotViewModel()
		{
            
		}

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            IsTouchModeHeader = (msg.TouchMode) ? "headerAll touchMode" : "headerAll";
        }

		// image path to be shown to be rendered to the user
		public string _ImageSource;
		public string ImageSource
		{
			get { return _ImageSource; }
			set { SetProperty(ref _ImageSource, value, "ImageSource"); }
		}

		/**
		 * is sended when the user has cancel
		*/
		public void DoCropCancel()
		{
            messageRouter.HandleMessage(new EventWindowsPartialScreenshotMessage { Event = EventWindows.Close });
            if (cancelCallback != null)
                cancelCallback();
		}

		/**
		* is sended from JS when the user has selected the crop area
		*/
		public void DoCropOperation(string boundaries)
		{
			// A null selection is handled as a cancel.
			if (boundaries == null)
			{
				DoCropCancel();
				return;
			}

			// Six comma-separated integers are expected: x, y, width, height of the selection,
			// then the natural width and height of the image it was measured on.
			var pieces = boundaries.Split(new char[]{','});

			if (pieces.Length != 6)
			{
				log.Debug("doCropOperation: " + boundaries  + "-> wrong values");
				DoCropCancel();
				return;
			}

			int x = 0;
		    int y = 0;
			int width = 0;
			int height = 0;

			int naturalWidth = 0;
			int naturalHeight = 0;

			try
			{
				x = int.Parse(pieces[0]);
				y = int.Parse(pieces[1]);
				width = int.Parse(pieces[2]);
				height = int.Parse(pieces[3]);

				naturalWidth = int.Parse(pieces[4]);
				naturalHeight = int.Parse(pieces[5]);

				log.Debug("doCropOperation: " + boundaries + "-> " +  x + ", " + y + ", " + width + ", " + height + " (" + naturalWidth + ", " + naturalHeight + ")");

				var origRectangle = new Rectangle(x, y, width, height);

			    // The file is first resized to the natural size, so the selection coordinates line
			    // up with the pixels; currentFileName then points to the resized file.
			    currentFileName = BaseImageUtils.ResizeImage(currentFileName, naturalWidth, naturalHeight);

				// The output is exactly as large as the selection; a width or height of zero or
				// less throws and ends in a cancel.
				var croppedImage = new Bitmap(width, height);

			    using (var image = Image.FromFile(currentFileName) as Bitmap)
				using (var g = Graphics.FromImage(croppedImage))
				{
					// Copies the selected region to (0,0) without scaling; for example
					// x=10,y=20,w=100,h=50 copies that 100x50 block.
					g.DrawImage(image, new Rectangle(0, 0, width, height), origRectangle, GraphicsUnit.Pixel);
				}

				// The output goes next to the source as "<path>cropped.png", for example "a.png"
				// becomes "a.pngcropped.png".
				var finalPath = currentFileName + "cropped.png";
				croppedImage.Save(finalPath);

                // The window is closed before the success callback runs, the same order as in a
                // cancel.
                messageRouter.HandleMessage(new EventWindowsPartialScreenshotMessage { Event = EventWindows.Close });
			    if (successCallback != null)
                    successCallback(finalPath);

			}
			catch (Exception exc)
			{
				// A parse, resize or save failure takes the same cancel path as bad input.
				log.Debug("doCropOperation: " + boundaries + "-> wrong values");
				DoCropCancel();
			}

		}

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization( bool silentChange = false)
        {
            TextTitle = rm.GetString("screenshot_title");
            TextCancel = rm.GetString("screenshot_cancel");
            TextSelect = rm.GetString("screenshot_select");
        }

		public void setActionData(string fileName, Action<String> successCallback, Action cancelCallback)
		{
			currentFileName = fileName;
			this.successCallback = successCallback;
			this.cancelCallback = cancelCallback;

			// If the view is not yet ready, the image is only shown when OnViewReady is called.
			if (isViewReady)
			{
				prepareImage(fileName);
			}
			else
			{
				waitingFilename = fileName;
			}
		}

		private void prepareImage(string fileName)
		{
			ImageSource = fileName;
		}

		public void OnViewReady()
		{
			isViewReady = true;

			if (waitingFilename != null)
			{
				prepareImage(waitingFilename);
				waitingFilename = null;
			}
		}


	    public override void Close()
	    {
	        
	    }


	    private string _textTitle;
	    public string TextTitle
	    {
            get { return _textTitle; }
            set { SetProperty(ref _textTitle, value, "TextTitle"); }
        }

        private string _textSelect;
        public string TextSelect
        {
            get { return _textSelect; }
            set { SetProperty(ref _textSelect, value, "TextSelect"); }
        }

        private string _textCancel;
        public string TextCancel
        {
            get { return _textCancel; }
            set { SetProperty(ref _textCancel, value, "TextCancel"); }
        }
	}
}
