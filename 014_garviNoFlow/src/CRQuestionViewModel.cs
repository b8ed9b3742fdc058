/*
 * Builds and launches a constructed-response (open answer) question from the teacher's settings: a
 * maximum time, a point value, and either a full screenshot or an image picked from a gallery. The
 * time is kept both as text for the spinner and as a TimeSpan in maxtimeTS, and the text setter
 * re-parses it and sets launchQuestion. SetOldInfoQuestion restores the defaults and the last
 * question's values and loads the gallery. SetupQuestion and StartQuestion both build a fresh
 * tempQuestion from the current state, and StartQuestion then hands off to the base class. Ending
 * a question clears the gallery list.
 */
using System;
using System.Globalization;
using System.Resources;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using garviNo.Flow.ViewModels;
using garviNo.FlowUtils.Services;
using FlowDomain;
using System.Collections.Generic;
using System.IO;
using garviNo.Cornerstone.Domain.Entities;


namespace garviNo.Flow
{
    public class CRQuestionViewModel : QuestionViewModel
    {
        /// <summary>
        /// Full path of the picked gallery image; selectGalleryImage sets it, and it is used only
        /// when UsePictureGalery is also true.
        /// </summary>
        private string _externalResource;
        /// <summary>
        /// CSS class string for the screenshot option; UsePictureGalery and SetOldInfoQuestion
        /// switch it between the touch and non-touch variants.
        /// </summary>
        private string _ScreenShotSelected = "screenCapture";
        private string maxTimeSelectedSpinner;
        protected FlowQuestionDefinition questionQuestionDefinition = new FlowQuestionDefinition();

        /// <summary>
        /// Parsed maximum time placed on the built question; it is kept in step with the spinner
        /// text by _validateTimespan and setMaxTimeStr.
        /// </summary>
        private TimeSpan maxtimeTS = new TimeSpan();
        /// <summary>
        /// The question being prepared; SetupQuestion, StartQuestion and EditQuestionForLaunch
        /// replace it, while setMaxTimeStr writes its MaxTime in touch mode.
        /// </summary>
        private FlowQuestion tempQuestion = new FlowQuestion();
        private bool usePictureGalery;
        private string textScreenShot;

        private List<ImageViewModel> _galleryImagePaths = new List<ImageViewModel>();


        public CRQuestionViewModel()
        {
            messageRouter.AddHandler<QuestionEndProcessMessage>(HandleQuestionEndProcessMessage);

        }
        public string ScreenShotSelected
        {
            get { return _ScreenShotSelected; }
            set { SetProperty("ScreenShotSelected", ref _ScreenShotSelected, value); }
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionMaxTimesCo
        {
            get
            {
                return EnumerationUtils.QuestionTimes;
            }
        }

        /// <summary>
        /// Iterator, so the lock on this is taken when enumeration starts and held until it ends or
        /// the enumerator is disposed, not when the property is read.
        /// </summary>
        public IEnumerable<ImageViewModel> GalleryImagePaths
        {
            get
            {
                lock (this)
                {
                    foreach (ImageViewModel imagePath in _galleryImagePaths)
                    {
                        yield return imagePath;
                    }
                }
            }
        }


        public string MaxTimeSelectedSpinnerCo
        {
            get
            {
                return maxTimeSelectedSpinner;
            }
            set
            {
                // Runs before the value is stored, so launchQuestion and maxtimeTS reflect the new
                // text even when it fails to parse and the text is still saved.
                _validateTimespan(value);
                SetProperty<string>("MaxTimeSelectedSpinnerCo", ref maxTimeSelectedSpinner, value);
            }
        }

        public bool UsePictureGalery
        {
            get
            {
                return usePictureGalery;
            }
            set
            {
                // Changing the gallery flag also swaps the screenshot class; adding
                // "disabledCapture" marks the screenshot option as off while the gallery is in
                // use.
                SetProperty<bool>("ScreenShoot", ref usePictureGalery, value);
                if (FlowBaseConfig.TouchMode)
                {
                    ScreenShotSelected = UsePictureGalery ? "screenOptionsTouch disabledCapture" : "screenOptionsTouch";
                }
                else
                {
                    ScreenShotSelected = UsePictureGalery ? "screenCapture disabledCapture" : "screenCapture";
                }
            }

        }
        public string TextScreenShot
        {
            get
            {
                return textScreenShot;
            }
            set
            {
                SetProperty("TextScreenShot", ref textScreenShot, value);
            }
        }


        /// <summary>
        /// The index from the view is 1-based, so "3" picks _galleryImagePaths[2]; text that is not
        /// a number makes Int32.Parse throw.
        /// </summary>
        public void selectGalleryImage(String selectedImage)
        {
            int imageIndex = Int32.Parse(selectedImage);
            _externalResource = _galleryImagePaths[imageIndex - 1].Path;
        }

        
        private void InitilaizeGallery()
        {
            // Replaced rather than cleared, so a GalleryImagePaths enumeration already in progress
            // keeps walking the old list.
            _galleryImagePaths = new List<ImageViewModel>();
            string[] galleryPathsTest = BaseImageUtils.GetGalleryImagePaths();
            foreach (string galleryPath in galleryPathsTest)
            {
                if (string.IsNullOrWhiteSpace(galleryPath))
                {
                    continue;
                }
                //parse out the image name from the string.
                string imagePath = galleryPath;
                // The display name is whatever follows "Gallery" plus the platform separator, so a
                // path ending in Gallery\cat.png gives "cat.png". If the chunk is absent, IndexOf
                // returns -1 and the cut starts at galleryChunk.Length - 1.
                string galleryChunk = "Gallery" + Path.DirectorySeparatorChar;
                int galleryIndex = imagePath.IndexOf(galleryChunk);
                string imageName = imagePath.Substring(galleryIndex + galleryChunk.Length);
                ImageViewModel image = new ImageViewModel(imageName, imagePath);
                _galleryImagePaths.Add(image);
            }
            RaisePropertyChanged("GalleryImagePaths");
            // Asks the page script to rebuild its image selector after the list change has been
            // raised.
            ExecuteScriptFunction("constructedSelectorImage");
        }

        public void UpTime()
        {
            TimeSpan tim;
            tim = new TimeSpan();//set default timespan value in case of parse exception
            try
            {
                // Unparsable text leaves tim at zero, so the step is taken from 0 seconds; for
                // example "00:01:30" passes 90 to addTime.
                tim = TimeSpan.Parse(MaxTimeSelectedSpinnerCo);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            double totalSeconds = EnumerationUtils.addTime(tim.TotalSeconds);

            // The result is truncated to whole seconds before it is written back through
            // setMaxTimeStr.
            setMaxTimeStr(new TimeSpan(0, 0, (int)totalSeconds));
            RaisePropertyChanged("MaxTimeSelectedSpinner");

        }

        public void DownTime()
        {
            TimeSpan tim;
            tim = new TimeSpan();//set default timespan value in case of parse exception
            try
            {
                tim = TimeSpan.Parse(MaxTimeSelectedSpinnerCo);
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            // Same flow as UpTime, but the step comes from takeTime.
            double totalSeconds = EnumerationUtils.takeTime(tim.TotalSeconds);

            setMaxTimeStr(new TimeSpan(0, 0, (int)totalSeconds));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }


        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            maxtimeTS = timeSpanToSet;
            // This goes through the property setter, which parses TimeSpan.ToString output back
            // and so sets launchQuestion to true.
            MaxTimeSelectedSpinnerCo = timeSpanToSet.ToString();


            if (FlowBaseConfig.TouchMode && tempQuestion != null)
            {
                // In touch mode the time is also pushed straight into the question already being
                // built.
                tempQuestion.getQuestionDefinition().MaxTime = timeSpanToSet;
            }

        }

        public void SetOldInfoQuestion()
        {

            _galleryImagePaths = new List<ImageViewModel>();
            RaisePropertyChanged("GalleryImagePaths");
            // The setter also resets ScreenShotSelected; the next line sets it explicitly as well.
            UsePictureGalery = false;
            RaisePropertyChanged("UsePictureGalery");
            ScreenShotSelected = FlowBaseConfig.TouchMode ? "screenOptionsTouch" : "screenCapture";

            InitilaizeGallery();

            FlowSession fs = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            FlowQuestion fq = (FlowQuestion)fs.GetLastQuestion();
            // The default is 90 seconds and stays in place when the session has no previous
            // question.
            maxtimeTS = new TimeSpan(0, 0, 90);
            MaxTimeSelectedSpinnerCo = maxtimeTS.ToString();

            // The base setup for the constructed-response type runs before the last question's
            // values are copied over.
            SetOldInfoQuestionMessage(QuestionType.ConstructedResponse);
            if (fq == null)
            {
                return;
            }
            int time = 90;
            // TotalSeconds is formatted as text and parsed back: 45 gives 45, but a fractional
            // value such as 45.5 fails to parse, and TryParse then sets time to 0.
            Int32.TryParse(fq.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out time);
            maxtimeTS = new TimeSpan(0, 0, time);
            MaxTimeSelectedSpinnerCo = maxtimeTS.ToString();
            QuestionValue = fq.getQuestionDefinition().Value.ToString();
            tQuestionValue = fq.getQuestionDefinition().Value.ToString();
        }

        protected override FlowQuestion SetupQuestion()
        {
            // If launchQuestion is false, this returns an empty new FlowQuestion, because
            // tempQuestion is replaced before the early return.
            EditQuestionForLaunch();
            return tempQuestion;
        }
        protected override void SetTime(TimeSpan time)
        {
            setMaxTimeStr(time);
        }
        protected override QuestionType PrepQuestionForStart()
        {
            return QuestionType.ConstructedResponse;
        }
        protected override void SetCorrectInfoDropDownMC(String val)
        {
            return;
        }

        public override void StartQuestion(bool usePartialScreenshot)
        {

            double qvalue = 0;
            tempQuestion = new FlowQuestion();
            FlowSession fs = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // Any number style in the current culture is accepted; on failure qvalue is 0.
            double.TryParse(QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out qvalue);



            // The time text failed to parse, so no question is built and base.StartQuestion is not
            // called.
            if (!launchQuestion)
            {
                return;
            }

            //the teacher selection is 0 indicating no correct answer.
            FlowAnswer correctAnswerFlowObject = new FlowAnswer()
            {
                InternalId = "0",
                Answer = string.Empty,
                DisplayValue = string.Empty,
                IsCorrect = false,
                PercentValue = 0
            };



            //Gallery
            if (!UsePictureGalery || _externalResource == null)
            {
                // The gallery image is used only when the flag is on and an image has been picked;
                // otherwise a full screenshot is taken.
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            }
            else
            {
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.Unknown;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.File;
                tempQuestion.getQuestionDefinition().QuestionExtContent = _externalResource;
                tempQuestion.getQuestionDefinition().QuestionContentType = FlowContentType.Image;
                // The image file is also embedded as Base64 text in the question definition.
                tempQuestion.getQuestionDefinition().questionEmbedded = BaseImageUtils.FilenameToBase64(_externalResource, false);
            }
            // Set after the branch, so every question carries a file external content type
            // whatever the screenshot choice.
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.File;
            tempQuestion.getQuestionDefinition().Stem = Title;
            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.ConstructedResponse;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = 0;
            tempQuestion.getQuestionDefinition().UseLetters = false;
            tempQuestion.getQuestionDefinition().Value = qvalue;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
            tempQuestion.getQuestionDefinition().Answers.Add(correctAnswerFlowObject);

            // The base class launches the question after the definition is complete.
            base.StartQuestion(usePartialScreenshot);
        }

        public void EndQuestion()
        {

        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
            //does nothing since the view is different for touch mode and the view will 
            //re initialize when selected.
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Sets the launch gate: "00:01:30" parses and allows launch, while "abc" blocks it and
        /// leaves maxtimeTS at its previous value.
        /// </summary>
        private void _validateTimespan(string value)
        {
            try
            {
                maxtimeTS = TimeSpan.Parse(value);
                launchQuestion = true;
            }
            catch (Exception)
            {
                launchQuestion = false;
            }
        }

        private void HandleQuestionEndProcessMessage(QuestionEndProcessMessage msg)
        {
            // GalleryImagePaths is an iterator and never null, so in practice only the backing
            // list is checked.
            if (GalleryImagePaths == null || _galleryImagePaths == null) return;

                // Only the list is emptied; _externalResource still holds the last picked image
                // path.
                _galleryImagePaths = new List<ImageViewModel>();
            RaisePropertyChanged("GalleryImagePaths");
        }

        private void EditQuestionForLaunch()
        {
            double qvalue = 0;
            tempQuestion = new FlowQuestion();
            FlowSession fs = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            double.TryParse(QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out qvalue);


            if (!launchQuestion)
            {
                return;
            }

            //the teacher selection is 0 indicating no correct answer.
            FlowAnswer correctAnswerFlowObject = new FlowAnswer()
            {
                InternalId = "0",
                Answer = string.Empty,
                DisplayValue = string.Empty,
                IsCorrect = false,
                PercentValue = 0
            };



            //Gallery
            if (!UsePictureGalery || _externalResource == null)
            {
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
            }
            else
            {
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.Unknown;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.File;
                tempQuestion.getQuestionDefinition().QuestionExtContent = _externalResource;
                tempQuestion.getQuestionDefinition().QuestionContentType = FlowContentType.Image;
                tempQuestion.getQuestionDefinition().questionEmbedded = BaseImageUtils.FilenameToBase64(_externalResource, false);
            }
            tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.File;
            tempQuestion.getQuestionDefinition().Stem = Title;
            tempQuestion.getQuestionDefinition().QuestionType = QuestionType.ConstructedResponse;
            tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
            tempQuestion.getQuestionDefinition().Penalty = 0;
            tempQuestion.getQuestionDefinition().UseLetters = false;
            tempQuestion.getQuestionDefinition().Value = qvalue;
            tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
            tempQuestion.getQuestionDefinition().Answers.Add(correctAnswerFlowObject);
        }

    }
}
