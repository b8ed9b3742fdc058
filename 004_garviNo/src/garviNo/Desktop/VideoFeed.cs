/*
 * Runs a background thread that captures frames from Source and passes each one to every
 * registered frame handler. Registering a handler starts the thread through Start when it is not
 * running. After each pass, the thread checks the handler list and ends its loop once the list is
 * empty, so unregistering the last handler stops capture without calling Stop. In automatic mode
 * it captures full frames continuously, pausing while annotation tools move; in manual mode it
 * captures only the area built from rectangles queued by AddManualFrame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain;

using SteamPunkMessaging;
using System.Threading;

namespace garviNo.Desktop
{
    /// <summary>
    /// Really serves video at the whim of the video subscribers
    /// </summary>
    public class VideoFeed : IVideoFeed
    {
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(VideoFeed));

        private Thread postThread = null;
        /// <summary>
        /// Set by Start; cleared by Stop, or by the thread itself when no handlers remain;
        /// RegisterFrameHandler starts the thread when it reads false.
        /// </summary>
        private bool continueRunning = false;
        /// <summary>
        /// Latest captured frame, written by the posting thread just before HandleFrame passes it
        /// to each handler.
        /// </summary>
        private Bitmap videoFrame = null;

        private IList<Action<Bitmap>> frameHandlers = new List<Action<Bitmap>>();
        /// <summary>
        /// Snapshot list reused on every frame; only HandleFrame touches it.
        /// </summary>
        private IList<Action<Bitmap>> currentFrameHandlers = new List<Action<Bitmap>>();

        /// <summary>
        /// Accumulates the manual frames requested between captures
        /// </summary>
        private IList<Rectangle> manualRects = new List<Rectangle>();

        private IRemoteVideoStreamController streamController = null;

        /// <summary>
        /// Count of frameHandlers, updated under the lock so NumberOfHandlers can read it without
        /// locking.
        /// </summary>
        private int numberOfHandlers = 0;
        /// <summary>
        /// Ensures the shutdown handler is added to the router only once across repeated Start
        /// calls.
        /// </summary>
        private bool hasStarted = false;

        private IAnnotationManager annotationManager = null;

        #region Constructors

        public VideoFeed() { }
        
        #endregion
        #region Event handlers

        public void HandleShuttingDownMessage(ShuttingdownMessage message)
        {
            Stop();
        }

        #endregion
        #region Public members

        /// <summary>
        /// Whether or not the video is being sent in manual frames (when anything changes) or automatically (always on)
        /// </summary>
        public bool IsManual { set; get; }

        public void AddManualFrame(Rectangle rect)
        {
            // Rectangles are dropped when the feed is not manual; queued ones are consumed and
            // cleared by the next pass of the posting thread.
            if (IsManual)
            {
                lock (manualRects)
                {
                    manualRects.Add(rect);
                }
            }
        }
        
        #endregion

        #region Helper Methods

        private void HandleFrame()
        {
            // Handlers run outside the lock and from the copy, so UnregisterFrameHandler can
            // change frameHandlers during a call without affecting this iteration; a handler
            // removed mid-frame still receives this frame.
            lock (frameHandlers)
            {
                // Make a clean copy so the client don't unregister while we are handling
                currentFrameHandlers.Clear();
                foreach (Action<Bitmap> handler in frameHandlers)
                {
                    currentFrameHandlers.Add(handler);
                }
            }

            foreach (Action<Bitmap> handler in currentFrameHandlers)
            {
                handler(videoFrame);
            }
        }

        #endregion

        #region IVideoFeed Members

        public void Start()
        {
            annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();

            if (!hasStarted)
            {
                ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<ShuttingdownMessage>(HandleShuttingDownMessage);
                hasStarted = true;
            }

            if (streamController == null)
            {
                streamController = ApplicationContainer.Instance.ResolveConcrete<IRemoteVideoStreamController>();
            }

            // Any previous thread is stopped first; after a thread ends on its own, postThread is
            // still set, and Stop then finds it not alive and only clears the field.
            if (postThread != null)
            {
                Stop();
            }

            continueRunning = true;
            postThread = new Thread(delegate()
            {
                Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                while (continueRunning)
                {
                    try
                    {
                        if (IsManual)
                        {
                            Rectangle collectiveRect = Rectangle.Empty;

                            //fetch all changes into the collective rect
                            lock (manualRects)
                            {
                                // Queued rectangles are folded together with
                                // AnnotationUtility.ExpandRect; while the running rectangle is
                                // still empty, the next one simply replaces it, and the queue is
                                // cleared under the same lock so later additions wait for the next
                                // pass.
                                foreach (Rectangle rect in manualRects)
                                {
                                    if (collectiveRect.IsEmpty)
                                    {
                                        collectiveRect = rect;
                                    }
                                    else
                                    {
                                        collectiveRect = Annotation.AnnotationUtility.ExpandRect(collectiveRect, rect);
                                    }
                                }

                                manualRects.Clear();
                            }

                            // When nothing was queued, no frame is captured and the loop goes
                            // straight to the handler check.
                            if (!collectiveRect.IsEmpty)
                            {
                                //only handle the frame if there is something to show
                                videoFrame = Source.CaptureVideoFrame(collectiveRect);

                                HandleFrame();
                            }
                        }
                        else
                        {
                            // Wait while the annotation tools are being moved so the bandwidth reading is not thrown off
                            while (annotationManager.IsMovingAnnotationTools)
                            {
                                // Polls every 500 ms; capture resumes on the first check that
                                // finds the tools no longer moving.
                                Thread.Sleep(500);
                            }
                            
                            // Serve a frame, if there is one!
                            videoFrame = Source.CaptureVideoFrame();

                            HandleFrame();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Error serving out video stream", ex);

                        // Wait a second so that we don't churn though many cpu cycles when errors pop up
                        Thread.Sleep(1000);
                    }

                    // Determine if we should stop
                    lock (frameHandlers)
                    {
                        // Checked after every pass, including failed ones, so each start runs at
                        // least one pass and the thread ends within one pass after the last
                        // handler is removed.
                        if (frameHandlers.Count == 0)
                        {
                            continueRunning = false;
                            break;
                        }
                    }
                }
            });

            // A background thread, so it does not keep the process alive.
            postThread.IsBackground = true;
            postThread.Name = "VideoFeedPosting";

            postThread.Start();
        }

        public void Stop()
        {
            if (postThread != null)
            {
                if (postThread.IsAlive)
                {
                    continueRunning = false;
                    // Waits at most 5000 ms; postThread is cleared even if the thread has not
                    // finished by then.
                    postThread.Join(5000);
                }

                postThread = null;
            }
        }

        public IVideoFeedSource Source { set; get; }

        public void RegisterFrameHandler(Action<Bitmap> handler)
        {
            // With no Source set, the handler is not added and no thread starts.
            if (Source != null)
            {
                lock (frameHandlers)
                {
                    // Duplicate handlers are ignored, so each handler gets one call per frame.
                    if (!frameHandlers.Contains(handler))
                    {
                        frameHandlers.Add(handler);
                    }

                    numberOfHandlers = frameHandlers.Count;

                    // Starts the thread only when it is not running; Start runs while this lock is
                    // held.
                    if (!continueRunning)
                    {
                        Start();
                    }
                }
            }
        }

        public void UnregisterFrameHandler(Action<Bitmap> handler)
        {
            lock (frameHandlers)
            {
                // Removing a handler does not stop the thread directly; the posting thread sees
                // the empty list after its current pass and ends.
                frameHandlers.Remove(handler);

                numberOfHandlers = frameHandlers.Count;
            }
        }

        /// <summary>
        /// The number of subscribers to the video feed
        /// </summary>
        public int NumberOfHandlers
        {
            get { return numberOfHandlers; }
        }

        #endregion
    }
}
