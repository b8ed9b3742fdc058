/*
 * Captures screenshots of the projected screen, or composes them from a constructed-response image
 * plus annotation commands, and stores each one as a lesson screenshot record. Each record has
 * background, full and thumbnail PNG files and a binary file of annotation commands.
 * CaptureScreenshot creates the record on the main thread, writes the files and may then make the
 * new screenshot current and display it. Navigation looks records up by zero-based order within
 * the current teaching session and sets CurrentScreenshotId, whose setter reloads order, size,
 * background id and type into cached fields that GetStatus and the public properties read. Display
 * steps fire the status event and add usage entries keyed by the teaching session id, and most
 * services are resolved from the application container at each use.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.Serialization.Formatters.Binary;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using static garviNo.Cornerstone.DomainLibrary.SessionWork;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.SRS;
using garviNo.Desktop.Annotation;
using garviNo.Starfish.UsageReporting;
using Lightwave.Core;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
    /// <summary>
    /// Manages screen captures, display, and new screencapture requests
    /// </summary>
    public partial class ScreenshotManager : IScreenshotManager
    {
        /// <summary>
        /// Reference annotation canvas size for constructed-response captures. CaptureScreenshot
        /// records it as the original size when a background is supplied, and the composing
        /// overload of GetBitmaps loads the commands against the same size, so the two uses must
        /// change together.
        /// </summary>
        private const int ConstructedResponseAnnotationWidth = 1024;
        private const int ConstructedResponseAnnotationHeight = 768;
        /// <summary>
        /// Backing value for TotalScreenshots. It is overwritten with a fresh database count on
        /// every read, so it only holds the last count returned.
        /// </summary>
        private int totalScreenshots;
        /// <summary>
        /// Cached details of the current screenshot. GetCurrentScreenshot fills them when the id
        /// changes, and CaptureScreenshot and SaveCurrentScreenshot also fill them; GetStatus and
        /// the public properties read them without going to the database.
        /// </summary>
        private LessonScreenshotType currentScreenshotType = LessonScreenshotType.Manual;
        private Guid currentBackgroundImageId;
        private int currentScreenshotOrder;
        private int currentScreenshotWidth;
        private int currentScreenshotHeight;
        /// <summary>
        /// Guid.Empty means no screenshot is current. GetStatus then reports number 0 and type
        /// Manual, and navigation does nothing.
        /// </summary>
        private Guid currentScreenshotId;
        /// <summary>
        /// Every capture, count and navigation step reads CurrentTeachingSession from this
        /// controller to scope screenshots to the active session.
        /// </summary>
        private ISrsSessionController srsSessionController;
        /// <summary>
        /// These static services are resolved once at type initialization and shared by all
        /// instances.
        /// </summary>
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ScreenshotManager));

        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        /// <summary>
        /// Initializes a new instance of the ScreenshotManager class
        /// </summary>
        public ScreenshotManager()
        {
            // Resolved per instance, unlike the static logging and usage services above.
            srsSessionController = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
        }

        #region Events

        /// <summary>
        /// Gets fired when the manager changes its status
        /// </summary>
        public event EventHandler<ScreenshotManagerStatusChangedEventArgs> ScreenshotManagerStatusChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the id of the currently displayed screenshot
        /// </summary>
        private Guid CurrentScreenshotId
        {
            get { return currentScreenshotId; }
            // Only a real change triggers GetCurrentScreenshot, which reloads order, size,
            // background id and type into the cache. Assigning the same id leaves the cache
            // untouched.
            set {
                if (value != currentScreenshotId)
                {
                    currentScreenshotId = value;
                    GetCurrentScreenshot();
                }
            }
        }

        /// <summary>
        /// Gets the current screenshot order number
        /// </summary>
        public int CurrentScreenshotOrder { get { return currentScreenshotOrder; } }

        /// <summary>
        /// Gets the current screenshot annotation width
        /// </summary>
        public int CurrentScreenshotWidth { get { return currentScreenshotWidth; } }

        /// <summary>
        /// Gets the current screenshot annotation height
        /// </summary>
        public int CurrentScreenshotHeight { get { return currentScreenshotHeight; } }

        /// <summary>
        /// Gets the current screenshot type
        /// </summary>
        public LessonScreenshotType CurrentScreenshotType { get { return currentScreenshotType; } }

        /// <summary>
        /// Gets the current screenshot background image id
        /// </summary>
        public Guid CurrentBackgroundImageId { get { return currentBackgroundImageId; } }

        /// <summary>
        /// Gets the total number of screenshots stored for the current lesson
        /// </summary>
        public int TotalScreenshots
        {
            // Each read runs a count query through GetScreenshotCount, so every condition or
            // status build that reads this property goes to the database.
            get
            {
                totalScreenshots = GetScreenshotCount();
                return totalScreenshots;
            }
            private set { totalScreenshots = value; }
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Advances the view forward one screenshot
        /// </summary>
        public void NextScreenshot()
        {
            // Orders are zero-based. With 5 screenshots the last has order 4, so 4 + 1 < 5 fails
            // and the view stays where it is.
            ILessonScreenshot currentScreenshot = GetCurrentScreenshot();
            if (currentScreenshot != null && currentScreenshot.Order + 1 < TotalScreenshots)
            {
                // The id from before the move is kept so it can be reinstated if selection leaves
                // no current id; otherwise the selected screenshot is displayed.
                var screenshotId = currentScreenshot.Id;
                SelectScreenshot(currentScreenshot.Order + 1);
                if (CurrentScreenshotId == Guid.Empty) CurrentScreenshotId = screenshotId;
                else ShowCurrentScreenshot();
            }
        }

        /// <summary>
        /// Reverts the view backward one screenshot
        /// </summary>
        public void PreviousScreenshot()
        {
            // Order 0 is the first screenshot, so stepping back stops there.
            ILessonScreenshot currentScreenshot = GetCurrentScreenshot();
            if (currentScreenshot != null && currentScreenshot.Order > 0)
            {
                var screenshotId = currentScreenshot.Id;
                SelectScreenshot(currentScreenshot.Order - 1);
                if (CurrentScreenshotId == Guid.Empty) CurrentScreenshotId = screenshotId;
                else ShowCurrentScreenshot();
            }
        }

        /// <summary>
        /// Moves directly to a particular screenshot in the lesson
        /// </summary>
        /// <param name="order">The order of the screenshot</param>
        public void GoToScreenshot(int order)
        {
            // No range check is made here. For an order with no screenshot, SelectScreenshot only
            // logs, the id stays the same, and the current screenshot is shown again.
            ILessonScreenshot currentScreenshot = GetCurrentScreenshot();
            if (currentScreenshot != null)
            {
                var screenshotId = currentScreenshot.Id;
                SelectScreenshot(order);
                if (CurrentScreenshotId == Guid.Empty) CurrentScreenshotId = screenshotId;
                else ShowCurrentScreenshot();
            }
        }

        /// <summary>
        /// Loads the current record in a read-only session and, as a side effect, refreshes the
        /// cached order, size, background id and type. Returns null without querying when no id is
        /// set.
        /// </summary>
        private ILessonScreenshot GetCurrentScreenshot()
        {
            ILessonScreenshot result = null;
            if (CurrentScreenshotId != Guid.Empty)
            {
                ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
                                                                 {
                                                                     result = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().GetById(CurrentScreenshotId);
                                                                     currentScreenshotOrder = result.Order;
                                                                     currentScreenshotWidth = result.OriginalWidth;
                                                                     currentScreenshotHeight = result.OriginalHeight;
                                                                     currentBackgroundImageId = result.BackgroundImageId;
                                                                     currentScreenshotType = result.ScreenshotType;
                                                                 });
            }
            return result;
        }

        #endregion

        #region Saving and Loading

        /// <summary>
        /// Saves the current annotation meta commands to the file for the ILessonScreenshot
        /// </summary>
        /// <param name="screenshot"></param>
        public void SaveMetaCommands(ILessonScreenshot screenshot, IList<IAnnotationMetaCommand> metasToSave)
        {
            // The file name comes from the screenshot id, and FileMode.Create replaces any earlier
            // file for that id, so each save writes the whole list anew.
            using (FileStream stream = new FileStream(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetMetaCommandsFilename(screenshot.Id),
                                          FileMode.Create, FileAccess.ReadWrite))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                IList<IAnnotationMetaCommand> metas = metasToSave;
                // The list is written with BinaryFormatter, so every command object in it must be
                // serializable, and LoadMetaCommands reads it back with the same formatter.
                formatter.Serialize(stream, metas);
            }
        }

        /// <summary>
        /// Loads the annotation meta commands from the file for the currently
        /// loaded screenshot
        /// </summary>
        public IList<IAnnotationMetaCommand> LoadMetaCommands()
        {
            // Reads the file for the cached current id. FileMode.Open throws FileNotFoundException
            // when none was saved, and the cast expects the list written by SaveMetaCommands.
            IList<IAnnotationMetaCommand> metas;
            using (
                FileStream stream = new FileStream(
                    ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetMetaCommandsFilename(currentScreenshotId),
                    FileMode.Open, FileAccess.Read))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                metas = (IList<IAnnotationMetaCommand>)formatter.Deserialize(stream);
            }

            return metas;
        }

        #endregion

        #region Screenshot Handling

        /// <summary>
        /// Captures, stores, and displays a new screenshot as displayed from the projected screen
        /// </summary>
        public bool CaptureScreenshot(LessonScreenshotType lessonScreenshotType)
        {
            // Manual-style captures go through the private chain with no question and no image
            // handler.
            return CaptureScreenshot(lessonScreenshotType, null, null);
        }

        /// <summary>
        /// Captures, stores, and displays a new screenshot as displayed from the projected screen
        /// </summary>
        /// <param name="lessonScreenshotType">The type of screenshot</param>
        public bool CaptureScreenshot(LessonScreenshotType lessonScreenshotType, ITeachingSessionQuestion sessionQuestion)
        {
            return CaptureScreenshot(lessonScreenshotType, sessionQuestion, null);
        }

        private bool CaptureScreenshot(
            LessonScreenshotType lessonScreenshotType, 
            ITeachingSessionQuestion sessionQuestion, 
            Action<Bitmap> customImageHandler)
        {
            // Supplies the active annotation commands as metadata and no background, so the images
            // are taken from the video feed rather than composed.
            return CaptureScreenshot(
                lessonScreenshotType, 
                sessionQuestion, 
                null, 
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().ActiveAnnotationMetaCommands,
                customImageHandler);
        }

        private bool CaptureScreenshot(
            LessonScreenshotType lessonScreenshotType, 
            ITeachingSessionQuestion sessionQuestion, 
            Bitmap background,
            IList<IAnnotationMetaCommand> metaData,
            Action<Bitmap> customImageHandler)
        {
            try
            {
                // Without a current teaching session, no record, file or image is created.
                if (srsSessionController.CurrentTeachingSession != null)
                {
                    // Three fresh ids name the background, full and thumbnail PNG files under
                    // ImageRefs. The same ids are stored on the record so SaveCurrentScreenshot
                    // can rebuild the paths later.
                    Guid bkgImageFileId = Guid.NewGuid();
                    string bkgImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(@"ImageRefs", bkgImageFileId, @".png");
                    Guid fullImageFileId = Guid.NewGuid();
                    string fullImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(@"ImageRefs", fullImageFileId, @".png");
                    Guid thumbImageFileId = Guid.NewGuid();
                    string thumbImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(@"ImageRefs", thumbImageFileId, @".png");
                    // A copy of the command list is taken now, so the file written below holds the
                    // commands as they were when capture started. A null list makes this
                    // constructor throw, and the capture then returns false.
                    IList<IAnnotationMetaCommand> metasToSave = new List<IAnnotationMetaCommand>(metaData);

                    // Live captures record the platform screen size as the annotation size.
                    var currentAnnotationWidth = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ScreenWidth;
                    var currentAnnotationHeight = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ScreenHeight;
                    if (background != null)
                    {
                        //HACK: since we are basing this image off a screenshot for constructed response annotation, we have to make 
                        //our assumption on the size of the original annotation window at the time the screenshot was taken
                        currentAnnotationWidth = ConstructedResponseAnnotationWidth;
                        currentAnnotationHeight = ConstructedResponseAnnotationHeight;
                    }

                    // The next order number is read in its own transaction, before the main-thread
                    // work, and becomes the new record's Order.
                    var ssOrder = 0;
                    ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                         {
                             ssOrder = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().GetNextOrder(srsSessionController.CurrentTeachingSession.Id);
                         });

                    // The remaining work, including record creation, image capture and display,
                    // runs through InvokeOnMainThread, where the annotation window and video feed
                    // are accessed.
                    ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() =>
                    {
                        ILessonScreenshot screenshot = null;
                        //Create the screenshot and add a place in the data store
                        ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                                                                         {
                                                                             // The record takes the three file ids, the
                                                                             // annotation size and order chosen above, and the
                                                                             // teaching session reloaded through this persistence
                                                                             // session.
                                                                             screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().Create();
                                                                             screenshot.BackgroundImageId = bkgImageFileId;
                                                                             screenshot.FullImageId = fullImageFileId;
                                                                             screenshot.ThumbImageId = thumbImageFileId;
                                                                             screenshot.OriginalWidth = currentAnnotationWidth;
                                                                             screenshot.OriginalHeight = currentAnnotationHeight;
                                                                             screenshot.Order = ssOrder;
                                                                             screenshot.TeachingSession = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(srsSessionController.CurrentTeachingSession.Id);
                                                                             screenshot.ScreenshotType = lessonScreenshotType;
                                                                             ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().Save(screenshot);
                                                                             // The caller's question gets the screenshot and is
                                                                             // stored through this session, so it keeps the row's
                                                                             // new version for its later saves (the responses).
                                                                             if (sessionQuestion != null)
                                                                             {
                                                                                 sessionQuestion.Screenshot = screenshot;
                                                                                 session.Reassociate(sessionQuestion);
                                                                             }
                                                                             // The cache is updated for the new record, but the
                                                                             // current id is not changed here; it only moves to
                                                                             // the new screenshot further down.
                                                                             currentScreenshotWidth = currentAnnotationWidth;
                                                                             currentScreenshotHeight = currentAnnotationHeight;
                                                                             currentScreenshotType = lessonScreenshotType;
                                                                             currentBackgroundImageId = bkgImageFileId;
                                                                             currentScreenshotOrder = ssOrder;
                                                                         });

                        //save the meta commands
                        SaveMetaCommands(screenshot, metasToSave);

                        log.Debug("Creating screenshot with " + metasToSave.Count + " metas ...");

                        Bitmap bkgImage;
                        Bitmap fullImage;
                        Bitmap thumbImage;
                        // A supplied background marks a constructed response. The full image is
                        // that background with the commands drawn over it, and the stored
                        // background is a clone, so disposing it below leaves the caller's bitmap
                        // intact.
                        if (background != null)
                        {
                            //create our screenshot images from annotation on top of the creation background image
                            GetBitmaps(background, metaData, out fullImage, out thumbImage);

                            bkgImage = (Bitmap)background.Clone();
                        }
                        else
                        {
                            // Otherwise both an annotated frame and a frame without drawings come
                            // from the video feed, with the optional handler applied to each.
                            GetBitmaps(false, out bkgImage, out fullImage, out thumbImage, customImageHandler);
                        }
                        // Files are written, and the screenshot shown, only when all three bitmaps
                        // exist.
                        if (bkgImage != null && fullImage != null && thumbImage != null)
                        {
                            //Save our images to file
                            bkgImage.Save(bkgImageFilename);
                            fullImage.Save(fullImageFilename);
                            thumbImage.Save(thumbImageFilename);

                            // With no annotation window, the new screenshot is stored but neither
                            // made current nor displayed.
                            IAnnotationManager annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
                            if (annotationManager.ActiveAnnotationWindow != null)
                            {
                                // In the White view, the new screenshot is not made current; only
                                // the view's dirty flag is cleared.
                                if (annotationManager.CurrentView != AnnotationViews.White)
                                {
                                    //Show the fresh new screenshot
                                    CurrentScreenshotId = screenshot.Id;
                                    ShowCurrentScreenshot();
                                }
                                else
                                {
                                    annotationManager.CurrentViewIsDirty = false;
                                }
                            }

                            // Subscribers are notified even when the new screenshot was not
                            // displayed, so the count they see includes it.
                            OnScreenshotManagerStatusChanged();

                            //Send out the captured screenshot for dashboard
                            var router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                            // The full image goes to the router, and the three bitmaps are
                            // disposed right after HandleMessage returns.
                            router.HandleMessage(new ScreenshotCapturedMessage()
                            {
                                Screenshot = fullImage
                            });

                            bkgImage.Dispose();
                            fullImage.Dispose();
                            thumbImage.Dispose();

                            log.Debug("Created screenshot");
                        }
                        else
                        {
                            log.Debug("Failed to create screenshot because no annotation window is currently set");
                        }
                    });
                }

                // The usage entry carries CurrentScreenshotId, which names the new screenshot only
                // if the steps above made it current.
                usageLog.Add(usageRepository.Create(
                    "SESSIONID",
                    srsSessionController.CurrentTeachingSession.Id.ToString(),
                    "SESSION_SCREENCAPTURE",
                    string.Format("ID [{0}], Type [{1}]", CurrentScreenshotId.ToString(), lessonScreenshotType.ToString())));

                log.Debug("Successful screenshot capture");
                return true;
            }
            catch (Exception e)
            {
                // Any exception on this path is logged as a warning and reported as false instead
                // of being rethrown.
                log.Warn("Failed to create screenshot", e);
                return false;
            }
        }

        /// <summary>
        /// Creates a new constructed-response screenshot based on an image and annotation data
        /// </summary>
        /// <param name="background">The constructed response submission image</param>
        /// <param name="annotationMetaData">The list of annotation meta commands</param>
        /// <param name="sessionQuestion">The session question</param>
        public bool CaptureConstructedResponse(Bitmap background, IList<IAnnotationMetaCommand> annotationMetaData, ITeachingSessionQuestion sessionQuestion)
        {
            // Uses the MultiUserOrConstructedResponse type with the caller's bitmap and commands,
            // so the image is composed at the 1024 by 768 reference size instead of captured.
            return CaptureScreenshot(
                LessonScreenshotType.MultiUserOrConstructedResponse, 
                sessionQuestion, 
                background, 
                annotationMetaData,
                null);
        }

        /// <summary>
        /// Saves the current screenshot's annotation
        /// </summary>
        public void SaveCurrentScreenshot()
        {
            // With no current screenshot there is nothing to update.
            if (CurrentScreenshotId != Guid.Empty)
            {
                // Runs through the active annotation window's Invoke, so that window must be set
                // whenever a screenshot is current.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().ActiveAnnotationWindow.Invoke(() =>
                {
                    log.Debug("Saving current screenshot");
                    Bitmap bkgImage;
                    Bitmap fullImage;
                    Bitmap thumbImage;
                    // Passing true skips the background capture. The stored background stays as
                    // first captured, and only the full and thumbnail images are replaced.
                    GetBitmaps(true, out bkgImage, out fullImage, out thumbImage, null);
                    if (fullImage != null && thumbImage != null)
                    {
                        //Save our annotations to the data store
                        IAnnotationManager annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();

                        ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                        {
                            // The files are rewritten under the image ids already on the record,
                            // so the new images replace the old ones under the same names.
                            ILessonScreenshot screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().GetById(CurrentScreenshotId);
                            //Save our images to file
                            string fullImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(@"ImageRefs", screenshot.FullImageId, @".png");
                            fullImage.Save(fullImageFilename);
                            string thumbImageFilename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename(@"ImageRefs", screenshot.ThumbImageId, @".png");
                            thumbImage.Save(thumbImageFilename);

                            //save the set width/height of the annotation to determine the view port size (since we could be in projector mode or PillarBox/Letterbox Mode)
                            var width = annotationManager.Size.Width;
                            var height = annotationManager.Size.Height;
                            // The record and the cache take the annotation manager's current size,
                            // which becomes the reference size for the commands saved below.
                            screenshot.OriginalWidth = width;
                            screenshot.OriginalHeight = height;
                            currentScreenshotWidth = width;
                            currentScreenshotHeight = height;

                            // Overwrites this screenshot's command file with the currently active
                            // commands.
                            SaveMetaCommands(screenshot, annotationManager.ActiveAnnotationMetaCommands);
                        });
                        thumbImage.Dispose();
                    }
                    //Show the fresh new screenshot
                    ShowCurrentScreenshot();
                });
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Selects and displays the last screenshot in the lesson
        /// </summary>
        public void ActivateScreenshot()
        {
            // When nothing is current, the last screenshot of the session is loaded; otherwise the
            // current one is redisplayed.
            if (CurrentScreenshotId == Guid.Empty) GoToLastScreenshot();
            else ShowCurrentScreenshot();
        }

        /// <summary>
        /// Gets how many screenshots have been taken in the current session
        /// </summary>
        /// <returns>The total number of screenshots</returns>
        private int GetScreenshotCount()
        {
            // Stays 0 when there is no teaching session, and also when the count query throws,
            // since that error is only logged.
            int count = 0;

            if (srsSessionController.CurrentTeachingSession == null) return 0;

            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                                                             {
                                                                                  try
                                                                                  {
                                                                                      count = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>().GetScreenshotCount(srsSessionController.CurrentTeachingSession.Id);
                                                                                  }
                                                                                  catch (Exception ex)
                                                                                  {
                                                                                      log.Error("Failed to load screenshot from database", ex);
                                                                                  }
                                                              });
            return count;
        }

        /// <summary>
        /// Captures a background image of the current screenshot
        /// </summary>
        /// <returns></returns>
        public Bitmap CaptureScreenBitmap()
        {
            // Delegates to the active annotation window and changes no stored screenshot.
            return ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().ActiveAnnotationWindow.CaptureScreen();
        }

        /// <summary>
        /// Gets the status of the Screenshot Manager
        /// </summary>
        /// <returns></returns>
        public ScreenshotManagerStatus GetStatus()
        {
            // CurrentScreenshotNumber is one-based, so order 0 reports 1 and 0 means no current
            // screenshot. ScreenshotCount reads TotalScreenshots and so queries the database.
            return new ScreenshotManagerStatus
            {
                CurrentScreenshotNumber = (CurrentScreenshotId == Guid.Empty ? 0 : currentScreenshotOrder + 1),
                ScreenshotCount = TotalScreenshots,

                ScreenshotType = (CurrentScreenshotId == Guid.Empty ? LessonScreenshotType.Manual
                    : currentScreenshotType),
            };
        }

        #endregion

        protected virtual void OnScreenshotManagerStatusChanged()
        {
            // The status, including its count query, is built only when at least one handler is
            // subscribed.
            if (ScreenshotManagerStatusChanged != null) ScreenshotManagerStatusChanged(this, new ScreenshotManagerStatusChangedEventArgs(GetStatus()));
        }
        /// <summary>
        /// Grabs frames on the main thread and returns clones that the caller owns. With
        /// thumbImageOnly true, the background output stays null, while the full and thumbnail
        /// images are still produced.
        /// </summary>
        private void GetBitmaps(bool thumbImageOnly, out Bitmap backgroundImage, out Bitmap fullImage, out Bitmap thumbImage, Action<Bitmap> customImageHandler)
        {
            // Out parameters cannot be used inside a lambda, so they are assigned here and the
            // lambda fills the local bitmaps instead.
            backgroundImage = null;
            fullImage = null;
            thumbImage = null;

            IAnnotationManager annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
            Bitmap background = null;
            Bitmap full = null;
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() =>
                                                        {
                                                            // Cursors are hidden so they stay out of the frame,
                                                            // and whether they were showing is remembered so
                                                            // they can be turned back on.
                                                            var isCursor = annotationManager.ActiveAnnotationWindow != null &&
                                                                annotationManager.IsShowingCursors;
                                                            if (annotationManager.ActiveAnnotationWindow != null)
                                                                annotationManager.IsShowingCursors = false;

                                                            //get the image from the projected screen
                                                            full = (Bitmap)ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>().Source.CaptureVideoFrame().Clone();
                                                            // The optional handler edits the bitmap in place
                                                            // before the thumbnail and the returned copy are
                                                            // made from it.
                                                            if (customImageHandler != null)
                                                            {
                                                                customImageHandler(full);
                                                            }
                                                            if (!thumbImageOnly)
                                                            {
                                                                //capture the image without the annotations
                                                                if (annotationManager.ActiveAnnotationWindow != null)
                                                                    annotationManager.HideDrawingAnnotations();

                                                                // Drawings are hidden so this second frame is the
                                                                // plain background. The finally block restores them
                                                                // even if the capture or the handler throws.
                                                                try
                                                                {
                                                                    background = (Bitmap)ApplicationContainer.Instance.ResolveConcrete<IVideoFeedSource>().CaptureVideoFrame().Clone();
                                                                    if (customImageHandler != null)
                                                                    {
                                                                        customImageHandler(background);
                                                                    }
                                                                }
                                                                finally
                                                                {

                                                                    //restore the annotations
                                                                    if (annotationManager.ActiveAnnotationWindow != null)
                                                                        annotationManager.RestoreDrawingAnnotations();
                                                                }
                                                            }

                                                            // Cursors are turned back on only if they were
                                                            // showing before the capture.
                                                            if (isCursor) annotationManager.IsShowingCursors = isCursor;
                                                        });

            // The thumbnail is scaled from the annotated frame, not from the background.
            thumbImage = CreateThumbImage(full);

            if (!thumbImageOnly)
            {
                // Callers receive clones, and the working bitmaps are disposed here.
                backgroundImage = (Bitmap)background.Clone();
                background.Dispose();
            }
            fullImage = (Bitmap)full.Clone();
            full.Dispose();
        }

        /// <summary>
        /// Composes a constructed-response image off-screen by putting the caller's background on a
        /// canvas of the same pixel size and replaying the commands over it.
        /// </summary>
        private void GetBitmaps(Bitmap backgroundImage, IList<IAnnotationMetaCommand> annotationMetaData, out Bitmap fullImage, out Bitmap thumbImage)
        {
            fullImage = null;
            thumbImage = null;
            Bitmap final = null;

            //create a new drawing canvas
            DrawingCanvas canvas = new DrawingCanvas();
            // The canvas matches the background's pixel size, while the commands load against the
            // 1024 by 768 reference size that CaptureScreenshot stores for these records.
            canvas.Size = new Size(backgroundImage.Width, backgroundImage.Height);

            //draw the passed image as the background
            canvas.SetBackgroundBitmap(backgroundImage);

            //load the annotation data
            canvas.LoadAnnotations(annotationMetaData, ConstructedResponseAnnotationWidth, ConstructedResponseAnnotationHeight, false);

            final = canvas.CreateFinalImage();

            canvas.Dispose();

            thumbImage = CreateThumbImage(final);

            // The caller receives a clone, and the canvas result is disposed.
            fullImage = (Bitmap)final.Clone();
            final.Dispose();
        }

        /// <summary>
        /// Moves to the newest screenshot of the session and shows it. When the session has none,
        /// an info entry is logged, yet ShowCurrentScreenshot still runs for whatever id is
        /// current. Any error is only logged.
        /// </summary>
        private void GoToLastScreenshot()
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                                                             {
                                                                                  try
                                                                                  {
                                                                                      //get the last saved screenshot
                                                                                      ILessonScreenshot screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>()
                                                                                                                                 .GetLast(srsSessionController.CurrentTeachingSession.Id);
                                                                                      if (screenshot == null) log.Info("Attempt to show the last screenshot but none exist");
                                                                                      else CurrentScreenshotId = screenshot.Id;

                                                                                      //Show the loaded screenshot
                                                                                      ShowCurrentScreenshot();
                                                                                  }
                                                                                  catch (Exception ex)
                                                                                  {
                                                                                      log.Error("Failed to load screenshot from database", ex);
                                                                                  }
                                                              });
        }

        /// <summary>
        /// Makes the screenshot at the given order in the current session current. An order with no
        /// screenshot leaves the id unchanged, and lookup errors are only logged, so callers then
        /// redisplay the previous screenshot.
        /// </summary>
        private void SelectScreenshot(int order)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
                                                             {
                                                                                  try
                                                                                  {
                                                                                      //get the screenshot at the given order
                                                                                      ILessonScreenshot screenshot = ApplicationContainer.Instance.ResolveConcrete<ILessonScreenshotRepository>()
                                                                                          .GetByOrder(order, srsSessionController.CurrentTeachingSession.Id);
                                                                                      if (screenshot == null)
                                                                                          log.Debug("Attempt to show a screenshot that doesn't exist for order [" +
                                                                                                    order + "] (order is out of bounds?)");
                                                                                      else CurrentScreenshotId = screenshot.Id;
                                                                                  }
                                                                                  catch (Exception ex)
                                                                                  {
                                                                                      log.Error("Failed to load screenshot from database", ex);
                                                                                  }
                                                              });
        }

        /// <summary>
        /// Displays the current screenshot
        /// </summary>
        private void ShowCurrentScreenshot()
        {
            // Each display adds a usage entry first, then asks the annotation manager to show the
            // screenshot, then notifies status subscribers.
            usageLog.Add(usageRepository.Create(
                "SESSIONID",
                srsSessionController.CurrentTeachingSession.Id.ToString(),
                "SESSION_SCREENDISPLAY",
                string.Format("ID [{0}], Type [{1}]", CurrentScreenshotId.ToString(), CurrentScreenshotType.ToString())));

            //Directly call the annotation manager to display the screenshot
            ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().DisplayScreenshot();

            //Announce to subscribers that we are changing states
            OnScreenshotManagerStatusChanged();
        }

        /// <summary>
        /// The picture scaled to ThumbWidth pixels wide, keeping its proportions.
        /// </summary>
        private static Bitmap CreateThumbImage(Bitmap image)
        {
            // Integer arithmetic keeps the proportions: 1024 by 768 gives 768 * 200 / 1024 = 150,
            // and 1920 by 1080 gives 216000 / 1920 = 112 after truncation. The Math.Max guards
            // stop a zero width from dividing by zero and stop a very flat image from giving a
            // height of 0.
            int height = Math.Max(1, image.Height * ThumbWidth / Math.Max(1, image.Width));
            // A 24-bit RGB format drops any alpha channel, and the caller owns the new bitmap.
            Bitmap thumb = new Bitmap(ThumbWidth, height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(thumb))
            {
                // The source is scaled into the thumbnail rectangle with bilinear sampling.
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
                graphics.DrawImage(image, new Rectangle(0, 0, ThumbWidth, height));
            }

            return thumb;
        }

        /// <summary>
        /// Fixed thumbnail width in pixels, from which CreateThumbImage derives the height.
        /// </summary>
        private const int ThumbWidth = 200;
    }
}
