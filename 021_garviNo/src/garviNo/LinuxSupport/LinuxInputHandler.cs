/*
 * Bridges native Linux input callbacks into the annotation system. Initialize hands static managed
 * callbacks to native code, which then reports pointer devices, hot-zone cursor queries, presenter
 * cursor visibility, mouse taps, hot keys and resolution changes. All handlers are static and
 * share static state, so every instance works on the same pointer state and the same lazily
 * resolved annotation manager. Taps and hot-zone checks cooperate through isCapturedInHotZone: a
 * left press that starts inside the hot zone is hidden from the annotation manager until release,
 * and while captured the cursor query answers with the hot-zone cursor.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;
using SteamPunk.HostSystemUtility;
using SteamPunkMessaging;

namespace garviNo.LinuxSupport
{
    public class LinuxInputHandler : IHIDInputHandler
    {
        #region DLLImports
        /// <summary>
        /// With Mono, the "__Internal" library name looks these entry points up in the running
        /// process rather than in a separate shared library.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void RegisterManagedHotKeyHandler(HotKeyHandler handler);
 
        [DllImport("__Internal")]
        private static extern void RegisterRegisterPointerDeviceHandler(RegisterPointerDeviceHandler handler);

        [DllImport("__Internal")]
        private static extern void RegisterHotZoneChecker(HotZoneChecker handler);
        
        [DllImport("__Internal")]
        private static extern void RegisterShowAnnotationCursors(AnnotationCursorsShower handler);

        [DllImport("__Internal")]
        private static extern void RegisterMouseTapHandler(MouseTapHandler handler);
        
        [DllImport("__Internal")]
        private static extern void RegisterResolutionChangedHandler(ResolutionChangedHandler handler);
        
        [DllImport("__Internal")]
        private static extern bool RefreshSystemCursor(int x, int y, bool callHandler);

        #endregion

        #region Fields

        /// <summary>
        /// Initialized when the class is first used, so the container must already hold an
        /// ILogManager by then or the type initializer fails.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(LinuxInputHandler));

        /// <summary>
        /// Left-button state from the previous tap; comparing it with the current state tells a
        /// press (false to true) and a release (true to false) from a drag or hover.
        /// </summary>
        private static bool wasLeftDown;
        /// <summary>
        /// Set by a left press that begins inside the hot zone and cleared by the next report with
        /// the left button up; while set, taps send no mouse down or move and CheckHotZone returns
        /// the hot-zone cursor, even outside the zone.
        /// </summary>
        private static bool isCapturedInHotZone;
        private static bool isRiaDragging;
        /// <summary>
        /// Follows SystemCursorMessage.SendMessages; stays false if Initialize never registered the
        /// router handler.
        /// </summary>
        private static bool isRiaListeningForSystemCursor;
        private static IAnnotationManager annotationManager;
        private static SystemCursorMessage outboundSystemCursorMessage = new SystemCursorMessage();
        private static PointerInputMessage pointerInputMessage = new PointerInputMessage();
        /// <summary>
        /// Keeping the delegates in static readonly fields holds them reachable for the process
        /// lifetime; a delegate referenced only by native code could be garbage-collected while
        /// native code still calls it.
        /// </summary>
        private static readonly RegisterPointerDeviceHandler registerPointerDeviceHandler = HandleRegisterPointerDevice;
        private static readonly HotZoneChecker hotZoneChecker = CheckHotZone;
        private static readonly AnnotationCursorsShower annotationCursorsShower = ShowAnnotationCursors;
        private static readonly MouseTapHandler mouseTapHandler = HandleMouseTapEvent;
        private static readonly HotKeyHandler hotKeyHandler = HandleHotKey;
        private static readonly ResolutionChangedHandler resolutionChangedHandler = HandleResolutionChanged;
        
        #endregion

        #region IHIDInputHandler Members

        public void RefreshCursor(int x, int y)
        {
            RefreshSystemCursor(x, y, true);
        }
        
        private void HandleSystemCursorMessage(SystemCursorMessage systemCursorMsg)
        {
            isRiaListeningForSystemCursor = systemCursorMsg.SendMessages;
        }

        /// <summary>
        /// Nothing is registered unless host settings enable native input; with it off, native code
        /// never receives these callbacks.
        /// </summary>
        public void Initialize()
        {
            if(ApplicationContainer.Instance.ResolveConcrete<IHostSettings>().EnableNativeInput )
            {
                RegisterRegisterPointerDeviceHandler(registerPointerDeviceHandler);
                RegisterHotZoneChecker(hotZoneChecker);
                RegisterShowAnnotationCursors(annotationCursorsShower);
                RegisterMouseTapHandler(mouseTapHandler);
                RegisterManagedHotKeyHandler(hotKeyHandler);
                RegisterResolutionChangedHandler(resolutionChangedHandler);
                
                var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
                messageRouter.AddHandler<SystemCursorMessage>(HandleSystemCursorMessage);
            }
        }

        public static event Action<Rectangle> OnScreenResolutionChanged;
        
        
        /// <summary>
        /// Reports the size as a rectangle at the origin, e.g. 1920 by 1080 becomes (0, 0, 1920,
        /// 1080); with no subscribers the change is only logged.
        /// </summary>
        private static void HandleResolutionChanged(int newWidth, int newHeight)
        {
            log.Debug("Handling resolution change to " + newWidth + " x " + newHeight );
            if (OnScreenResolutionChanged != null)
            {
                OnScreenResolutionChanged(new Rectangle(0,0, newWidth, newHeight));
            }
        }
        

        /// <summary>
        /// Only the Quit id acts, exiting through the platform host; any other id is just logged.
        /// The catch keeps exceptions from escaping into the native caller.
        /// </summary>
        private static void HandleHotKey(int hotKeyId)
        {
            try
            {
                log.Debug("Handling hot key [" + hotKeyId + "]");

                if (hotKeyId == ((int)HotKeys.Quit))
                {
                    ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ExitApplication();
                }
            }
            catch (Exception ex)
            {
                log.Error("Error handling hotkey", ex);
            }
        }

        private delegate void AnnotationCursorsShower(bool show);
        
        private static void ShowAnnotationCursors(bool show)
        {
            try
            {
                log.Debug("ShowAnnotationCursors = " + show);

                if (annotationManager == null)
                {
                    annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
                }

                annotationManager.IsPresenterAnnotationCursorVisible = show;
            }
            catch (Exception ex)
            {
                log.Warn("Error in ShowAnnotationCursors", ex);
            }
        }
        
        private delegate void HotKeyHandler(int hotKeyId);
        
        private delegate void MouseTapHandler(int x, int y, bool isLeftDown, bool isRightDown);

        private delegate void RegisterPointerDeviceHandler(UInt32 deviceId);
        private delegate int HotZoneChecker(int x, int y, bool isLeftDown);
        private delegate void ResolutionChangedHandler(int width, int height);
        
        /// <summary>
        /// Turns each native mouse report into annotation-manager calls by comparing isLeftDown
        /// with wasLeftDown. Traced: a press outside the hot zone sends HandleMouseDown then a
        /// button-down move, a held drag sends only moves, and the release sends HandleMouseUp then
        /// a button-up move. A press inside the zone sends nothing until its release, which sends
        /// only the button-up move.
        /// </summary>
        private static void HandleMouseTapEvent(int x, int y, bool isLeftDown, bool isRightDown)
        {
            try
            {
                if (annotationManager == null)
                {
                    annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
                }

                // Special case for Windows where client's left is still down but we're only tracking a right-click.
                // In this situation reset drag state
                if (isRiaDragging && !isLeftDown) 
                {
                    isRiaDragging = false;
                }
                
                // Determine mouse state
                bool isInHotZone = annotationManager.IsInHotZone(x, y);
                if (isInHotZone || isCapturedInHotZone)
                {
                    pointerInputMessage.X = x; 
                    pointerInputMessage.Y = y; 
                    pointerInputMessage.IsLeftButtonDown = isLeftDown;
                    pointerInputMessage.IsRightButtonDown = isRightDown;
                }

                if (isLeftDown)
                {
                    if (isInHotZone || isCapturedInHotZone)
                    {
                        // A press inside the hot zone is captured and never reaches the annotation
                        // manager as a mouse down or move; a drag from outside is not captured.
                        isCapturedInHotZone = isCapturedInHotZone || !wasLeftDown;
                    }
                    else
                    {
                        // Only the first report of a press sends the mouse down; wasLeftDown is
                        // true for the rest of the drag.
                        if (!wasLeftDown)
                        {
                            annotationManager.HandleMouseDown(0, x, y);
                        }
                        annotationManager.HandleMouseMove(0, x, y, true, isRightDown);
                    }
                }
                else
                {
                    // Capture is read before clearing so a captured press gets no mouse up for a
                    // down that was never sent.
                    bool wasCapturedInHotZone = isCapturedInHotZone;
                    isCapturedInHotZone = false;
                    
                    if (wasLeftDown && !wasCapturedInHotZone)
                    {
                        annotationManager.HandleMouseUp(0, x, y);
                    }

                    annotationManager.HandleMouseMove(0, x, y, false, isRightDown);
                }
                wasLeftDown = isLeftDown;
                
                if (isRiaListeningForSystemCursor)
                {
                    outboundSystemCursorMessage.X = x; 
                    outboundSystemCursorMessage.Y = y; 
                }
            }
            catch (Exception ex)
            {
                log.Warn("Error handling mouse tap event", ex);
            }
        }

        /// <summary>
        /// Returns the hot-zone cursor when the point is in the zone or a press is captured,
        /// otherwise the annotation manager's entity cursor for the point, or -1 when that is None.
        /// After an exception, retVal is returned as it stood, None unless already set.
        /// </summary>
        private static int CheckHotZone(int x, int y, bool isLeftDown)
        {
            var retVal = SystemCursor.None;
            try
            {
                if (annotationManager == null)
                {
                    annotationManager = ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>();
                }

                // Determine if the hotzone should display
                var isInHotZone = annotationManager.IsInHotZone(x, y);
                if (!isInHotZone && !isCapturedInHotZone)
                {
                    retVal = annotationManager.GetEntitySystemCursor(0, x, y);
                    if (retVal == SystemCursor.None)
                        return -1;
                }
                else
                    retVal = SystemCursor.HotZone;
            }
            catch (Exception ex)
            {
                log.Warn("Error in CheckHotZone", ex);
            }
            return (int)retVal;
        }
        

        /// <summary>
        /// Resolves the annotation manager from the container on every call instead of using the
        /// cached field.
        /// </summary>
        private static void HandleRegisterPointerDevice(uint deviceId)
        {
            try
            {
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().RegisterPointerDevice(deviceId);
            }
            catch (Exception ex)
            {
                log.Warn("Error in HandleRegisterPointerDevice", ex);
            }
        }
        
        #endregion
    }
}
