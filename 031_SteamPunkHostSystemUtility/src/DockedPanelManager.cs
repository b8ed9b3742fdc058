/*
 * Detects docked desktop panels and returns them as DockedPanel objects. On Windows it finds the
 * taskbar window and asks the shell, through SHAppBarMessage, for the taskbar's rectangle, edge
 * and state flags, giving one panel. On Linux it scans the windows that QueryTree returns for the
 * root X window. It keeps panel windows whose names end in the expanded-edge-panel description and
 * sorts them into four per-edge lists. It then merges each non-empty list into one panel that
 * covers the combined extent. The nested enums, structs and import classes mirror the Win32
 * app-bar API used by the Windows path. On any other platform the returned list is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;

namespace SteamPunk.HostSystemUtility
{
    public class DockedPanelManager
    {
        /// <summary>
        /// Used only to log failures on individual windows during the Linux scan.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance
            .ResolveConcrete<ILogManager>().GetLogger(typeof(DockedPanelManager));

        /// <summary>
        /// Window class of the Windows taskbar. FindWindow uses it to get the handle placed in
        /// APPBARDATA.
        /// </summary>
        private static string ClassName = "Shell_TrayWnd";

        /// <summary>
        /// Builds a fresh list on every call; nothing is cached. The Windows path throws
        /// InvalidOperationException when the taskbar position query fails. The Linux path logs and
        /// skips bad windows, so it may return anywhere from zero to four panels.
        /// </summary>
        public static List<DockedPanel> GetDockedPanels()
        {
            List<DockedPanel> retVal = new List<DockedPanel>();

            if (Platform.isWindows)
            {
                DockedPanel taskbarDockedPanel = new DockedPanel();
                IntPtr winHandle = User32.FindWindow(ClassName, null);

                APPBARDATA barData = new APPBARDATA();
                // SHAppBarMessage requires cbSize to hold the structure's marshalled size before
                // the call.
                barData.cbSize = (uint)Marshal.SizeOf(typeof(APPBARDATA));
                barData.hWnd = winHandle;
                // The GetTaskbarPos message fills rc with the taskbar rectangle and uEdge with its
                // edge. A zero return means the query failed.
                IntPtr success = Shell32.SHAppBarMessage(ABM.GetTaskbarPos, ref barData);
                if (success == IntPtr.Zero)
                {
                    // Thrown without a message, and before anything is added to the result list.
                    throw new InvalidOperationException();
                }

                barData.cbSize = (uint)Marshal.SizeOf(typeof(APPBARDATA));
                // The GetState message reports the auto-hide and always-on-top bits in its return
                // value rather than in the structure, so that value is kept as an int flag set.
                success = Shell32.SHAppBarMessage(ABM.GetState, ref barData);
                int retFlag = success.ToInt32();
                // Converts edge coordinates to a rectangle. Example: left 0, top 1040, right 1920,
                // bottom 1080 gives Width 1920 and Height 40.
                Rectangle barArea = Rectangle.FromLTRB(barData.rc.left, barData.rc.top, barData.rc.right,
                    barData.rc.bottom);

                // Converts by numeric value, so the ABE codes 0 to 3 become whichever ScreenEdge
                // members carry those numbers.
                taskbarDockedPanel.Position = (ScreenEdge) barData.uEdge;
                // Each flag is tested on its own. For example, a state value of 3 sets both
                // AlwaysOnTop and AutoHide, and 0 clears both.
                taskbarDockedPanel.AlwaysOnTop = (retFlag & ABS.AlwaysOnTop) == ABS.AlwaysOnTop;
                taskbarDockedPanel.AutoHide = (retFlag & ABS.Autohide) == ABS.Autohide;
                taskbarDockedPanel.Height = barArea.Size.Height;
                taskbarDockedPanel.Width = barArea.Size.Width;
                taskbarDockedPanel.Left = barArea.Left;
                taskbarDockedPanel.Top = barArea.Top;
                taskbarDockedPanel.Right = barArea.Right;
                taskbarDockedPanel.Bottom = barArea.Bottom;

                retVal.Add(taskbarDockedPanel);
            }
            else if (Platform.isLinux)
            {
                // One list per side. Panels on any other edge are discarded by
                // RetrieveDockedPanels.
                List<DockedPanel> extendedTopDockedPanels = new List<DockedPanel>();
                List<DockedPanel> extendedBottomDockedPanels = new List<DockedPanel>();
                List<DockedPanel> extendedLeftDockedPanels = new List<DockedPanel>();
                List<DockedPanel> extendedRightDockedPanels = new List<DockedPanel>();

                // Fills the four lists in place from the X server.
                RetrieveDockedPanels(
                    extendedTopDockedPanels,
                    extendedBottomDockedPanels,
                    extendedLeftDockedPanels,
                    extendedRightDockedPanels);

                // The call order fixes the output order: top, bottom, left, right. An edge with no
                // panels adds nothing.
                AddConsolidatedTopDockedPanel(retVal, extendedTopDockedPanels);
                AddConsolidatedBottomDockedPanel(retVal, extendedBottomDockedPanels);
                AddConsolidatedLeftDockedPanel(retVal, extendedLeftDockedPanels);
                AddConsolidatedRightDockedPanel(retVal, extendedRightDockedPanels);
            }

            return retVal;
        }

        /// <summary>
        /// Merges all right-edge panels into the right-most one. That panel object is changed in
        /// place and added to the output, so it is the same instance the detection list holds.
        /// Widths are summed, while height and top stay those of the right-most panel. A single
        /// panel skips the loop and is added unchanged.
        /// </summary>
        private static void AddConsolidatedRightDockedPanel(
            List<DockedPanel> consolidatedDockedPanels,
            List<DockedPanel> detectedDockedPanels)
        {
            // The ordering is deferred: FirstOrDefault and the foreach each sort the list again.
            // The foreach sorts before its body changes any Right value, so both see the same
            // order.
            IOrderedEnumerable<DockedPanel> sortedRightDockedPanels =
                detectedDockedPanels.OrderByDescending(p => p.Right);

            DockedPanel rightMostPanel = sortedRightDockedPanels.FirstOrDefault();

            if (rightMostPanel != null)
            {
                // Same reference as rightMostPanel, not a copy.
                DockedPanel consolidatedRightDockedPanel = rightMostPanel;

                // Example: a panel at Left 1880 with width 40 (Right 1920) and one at Left 1850
                // with width 30 (Right 1880) give Width 70, Left 1850, Right 1920.
                foreach (DockedPanel dp in sortedRightDockedPanels.Skip(1))
                {
                    consolidatedRightDockedPanel.Height = rightMostPanel.Height;
                    consolidatedRightDockedPanel.Width += dp.Width;
                    consolidatedRightDockedPanel.Top = rightMostPanel.Top;
                    // Left follows each further panel in turn, so after the loop it holds the Left
                    // of the last panel in the sorted order.
                    consolidatedRightDockedPanel.Left = dp.Left;
                    // Right is rebuilt from Left plus the summed Width rather than kept from the
                    // first panel.
                    consolidatedRightDockedPanel.Right = consolidatedRightDockedPanel.Left + consolidatedRightDockedPanel.Width;
                    consolidatedRightDockedPanel.Bottom = consolidatedRightDockedPanel.Top + consolidatedRightDockedPanel.Height;
                }

                consolidatedDockedPanels.Add(consolidatedRightDockedPanel);
            }
        }

        /// <summary>
        /// Left-edge merge: ascending Left puts the left-most panel first. Widths are summed into
        /// that panel while its Left and Top are kept, and Right is rebuilt as Left plus Width.
        /// </summary>
        private static void AddConsolidatedLeftDockedPanel(
            List<DockedPanel> consolidatedDockedPanels,
            List<DockedPanel> detectedDockedPanels)
        {
            IOrderedEnumerable<DockedPanel> sortedLeftDockedPanels =
                detectedDockedPanels.OrderBy(p => p.Left);

            DockedPanel leftMostPanel = sortedLeftDockedPanels.FirstOrDefault();

            if (leftMostPanel != null)
            {
                DockedPanel consolidatedLeftDockedPanel = leftMostPanel;

                // Example: Left 0 with width 40, then Left 40 with width 30, give Left 0, Width
                // 70, Right 70.
                foreach (DockedPanel dp in sortedLeftDockedPanels.Skip(1))
                {
                    consolidatedLeftDockedPanel.Height = leftMostPanel.Height;
                    consolidatedLeftDockedPanel.Width += dp.Width;
                    consolidatedLeftDockedPanel.Top = leftMostPanel.Top;
                    consolidatedLeftDockedPanel.Left = leftMostPanel.Left;
                    consolidatedLeftDockedPanel.Right = consolidatedLeftDockedPanel.Left + consolidatedLeftDockedPanel.Width;
                    consolidatedLeftDockedPanel.Bottom = consolidatedLeftDockedPanel.Top + consolidatedLeftDockedPanel.Height;
                }

                consolidatedDockedPanels.Add(consolidatedLeftDockedPanel);
            }
        }

        /// <summary>
        /// Bottom-edge merge: the panel with the largest Top comes first. Heights are summed and
        /// Top moves to each further panel's Top, so the result grows upward while Left and Width
        /// stay those of the first panel.
        /// </summary>
        private static void AddConsolidatedBottomDockedPanel(
            List<DockedPanel> consolidatedDockedPanels,
            List<DockedPanel> detectedDockedPanels)
        {
            // Sorts on Top, not Bottom.
            IOrderedEnumerable<DockedPanel> sortedBottomDockedPanels =
                detectedDockedPanels.OrderByDescending(p => p.Top);

            DockedPanel bottomMostPanel = sortedBottomDockedPanels.FirstOrDefault();

            if (bottomMostPanel != null)
            {
                DockedPanel consolidatedBottomDockedPanel = bottomMostPanel;

                // Example: Top 1056 with height 24, then Top 1026 with height 30, give Height 54,
                // Top 1026, Bottom 1080.
                foreach (DockedPanel dp in sortedBottomDockedPanels.Skip(1))
                {
                    consolidatedBottomDockedPanel.Height += dp.Height;
                    consolidatedBottomDockedPanel.Width = bottomMostPanel.Width;
                    consolidatedBottomDockedPanel.Top = dp.Top;
                    consolidatedBottomDockedPanel.Left = bottomMostPanel.Left;
                    consolidatedBottomDockedPanel.Right = consolidatedBottomDockedPanel.Left + consolidatedBottomDockedPanel.Width;
                    consolidatedBottomDockedPanel.Bottom = consolidatedBottomDockedPanel.Top + consolidatedBottomDockedPanel.Height;
                }

                consolidatedDockedPanels.Add(consolidatedBottomDockedPanel);
            }
        }

        /// <summary>
        /// Top-edge merge: ascending Top puts the top-most panel first. Heights are summed while
        /// its Top, Left and Width are kept, so the result grows downward.
        /// </summary>
        private static void AddConsolidatedTopDockedPanel(
            List<DockedPanel> consolidatedDockedPanels,
            List<DockedPanel> detectedDockedPanels)
        {
            IOrderedEnumerable<DockedPanel> sortedTopDockedPanels =
                detectedDockedPanels.OrderBy(p => p.Top);

            DockedPanel topMostPanel = sortedTopDockedPanels.FirstOrDefault();

            if (topMostPanel != null)
            {
                DockedPanel consolidatedTopDockedPanel = topMostPanel;

                // Example: Top 0 with height 24, then Top 24 with height 30, give Top 0, Height
                // 54, Bottom 54.
                foreach (DockedPanel dp in sortedTopDockedPanels.Skip(1))
                {
                    consolidatedTopDockedPanel.Height += dp.Height;
                    consolidatedTopDockedPanel.Width = topMostPanel.Width;
                    consolidatedTopDockedPanel.Top = topMostPanel.Top;
                    consolidatedTopDockedPanel.Left = topMostPanel.Left;
                    consolidatedTopDockedPanel.Right = consolidatedTopDockedPanel.Left + consolidatedTopDockedPanel.Width;
                    consolidatedTopDockedPanel.Bottom = consolidatedTopDockedPanel.Top + consolidatedTopDockedPanel.Height;
                }

                consolidatedDockedPanels.Add(consolidatedTopDockedPanel);
            }
        }

        /// <summary>
        /// Opens an X display, installs the XEvent error handler and inspects every child of the
        /// root window, adding each qualifying panel to the list for its edge. A failure on one
        /// window is logged and the scan moves on. A failure while opening the display or querying
        /// the tree propagates to the caller after the finally block runs.
        /// </summary>
        private static void RetrieveDockedPanels(
            List<DockedPanel> topPanels,
            List<DockedPanel> bottomPanels,
            List<DockedPanel> leftPanels,
            List<DockedPanel> rightPanels)
        {
            // Declared outside the try so the finally can dispose it; this happens after the
            // display's using block has already closed.
            XLib.XEvent Event = null;

            try
            {
                using (XLib.XDisplay display = new XLib.XDisplay(null))
                {
                    Event = new XLib.XEvent(display);
                    // Set before QueryTree and before any per-window call.
                    Event.SetErrorHandler();

                    using (XLib.XWindow rootWindow = new XLib.XWindow(display))
                    {
                        List<XLib.XWindow> windowList = rootWindow.QueryTree();

                        for (int i = 0; i < windowList.Count; i++)
                        {
                            XLib.XWindow xWindow = null;

                            try
                            {
                                xWindow = windowList[i];
                                XLib.XClassHint classHint;
                                xWindow.ClassHint(out classHint);

                                // A window is treated as a panel only when its class hint's
                                // res_class equals this string exactly.
                                string gnomePanelClassName =
                                    "Gnome-panel";
                                string cornerDescription = "Expanded Edge Panel";

                                if (!String.IsNullOrEmpty(xWindow.Name))
                                {
                                    int index = xWindow.Name.IndexOf(cornerDescription);
                                    // IndexOf finds the first occurrence, and the Substring test
                                    // requires that occurrence to run to the end of the name. The
                                    // description must therefore be a suffix that appears only
                                    // once. Example: "Top Expanded Edge Panel" gives index 4.
                                    if (index >= 0 && xWindow.Name.Substring(index) == cornerDescription &&
                                        classHint.res_class == gnomePanelClassName)
                                    {
                                        DockedPanel topLeftPanel = null;
                                        // Keeps the text before the separator character and trims
                                        // it, so index 4 gives Substring(0, 3), which is "Top". A
                                        // name that is only the description has index 0; the
                                        // length of -1 then makes Substring throw, and the window
                                        // is logged and skipped.
                                        string screenEdge = xWindow.Name.Substring(0, index - 1).Trim();
                                        // Enum.Parse is case-sensitive here and throws for a word
                                        // that names no ScreenEdge member; the catch below logs
                                        // that.
                                        ScreenEdge edge = (ScreenEdge)Enum.Parse(typeof(ScreenEdge), screenEdge);

                                        topLeftPanel = new DockedPanel();
                                        topLeftPanel.Position = edge;
                                        // Size and position come from the X window attributes.
                                        // Right and Bottom are derived from them rather than read.
                                        topLeftPanel.Height = xWindow.GetAttributes().height;
                                        topLeftPanel.Width = xWindow.GetAttributes().width;
                                        topLeftPanel.Left = xWindow.GetAttributes().x;
                                        topLeftPanel.Top = xWindow.GetAttributes().y;
                                        topLeftPanel.Right = topLeftPanel.Left + topLeftPanel.Width;
                                        topLeftPanel.Bottom = topLeftPanel.Top + topLeftPanel.Height;

                                        // An edge other than the four sides, such as Unknown,
                                        // matches no branch, and the panel is dropped.
                                        if (edge == ScreenEdge.Top)
                                        {
                                            topPanels.Add(topLeftPanel);
                                        }
                                        else if (edge == ScreenEdge.Bottom)
                                        {
                                            bottomPanels.Add(topLeftPanel);
                                        }
                                        else if (edge == ScreenEdge.Left)
                                        {
                                            leftPanels.Add(topLeftPanel);
                                        }
                                        else if (edge == ScreenEdge.Right)
                                        {
                                            rightPanels.Add(topLeftPanel);
                                        }
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                // Catching per window means one unreadable or oddly named window
                                // doesn't end the scan of the rest.
                                log.Error("Error occurred retrieving Docked Panels", e);
                            }
                        }
                    }
                }
            }
            finally
            {
                // Null when the display failed to open, in which case there is nothing to release.
                if (Event != null)
                {
                    Event.Dispose();
                }
            }
        }

        /// <summary>
        /// Win32 app-bar edge codes, as returned in APPBARDATA.uEdge.
        /// </summary>
        public enum ABE : uint
        {
            Left = 0,
            Top = 1,
            Right = 2,
            Bottom = 3
        }

        /// <summary>
        /// Win32 app-bar message codes. This class sends only GetTaskbarPos and GetState.
        /// </summary>
        public enum ABM : uint
        {
            New = 0x00000000,
            Remove = 0x00000001,
            QueryPos = 0x00000002,
            SetPos = 0x00000003,
            GetState = 0x00000004,
            GetTaskbarPos = 0x00000005,
            Activate = 0x00000006,
            GetAutoHideBar = 0x00000007,
            SetAutoHideBar = 0x00000008,
            WindowPosChanged = 0x00000009,
            SetState = 0x0000000a,
        }

        /// <summary>
        /// State bits returned by the GetState message, tested with a bitwise AND.
        /// </summary>
        public static class ABS
        {
            public const int Autohide = 0x0000001;
            public const int AlwaysOnTop = 0x0000002;
        }

        /// <summary>
        /// The sequential layout matches the native APPBARDATA so it can be marshalled by
        /// reference. cbSize must hold its marshalled size before each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct APPBARDATA
        {
            public uint cbSize;
            public IntPtr hWnd;
            public uint uCallbackMessage;
            public ABE uEdge;
            public RECT rc;
            public int lParam; //messages specific
        }

        /// <summary>
        /// Native rectangle given as edge coordinates, not as width and height.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public static class Shell32
        {
            /// <summary>
            /// Passed by reference so the shell's writes to rc and uEdge come back into the
            /// caller's structure.
            /// </summary>
            [DllImport("shell32.dll",
                EntryPoint = "SHAppBarMessage", SetLastError = true)]
            public static extern IntPtr SHAppBarMessage(ABM dwMessage,
                [In] ref APPBARDATA pData);
        }

        public static class User32
        {
            /// <summary>
            /// Looks up a top-level window by class name; a null window name matches any title.
            /// </summary>
            [DllImport("user32.dll",
                EntryPoint = "FindWindow", SetLastError = true)]
            public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        }

    }
}
