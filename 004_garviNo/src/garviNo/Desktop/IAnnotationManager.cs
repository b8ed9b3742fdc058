/*
 * Combines IAnnotationUndoManager and IDrawingCanvas into one contract. An implementer therefore
 * supplies undo and redo, the canvas members such as Clear, Update, AddEntity and RemoveEntity,
 * and everything declared here. Most per-device members identify a device by a uint id, and
 * pointer input arrives as integer x and y coordinates. Three events report status changes,
 * updated rectangles and size changes, and ActiveAnnotationWindow links the manager to an
 * IAnnotationWindow.
 */
namespace garviNo.Desktop
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows;
    using Cornerstone.Configuration;
    using Cornerstone.Utility;
    using Lightwave.Core;
    using Annotation;

    public interface IAnnotationManager : IAnnotationUndoManager, IDrawingCanvas
    {
        event EventHandler<AnnotationStatusChangedEventArgs> AnnotationStatusChanged;
        /// <summary>
        /// OnUpdated passes the changed region as a Rectangle, while OnSizeChanged carries no
        /// arguments.
        /// </summary>
        event Action<Rectangle> OnUpdated;
        event Action OnSizeChanged;

        void Start();
        void HandleAnnotationToolSelected(uint deviceId, AnnotationTool tool);
        void ClearAll();
        void ToggleAnnotationVisibility();
        bool IsAnnotationVisible { get; }
        bool IsMouseCapturedByRIA { get; set; }
        bool IsPresenterAnnotationCursorVisible { get; set; }
        void HandleShapeSelected(uint deviceId, Shapes shape);
        bool IsInHotZone(int x, int y);
        bool ShowCursors { get; set; }
        IAnnotationWindow ActiveAnnotationWindow { get; set; }
        /// <summary>
        /// SaveView and RestoreView both take an AnnotationViews value, and CurrentView reads one
        /// back.
        /// </summary>
        void SaveView(AnnotationViews view);
        void RestoreView(AnnotationViews view);
        AnnotationViews CurrentView { get; }
        bool CurrentViewIsDirty { get; set; }
        bool WantsMouseCapture { get; set; }
        void RegisterPointerDevice(uint id);
        void DisplayScreenshot();
        IList<IAnnotationMetaCommand> ActiveAnnotationMetaCommands { get; }
        void SetDrawingPen(AnnotationTool tool, ToolColor color, Sizes width, uint deviceId);
        void EnterTemporaryPointerMode();
        void ExitTemporaryPointerMode();
        void SetActiveAnnotationWindowVisible(bool isVisible);
        void SetDeviceAnnotationsVisible(uint deviceId, bool areVisible);
        void ResetPointerDevicesToCursor();
        MultiUserMode CurrentMultiUserMode { get; }
        bool GetStatus(AnnotationStatus status);
        void SetActive(uint deviceId, bool isActive);
        bool IsAnnotating { get; }
        bool IsMovingAnnotationTools { get; }
        bool IsPresenterAnnotatingWithSimpleTool { get; }
        bool IsPresenterAnnotating { get; }
        /// <summary>
        /// Qualified as System.Drawing.Point because System.Windows, also imported here, declares a
        /// Point type too.
        /// </summary>
        System.Drawing.Point PresenterCursorPos { get; }
        bool IsShowingCursors { get; set; }
        void HandleMouseDown(uint deviceId, int x, int y);
        void HandleMouseUp(uint deviceId, int x, int y);
        /// <summary>
        /// Unlike HandleMouseDown and HandleMouseUp, this handler also receives the left and right
        /// button states.
        /// </summary>
        void HandleMouseMove(uint deviceId, int x, int y, bool isLeftButtonDown, bool isRightButtonDown);
        SystemCursor GetEntitySystemCursor(uint deviceId, int x, int y);
        Rectangle GetMultiUserRegionBounds(MultiUserRegion region);
        void HideDrawingAnnotations();
        void RestoreDrawingAnnotations();
    }
}
