/*
 * Turns Windows Forms screens, or the X screen on Linux, into ScreenInfo records for the primary
 * display and for the display the application should use. GetPrimaryScreen and
 * GetApplicationScreen store the chosen screen index in static fields as a side effect. The
 * Get...Display methods read that index right afterwards, so each lookup must run before its index
 * is copied. The application screen comes from the DisplayOnScreenID app setting when that names a
 * valid index, and otherwise from the primary screen.
 */
using System;
using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Windows.Forms;
using System.Configuration;

namespace SteamPunk.HostSystemUtility
{
    public class ScreenManager
    {
        private static ILog log = ApplicationContainer.Instance
            .ResolveConcrete<ILogManager>().GetLogger(typeof(ScreenManager));

        /// <summary>
        /// Static and shared by all callers. Each field is -1 until a lookup finds a screen and
        /// keeps its old value when a lookup finds none.
        /// </summary>
        private static int primaryScreenId = -1;
        private static int applicationScreenId = -1;

        public static ScreenInfo GetApplicationScreenInformation()
        {
            ScreenInfo retVal = new ScreenInfo();

            GetApplicationDisplay(retVal);

            return retVal;
        }

        public static ScreenInfo GetPrimaryDisplayScreenInfo()
        {
            ScreenInfo retVal = new ScreenInfo();

            GetPrimaryDisplay(retVal);

            return retVal;
        }

        private static void GetPrimaryDisplay(ScreenInfo displayScreenInfo)
        {
            // Must run first, because it sets primaryScreenId, which is read next. If no screen
            // reports Primary, the result is null and the following property reads throw
            // NullReferenceException.
            Screen primaryScreen = GetPrimaryScreen();

            displayScreenInfo.ScreenId = primaryScreenId;
            displayScreenInfo.BitsPerPixel = primaryScreen.BitsPerPixel;
            displayScreenInfo.Bounds = ConvertToScreenRectangle(primaryScreen.Bounds);
            displayScreenInfo.DeviceName = primaryScreen.DeviceName;
            displayScreenInfo.IsPrimaryScreen = primaryScreen.Primary;
            displayScreenInfo.WorkingArea = ConvertToScreenRectangle(primaryScreen.WorkingArea);
        }

        public static Screen GetPrimaryScreen()
        {
            Screen primaryScreen = null;
            Screen[] screens = Screen.AllScreens;

            // The index is the screen's position in Screen.AllScreens, and the first screen
            // flagged Primary wins.
            for(int index = 0; index < screens.Length; index++)
            {
                Screen scr = screens[index];
                if (scr.Primary)
                {
                    primaryScreenId = index;
                    primaryScreen = scr;
                    break;
                }
            }

            return primaryScreen;
        }

        /// <summary>
        /// On Windows every field is filled. On Linux BitsPerPixel and DeviceName keep their
        /// defaults, and errors are logged rather than thrown. On any other platform the object is
        /// left untouched.
        /// </summary>
        private static void GetApplicationDisplay(ScreenInfo displayScreenInfo)
        {
            if (displayScreenInfo == null)
            {
                displayScreenInfo = new ScreenInfo();
            }

            if (Platform.isWindows)
            {
                Screen appScreen = GetApplicationScreen();

                displayScreenInfo.ScreenId = applicationScreenId;
                displayScreenInfo.BitsPerPixel = appScreen.BitsPerPixel;
                displayScreenInfo.Bounds = ConvertToScreenRectangle(appScreen.Bounds);
                displayScreenInfo.DeviceName = appScreen.DeviceName;
                displayScreenInfo.IsPrimaryScreen = appScreen.Primary;
                displayScreenInfo.WorkingArea = ConvertToScreenRectangle(appScreen.WorkingArea);
            }
            else if (Platform.isLinux)
            {
                try
                {
                    using (XLib.XDisplay display = new XLib.XDisplay(null))
                    {
                        XLib.XScreen screen = new XLib.XScreen(display);

                        displayScreenInfo.ScreenId = screen.Number;
                        // The X screen is reported as spanning from the origin to its full size,
                        // and the working area below gets the same rectangle, so docked panels
                        // aren't subtracted.
                        displayScreenInfo.Bounds = new ScreenRectangle() { Bottom = screen.Height, Left = 0, Right = screen.Width, Top = 0 };
                        displayScreenInfo.IsPrimaryScreen = true;
                        displayScreenInfo.WorkingArea = new ScreenRectangle() { Bottom = screen.Height, Left = 0, Right = screen.Width, Top = 0 };
                    }
                }
                catch (Exception e)
                {
                    log.Error("Error occurred retrieving Application Display Information", e);
                }
            }
        }

        public static Screen GetApplicationScreen()
        {
            // A missing or non-numeric setting becomes -1, which falls through to the primary
            // screen.
            string screenSetting = System.Configuration.ConfigurationManager.AppSettings["DisplayOnScreenID"];
            int screenId;
            if (!int.TryParse(screenSetting, out screenId))
                screenId = -1;

            Screen[] screens = Screen.AllScreens;
            Screen appScreen = null;

            // Example: a setting of 1 with two screens picks screens[1]. A setting of 2 with two
            // screens is out of range, so the primary screen is used instead.
            if (screenId >= 0 && screenId < screens.Length)
            {
                appScreen = screens[screenId];
                applicationScreenId = screenId;
            }
            else
            {
                appScreen = GetPrimaryScreen();
                applicationScreenId = primaryScreenId;
            }

            return appScreen;
        }

        /// <summary>
        /// Copies the four edges; width and height aren't stored and are recomputed by ScreenInfo.
        /// </summary>
        private static ScreenRectangle ConvertToScreenRectangle(Rectangle rectangle)
        {
            ScreenRectangle retVal = new ScreenRectangle();

            retVal.Bottom = rectangle.Bottom;
            retVal.Left = rectangle.Left;
            retVal.Right = rectangle.Right;
            retVal.Top = rectangle.Top;

            return retVal;
        }
    }
}
