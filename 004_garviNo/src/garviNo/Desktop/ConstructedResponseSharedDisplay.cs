/*
 * Drives a screen-sized composite bitmap that shows student constructed-response work in a
 * full-screen layout, a left/right split or four quadrants, with one drawing canvas per region.
 * Init must run first, because it sizes the composite surface and every canvas from the host
 * screen and fixes each region's rectangle. A session start builds each canvas's background from
 * the session's content image or template picture, with teacher annotations baked in. Update then
 * replaces the whole layout, while UpdateRegion and ClearAnnotations redraw a single region. Every
 * public entry point queues its work onto the platform main thread, so canvases, the region list
 * and the surface are only touched there.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.IO;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.Annotation;
using PufferFish.Domain;
using PufferFish.Core.DataModel.Entities;

namespace garviNo.Desktop
{
    public class ConstructedResponseSharedDisplay : IConstructedResponseSharedDisplay
    {
        /// <summary>
        /// One logger shared by all instances, resolved from the application container when the
        /// type is first used.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(ConstructedResponseSharedDisplay));
        /// <summary>
        /// Width and height passed with every command list to LoadAnnotations, whatever the size of
        /// the region canvas that receives them.
        /// </summary>
        private const int StudentAnnotationWidth = 1024;
        private const int StudentAnnotationHeight = 768;

        /// <summary>
        /// Regions filled by the last Update, so that the next Update can clear exactly those
        /// canvases before loading the new set.
        /// </summary>
        private List<SharedRegion> regionsInUse = new List<SharedRegion>();
        /// <summary>
        /// Session given to HandleConstructedResponseStarted; RenderAllBackgrounds does nothing
        /// while this is null.
        /// </summary>
        private ActiveConstructedResponseSession activeSession;
        /// <summary>
        /// Target that Render draws every region onto; compositeGraphics is bound to it in Init.
        /// </summary>
        private Bitmap compositeSurface;
        private Graphics compositeGraphics;
        private DrawingCanvas fullDrawingCanvas;
        private DrawingCanvas leftDrawingCanvas;
        private DrawingCanvas rightDrawingCanvas;
        private DrawingCanvas upperLeftDrawingCanvas;
        private DrawingCanvas lowerLeftDrawingCanvas;
        private DrawingCanvas upperRightDrawingCanvas;
        private DrawingCanvas lowerRightDrawingCanvas;
        /// <summary>
        /// Each rectangle is the area its matching canvas covers on the composite surface and has
        /// the same size as that canvas, so Render draws every canvas image at 1:1 scale.
        /// </summary>
        private Rectangle fullRect;
        private Rectangle leftRect;
        private Rectangle rightRect;
        private Rectangle upperLeftRect;
        private Rectangle lowerLeftRect;
        private Rectangle upperRightRect;
        private Rectangle lowerRightRect;

        /// <summary>
        /// Must run before any other member, since every other method uses the surface, graphics
        /// and canvases created here and would fail on null without them.
        /// </summary>
        public void Init() {
            int displayWidth = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ScreenWidth;
            int displayHeight = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().ScreenHeight;

            log.Debug(string.Format("Initializing... Display size = {0}x{1}", displayWidth, displayHeight));

            // Uses a premultiplied 32-bit ARGB format so that cleared areas can hold transparency.
            compositeSurface = new Bitmap(displayWidth, displayHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            compositeGraphics = Graphics.FromImage(compositeSurface);
            compositeGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;

            fullDrawingCanvas = new DrawingCanvas();
            fullDrawingCanvas.UseAutomaticWidths = true;
            fullDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            fullDrawingCanvas.Size = new System.Drawing.Size(displayWidth, displayHeight);
            fullRect = new Rectangle(0, 0, displayWidth, displayHeight);

            leftDrawingCanvas = new DrawingCanvas();
            leftDrawingCanvas.UseAutomaticWidths = true;
            leftDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            // Every canvas except the full one is half the screen in each direction, and integer
            // division drops odd pixels: on a 1366x767 screen each half canvas is 683x383.
            leftDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            // Left and right halves are centred vertically. On a 1920x1080 screen the canvas is
            // 960x540 and its top is 540 - 270 = 270, so leftRect is (0, 270, 960, 540) and
            // rightRect is (960, 270, 960, 540).
            leftRect = new Rectangle(
                0,
                (displayHeight / 2) - (leftDrawingCanvas.Size.Height / 2),
                leftDrawingCanvas.Size.Width,
                leftDrawingCanvas.Size.Height);

            rightDrawingCanvas = new DrawingCanvas();
            rightDrawingCanvas.UseAutomaticWidths = true;
            rightDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            rightDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            rightRect = new Rectangle(
                (displayWidth / 2),
                (displayHeight / 2) - (rightDrawingCanvas.Size.Height / 2),
                rightDrawingCanvas.Size.Width,
                rightDrawingCanvas.Size.Height);

            upperLeftDrawingCanvas = new DrawingCanvas();
            upperLeftDrawingCanvas.UseAutomaticWidths = true;
            upperLeftDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            upperLeftDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            // The four quadrants tile the screen from the origin and the half-width or half-height
            // offsets. On 1920x1080 the lower-right rectangle starts at (960, 540).
            upperLeftRect = new Rectangle(
                0,
                0,
                upperLeftDrawingCanvas.Size.Width,
                upperLeftDrawingCanvas.Size.Height);

            lowerLeftDrawingCanvas = new DrawingCanvas();
            lowerLeftDrawingCanvas.UseAutomaticWidths = true;
            lowerLeftDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            lowerLeftDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            lowerLeftRect = new Rectangle(
                0,
                displayHeight / 2,
                lowerLeftDrawingCanvas.Size.Width,
                lowerLeftDrawingCanvas.Size.Height);

            upperRightDrawingCanvas = new DrawingCanvas();
            upperRightDrawingCanvas.UseAutomaticWidths = true;
            upperRightDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            upperRightDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            upperRightRect = new Rectangle(
                displayWidth / 2,
                0,
                upperRightDrawingCanvas.Size.Width,
                upperRightDrawingCanvas.Size.Height);

            lowerRightDrawingCanvas = new DrawingCanvas();
            lowerRightDrawingCanvas.UseAutomaticWidths = true;
            lowerRightDrawingCanvas.AnnotationSource = DrawingCanvas.AnnotationsSource.StudentAppConstructedResponse;
            lowerRightDrawingCanvas.Size = new System.Drawing.Size(displayWidth / 2, displayHeight / 2);
            lowerRightRect = new Rectangle(
                displayWidth / 2,
                displayHeight / 2,
                lowerRightDrawingCanvas.Size.Width,
                lowerRightDrawingCanvas.Size.Height);
        }

        /// <summary>
        /// Stores the session and rebuilds all backgrounds inside the same main-thread action, so
        /// the rebuild never sees the previous session.
        /// </summary>
        public void HandleConstructedResponseStarted(ActiveConstructedResponseSession activeConstructedResponseSession) {
            log.Debug("HandleConstructedResponseStarted called");

            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                activeSession = activeConstructedResponseSession;
                RenderAllBackgrounds();
            });
        }

        /// <summary>
        /// Rebuilds the background of every canvas, including canvases not currently shown, but
        /// does not call Render, so the composite surface is only updated by a later Update or
        /// region redraw.
        /// </summary>
        public void RenderAllBackgrounds() {
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                if (activeSession != null) {
                    RenderCanvasBackground(fullDrawingCanvas, activeSession);
                    RenderCanvasBackground(leftDrawingCanvas, activeSession);
                    RenderCanvasBackground(rightDrawingCanvas, activeSession);
                    RenderCanvasBackground(upperLeftDrawingCanvas, activeSession);
                    RenderCanvasBackground(lowerLeftDrawingCanvas, activeSession);
                    RenderCanvasBackground(upperRightDrawingCanvas, activeSession);
                    RenderCanvasBackground(lowerRightDrawingCanvas, activeSession);
                }
            });
        }

        /// <summary>
        /// Treats regionData as the complete new layout. The previous regions' canvases are cleared
        /// without rendering, each new region's commands are loaded, and the whole surface is then
        /// redrawn once with layoutChanged set. For example, going from {Left, Right} to {Full}
        /// clears both halves, loads Full and wipes the surface before drawing Full.
        /// </summary>
        public void Update(Dictionary<SharedRegion, IList<IAnnotationMetaCommand>> regionData) {
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                foreach (SharedRegion region in regionsInUse) {
                    ClearAnnotations(region, false);
                }
                regionsInUse.Clear();
                foreach (KeyValuePair<SharedRegion, IList<IAnnotationMetaCommand>> pair in regionData) {
                    // Dictionary keys are unique, so each region is loaded once. If regions
                    // overlap (Full and Left), the one enumerated later is drawn on top.
                    log.Debug("Updating region [" + pair.Key + "]");
                    regionsInUse.Add(pair.Key);
                    AnnotateOnCanvas(GetRegionCanvas(pair.Key), pair.Value);
                }

                // An empty dictionary leaves nothing to draw, so the layout is handed to
                // StopAllSharing instead of Render.
                if (regionsInUse.Count > 0) {
                    Render(regionsInUse, true);
                }
                else {
                    StopAllSharing();
                }
            });
        }

        /// <summary>
        /// Loads commands into one region's canvas and redraws only that region's rectangle; the
        /// other regions and regionsInUse stay as they are. Regions with no canvas are ignored.
        /// </summary>
        public void UpdateRegion(SharedRegion region, IList<IAnnotationMetaCommand> annotationMetaCommands) {
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                DrawingCanvas drawingCanvas = GetRegionCanvas(region);
                if (drawingCanvas != null) {
                    AnnotateOnRegion(region, annotationMetaCommands);
                }
            });
        }

        public void StopAllSharing() {
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                log.Debug("StopAllSharing called...");
            });
        }

        /// <summary>
        /// Public form: empties the region's canvas and redraws its rectangle so only the
        /// background remains visible there.
        /// </summary>
        public void ClearAnnotations(SharedRegion region) {
            ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                log.Debug("ClearAnnotations called for region [" + region + "]");
                ClearAnnotations(region, true);
            });
        }

        /// <summary>
        /// Update passes shouldRender false because it redraws the whole surface afterwards anyway.
        /// A region with no canvas is ignored.
        /// </summary>
        private void ClearAnnotations(SharedRegion region, bool shouldRender) {
            DrawingCanvas drawingCanvas = GetRegionCanvas(region);
            if (drawingCanvas != null) {
                drawingCanvas.Clear();
                if (shouldRender) {
                    List<SharedRegion> regionsToRender = new List<SharedRegion>();
                    regionsToRender.Add(region);
                    Render(regionsToRender, false);
                }
            }
        }

        /// <summary>
        /// Builds a canvas background in layers. First the session's content image is scaled to the
        /// canvas. Then a template image, if the template type has one, replaces it. On Mac a plain
        /// white fill is used when neither is present. Finally the session's teacher annotations
        /// are drawn and flattened into the background.
        /// </summary>
        private void RenderCanvasBackground(DrawingCanvas canvas, ActiveConstructedResponseSession activeConstructedResponseSession) {
            log.Debug("RenderCanvasBackground called...");
            bool hasBackground = false;

            // Disposes the previous background before dropping it, because every rebuild creates
            // new bitmaps sized to this canvas.
            if (canvas.BackgroundBitmap != null) {
                canvas.BackgroundBitmap.Dispose();
            }
            canvas.SetBackgroundBitmap(null);
            canvas.Clear();

            if (activeConstructedResponseSession.Content != null) {
                try {
                    var imgc = new ImageConverter();
                    // Decodes the raw content bytes with ImageConverter. A decode failure is
                    // caught below and only logged, so the template or white fallback can still
                    // supply a background.
                    var img = (Image)imgc.ConvertFrom(activeConstructedResponseSession.Content.ToArray());

                    if (img != null) {
                        log.Debug("Setting background image");
                        Bitmap resizedImage = new Bitmap(img, canvas.Size.Width, canvas.Size.Height);
                        if (Platform.isMac) {
                            // On Mac the red and blue channels of the resized image are swapped
                            // before it is used as a background.
                            AnnotationUtility.SwapRB(resizedImage);
                        }

                        canvas.SetBackgroundBitmap(resizedImage);
                        hasBackground = true;
                        img.Dispose();
                    }
                }
                catch (Exception e) {
                    log.Error("Could not set background image for constructed response shared display", e);
                }
            }

            // Template types not listed below leave the filename null, so any content image or the
            // Mac white fill stays in place.
            string backgroundImageFilename = null;
            if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.BlankScreen) {
                backgroundImageFilename = "BlankBackground.png";
            }
            else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Graph) {
                backgroundImageFilename = "GraphBackground.png";
            }
            else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Handwriting) {
                backgroundImageFilename = "HandwritingBackground.png";
            }
            else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.Lined) {
                backgroundImageFilename = "LinedBackground.png";
            }
            else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.VennDiagram) {
                backgroundImageFilename = "VennDiagramBackground.png";
            }
            else if (activeConstructedResponseSession.ConstructedResponseSession.TemplateType == ConstructedResponseBackgroundTemplateType.XYCoordinates) {
                backgroundImageFilename = "XYCoordinatesBackground.png";
            }

            if (backgroundImageFilename != null) {
                // Template pictures are read from the ConstructedResponse folder under the
                // platform resources path. This call is outside the try block, so a missing or
                // unreadable file stops the rebuild with an exception.
                Image img = Image.FromFile(Path.Combine(ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().ResourcesPath, "ConstructedResponse" + Path.DirectorySeparatorChar + backgroundImageFilename));
                log.Debug("Setting background image using file [" + backgroundImageFilename + "]");

                // The template image is scaled to the canvas size, so one picture serves the full,
                // half and quadrant canvases.
                canvas.SetBackgroundBitmap(new Bitmap(img, canvas.Size.Width, canvas.Size.Height));
                img.Dispose();
                hasBackground = true;
            }

            if (Platform.isMac && !hasBackground) {
                Bitmap background = new Bitmap(canvas.Size.Width, canvas.Size.Height);
                Graphics backgroundGraphics = Graphics.FromImage(background);
                backgroundGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                backgroundGraphics.FillRectangle(System.Drawing.Brushes.White, 0, 0, background.Width, background.Height);
                canvas.SetBackgroundBitmap(background);
            }

            // Teacher annotations are baked in only when the session has at least one command.
            // They are loaded onto the canvas, flattened with CreateFinalImage, and the flattened
            // bitmap replaces the old background, which is disposed first.
            if (activeConstructedResponseSession.ConstructedResponseSession.AnnotationMetaCommands != null && activeConstructedResponseSession.ConstructedResponseSession.AnnotationMetaCommands.Count > 0) {
                log.Debug("Baking teacher annotations into background image");
                AnnotateOnCanvas(canvas, activeConstructedResponseSession.ConstructedResponseSession.AnnotationMetaCommands);

                Bitmap resultBackgroundImage = canvas.CreateFinalImage();
                if (canvas.BackgroundBitmap != null) {
                    canvas.BackgroundBitmap.Dispose();
                }
                canvas.SetBackgroundBitmap(resultBackgroundImage);
            }
        }

        /// <summary>
        /// Maps each region to its canvas and returns null for any other value; every caller checks
        /// for null and skips that region.
        /// </summary>
        private DrawingCanvas GetRegionCanvas(SharedRegion region) {
            if (region == SharedRegion.Full) {
                return fullDrawingCanvas;
            }
            else if (region == SharedRegion.Left) {
                return leftDrawingCanvas;
            }
            else if (region == SharedRegion.Right) {
                return rightDrawingCanvas;
            }
            else if (region == SharedRegion.UpperLeft) {
                return upperLeftDrawingCanvas;
            }
            else if (region == SharedRegion.BottomLeft) {
                return lowerLeftDrawingCanvas;
            }
            else if (region == SharedRegion.UpperRight) {
                return upperRightDrawingCanvas;
            }
            else if (region == SharedRegion.BottomRight) {
                return lowerRightDrawingCanvas;
            }

            return null;
        }

        /// <summary>
        /// Queues onto the main thread again, so when called from UpdateRegion the load and redraw
        /// happen in a later main-thread action.
        /// </summary>
        private void AnnotateOnRegion(SharedRegion region, ICollection<IAnnotationMetaCommand> annotationMetaCommands) {
            DrawingCanvas canvas = GetRegionCanvas(region);

            if (canvas != null) {
                ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>().InvokeOnMainThread(() => {
                    AnnotateOnCanvas(canvas, annotationMetaCommands);
                    List<SharedRegion> regionsToRender = new List<SharedRegion>();
                    regionsToRender.Add(region);
                    Render(regionsToRender, false);
                });
            }
        }

        /// <summary>
        /// The false argument is passed unchanged for every load in this class, along with the
        /// fixed 1024x768 student size.
        /// </summary>
        private void AnnotateOnCanvas(DrawingCanvas canvas, ICollection<IAnnotationMetaCommand> annotationMetaCommands) {
            canvas.LoadAnnotations(annotationMetaCommands, StudentAnnotationWidth, StudentAnnotationHeight, false);
        }

        /// <summary>
        /// With layoutChanged set, the whole surface is cleared first (and filled white on Mac), so
        /// regions left out of the new layout do not stay visible. Each listed region's rectangle
        /// is then cleared and its canvas's final image drawn into it. Rectangles not in the list
        /// are left untouched.
        /// </summary>
        private void Render(List<SharedRegion> regionsToRender, bool layoutChanged) {
            if (layoutChanged) {
                DrawableBase.ClearBitmap(compositeSurface, new Rectangle(0, 0, compositeSurface.Width, compositeSurface.Height));
                if (Platform.isMac) {
                    compositeGraphics.FillRectangle(Brushes.White, 0, 0, compositeSurface.Width, compositeSurface.Height);
                }
            }

            foreach (SharedRegion region in regionsToRender) {
                switch (region) {
                    case SharedRegion.Full: {
                            DrawableBase.ClearBitmap(compositeSurface, fullRect);
                            // CreateFinalImage returns a new bitmap on each call; the using block
                            // disposes it once it has been copied onto the surface.
                            using (Bitmap image = fullDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, fullRect);
                            }

                            break;
                        }
                    case SharedRegion.Left: {
                            DrawableBase.ClearBitmap(compositeSurface, leftRect);
                            using (Bitmap image = leftDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, leftRect);
                            }

                            break;
                        }
                    case SharedRegion.Right: {
                            DrawableBase.ClearBitmap(compositeSurface, rightRect);
                            using (Bitmap image = rightDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, rightRect);
                            }

                            break;
                        }
                    case SharedRegion.UpperLeft: {
                            DrawableBase.ClearBitmap(compositeSurface, upperLeftRect);
                            using (Bitmap image = upperLeftDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, upperLeftRect);
                            }

                            break;
                        }
                    case SharedRegion.BottomLeft: {
                            DrawableBase.ClearBitmap(compositeSurface, lowerLeftRect);
                            using (Bitmap image = lowerLeftDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, lowerLeftRect);
                            }

                            break;
                        }
                    case SharedRegion.UpperRight: {
                            DrawableBase.ClearBitmap(compositeSurface, upperRightRect);
                            using (Bitmap image = upperRightDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, upperRightRect);
                            }

                            break;
                        }
                    case SharedRegion.BottomRight: {
                            DrawableBase.ClearBitmap(compositeSurface, lowerRightRect);
                            using (Bitmap image = lowerRightDrawingCanvas.CreateFinalImage()) {
                                compositeGraphics.DrawImage(image, lowerRightRect);
                            }

                            break;
                        }
                }
            }
        }
    }
}
