/*
 * Keeps the annotation layers of a drawing canvas and turns pointer input from several devices
 * into drawing on them. Input from the message router and from HandleMouseMove is filtered per
 * device in ProcessPointerInputMessage and queued as DeferredDraw records under
 * deferredDrawQueueLock. The thread started by Start drains that queue and replays it through the
 * annotation window's Invoke, where tools draw, entities get mouse events and the dirty rectangles
 * become one update. Each drawn sample is also kept as a meta command, so views can be saved,
 * restored, resized and replayed. Multi-user modes split the surface into regions, bind the four
 * student palettes to devices and clamp each device's input to its region.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Desktop;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Video;
using Lightwave.Core;
using Lightwave.Core.AnnotationTools;
using Lightwave.Core.Presenters;
using System.Linq;
using System.Drawing.Imaging;
using System.IO;
using garviNo.Starfish.UsageReporting;

namespace garviNo.Desktop.Annotation
{
	/// <summary>
	/// Manages all annotations.
	/// </summary>
	public class AnnotationManager : DrawingCanvas, IAnnotationManager, IAnnotationUndoManager
	{
		/// <summary>
		/// A named rectangle set by hot-zone messages; pointer samples inside any hot zone are
		/// dropped before they are queued. rect is a field and not a property, so
		/// HandleHotZoneMessage can change its members in place through the class reference.
		/// </summary>
		private class HotZone
		{
			internal string name;
			internal Rectangle rect;
		}

		/// <summary>
		/// State of one view as stored by SaveView: separate bitmap copies of both layers, the undo
		/// and redo stacks, a copy of the meta list and the highlight extent. RestoreView reads it
		/// without removing it, so the same view can be restored many times, and InitSurfaces
		/// rebuilds its bitmaps after a size change.
		/// </summary>
		class AnnotationManagerState
		{
			internal Bitmap annotationSurface;
			internal Bitmap highlighterSurface;
			internal MaxStack<UndoItem> undoStack;
			internal MaxStack<UndoItem> redoStack;
			internal List<IAnnotationMetaCommand> stateMetaCommands;
			internal Rectangle highlightsPresentRect;
		}

		/// <summary>
		/// These static fields are resolved from the container when the class is first used, so the
		/// container must already be set up by then.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(AnnotationManager));
		private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete <IUsageLog>();
		private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete <IUsageRepository>();
		/// <summary>
		/// Capacities passed to the two MaxStack instances below.
		/// </summary>
		private const int MaxUndo = 100;
		private const int MaxRedo = 100;
		private const int MaxCursorSize = 74;
		/// <summary>
		/// Half of MaxCursorSize; a cursor rectangle reaches this far on each side of a position,
		/// so a cursor moving from (50,60) to (100,100) marks LTRB(13,23,137,137).
		/// </summary>
		private const int HalfMaxCursorSize = 37;
		private const float MinInputSampleSeparation = 8f;
		private IAnnotationWindow activeAnnotationWindow = null;
		/// <summary>
		/// Union of every rectangle passed to Update since the surfaces were last initialized,
		/// clamped to the surface; Clear copies only this part of each layer into its undo item.
		/// </summary>
		private Rectangle annotationRect = new Rectangle(0, 0, 0, 0);
		private string backgroundImageFilename = null;
		/// <summary>
		/// Clone of the background taken when the session first leaves NotConnected; it becomes
		/// backgroundImage again when the session returns to NotConnected.
		/// </summary>
		private Bitmap preMultiUserBackgroundImage = null;
		/// <summary>
		/// Screen capture taken once for a fixed-background multi-user mode; later mode changes
		/// rebuild backgroundImage from it until a mode without a fixed background, or
		/// NotConnected, disposes it.
		/// </summary>
		private Bitmap multiUserBackgroundImage = null;
		/// <summary>
		/// Per-tool cursor tables: cursors serves the presenter and devices without a numbered
		/// multiUserName, and muOneCursors to muFourCursors serve devices named "1" to "4".
		/// SetDrawingPen swaps the Eraser entry of each table to match the chosen eraser size.
		/// </summary>
		private Dictionary<AnnotationTool, CustomCursor> cursors = null;
		private Dictionary<AnnotationTool, CustomCursor> muOneCursors = null;
		private Dictionary<AnnotationTool, CustomCursor> muTwoCursors = null;
		private Dictionary<AnnotationTool, CustomCursor> muThreeCursors = null;
		private Dictionary<AnnotationTool, CustomCursor> muFourCursors = null;
		/// <summary>
		/// History of the current view only; SaveView and RestoreView move it in and out of
		/// viewAnnotations for each view.
		/// </summary>
		private MaxStack<UndoItem> undoStack = new MaxStack<UndoItem>(MaxUndo);
		private MaxStack<UndoItem> redoStack = new MaxStack<UndoItem>(MaxRedo);
		/// <summary>
		/// Saved state per view, filled by SaveView, read by RestoreView, rebuilt on resize by
		/// InitSurfaces and dropped when class ends.
		/// </summary>
		private Dictionary<AnnotationViews, AnnotationManagerState> viewAnnotations = new Dictionary<AnnotationViews, AnnotationManagerState>();
		/// <summary>
		/// Undo item pushed during the current draw; HandleDrawing sets it to null before each draw
		/// and HandleDrew hands it the metas collected since.
		/// </summary>
		private UndoItem currentUndoItem = null;
		/// <summary>
		/// Turned off while ReloadAnnotations replays metas, so replayed drawing neither fills the
		/// undo stack nor collects metas for an undo item.
		/// </summary>
		private bool isUndoEnabled = true;
		/// <summary>
		/// Non-null only between HideDrawingAnnotations and RestoreDrawingAnnotations; it holds
		/// each device's earlier visibility, and while it is set HandleSurfacesUpdated draws no
		/// cursors.
		/// </summary>
		private Dictionary<PointerDevice, bool> wereAnnotationsVisibleWhenHidden = null;
		/// <summary>
		/// Loop flag of the drawing thread, set by Start and cleared by Dispose.
		/// </summary>
		private bool continueRunning = false;
		private Thread deferredDrawThread;
		/// <summary>
		/// True while a batch from the drawing thread runs on the window thread; HandleDrew then
		/// tracks cursor rectangles even though the batch runs inside a bulk edit.
		/// </summary>
		private bool isDeferredDrawing = false;
		private bool isShowingCursors = false;
		private bool isAnnotationVisible = false;
		private Dictionary<string, HotZone> hotZones = new Dictionary<string,HotZone>();
		/// <summary>
		/// Last processed position of each device as seen by the previous IsMovingAnnotationTools
		/// call; toolPositionForSnapshot is a scratch Point reused by that getter.
		/// </summary>
		private Dictionary<PointerDevice, Point> toolPositionSnapshots = new Dictionary<PointerDevice, Point>();
		private Point toolPositionForSnapshot = new Point();
		/// <summary>
		/// TickCount at the end of the last drawn batch; the drawing thread polls fast for two
		/// seconds after it and slowly afterwards.
		/// </summary>
		private int previousDrawTime = 0;
		/// <summary>
		/// All tracked devices by id. GetDevice(uint) adds an entry for any unknown id, so reading
		/// a device through it also registers it.
		/// </summary>
		private Dictionary<uint, PointerDevice> pointerDevices = new Dictionary<uint, PointerDevice>();
		private IMultiUserSession multiUserSession = null;
		/// <summary>
		/// Ordered meta commands of the current view across all devices; each PointerDevice also
		/// lists the metas it added. metasInCurrentUndo collects new metas until HandleDrew hands
		/// them to an undo item.
		/// </summary>
		private IList<IAnnotationMetaCommand> metaCommands = new List<IAnnotationMetaCommand>();
		private IList<IAnnotationMetaCommand> metasInCurrentUndo = new List<IAnnotationMetaCommand>();
		/// <summary>
		/// Guards deferredDraws and the copy of entities made by the drawing thread; producers add
		/// under it and the thread empties the queue under it.
		/// </summary>
		private readonly object deferredDrawQueueLock = new object();
		private IList<DeferredDraw> deferredDraws = new List<DeferredDraw>();
		private CustomCursor smallEraserCursor;
		private CustomCursor mediumEraserCursor;
		private CustomCursor largeEraserCursor;
		private CustomCursor muOneSmallEraserCursor;
		private CustomCursor muOneMediumEraserCursor;
		private CustomCursor muOneLargeEraserCursor;
		private CustomCursor muTwoSmallEraserCursor;
		private CustomCursor muTwoMediumEraserCursor;
		private CustomCursor muTwoLargeEraserCursor;
		private CustomCursor muThreeSmallEraserCursor;
		private CustomCursor muThreeMediumEraserCursor;
		private CustomCursor muThreeLargeEraserCursor;
		private CustomCursor muFourSmallEraserCursor;
		private CustomCursor muFourMediumEraserCursor;
		private CustomCursor muFourLargeEraserCursor;
		private bool isPresenterAnnotationCursorVisible = true;
		private bool isActive = true;
		/// <summary>
		/// Reused by every HandleMouseMove call instead of building a new message per move.
		/// </summary>
		private SteamPunkMessaging.PointerInputMessage pointerInputMessage = new SteamPunkMessaging.PointerInputMessage();
		/// <summary>
		/// Four palettes built by LoadStudentPalettes and named "1" to "4"; Region and DeviceId on
		/// each record which device, if any, it is bound to.
		/// </summary>
		private StudentPalette[] studentPalettes = new StudentPalette[4];
		private Pen multiUserBorderPen;
		/// <summary>
		/// Also read by clampToRegion, which keeps input half a border width away from the dividing
		/// lines.
		/// </summary>
		private float multiUserBorderPenWidth = 5.0f;
		private bool allowMultiUserBorders = true;
		private MultiUserMode currentMultiUserMode = MultiUserMode.NotConnected;
		/// <summary>
		/// Set while a multi-user mode change runs, so OnAnnotationStatusChanged stays silent until
		/// the change has finished.
		/// </summary>
		private bool isBulkChangingAnnotationStatus = false;
		private bool showPresenterAnnotationCursors = false;
		/// <summary>
		/// Reused for each AnnotationStatusChanged event; its CurrentStatus holds the values last
		/// reported, which GetStatus compares against to decide whether anything changed.
		/// </summary>
		private AnnotationStatusChangedEventArgs annotationStatusChangedEventArgs = new AnnotationStatusChangedEventArgs();
		private IVideoFeed videoFeed;
		private bool isPresenterSoftMobi = false;
		/// <summary>
		/// Tool to give back to the presenter when annotations become visible again;
		/// EnterTemporaryPointerMode and selections made while hidden set it, and
		/// ExitTemporaryPointerMode applies it.
		/// </summary>
		private AnnotationTool pushedPresenterTool = AnnotationTool.Pointer;

		/// <summary>
		/// Constructs an annotation manager.
		/// </summary>
		public AnnotationManager()
		{
			// Cursors are shown by default and the drawing surface is the first view.
			isShowingCursors = true;
			CurrentView = AnnotationViews.DrawingSurface;
			multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
			multiUserSession.OnPresenterChanged += HandlePresenterChanged;

			// From here on routed messages reach this object; pointer input feeds the drawing
			// queue and the other handlers change devices, modes and views.
			var messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
			messageRouter.AddHandler<SteamPunkMessaging.PointerInputMessage>(HandlePointerInputMessage);
			messageRouter.AddHandler<SteamPunkMessaging.HotZoneMessage>(HandleHotZoneMessage);
			messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
			messageRouter.AddHandler<MultiUserModeChangedMessage>(HandleMultiUserModeChangedMessage);
			messageRouter.AddHandler<MultiUserSessionEndedMessage>(HandleMultiUserSessionEndedMessage);
			messageRouter.AddHandler<StudentDeviceVisibleMessage>(HandleStudentDeviceVisibleMessage);
			messageRouter.AddHandler<StudentDeviceConnectionMessage>(HandleStudentDeviceConnectionMessage);
			messageRouter.AddHandler<ResetPointerDevicesToCursorMessage>(HandleResetPointerDevicesToCursorMessage);
			messageRouter.AddHandler<PresenterDeviceDisconnectingMessage>(HandlePresenterDeviceDisconnectingMessage);

			multiUserBorderPen = new Pen(Color.Black, multiUserBorderPenWidth);

			this.videoFeed = ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>();
			// LoadStudentPalettes wires palette events back into this class, and LoadCursors fills
			// the tables that HandleAnnotationToolSelected and DrawCursor index.
			LoadStudentPalettes();
			LoadCursors();
		}

		/// <summary>
		/// A callback that happens when the status of the annotations has changed.
		/// </summary>
		public event EventHandler<AnnotationStatusChangedEventArgs> AnnotationStatusChanged;

		/// <summary>
		/// A callback that happens after the annotations have been updated.  Designed primarily for use by video feeds.
		/// </summary>
		public event Action<Rectangle> OnUpdated;

		/// <summary>
		/// A callback that happens when the size of the annotation surface has changed.
		/// </summary>
		public event Action OnSizeChanged;

		/// <summary>
		/// The callback for the IVideoDiagnostics interface
		/// </summary>
		public void ClearVideoDirtyRects()
		{
			// doesn't matter
		}

		/// <summary>
		/// The callback for the IVideoDiagnostics interface
		/// </summary>
		/// <param name="r">Dirty rect to log</param>
		public void AddVideoDirtyRect(Rectangle r)
		{
			// not actually captured here
		}

		/// <summary>
		/// The callback for the IVideoDiagnostics interface
		/// </summary>
		public void FinishVideoDirtyRects()
		{
			// doesn't matter
		}

		/// <summary>
		/// A callback for when the presenter pen changes.
		/// </summary>
		/// <param name="newPresenter">The new presenter</param>
		protected virtual void HandlePresenterChanged(PresenterDevicePresenter newPresenter)
		{

		}

		/// <summary>
		/// Whether the annotation manage is in a mode that allows annotations at all
		/// </summary>
		protected virtual bool IsEnabled
		{
			get
			{
				// Returning false keeps the drawing thread in five-second sleeps and stops
				// HandleMouseMove from forcing input through; a derived class turns drawing on by
				// overriding it.
				return false;
			}
		}

		/// <summary>
		/// Starts up the continuous drawing thread.
		/// </summary>
		public void Start()
		{
			continueRunning = true;
			// The thread keeps its three work lists across passes and clears them itself, so they
			// are only touched by this thread and by the window thread it waits on.
			deferredDrawThread = new Thread(new ThreadStart(
				() =>
				{
					Rectangle totalDirtyRect = new Rectangle();
					IList<DeferredDraw> deferredDrawsToProcess = new List<DeferredDraw>();
					IList<GraphicalEntity> entitiesToProcess = new List<GraphicalEntity>();
					while (continueRunning)
					{
						int sleepTime = 0;
						try
						{
							// While drawing is off, the queue is not read at all and the thread
							// wakes every five seconds to check again.
							if (!IsEnabled)
							{
								sleepTime = 5000;
							}
							else
							{
								// If we haven't drawn recently, check slowly
								int millisecondsSinceLastDraw = Math.Abs(Environment.TickCount - previousDrawTime);
								// A batch drawn within the last two seconds keeps polling at 2 ms
								// (4 ms with the +2 below); after two idle seconds the thread
								// waits 200 ms between checks.
								sleepTime = millisecondsSinceLastDraw <= 2000 ? 2 : 200;

								lock (deferredDrawQueueLock)
								{
									if (deferredDraws.Count > 0)
									{
										foreach (var deferredDraw in deferredDraws)
											deferredDrawsToProcess.Add(deferredDraw);
									}

									// The queue is emptied while still holding the lock, so a
									// sample added by another thread goes either into this batch
									// or the next, never both.
									deferredDraws.Clear();
									entitiesToProcess.Clear();

									// Entities are copied under the same lock so the batch can
									// walk them while other code changes the live list.
									foreach (GraphicalEntity entity in entities)
										entitiesToProcess.Add(entity);
								}
								if (deferredDrawsToProcess.Count > 0)
								{
									isDeferredDrawing = true;

									// track how long this takes for sleep time
									int startTime = Environment.TickCount;
									// The batch runs on the annotation window's thread and the
									// drawing thread waits for it; an exception escaping it lands
									// in the catch below.
									ActiveAnnotationWindow.Invoke(
										() =>
										{
											// Reset per batch and set below when any sample's
											// drawable draws ghosts, so Update knows whether
											// ghosts must be handled.
											this.drewGhosts = false;
											bool affectedHighlightLayer = false;
											totalDirtyRect = new Rectangle(0, 0, 0, 0);
											DoBulkEdit(() =>
											{
												// Per-sample highlighter clamping is suspended for
												// the batch; one ClampAlpha over the whole batch
												// rectangle follows after the bulk edit.
												HighlighterDrawable.SuppressClamping = true;
												for (int i = 0; i < deferredDrawsToProcess.Count; ++i)
												{
													// Jumps to the last queued sample that supersedes
													// this one; the loop's ++i then moves past it.
													i = SkipRedundant(i, deferredDrawsToProcess);
													DeferredDraw d = deferredDrawsToProcess[i];
													UpdateDeviceCursorPos(d.device, d.point);
													// Draws only when no entity is under the point,
													// IsMouseCapturedByRIA is false or the sample comes
													// from a non-zero device other than the presenter,
													// the device holds no captured entity and its tool
													// is not Pointer; otherwise the sample only moves
													// the cursor.
													if (GetEntity(d.point.X, d.point.Y) == null && 
														(!IsMouseCapturedByRIA || (d.device.id != GetPresenterDeviceId() && d.device.id != 0)) && 
														d.device.mouseCapturedEntity == null && 
														d.device.currentTool != null && 
														d.device.currentTool.ToolType != AnnotationTool.Pointer)
													{
														Draw(d.device, d.point, d.isLeftButtonDown, d.isRightButtonDown);
														// Remembers for the batch whether any drawn sample
														// touched the highlight layer, which decides the
														// alpha clamp and the highlighter flag passed to
														// Update.
														if (!affectedHighlightLayer && d.device != null && d.device.CurrentDrawable != null && d.device.CurrentDrawable.AffectsHighlightLayer)
															affectedHighlightLayer = true;
													}
													else
													{
														// A cursor-only move marks the HalfMaxCursorSize
														// square around both the old and new positions, so
														// the cursor is wiped where it was and drawn where
														// it is.
														dirtyRect = Rectangle.FromLTRB(
															Math.Min(d.point.X - HalfMaxCursorSize, d.device.previousCursorPos.X - HalfMaxCursorSize),
															Math.Min(d.point.Y - HalfMaxCursorSize, d.device.previousCursorPos.Y - HalfMaxCursorSize),
															Math.Max(d.point.X + HalfMaxCursorSize, d.device.previousCursorPos.X + HalfMaxCursorSize),
															Math.Max(d.point.Y + HalfMaxCursorSize, d.device.previousCursorPos.Y + HalfMaxCursorSize)
														);
														d.device.previousCursorPos = d.point;
													}
													if ((d.device.CurrentDrawable != null) && (d.device.CurrentDrawable.DrawsGhosts(d.isLeftButtonDown, d.isRightButtonDown)))
														this.drewGhosts = true;
													if (d.isLeftButtonDown)
													{
														// A press edge: the device captures the entity under
														// the point, and the press goes to the last entity
														// of that device that handles it.
														if (!d.device.wasLeftButtonDown)
														{
															// We just clicked, so see if we've grabbed an entity
															var entity = GetEntity(d.device.id, d.point.X, d.point.Y);
															if (entity != null)
															{
																d.device.mouseCapturedEntity = entity;
															}

															for (int entIdx = entitiesToProcess.Count - 1; entIdx >= 0; --entIdx)
															{
																GraphicalEntity entity2 = entitiesToProcess[entIdx];
																if (entity2.DeviceId == d.device.id && entity2.HandleMouseDown(d.point.X, d.point.Y))
																{
																	dirtyRect = AnnotationUtility.ExpandRect(entity2.GlobalBounds, dirtyRect);
																	break;
																}
															}
														}
														// wasLeftButtonDown is what turns the next samples
														// from press edges into drags and lets the release
														// branch below see the release.
														d.device.wasLeftButtonDown = true;
													}
													else
													{
														// Releasing the left button always drops the
														// captured entity, so drawing can resume at the next
														// sample.
														d.device.mouseCapturedEntity = null;
													}
													// update annotations for mouse move
													foreach (GraphicalEntity entity in entitiesToProcess)
													{
														Rectangle oldBounds = entity.GlobalBounds;
														if (entity.DeviceId == d.device.id && entity.HandleMouseMove(d.point.X, d.point.Y, d.isLeftButtonDown))
														{
															Rectangle newBounds = entity.GlobalBounds;
															Rectangle invalidRect = AnnotationUtility.ExpandRect(oldBounds, newBounds);
															dirtyRect = AnnotationUtility.ExpandRect(invalidRect, dirtyRect);
														}
													}
													// A release edge goes to the last entity of this
													// device that handles it; on the Mac platform the
													// cursor is refreshed at the release point.
													if (!d.isLeftButtonDown && d.device.wasLeftButtonDown)
													{
														d.device.wasLeftButtonDown = false;
														// Now we've let up.
														for (int entIdx = entitiesToProcess.Count - 1; entIdx >= 0; --entIdx)
														{
															GraphicalEntity entity = entitiesToProcess[entIdx];
															if (entity.DeviceId == d.device.id && entity.HandleMouseUp(d.point.X, d.point.Y))
															{
																dirtyRect = AnnotationUtility.ExpandRect(entity.GlobalBounds, dirtyRect);
																if (Platform.isMac)
																	ApplicationContainer.Instance.ResolveConcrete<IHIDInputHandler>().RefreshCursor(d.point.X, d.point.Y);
																break;
															}
														}
													}

													// Each sample's dirtyRect is folded into
													// totalDirtyRect; zero width means nothing is
													// collected yet, so the first rectangle is taken as
													// is.
													if (totalDirtyRect.Width == 0)
														totalDirtyRect = dirtyRect;
													else
														totalDirtyRect = AnnotationUtility.ExpandRect(totalDirtyRect, dirtyRect);
												}

											});
											HighlighterDrawable.SuppressClamping = false;
											// Clamping to the surface can empty a rectangle that
											// lay fully off-surface, hence the second size check.
											if (totalDirtyRect.Width > 0 && totalDirtyRect.Height > 0)
											{
												AnnotationUtility.ClampToSurface(ref totalDirtyRect, Size);
												if (totalDirtyRect.Width > 0 && totalDirtyRect.Height > 0)
												{
													if (affectedHighlightLayer)
													{
														// The alpha clamp with 128 runs only when the batch
														// touched the highlight layer and the layer has
														// highlights in it.
														if (highlightsPresentRect.Width > 0 || highlightsPresentRect.Height > 0)
														{
															AnnotationUtility.ClampAlpha(highlighterSurface, totalDirtyRect, 128);
														}
													}
													Update(totalDirtyRect, affectedHighlightLayer, this.drewGhosts);
												}
											}
										});
									// The next sleep equals how long the batch took, capped at
									// 5000 ms, so a 30 ms batch gives a 32 ms sleep once the +2
									// below is added.
									sleepTime = Math.Abs(Environment.TickCount - startTime);
									if (sleepTime > 5000)
										sleepTime = 5000;
									previousDrawTime = Environment.TickCount;
									deferredDrawsToProcess.Clear();
									isDeferredDrawing = false;
								}
							}
							Thread.Sleep(sleepTime + 2); // avoid locking up on 0
						}
						catch (Exception e)
						{
							// An error skips the rest of the pass, is logged, and the loop goes on
							// after a second; deferredDrawsToProcess is not cleared on that path.
							log.Error("Error in deferred drawing", e);
							Thread.Sleep(1000);
						}
					}
				}
			));
			deferredDrawThread.IsBackground = true;
			deferredDrawThread.Name = "Deferred Drawing";
			deferredDrawThread.Start();
		}

		/// <summary>
		/// The size of the annotation manager.
		/// </summary>
		public override Size Size
		{
			get
			{
				return base.Size;
			}
			set
			{
				// OnSizeChanged is raised after the base has taken the new size, so handlers read
				// the new value.
				base.Size = value;
				if (OnSizeChanged != null)
				{
					OnSizeChanged();
				}
			}
		}

		private int SkipRedundant(int startIndex, IList<DeferredDraw> deferredDraws)
		{
			// Finds the last index, counting from startIndex, of a run of queued draws that each
			// supersede the draw at startIndex. For A,B,C,D where B and C supersede A and D does
			// not, it returns 2, so only C and then D are drawn.
			DeferredDraw baseDeferredDraw = deferredDraws[startIndex];
			int lastRedundantIndex = startIndex;
			for (int i = startIndex + 1; i < deferredDraws.Count; ++i)
			{
				DeferredDraw otherDeferredDraw = deferredDraws[i];
				if (otherDeferredDraw.Supercedes(baseDeferredDraw))
				{
					//the second deferred draw is incorporating the first,
					//so this element does not need to be processed.
					lastRedundantIndex = i;
				}
				else
				{
					// it didn't supercede it, but we don't know for sure about items after it.
					break;
				}
			}
			return lastRedundantIndex;
		}

		/// <summary>
		/// Whether a rich internet app has mouse capture
		/// </summary>
		public bool IsMouseCapturedByRIA { get; set; }

		/// <summary>
		/// The current presenter cursor position.
		/// </summary>
		public Point PresenterCursorPos
		{
			get
			{
				// With no presenter the id is 0, and GetDevice creates and returns a device with
				// id 0.
				var device = GetDevice(GetPresenterDeviceId());
				return new Point(device.cursorPos.X, device.cursorPos.Y);
			}
		}

		/// <summary>
		/// Returns whether the presenter device is using a simple curve or line tool.
		/// </summary>
		public bool IsPresenterAnnotatingWithSimpleTool
		{
			get
			{
				var device = GetDevice(GetPresenterDeviceId());
				// True for every tool except Pointer, Shapes and None, so Pen, Marker, Line and
				// Eraser count.
				return device.currentTool.ToolType != AnnotationTool.Pointer
					&& device.currentTool.ToolType != AnnotationTool.Shapes
					&& device.currentTool.ToolType != AnnotationTool.None;
			}
		}

		/// <summary>
		/// Returns whether the presenter pen (and presenter device) is using any annotation tool.
		/// </summary>
		public bool IsPresenterAnnotating
		{
			get
			{
				var device = GetDevice(GetPresenterDeviceId());
				return device.currentTool.ToolType != AnnotationTool.Pointer;
			}
		}

		/// <summary>
		/// Returns whether any device is using an annotation tool AND is active.
		/// </summary>
		public bool IsAnnotating
		{
			get
			{
				bool isAny = false;
				// While the window is inactive the answer is false whatever tools the devices
				// hold; otherwise the first device with a non-Pointer tool makes it true.
				if (isActive)
				{
					foreach (var device in GetDevices(0))
					{
						if (device.currentTool != null && device.currentTool.ToolType != AnnotationTool.Pointer)
						{
							isAny = true;
							break;
						}
					}
				}
				return isAny;
			}
		}

		/// <summary>
		/// Returns whether any device is using an annotation tool
		/// </summary>
		public bool IsMovingAnnotationTools
		{
			get
			{
				bool isAny = false;

				if (isActive)
				{
					foreach (var device in GetDevices(0))
					{
						bool isOnAnnotationTool;

						// With isPresenterSoftMobi set, Eraser, Shapes and Line do not count as
						// moving tools either.
						if (isPresenterSoftMobi)
						{
							isOnAnnotationTool = device.currentTool != null && device.currentTool.ToolType != AnnotationTool.Pointer && device.currentTool.ToolType != AnnotationTool.Eraser && device.currentTool.ToolType != AnnotationTool.Shapes && device.currentTool.ToolType != AnnotationTool.Line && device.isActive;
						}
						else
						{
							isOnAnnotationTool = device.currentTool != null && device.currentTool.ToolType != AnnotationTool.Pointer && device.isActive;
						}

						if (isOnAnnotationTool)
						{
							// A device counts as moving when a button is down, when it has no
							// snapshot yet, or when its last processed position differs from the
							// one seen on the previous call. A device idle at (10,10) reads true
							// on the first call and false on the second.
							if (device.previousProcessedWasLeftDown || device.previousProcessedWasRightDown)
								isAny = true;
							else if (toolPositionSnapshots.ContainsKey(device))
							{
								toolPositionForSnapshot = toolPositionSnapshots[device];
								if (device.previousProcessedX != toolPositionForSnapshot.X || device.previousProcessedY != toolPositionForSnapshot.Y)
									isAny = true;
							}
							else
								isAny = true;
						}

						// Every device's snapshot is refreshed on each call, so the answer depends
						// on how often this getter is read.
						toolPositionForSnapshot.X = device.previousProcessedX;
						toolPositionForSnapshot.Y = device.previousProcessedY;
						toolPositionSnapshots[device] = toolPositionForSnapshot;
						//don't break here, as we want to update previousToolPosition for each device
					}
				}
				return isAny;
			}
		}

		/// <summary>
		/// Whether to show the presenter annotation cursor.
		/// Useful when doing live video sets while the presenter is not annotating.
		/// </summary>
		public bool IsPresenterAnnotationCursorVisible
		{
			get
			{
				return isPresenterAnnotationCursorVisible;
			}
			set
			{
				if (isPresenterAnnotationCursorVisible != value)
				{
					isPresenterAnnotationCursorVisible = value;
					// A no-button draw at the device's current position is queued so the drawing
					// thread repaints the cursor area with the new visibility.
					var device = GetPresenterPointerDevice();
					device.isAnnotationCursorVisible = value;
					DeferredDraw d = new DeferredDraw();
					d.device = device;
					d.isLeftButtonDown = d.isRightButtonDown = false;
					d.point = device.cursorPos;
					lock (deferredDrawQueueLock)
					{
						deferredDraws.Add(d);
					}
				}
			}
		}

		/// <summary>
		/// Whether to show cursors.
		/// </summary>
		public bool ShowCursors
		{
			get
			{
				return isShowingCursors;
			}
			set
			{
				if (isShowingCursors != value)
				{
					isShowingCursors = value;
					// Only switching cursors off queues work: each device that has moved gets a
					// no-button draw at its position so the thread repaints the area where its
					// cursor was drawn.
					if (!isShowingCursors)
					{
						foreach (var device in pointerDevices.Values)
						{
							if (device.hasMoved)
							{
								DeferredDraw d = new DeferredDraw();
								d.device = device;
								d.isLeftButtonDown = d.isRightButtonDown = false;
								d.point = device.cursorPos;
								lock (deferredDrawQueueLock)
								{
									deferredDraws.Add(d);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Sets whether the annotation window is "active".  An inactive window always uses a plain arrow pointer.
		/// </summary>
		/// <param name="deviceId">The device that is becoming active or not.</param>
		/// <param name="active">Whether to set it active.</param>
		public void SetActive(uint deviceId, bool active)
		{
			// The flag is shared by all devices and is also copied to the presenter's device,
			// where HandleSurfacesUpdated and ProcessPointerInputMessage read it.
			isActive = active;
			var presenterDevice = GetPresenterPointerDevice();
			if (presenterDevice != null)
			{
				if (isActive)
				{
					// Capture is taken back only when the device is the real presenter and holds a
					// drawing tool; leaving the active state always releases it.
					if (presenterDevice.currentTool != null && presenterDevice.currentTool.ToolType != AnnotationTool.Pointer && presenterDevice.id == GetPresenterDeviceId())
						ActiveAnnotationWindow.CaptureMouseForAnnotation();
				}
				else
				{
					ActiveAnnotationWindow.ReleaseMouse();
				}
				presenterDevice.isActive = isActive;
			}
		}

		/// <summary>
		/// Sets or gets the undo manager for the annotations.
		/// </summary>
		public override IAnnotationUndoManager UndoManager
		{
			get
			{
				return this;
			}
			set
			{
				// The manager is its own undo manager, so replacing it is refused.
				throw new NotSupportedException();
			}
		}

		private PointerDevice GetDevice(string multiUserName)
		{
			// Linear search by multiUserName that returns null when nothing matches; unlike the id
			// overload it never creates a device.
			PointerDevice foundDevice = null;
			foreach (var device in pointerDevices.Values)
			{
				if (device.multiUserName == multiUserName)
				{
					foundDevice = device;
					break;
				}
			}
			return foundDevice;
		}

		private PointerDevice GetDevice(uint id)
		{
			PointerDevice p = null;
			// Unknown ids get a new device stored under that id, so every caller receives a device
			// and none checks for null.
			if (pointerDevices.ContainsKey(id))
			{
				p = pointerDevices[id];
			}
			else
			{
				p = new PointerDevice();
				p.id = id;
				pointerDevices[id] = p;
			}
			return p;
		}

		/// <summary>
		/// Yields lazily, so the id-0 branch walks pointerDevices.Values live and callers must not
		/// add or remove devices while iterating.
		/// </summary>
		private IEnumerable<PointerDevice> GetDevices(uint id)
		{
			// id 0 means "all"
			if (id == 0)
			{
				foreach (var device in pointerDevices.Values)
				{
					yield return device;
				}
			}
			else
			{
				yield return GetDevice(id);
			}
		}

		/// <summary>
		/// Registers a pointer device with the annotation manager for tracking.
		/// </summary>
		/// <param name="id">The unique ID of the pointer device.</param>
		public void RegisterPointerDevice(uint id)
		{
			// Registration is the side effect of GetDevice creating the entry.
			GetDevice(id);
		}

		/// <summary>
		/// Removes a pointer device from the active annotation device list.
		/// </summary>
		/// <param name="id">The unique ID of the pointer device.</param>
		public void UnregisterPointerDevice(uint id)
		{
			// Removing an unknown id does nothing; a later GetDevice for the same id creates a
			// fresh device with default state.
			pointerDevices.Remove(id);
		}

		/// <summary>
		/// Returns the active meta commands that make up this annotation.
		/// </summary>
		public IList<IAnnotationMetaCommand> ActiveAnnotationMetaCommands
		{
			get
			{
				return metaCommands;
			}
		}

		/// <summary>
		/// Displays the screenshot background image.
		/// </summary>
		public void DisplayScreenshot()
		{
		}

		/// <summary>
		/// Saves the pen layer surface and bitmap for the specified view id.
		/// </summary>
		/// <param name="viewId">The view id.</param>
		public void SaveView(AnnotationViews viewId)
		{
			//so annotations don't disappear
			if (!GetPresenterPointerDevice().areAnnotationsVisible)
				ToggleAnnotationVisibility();
			
			// Pixels are copied by drawing onto new premultiplied bitmaps of the current size, so
			// later drawing on the live layers leaves the saved view alone.
			Bitmap annotation = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppPArgb);
			Bitmap highlighter = new Bitmap(Size.Width, Size.Height, PixelFormat.Format32bppPArgb);
			using (Graphics g1 = Graphics.FromImage(annotation))
			{
				g1.DrawImage(annotationSurface, 0, 0);
			}
			using (Graphics g2 = Graphics.FromImage(highlighter))
			{
				g2.DrawImage(highlighterSurface, 0, 0);
			}
			// Any earlier state for the same view is replaced; the meta list is copied into a new
			// List that still refers to the same meta objects.
			viewAnnotations[viewId] = new AnnotationManagerState
			{
				annotationSurface = annotation,
				highlighterSurface = highlighter,
				undoStack = undoStack.Clone(),
				redoStack = redoStack.Clone(),
				highlightsPresentRect = highlightsPresentRect,
				stateMetaCommands = new List<IAnnotationMetaCommand>(metaCommands)
			};
		}

		/// <summary>
		/// Gets the view currently displayed by the annotation manager.
		/// </summary>
		public AnnotationViews CurrentView { get; private set; }

		/// <summary>
		/// Restores the display of the pen layer for the specified view id.
		/// </summary>
		/// <param name="viewId">The view id.</param>
		public void RestoreView(AnnotationViews viewId)
		{
			bool restoreBackgroundImageAndAnnotations = true;
			log.Debug("Restoring view " + viewId);
			CurrentView = viewId;
			CurrentViewIsDirty = false;
			if (restoreBackgroundImageAndAnnotations)
			{
				// The live layers and history are emptied first, so a view that was never saved
				// comes back blank with no metas on any device.
				ClearSurfaces();
				undoStack.Clear();
				redoStack.Clear();
				if (viewAnnotations.ContainsKey(viewId))
				{
					AnnotationManagerState s = viewAnnotations[viewId];
					//not using copy constructor because we could have different sizes...
					using (Graphics g1 = Graphics.FromImage(annotationSurface))
					{
						g1.DrawImage(s.annotationSurface, 0, 0);
					}
					using (Graphics g2 = Graphics.FromImage(highlighterSurface))
					{
						g2.DrawImage(s.highlighterSurface, 0, 0);
					}
					// The stored stacks are cloned and the meta list copied, so undoing in the
					// restored view leaves the saved state intact for a later restore.
					undoStack = s.undoStack.Clone();
					redoStack = s.redoStack.Clone();
					metaCommands = new List<IAnnotationMetaCommand>(s.stateMetaCommands);
					highlightsPresentRect = s.highlightsPresentRect;
				}
				else
				{
					foreach (var device in pointerDevices.Values)
						device.metaCommands.Clear();
					metaCommands.Clear();
				}
			}
			// Restoring a view always makes annotations visible; the setter acts only on a change
			// and then runs through the window's Invoke.
			IsAnnotationVisible = true;

			//so we don't get stuck not being able to see and annotate
			if (!GetPresenterPointerDevice().areAnnotationsVisible)
				ToggleAnnotationVisibility();

			// The whole surface is marked dirty so the restored layers are redrawn in full.
			dirtyRect.Y = dirtyRect.X = 0;
			dirtyRect.Width = annotationSurface.Width;
			dirtyRect.Height = annotationSurface.Height;

			Update(false, false);
			OnAnnotationStatusChanged();
			log.Debug("View restored");
		}

		protected override void HandleLoadAnnotationsCompleted(ICollection<IAnnotationMetaCommand> loadedMetaCommands)
		{
			// Replaying loaded metas marks the view dirty through HandleDrew, so the flag is reset
			// once loading ends.
			CurrentViewIsDirty = false;
		}

		/// <summary>
		/// Handles a mouse down event when the annotation window doesn't have mouse capture.
		/// </summary>
		/// <param name="deviceId">The device that initiated the event.</param>
		/// <param name="x">The mouse X position.</param>
		/// <param name="y">The mouse Y position.</param>
		public void HandleMouseDown(uint deviceId, int x, int y)
		{
		}

		/// <summary>
		/// Handles a mouse up event when the annotation window doesn't have mouse capture.
		/// </summary>
		/// <param name="deviceId">The device that initiated the event.</param>
		/// <param name="x">The mouse X position.</param>
		/// <param name="y">The mouse Y position.</param>
		public void HandleMouseUp(uint deviceId, int x, int y)
		{
		}

		/// <summary>
		/// Handles a mouse move event when the annotation window doesn't have mouse capture.
		/// </summary>
		/// <param name="deviceId">The device that initiated the event.</param>
		/// <param name="x">The mouse X position.</param>
		/// <param name="y">The mouse Y position.</param>
		/// <param name="isLeftButtonDown">Whether the left button is down or up.</param>
		/// <param name="isRightButtonDown">Whether the right button is down or up.</param>
		public void HandleMouseMove(uint deviceId, int x, int y, bool isLeftButtonDown, bool isRightButtonDown)
		{
			// Device 0 stands for the presenter when one with a device exists; otherwise the
			// sample stays on device 0.
			if (deviceId == 0 && multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null)
				deviceId = multiUserSession.Presenter.DeviceMessenger.DeviceId;
			pointerInputMessage.DeviceId = deviceId;
			pointerInputMessage.X = x;
			pointerInputMessage.Y = y;
			pointerInputMessage.IsLeftButtonDown = isLeftButtonDown;
			pointerInputMessage.IsRightButtonDown = isRightButtonDown;
			// IsEnabled is passed as force, so when drawing is enabled the sample is queued even
			// for a device on Pointer or with hidden annotations.
			ProcessPointerInputMessage(pointerInputMessage, IsEnabled);
		}

		private PointerDevice GetPointerDevice(string multiUserName, uint deviceId)
		{
			// Looks up by id first, creating that device if needed, and switches to the first
			// device with the given multiUserName only when the id's device has a different name.
			PointerDevice p = GetDevice(deviceId);
			if (p.multiUserName != multiUserName)
			{
				var d = pointerDevices.Values.FirstOrDefault(d2 => d2.multiUserName == multiUserName);
				if (d != null)
				{
					p = d;
				}
			}
			return p;
		}

		/// <summary>
		/// Gets or sets the current annotation window. 
		/// </summary>
		public IAnnotationWindow ActiveAnnotationWindow
		{
			get
			{
				return activeAnnotationWindow;
			}
			set
			{
				// Status listeners are told only when a different window is set, since GetStatus
				// reads the window state.
				if (activeAnnotationWindow != value)
				{
					activeAnnotationWindow = value;
					OnAnnotationStatusChanged();
				}
			}
		}

		protected override void HandleBulkEditFinished()
		{
			// Status is checked once after the base class finishes a bulk edit.
			OnAnnotationStatusChanged();
		}

		/// <summary>
		/// Returns or sets whether the current view needs to be saved before switching views.
		/// </summary>
		public bool CurrentViewIsDirty { get; set; }

		/// <summary>
		/// Gets the current size of the display surface.
		/// </summary>
		/// <param name="width">The width of the drawable surface.</param>
		/// <param name="height">The height of the drawable surface.</param>
		public void GetSize(ref int width, ref int height)
		{
			// Reports 0 by 0 until surfaces exist.
			if (annotationSurface != null)
			{
				width = annotationSurface.Width;
				height = annotationSurface.Height;
			}
			else
				width = height = 0;
		}

		/// <summary>
		/// Invokes or queues the execution of the specified action.
		/// </summary>
		/// <param name="action">The action to execute.</param>
		protected override void Invoke(Action action)
		{
			// Without an annotation window the action runs at once on the calling thread.
			if (ActiveAnnotationWindow != null)
				ActiveAnnotationWindow.Invoke(() => { action(); });
			else
			{
				action();
			}
		}

		/// <summary>
		/// Resets all of the mouse cursors back to their non-annotation look.
		/// </summary>
		public void ResetPointerDevicesToCursor()
		{
			ActiveAnnotationWindow.ResetPointerDevicesToCursor();
		}

		private bool IsDeviceIdPresenterDevice(uint deviceId)
		{
			// False when there is no presenter or its messenger is missing, so then no id is the
			// presenter here, while GetPresenterDeviceId returns 0.
			return multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null && multiUserSession.Presenter.DeviceMessenger.DeviceId == deviceId;
		}

		/// <summary>
		/// Handles a new annotation tool being selected.
		/// </summary>
		/// <param name="deviceId">The affected device</param>
		/// <param name="tool">The annotation tool that was selected.</param>
		public void HandleAnnotationToolSelected(uint deviceId, AnnotationTool tool)
		{
			var multiUserSession = ApplicationContainer.Instance.ResolveConcrete<IMultiUserSession>();
			// With a presenter in the session, only device 0 or the presenter's own device may
			// pick Pointer; a request from any other device is logged and ignored.
			if (tool == AnnotationTool.Pointer && deviceId != 0 && multiUserSession.Presenter != null && (multiUserSession.Presenter.DeviceMessenger == null || multiUserSession.Presenter.DeviceMessenger.DeviceId != deviceId))
				log.Warn("Ignoring request by non-presenter to select the pointer tool");
			else if (activeAnnotationWindow != null)
			{
				// Nothing happens without an annotation window; the work runs through its Invoke.
				activeAnnotationWindow.Invoke(() =>
				{
					log.Debug("Handle " + tool + " tool selected for " + deviceId);
					var device = GetDevice(deviceId);
					// While annotations are hidden globally, or hidden on the presenter's own
					// device, the tool is only remembered in pushedPresenterTool and
					// ExitTemporaryPointerMode applies it later.
					if (!isAnnotationVisible || (device.id == GetPresenterDeviceId() && !device.areAnnotationsVisible))
					{
						pushedPresenterTool = tool;
					}
					else
					{
						{
							// A drawable that draws ghosts is drawn once with both buttons up at
							// the cursor before the switch; the update rectangle it returns is not
							// used.
							if (device.CurrentDrawable != null && device.CurrentDrawable.DrawsGhosts(true, true))
							{
								// don't want obsolete ghosts hanging around
								Rectangle updateRect = new Rectangle();
								bool haveUpdate = false;
								device.CurrentDrawable.Draw(device.cursorPos, false, false, ref updateRect, ref haveUpdate);
							}
							// Cursor hand-off happens only for the presenter's device, or for any
							// device when there is no presenter: leaving Pointer resets all
							// devices to cursors, and returning to Pointer after moving puts the
							// system cursor at the device and ends manual video.
							if (multiUserSession.Presenter == null || IsDeviceIdPresenterDevice(deviceId))
							{
								if (device.currentTool.ToolType == AnnotationTool.Pointer && tool != AnnotationTool.Pointer)
									ActiveAnnotationWindow.ResetPointerDevicesToCursor();
								else if (device.currentTool.ToolType != AnnotationTool.Pointer && tool == AnnotationTool.Pointer && device.hasMoved)
								{
									ActiveAnnotationWindow.ResetCursorToPointerDevice(device.id);
									videoFeed.IsManual = false;
								}
							}
							// device.tools needs an entry for every tool that can be chosen; the
							// presenter's cursor comes from cursors and other devices use the
							// table matching their multiUserName.
							device.currentTool = device.tools[tool];
							if (device.currentTool != null)
							{
								if (IsDeviceIdPresenterDevice(deviceId))
									device.currentCursor = cursors[device.currentTool.ToolType];
								else if (device.multiUserName == "1")
									device.currentCursor = muOneCursors[device.currentTool.ToolType];
								else if (device.multiUserName == "2")
									device.currentCursor = muTwoCursors[device.currentTool.ToolType];
								else if (device.multiUserName == "3")
									device.currentCursor = muThreeCursors[device.currentTool.ToolType];
								else if (device.multiUserName == "4")
									device.currentCursor = muFourCursors[device.currentTool.ToolType];
								else
									device.currentCursor = cursors[device.currentTool.ToolType];
							}
							// Pointer only releases the mouse and keeps the old drawable; any
							// other tool gets a freshly built drawable.
							if (tool == AnnotationTool.Pointer)
							{
								ActiveAnnotationWindow.ReleaseMouse();
							}
							else
							{
								// Disposing and rebuilding on the current surfaces is also how
								// InitSurfaces brings drawables up to date after a resize.
								if (device.CurrentDrawable != null)
									device.CurrentDrawable.Dispose();
								device.CurrentDrawable = null;
								// Only the presenter's device takes the window's mouse capture;
								// student devices draw through routed messages.
								if (IsDeviceIdPresenterDevice(deviceId))
									ActiveAnnotationWindow.CaptureMouseForAnnotation();

								// Each tool maps to one drawable type, and Shapes builds its
								// drawable from the ShapeTool's current shape.
								if (tool == AnnotationTool.Pen)
									device.CurrentDrawable = new PenDrawable(this, GetDrawingSurfaces());
								else if (tool == AnnotationTool.Marker)
								{
									device.CurrentDrawable = new HighlighterDrawable(this, GetDrawingSurfaces());
									// The marker's ghost pen keeps the tool's RGB at alpha 128, so
									// a colour of (255,200,0) gives a ghost of ARGB
									// (128,255,200,0), at the tool's width.
									Color c = Color.FromArgb(device.tools[AnnotationTool.Marker].ColorProperty.ARGB);
									device.CurrentDrawable.SetGhostPen(CreatePen(Color.FromArgb(128, c.R, c.G, c.B), device.tools[AnnotationTool.Marker].SizeProperty.Width));
								}
								else if (tool == AnnotationTool.Line)
									device.CurrentDrawable = new LineDrawable(this, GetDrawingSurfaces());
								else if (tool == AnnotationTool.Shapes)
									device.CurrentDrawable = CreateShapeDrawable((ShapeTool)device.tools[AnnotationTool.Shapes]);
								else if (tool == AnnotationTool.Eraser)
									device.CurrentDrawable = new EraserDrawable(this, GetDrawingSurfaces());
								// The main pen always takes the newly selected tool's colour and
								// width.
								device.CurrentDrawable.SetPen(
									CreatePen(
											Color.FromArgb(device.currentTool.ColorProperty.ARGB),
											device.currentTool.SizeProperty.Width
								));
							}
							// A full update redraws the surface with the new cursor and tool
							// state.
							Update(false, false);
						}
					}
				});
			}
		}

		/// <summary>
		/// Sets the drawing pen color for a specific tool.
		/// </summary>
		/// <param name="tool">The annotation tool.</param>
		/// <param name="color">The pen color.</param>
		/// <param name="width">The pen width.</param>
		/// <param name="deviceId">The affected device</param>
		public void SetDrawingPen(AnnotationTool tool, ToolColor color, Sizes width, uint deviceId)
		{
			// An eraser width change swaps the Eraser entry in the table for the device's
			// multiUserName; a Sizes value other than Small, Medium or Large leaves it as it was.
			if (tool == AnnotationTool.Eraser)
			{
				string multiUserName = GetDevice(deviceId).multiUserName;
				if(multiUserName == "1")
				{
					switch(width)
					{
						case Sizes.Small:
							muOneCursors[AnnotationTool.Eraser] = muOneSmallEraserCursor;
							break;
						case Sizes.Medium:
							muOneCursors[AnnotationTool.Eraser] = muOneMediumEraserCursor;
							break;
						case Sizes.Large:
							muOneCursors[AnnotationTool.Eraser] = muOneLargeEraserCursor;
							break;
					}
				}
				else if(multiUserName == "2")
				{
					switch (width)
					{
						case Sizes.Small:
							muTwoCursors[AnnotationTool.Eraser] = muTwoSmallEraserCursor;
							break;
						case Sizes.Medium:
							muTwoCursors[AnnotationTool.Eraser] = muTwoMediumEraserCursor;
							break;
						case Sizes.Large:
							muTwoCursors[AnnotationTool.Eraser] = muTwoLargeEraserCursor;
							break;
					}
				}
				else if (multiUserName == "3")
				{
					switch (width)
					{
						case Sizes.Small:
							muThreeCursors[AnnotationTool.Eraser] = muThreeSmallEraserCursor;
							break;
						case Sizes.Medium:
							muThreeCursors[AnnotationTool.Eraser] = muThreeMediumEraserCursor;
							break;
						case Sizes.Large:
							muThreeCursors[AnnotationTool.Eraser] = muThreeLargeEraserCursor;
							break;
					}
				}
				else if (multiUserName == "4")
				{
					switch (width)
					{
						case Sizes.Small:
							muFourCursors[AnnotationTool.Eraser] = muFourSmallEraserCursor;
							break;
						case Sizes.Medium:
							muFourCursors[AnnotationTool.Eraser] = muFourMediumEraserCursor;
							break;
						case Sizes.Large:
							muFourCursors[AnnotationTool.Eraser] = muFourLargeEraserCursor;
							break;
					}
				}
				else {
					switch (width)
					{
						case Sizes.Small:
							cursors[AnnotationTool.Eraser] = smallEraserCursor;
							break;
						case Sizes.Medium:
							cursors[AnnotationTool.Eraser] = mediumEraserCursor;
							break;
						case Sizes.Large:
							cursors[AnnotationTool.Eraser] = largeEraserCursor;
							break;
					}
				}
			}

			// With deviceId 0 every tracked device takes the colour and width; otherwise only that
			// device.
			foreach (var device in GetDevices(deviceId))
			{
				device.tools[tool].ColorProperty.CurrentColor = color;
				device.tools[tool].SizeProperty.CurrentSize = width;

				// A device without a drawable gets one by selecting the tool, which also sets its
				// pen.
				if (device.CurrentDrawable == null)
					HandleAnnotationToolSelected(device.id, tool);

				// Update current drawable to use this
				if (device.CurrentDrawable != null)
				{
					// Sets the pen from the tool passed in, even if the device's current tool is a
					// different one.
					device.CurrentDrawable.SetPen(
						CreatePen(
							Color.FromArgb(device.tools[tool].ColorProperty.ARGB),
							device.tools[tool].SizeProperty.Width
						)
					);
					if (tool == AnnotationTool.Marker)
					{
						Color c = Color.FromArgb(device.tools[AnnotationTool.Marker].ColorProperty.ARGB);
						device.CurrentDrawable.SetGhostPen(CreatePen(Color.FromArgb(128, c.R, c.G, c.B), device.tools[AnnotationTool.Marker].SizeProperty.Width));
					}
					// Shapes replaces the drawable so the new shape, colour and width take effect
					// together.
					if (tool == AnnotationTool.Shapes)
					{
						device.CurrentDrawable = CreateShapeDrawable((ShapeTool)device.tools[AnnotationTool.Shapes]);
					}
				}

				// The device's eraser cursor is reread so the size swap above shows at once.
				if (tool == AnnotationTool.Eraser)
				{
					if (device.multiUserName == "1")
					{
						device.currentCursor = muOneCursors[AnnotationTool.Eraser];
					}
					else if (device.multiUserName == "2")
					{
						device.currentCursor = muTwoCursors[AnnotationTool.Eraser];
					}
					else if (device.multiUserName == "3")
					{
						device.currentCursor = muThreeCursors[AnnotationTool.Eraser];
					}
					else if (device.multiUserName == "4")
					{
						device.currentCursor = muFourCursors[AnnotationTool.Eraser];
					}
					else
					{
						device.currentCursor = cursors[AnnotationTool.Eraser];
					}
				}

				if (tool != AnnotationTool.Pointer)
				{
					// One distinct usage record per tool, colour and width, written as
					// "tool-colour-width" from the enum names; Pointer is not recorded.
					usageLog.AddDistinct(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<IApplication>().CurrentUsageContextValue, "TOOL_PROPERTIES", string.Format("{0}-{1}-{2}", tool, color, width)));
				}
			}
		}

		/// <summary>
		/// Handles the selection of a new shape.  This only affects the shapes tool.
		/// </summary>
		/// <param name="deviceId">The affected device</param>
		/// <param name="shape">The shape type.</param>
		public void HandleShapeSelected(uint deviceId, Shapes shape)
		{
			// deviceId 0 applies the shape to every device, and each device's drawable is replaced
			// by a new shape drawable.
			foreach (var device in GetDevices(deviceId))
			{
				((ShapeTool)device.tools[AnnotationTool.Shapes]).ShapeProperty.CurrentShape = shape;
				device.CurrentDrawable = CreateShapeDrawable((ShapeTool)device.tools[AnnotationTool.Shapes]);
				usageLog.AddDistinct(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<IApplication>().CurrentUsageContextValue, "TOOL_PROPERTIES", shape.ToString()));
			}
		}

		/// <summary>
		/// Clears all annotations for all devices on the current view.
		/// </summary>
		public void ClearAll()
		{
			ClearAll(true);
		}

		/// <summary>
		/// Clears all annotations for all devices on the current view.
		/// </summary>
		/// <param name="currentViewIsDirtyStatus">The status of the <code>CurrentViewIsDirty</code> flag.</param>
		public void ClearAll(bool currentViewIsDirtyStatus)
		{
			// The dirty flag is set on the calling thread, and the clearing runs through the
			// window's Invoke.
			CurrentViewIsDirty = currentViewIsDirtyStatus;
			ActiveAnnotationWindow.Invoke(() =>
			{
				ClearAllImmediate();
			});
		}

		private void ClearAllImmediate()
		{
			Clear(true);
		}

		public bool WantsMouseCapture { get; set; }

		private void Clear(bool allowUndo)
		{
			// An undo item is made only when the caller allows it and annotationRect is non-empty
			// and starts inside the surface. It copies that rectangle of both layers and the whole
			// meta list, so Undo restores pixels and metas together.
			if (allowUndo && annotationRect.Width > 0 && annotationRect.Height > 0 && annotationRect.X <= annotationSurface.Width && annotationRect.Y <= annotationSurface.Height)
			{
				UndoItem undoItem = new UndoItem();
				undoItem.AnnotationBitmap = annotationSurface.Clone(annotationRect, PixelFormat.Format32bppPArgb);
				undoItem.HighlighterBitmap = highlighterSurface.Clone(annotationRect, PixelFormat.Format32bppPArgb);
				undoItem.Location = annotationRect.Location;
				undoItem.undoMetaCommands = new List<IAnnotationMetaCommand>(metaCommands);
				AddToUndoStack(undoItem);
			}
			// Per-device lists and the shared list are emptied together so they stay in step.
			foreach (var device in pointerDevices.Values)
				device.metaCommands.Clear();
			metaCommands.Clear();
			// The parameterless Clear of the base class runs after the metas are gone, and status
			// listeners are told afterwards.
			Clear();
			OnAnnotationStatusChanged();
		}

		public void AddToUndoStack(UndoItem undoItem)
		{
			// A new item discards all redo history. With undo turned off, as during
			// ReloadAnnotations, the item is disposed at once because no stack will hold it.
			if (isUndoEnabled)
			{
				redoStack.Clear();
				undoStack.Push(undoItem);
				currentUndoItem = undoItem;
			}
			else
			{
				undoItem.Dispose();
			}
		}

		private void UndoImmediate()
		{
			// An empty undo stack makes Undo do nothing, not even a status event.
			if (undoStack.Count > 0)
			{
				UndoItem item = undoStack.Pop();
				log.Debug("Undo stack now has " + undoStack.Count + " items");
				// HandleUndoItem paints the item back and pushes the pixels it replaced onto
				// redoStack, which is what Redo later uses.
				HandleUndoItem(item, redoStack);

				log.Debug("Removing " + item.redoMetaCommands.Count + " metas in undo");
				// Metas the undone step added are removed and the ones it replaced go back at the
				// end of the list.
				foreach (var meta in item.redoMetaCommands)
				{
					metaCommands.Remove(meta);
				}
				foreach (var meta in item.undoMetaCommands)
				{
					metaCommands.Add(meta);
				}
				// Order is renumbered 1..n after each change, so with three metas left they get 1,
				// 2 and 3 whatever they had before.
				for (int i = 0; i < metaCommands.Count; i++)
				{
					metaCommands[i].Order = i + 1;
				}
				log.Debug("Total metas = " + metaCommands.Count);

				// Undo marks the view dirty unless it runs inside a bulk edit.
				if (!IsInBulkEdit)
					CurrentViewIsDirty = true;
				OnAnnotationStatusChanged();
			}
		}

		/// <summary>
		/// Undoes the last annotation action.
		/// </summary>
		public void Undo()
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				UndoImmediate();
			});
		}

		private void RedoImmediate()
		{
			if (redoStack.Count > 0)
			{
				UndoItem item = redoStack.Pop();
				// The redone step's pixels are swapped back and what they replaced goes onto
				// undoStack, so Undo can reverse it again.
				HandleUndoItem(item, undoStack);

				log.Debug("Adding " + item.redoMetaCommands.Count + " metas in redo");
				// Meta lists are applied the opposite way from UndoImmediate: the step's own metas
				// come back and the ones it replaced leave.
				foreach (var meta in item.redoMetaCommands)
				{
					metaCommands.Add(meta);
				}

				log.Debug("Removing " + item.undoMetaCommands.Count + " metas in redo");
				foreach (var meta in item.undoMetaCommands)
				{
					metaCommands.Remove(meta);
				}
				for (int i = 0; i < metaCommands.Count; i++)
				{
					metaCommands[i].Order = i + 1;
				}
				log.Debug("Total metas = " + metaCommands.Count);

				OnAnnotationStatusChanged();
			}
		}

		/// <summary>
		/// Redoes the last undone annotation action.
		/// </summary>
		public void Redo()
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				RedoImmediate();
			});
		}

		private void HandleUndoItem(UndoItem item, MaxStack<UndoItem> addToStack)
		{
			// Restores each layer patch the item holds and builds the matching inverse item from
			// the pixels it overwrites.
			bool changedThis = false;
			UndoItem undoRedoItem = new UndoItem();

			// Handle Pen layer, if there is one
			if (item.AnnotationBitmap != null)
			{
				// The patch rectangle is the item's location and bitmap size clamped to the
				// surface; if the surface shrank since, DrawImage scales the whole bitmap into the
				// smaller rectangle.
				Rectangle r = new Rectangle(item.Location, item.AnnotationBitmap.Size);
				AnnotationUtility.ClampToSurface(ref r, Size);
				undoRedoItem.Location = item.Location;
				// The current pixels under the patch are copied before anything changes, so the
				// inverse item can put them back.
				undoRedoItem.AnnotationBitmap = annotationSurface.Clone(r, PixelFormat.Format32bppPArgb);

				// The region is cleared before drawing because DrawImage blends by default and
				// would leave the newer strokes under the restored ones.
				DrawableBase.ClearBitmap(annotationSurface, r);
				using (Graphics g = Graphics.FromImage(annotationSurface))
				{
					g.DrawImage(item.AnnotationBitmap, r, 0, 0, item.AnnotationBitmap.Width, item.AnnotationBitmap.Height, GraphicsUnit.Pixel);
				}
				dirtyRect = r;
				changedThis = true;
			}

			// Handle Highlighter layer, if there is one
			if (item.HighlighterBitmap != null)
			{
				Rectangle r = new Rectangle(item.Location, item.HighlighterBitmap.Size);
				AnnotationUtility.ClampToSurface(ref r, Size);
				undoRedoItem.Location = item.Location;
				undoRedoItem.HighlighterBitmap = highlighterSurface.Clone(r, PixelFormat.Format32bppPArgb);

				DrawableBase.ClearBitmap(highlighterSurface, r);
				using (Graphics g = Graphics.FromImage(highlighterSurface))
				{
					g.DrawImage(item.HighlighterBitmap, r, 0, 0, item.HighlighterBitmap.Width, item.HighlighterBitmap.Height, GraphicsUnit.Pixel);
				}
				// The restored highlight patch is clamped with 128 as after a drawing batch, and
				// UpdateHighlightsRect recomputes the highlight extent.
				AnnotationUtility.ClampAlpha(highlighterSurface, r, 128);
				dirtyRect = r;
				UpdateHighlightsRect();
				changedThis = true;
			}

			// Only a changed layer yields an inverse item, carrying the same meta lists so the
			// next Undo or Redo can swap them back. It is pushed directly, so unlike
			// AddToUndoStack this does not clear the redo history.
			if (changedThis)
			{
				Update(false, false);
				undoRedoItem.redoMetaCommands = new List<IAnnotationMetaCommand>(item.redoMetaCommands);
				undoRedoItem.undoMetaCommands = new List<IAnnotationMetaCommand>(item.undoMetaCommands);
				addToStack.Push(undoRedoItem);
			}
			//handle other device layers
			foreach (PointerDevice device in pointerDevices.Values)
			{
				if(device.CurrentDrawable != null)
					device.CurrentDrawable.UpdateSurfaces(GetDrawingSurfaces());
			}
			OnAnnotationStatusChanged();
		}

		private void OnAnnotationStatusChanged()
		{
			// Raises AnnotationStatusChanged only outside a mode change, with a handler attached,
			// and when GetStatus finds a value that differs from the last one sent.
			if (!isBulkChangingAnnotationStatus)
			{
				if (AnnotationStatusChanged != null && GetStatus(annotationStatusChangedEventArgs.CurrentStatus))
				{
					AnnotationStatusChanged(this, annotationStatusChangedEventArgs);
				}
			}
		}

		protected override bool IsPresenterDevice(uint deviceId)
		{
			return deviceId == GetPresenterDeviceId();
		}

		/// <summary>
		/// Whether the presenter has any annotation meta commands
		/// </summary>
		public bool HasAnyPresenterAnnotations
		{
			get
			{
				var presenterId = GetPresenterDeviceId();
				// Counts only presenter metas recorded with a button down, skipping tool ids 1 and
				// 6, so hover samples alone do not count as annotations.
				return metaCommands.Any(meta => meta.DeviceId == presenterId &&
					 meta.AnnotationToolId != 1 && meta.AnnotationToolId != 6 &&
					 (meta.IsLeftButtonDown || meta.IsRightButtonDown));
			}
		}

		/// <summary>
		/// Populates the annotation status object with the latest values.
		/// </summary>
		/// <param name="status">The status object.</param>
		/// <returns>True if anything actually changed; otherwise, false.</returns>
		public bool GetStatus(AnnotationStatus status)
		{
			bool changed = false;
			// Annotations count as visible only when both the presenter device's flag and the
			// global flag are set.
			bool value = GetPresenterPointerDevice().areAnnotationsVisible && isAnnotationVisible;
			if (status.AnnotationsVisible != value)
			{
				status.AnnotationsVisible = value;
				changed = true;
			}
			value = HasAnyPresenterAnnotations;
			if (status.HasAnnotations != value)
			{
				status.HasAnnotations = value;
				changed = true;
			}
			// Undo and redo are reported as unavailable in every multi-user mode, whatever the
			// stacks hold.
			value = multiUserSession.MultiUserMode == MultiUserMode.NotConnected && redoStack.Count > 0;
			if (status.RedoAvailable != value)
			{
				status.RedoAvailable = value;
				changed = true;
			}
			value = multiUserSession.MultiUserMode == MultiUserMode.NotConnected && undoStack.Count > 0;
			if (value != status.UndoAvailable)
			{
				status.UndoAvailable = value;
				changed = true;
			}
			return changed;
		}

		private bool Supercedes(short oldAnnotationToolId, bool oldIsLeftDown, bool oldIsRightDown, short annotationToolId, bool isLeftDown, bool isRightDown)
		{
			// A newer sample supersedes an older one when tool id and both button states match;
			// position plays no part.
			return
				annotationToolId == oldAnnotationToolId &&
				isLeftDown == oldIsLeftDown &&
				isRightDown == oldIsRightDown;
		}

		private void AddMetaCommand(PointerDevice device, AnnotationToolBase tool, Point pos, bool isLeftDown, bool isRightDown, bool drew)
		{
			// A sample that drew, or a device with fewer than two metas, always gets a new meta.
			// Otherwise, if the last two metas match the sample's tool and buttons, the last one
			// is overwritten with the new position, so a pen hovering A, B, C keeps A and a B
			// moved to C's position.
			bool createNewMetaCommand = drew || device.metaCommands.Count < 2;
			if (!createNewMetaCommand)
			{
				var lastMetaCommand = device.metaCommands[device.metaCommands.Count - 1];
				var lastLastMetaCommand = device.metaCommands[device.metaCommands.Count - 2];
				bool superceded =
					Supercedes(lastMetaCommand.AnnotationToolId, lastMetaCommand.IsLeftButtonDown, lastMetaCommand.IsRightButtonDown, (short)tool.ToolType, isLeftDown, isRightDown) &&
					Supercedes(lastLastMetaCommand.AnnotationToolId, lastLastMetaCommand.IsLeftButtonDown, lastLastMetaCommand.IsRightButtonDown, (short)tool.ToolType, isLeftDown, isRightDown);
				createNewMetaCommand = !superceded;
			}
			IAnnotationMetaCommand metaCommand = null;
			if (createNewMetaCommand)
			{
				metaCommand = new AnnotationMetaCommand();
			}
			else
			{
				metaCommand = device.metaCommands[device.metaCommands.Count - 1];
			}
			metaCommand.AnnotationToolId = (short)tool.ToolType;
			metaCommand.PosX = pos.X;
			metaCommand.PosY = pos.Y;
			metaCommand.Color = (short)tool.ColorProperty.CurrentColor;
			metaCommand.Width = (short)tool.SizeProperty.CurrentSize;
			metaCommand.Shape = (short)tool.ShapeProperty.CurrentShape;
			metaCommand.IsLeftButtonDown = isLeftDown;
			metaCommand.IsRightButtonDown = isRightDown;
			metaCommand.DeviceId = device.id;
			metaCommand.MultiUserName = device.multiUserName;
			// Only new metas are added to the shared list, given Order equal to its new count and,
			// with undo on, collected for the current undo item.
			if (createNewMetaCommand)
			{
				device.metaCommands.Add(metaCommand);
				metaCommands.Add(metaCommand);
				metaCommand.Order = metaCommands.Count;
				if (isUndoEnabled)
				{
					metasInCurrentUndo.Add(metaCommand);
				}
			}
		}

		void UpdateDeviceCursorPos(PointerDevice device, Point position)
		{
			// While annotations are hidden the cursor position is frozen; hasMoved is set only for
			// devices that have a custom cursor.
			if (IsAnnotationVisible)
			{
				device.cursorPos = position;
				if (device.currentCursor != null)
					device.hasMoved = true;
			}
		}

		/// <summary>
		/// Runs before each draw; setting currentUndoItem to null here means HandleDrew only fills
		/// an undo item pushed during this draw.
		/// </summary>
		protected override void HandleDrawing(uint deviceId, AnnotationToolBase tool, DrawableBase drawable, Point position, bool lButtonDown, bool rButtonDown)
		{
			// Clear the undo buffer
			currentUndoItem = null;
		}

		protected override void HandleDrew(uint deviceId, AnnotationToolBase tool, DrawableBase drawable, Point position, bool lButtonDown, bool rButtonDown, bool madeChanges)
		{
			if (madeChanges)
				CurrentViewIsDirty = true;
			PointerDevice device = GetDevice(deviceId);
			// Every drawn sample is recorded, drawing or not, and madeChanges decides whether it
			// may merge into the previous meta.
			AddMetaCommand(device, tool, position, lButtonDown, rButtonDown, madeChanges);
			// The metas collected since the last undo item become that item's redo list, so Undo
			// can take them out again.
			if (currentUndoItem != null)
			{
				currentUndoItem.redoMetaCommands = new List<IAnnotationMetaCommand>(metasInCurrentUndo);
				metasInCurrentUndo.Clear();
			}
			// Cursor tracking happens outside bulk edits and inside the drawing thread's batch, so
			// replays such as LoadAnnotations add no cursor areas.
			if (!IsInBulkEdit || isDeferredDrawing)
			{
				if (device.IsShowingCustomCursor && device.currentCursor != null)
				{
					// Keep track of where the cursor is drawn so we don't leave garbage behind
					Rectangle cursorRect = Rectangle.FromLTRB(
						Math.Min(device.cursorPos.X - HalfMaxCursorSize, device.previousCursorPos.X - HalfMaxCursorSize),
						Math.Min(device.cursorPos.Y - HalfMaxCursorSize, device.previousCursorPos.Y - HalfMaxCursorSize),
						Math.Max(device.cursorPos.X + HalfMaxCursorSize, device.previousCursorPos.X + HalfMaxCursorSize),
						Math.Max(device.cursorPos.Y + HalfMaxCursorSize, device.previousCursorPos.Y + HalfMaxCursorSize)
					);
					device.previousCursorPos = device.cursorPos;
					// The cursor square is merged into an existing dirty rectangle, or becomes the
					// dirty rectangle when none is pending.
					if (dirtyRect.Width > 0 && dirtyRect.Height > 0)
					{
						dirtyRect = Rectangle.FromLTRB(
							Math.Min(dirtyRect.Left, cursorRect.Left),
							Math.Min(dirtyRect.Top, cursorRect.Top),
							Math.Max(dirtyRect.Right, cursorRect.Right),
							Math.Max(dirtyRect.Bottom, cursorRect.Bottom)
						);
					}
					else
						dirtyRect = cursorRect;
				}
			}
		}

		/// <summary>
		/// A queued sample reaches the base Draw only while annotations are visible.
		/// </summary>
		private void Draw(PointerDevice device, Point position, bool lButtonDown, bool rButtonDown)
		{
			//handling this here so it doesn't impact BulkEdits
			if (IsAnnotationVisible)
				Draw(device.id, device.currentTool, device.CurrentDrawable, position, lButtonDown, rButtonDown);
		}

		/// <summary>
		/// Sets the background image for use in annotations that need one.
		/// </summary>
		private void SetBackgroundImage()
		{
			log.Debug("Setting background image to [" + backgroundImageFilename + "]");
			if (backgroundImage != null)
				backgroundImage.Dispose();
			// The file is stretched to the surface size without keeping aspect, so an 800x600
			// image fills a 1920x1080 surface.
			Bitmap temp = new Bitmap(backgroundImageFilename);
			backgroundImage = new Bitmap(annotationSurface.Width, annotationSurface.Height, PixelFormat.Format32bppPArgb);
			using (Graphics g = Graphics.FromImage(backgroundImage))
			{
				g.DrawImage(temp, new Rectangle(0, 0, annotationSurface.Width, annotationSurface.Height), new Rectangle(0, 0, temp.Width, temp.Height), GraphicsUnit.Pixel);
			}
			log.Debug("Finished setting background image");
		}

		private void RemoveBackgroundImage()
		{
			if (backgroundImage != null)
				backgroundImage.Dispose();
			backgroundImage = null;
		}

		/// <summary>
		/// Sets the background image to use.
		/// </summary>
		/// <param name="imageId">The image ID.</param>
		public void SetBackgroundImage(Guid imageId)
		{
			// The file is looked up under ImageRefs by the id with a .png extension; a missing
			// file is logged and the current background stays.
			string filename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>().GetUniqueDataFilename("ImageRefs", imageId, ".png");
			if (!File.Exists(filename))
			{
				log.Warn("Failed to find background image with id [" + imageId + "]");
				return;
			}
			log.Debug("Found image [" + filename + "]");
			this.backgroundImageFilename = filename;
			ActiveAnnotationWindow.Invoke(() =>
			{
				SetBackgroundImage();
			});
		}

		public override void Update(Rectangle updateRect, bool highlighterChanged, bool hasGhosts)
		{
			// annotationRect grows before the base update, so a later Clear's undo item covers
			// everything drawn.
			UpdateAnnotationRect(updateRect);
			base.Update(updateRect, highlighterChanged, hasGhosts);
		}

		public SystemCursor GetEntitySystemCursor(uint deviceId, int x, int y)
		{
			// Device 0 stands for the presenter here too.
			if (deviceId == 0)
				deviceId = GetPresenterDeviceId();
			SystemCursor systemCursor = SystemCursor.Normal;
			// A custom entity cursor takes precedence; a system cursor from the entity is asked
			// for only when no entity gives a custom one.
			if (GetEntityCursor(deviceId, x, y) == null)
			{
				GraphicalEntity entity = GetEntity(deviceId, x, y);
				if (entity != null)
				{
					systemCursor = entity.GetSystemCursor(x, y);
				}
			}
			return systemCursor;
		}

		private CustomCursor GetEntityCursor(uint deviceId, int x, int y)
		{
			if (deviceId == 0)
				deviceId = GetPresenterDeviceId();
			CustomCursor c = null;
			// Walks from the last entity back, asking only the device's own entities, and the
			// first non-null cursor ends the walk, so later entities take precedence.
			for (int i = entities.Count - 1; i >= 0 && c == null; --i)
			{
				GraphicalEntity entity = entities[i];
				if (entity.DeviceId == deviceId)
				{
					c = entity.GetCursor(x, y);
				}
			}
			return c;
		}

		private void DrawCursor(PointerDevice device, Graphics g)
		{
			// The tables are built on first use if the constructor has not built them.
			if (cursors == null)
				LoadCursors();

			int halfCursorSize = 0;
			int hotspotX = 0;
			int hotspotY = 0;
			Bitmap cursorBitmap = null;
			// Choice order is the entity cursor under the device, then the device's current
			// cursor, then the table cursor for its tool.
			var cursor = GetEntityCursor(device.id, device.cursorPos.X, device.cursorPos.Y);
			if (cursor != null)
			{
				cursorBitmap = cursor.Bitmap;
				halfCursorSize = cursorBitmap.Width;
				hotspotX = -cursor.hotspot.X;
				hotspotY = -cursor.hotspot.Y;
			}

			if (cursorBitmap == null)
			{
				if (device.currentCursor != null)
				{
					cursorBitmap = device.currentCursor.Bitmap;
					halfCursorSize = cursorBitmap.Width;
					hotspotX = -device.currentCursor.hotspot.X;
					hotspotY = -device.currentCursor.hotspot.Y;
				}
				else
				{
					cursorBitmap = cursors[device.currentTool.ToolType].Bitmap;
					halfCursorSize = cursorBitmap.Width;
					hotspotX = -cursors[device.currentTool.ToolType].hotspot.X;
					hotspotY = -cursors[device.currentTool.ToolType].hotspot.Y;
				}
			}
			if (cursorBitmap != null)
			{
				g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
				// The bitmap is drawn as a square of its width with its top-left at the position
				// minus the hotspot, so a hotspot of (2,30) at (100,100) draws from (98,70).
				g.DrawImage(cursorBitmap, new Rectangle(device.cursorPos.X + hotspotX, device.cursorPos.Y + hotspotY, halfCursorSize, halfCursorSize), new Rectangle(0, 0, halfCursorSize, halfCursorSize), GraphicsUnit.Pixel);
			}
		}

		private void HandleStudentPaletteToolSelected(uint deviceId, AnnotationTool tool)
		{
			log.Debug("Selecting " + tool + " for " + deviceId);
			HandleAnnotationToolSelected(deviceId, tool);
		}

		private void HandleStudentPaletteClearClicked(uint deviceId)
		{
			log.Debug("Clear clicked for " + deviceId);
			RemoveDeviceAnnotations(deviceId);
		}

		private void HandleStudentPaletteColorSelected(uint deviceId, ToolColor color)
		{
			log.Debug("Selecting " + color + " for " + deviceId);
			// A colour change keeps the device's current tool and size; the size handler below
			// keeps tool and colour the same way.
			SetDrawingPen(GetDevice(deviceId).currentTool.ToolType, color, GetDevice(deviceId).currentTool.SizeProperty.CurrentSize, deviceId);
		}

		private void HandleStudentPaletteSizeSelected(uint deviceId, Sizes size)
		{
			log.Debug("Selecting " + size + " for " + deviceId);
			SetDrawingPen(GetDevice(deviceId).currentTool.ToolType, GetDevice(deviceId).currentTool.ColorProperty.CurrentColor, size, deviceId);
		}

		private void LoadStudentPalettes()
		{
			for (int i = 0; i < studentPalettes.Length; ++i)
			{
				// Each palette's events report the palette's bound device id, which these handlers
				// pass on.
				studentPalettes[i] = new StudentPalette();
				//palettes start at 1
				studentPalettes[i].Name = (i + 1).ToString();
				studentPalettes[i].CanClose = studentPalettes[i].CanResize = false;
				studentPalettes[i].OnToolSelected += HandleStudentPaletteToolSelected;
				studentPalettes[i].OnClearClicked += HandleStudentPaletteClearClicked;
				studentPalettes[i].OnColorSelected += HandleStudentPaletteColorSelected;
				studentPalettes[i].OnSizeSelected += HandleStudentPaletteSizeSelected;
			}
		}

		private void RemoveDeviceAnnotations(ICollection<uint> deviceIds)
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				// Metas of the listed devices are dropped and every other meta is replayed onto
				// cleared layers, which removes those strokes even where they overlap others.
				IList<IAnnotationMetaCommand> metasToKeep = new List<IAnnotationMetaCommand>();
				foreach (IAnnotationMetaCommand meta in metaCommands.Where(m => !deviceIds.Contains(m.DeviceId)))
					metasToKeep.Add(meta);
				foreach (var device in pointerDevices.Values)
				{
					if (deviceIds.Contains(device.id))
					{
						device.metaCommands.Clear();
					}
				}
				metaCommands.Clear();
				ClearSurfaces();
				// The highlight extent is reset before the replay rebuilds it.
				highlightsPresentRect = new Rectangle(-1, -1, 0, 0);
				LoadAnnotations(metasToKeep, Size.Width, Size.Height);
				dirtyRect = new Rectangle(0, 0, Size.Width, Size.Height);
				Update(true, true);
				OnAnnotationStatusChanged();
			});
		}

		private void RemoveDeviceAnnotations(uint deviceId)
		{
			List<uint> deviceIds = new List<uint>();
			deviceIds.Add(deviceId);
			RemoveDeviceAnnotations(deviceIds);
		}

		private void LoadCursors()
		{
			smallEraserCursor = new CustomCursor("SmallEraser.png", HotspotLocation.CENTER);
			mediumEraserCursor = new CustomCursor("MediumEraser.png", HotspotLocation.CENTER);
			largeEraserCursor = new CustomCursor("LargeEraser.png", HotspotLocation.CENTER);
			muOneSmallEraserCursor = new CustomCursor("SmallEraser1.png", HotspotLocation.CENTER);
			muOneMediumEraserCursor = new CustomCursor("MediumEraser1.png", HotspotLocation.CENTER);
			muOneLargeEraserCursor = new CustomCursor("LargeEraser1.png", HotspotLocation.CENTER);
			muTwoSmallEraserCursor = new CustomCursor("SmallEraser2.png", HotspotLocation.CENTER);
			muTwoMediumEraserCursor = new CustomCursor("MediumEraser2.png", HotspotLocation.CENTER);
			muTwoLargeEraserCursor = new CustomCursor("LargeEraser2.png", HotspotLocation.CENTER);
			muThreeSmallEraserCursor = new CustomCursor("SmallEraser3.png", HotspotLocation.CENTER);
			muThreeMediumEraserCursor = new CustomCursor("MediumEraser3.png", HotspotLocation.CENTER);
			muThreeLargeEraserCursor = new CustomCursor("LargeEraser3.png", HotspotLocation.CENTER);
			muFourSmallEraserCursor = new CustomCursor("SmallEraser4.png", HotspotLocation.CENTER);
			muFourMediumEraserCursor = new CustomCursor("MediumEraser4.png", HotspotLocation.CENTER);
			muFourLargeEraserCursor = new CustomCursor("LargeEraser4.png", HotspotLocation.CENTER);
			cursors = new Dictionary<AnnotationTool, CustomCursor>();
			muOneCursors = new Dictionary<AnnotationTool, CustomCursor>();
			muTwoCursors = new Dictionary<AnnotationTool, CustomCursor>();
			muThreeCursors = new Dictionary<AnnotationTool, CustomCursor>();
			muFourCursors = new Dictionary<AnnotationTool, CustomCursor>();
			//No pointer arrow for now
			cursors[AnnotationTool.Pointer] = cursors[AnnotationTool.None] = null;
			// Each table starts with the medium eraser; SetDrawingPen swaps it when another size
			// is chosen. Pointer and None have no custom cursor.
			cursors[AnnotationTool.Eraser] = mediumEraserCursor;
			cursors[AnnotationTool.Marker] = new CustomCursor("Highlighter.png", HotspotLocation.HIGHLIGHTERBLADE);
			cursors[AnnotationTool.Line] = new CustomCursor("Line.png", HotspotLocation.CENTER);
			cursors[AnnotationTool.Pen] = new CustomCursor("Pen.png", HotspotLocation.PENPOINT);
			cursors[AnnotationTool.Shapes] = new CustomCursor("Shapes.png", HotspotLocation.CENTER);
			muOneCursors[AnnotationTool.Pointer] = muOneCursors[AnnotationTool.None] = null;
			muOneCursors[AnnotationTool.Eraser] = muOneMediumEraserCursor;
			muOneCursors[AnnotationTool.Marker] = new CustomCursor("Highlighter1.png", HotspotLocation.HIGHLIGHTERBLADE);
			muOneCursors[AnnotationTool.Line] = new CustomCursor("Line1.png", HotspotLocation.CENTER);
			muOneCursors[AnnotationTool.Pen] = new CustomCursor("Pen1.png", HotspotLocation.PENPOINT);
			muOneCursors[AnnotationTool.Shapes] = new CustomCursor("Shapes1.png", HotspotLocation.CENTER);
			muTwoCursors[AnnotationTool.Pointer] = muTwoCursors[AnnotationTool.None] = null;
			muTwoCursors[AnnotationTool.Eraser] = muTwoMediumEraserCursor;
			muTwoCursors[AnnotationTool.Marker] = new CustomCursor("Highlighter2.png", HotspotLocation.HIGHLIGHTERBLADE);
			muTwoCursors[AnnotationTool.Line] = new CustomCursor("Line2.png", HotspotLocation.CENTER);
			muTwoCursors[AnnotationTool.Pen] = new CustomCursor("Pen2.png", HotspotLocation.PENPOINT);
			muTwoCursors[AnnotationTool.Shapes] = new CustomCursor("Shapes2.png", HotspotLocation.CENTER);
			muThreeCursors[AnnotationTool.Pointer] = muThreeCursors[AnnotationTool.None] = null;
			muThreeCursors[AnnotationTool.Eraser] = muThreeMediumEraserCursor;
			muThreeCursors[AnnotationTool.Marker] = new CustomCursor("Highlighter3.png", HotspotLocation.HIGHLIGHTERBLADE);
			muThreeCursors[AnnotationTool.Line] = new CustomCursor("Line3.png", HotspotLocation.CENTER);
			muThreeCursors[AnnotationTool.Pen] = new CustomCursor("Pen3.png", HotspotLocation.PENPOINT);
			muThreeCursors[AnnotationTool.Shapes] = new CustomCursor("Shapes3.png", HotspotLocation.CENTER);
			muFourCursors[AnnotationTool.Pointer] = muFourCursors[AnnotationTool.None] = null;
			muFourCursors[AnnotationTool.Eraser] = muFourMediumEraserCursor;
			muFourCursors[AnnotationTool.Marker] = new CustomCursor("Highlighter4.png", HotspotLocation.HIGHLIGHTERBLADE);
			muFourCursors[AnnotationTool.Line] = new CustomCursor("Line4.png", HotspotLocation.CENTER);
			muFourCursors[AnnotationTool.Pen] = new CustomCursor("Pen4.png", HotspotLocation.PENPOINT);
			muFourCursors[AnnotationTool.Shapes] = new CustomCursor("Shapes4.png", HotspotLocation.CENTER);
		}

		public MultiUserMode CurrentMultiUserMode
		{
			get { return currentMultiUserMode; }
		}

		private void DrawMultiUserBorders(Graphics g)
		{
			// QuadView draws one vertical line at the middle and FourWayView adds a horizontal
			// one, so on 1920x1080 the lines sit at x=960 and y=540.
			if (currentMultiUserMode == MultiUserMode.QuadView)
			{
				g.DrawLine(multiUserBorderPen, Size.Width / 2, 0, Size.Width / 2, Size.Height);
			}
			else if (currentMultiUserMode == MultiUserMode.FourWayView)
			{
				g.DrawLine(multiUserBorderPen, Size.Width / 2, 0, Size.Width / 2, Size.Height);
				g.DrawLine(multiUserBorderPen, 0, Size.Height / 2, Size.Width, Size.Height / 2);
			}
		}

		protected override void HandleSurfacesUpdated(Rectangle updateRect)
		{
			if (ActiveAnnotationWindow != null)
			{
				// Cursors are composited only while cursors are shown and no Hide/Restore pair is
				// in progress.
				if (isShowingCursors && wereAnnotationsVisibleWhenHidden == null)
				{
					foreach (var device in pointerDevices.Values)
					{
						// The presenter's own device is skipped unless
						// showPresenterAnnotationCursors is set.
						if (!((GetPresenterDeviceId() == device.id) && (!showPresenterAnnotationCursors)))
						{
							// A cursor is drawn only for a device whose cursor is visible, that
							// shows a custom cursor, is active and has its annotations visible.
							if (device.isAnnotationCursorVisible && device.IsShowingCustomCursor && device.isActive && device.areAnnotationsVisible)
							{
								DrawCursor(device, compositeGraphics);
							}
						}
					}
				}

				if (allowMultiUserBorders)
				{
					DrawMultiUserBorders(compositeGraphics);
				}

				// The composite surface goes to the window only for the updated rectangle.
				ActiveAnnotationWindow.Display(compositeSurface, updateRect);
			}

			if (OnUpdated != null)
				OnUpdated(updateRect);

			// Tell feed to update only if it's running in manual mode.
			if (videoFeed.IsManual)
			{
				// Frames are pushed to the video feed only while it is in manual mode.
				videoFeed.AddManualFrame(updateRect);
			}
		}

		// PERFORMANCE HOTSPOT -- this gets called for every update -- keep it simple & fast
		private void UpdateAnnotationRect(Rectangle updateRect)
		{
			// Starts from the first rectangle and then grows to the union, so (10,10,20,20) then
			// (5,40,10,10) gives LTRB(5,10,30,50) before clamping.
			if (annotationRect.IsEmpty)
			{
				annotationRect = updateRect;
			}
			else
			{
				annotationRect = Rectangle.FromLTRB(
					Math.Min(updateRect.X, annotationRect.X),
					Math.Min(updateRect.Y, annotationRect.Y),
					Math.Max(updateRect.Right, annotationRect.Right),
					Math.Max(updateRect.Bottom, annotationRect.Bottom)
				);
			}
			AnnotationUtility.ClampToSurface(ref annotationRect, Size);
		}

		public void EnterTemporaryPointerMode()
		{
			// Remembers the first non-Pointer tool found on any device, or Pointer if none; it
			// only records, and callers select Pointer themselves afterwards.
			pushedPresenterTool = AnnotationTool.Pointer;
			foreach (var device in GetDevices(0))
			{
				if (device.currentTool.ToolType != AnnotationTool.Pointer)
				{
					pushedPresenterTool = device.currentTool.ToolType;
					break;
				}
			}
		}

		/// <summary>
		/// This returns the pointer device for the presenter.
		/// If no presenter has been established, it will return the first device.
		/// </summary>
		/// <returns></returns>
		private PointerDevice GetPresenterPointerDevice()
		{
			// With no presenter the first tracked device is used; with none tracked, the id
			// uint.MaxValue - 1 is passed to GetDevice.
			uint deviceId = GetPresenterDeviceId();
			if (deviceId == 0)
			{
				if (pointerDevices.Count == 0)
				{
					// Invalid, so it gets a new device automatically
					deviceId = uint.MaxValue - 1;
				}
				foreach (var device in pointerDevices.Values)
				{
					deviceId = device.id;
					// Return the first pointer device we found
					break;
				}
			}
			return GetDevice(deviceId);
		}

		/// <summary>
		/// This returns the ID of the device that is currently to be considered the "Presenter."
		/// </summary>
		/// <returns>The ID of the device that should be considered the "Presenter"</returns>
		public uint GetPresenterDeviceId()
		{
			// 0 means no presenter device is known.
			uint presenterDeviceId = 0;
			if (multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null)
				presenterDeviceId = multiUserSession.Presenter.DeviceMessenger.DeviceId;
			return presenterDeviceId;
		}

		public void ExitTemporaryPointerMode()
		{
			// Gives back the remembered tool; callers must make annotations visible first or
			// HandleAnnotationToolSelected only remembers it again.
			HandleAnnotationToolSelected(GetPresenterDeviceId(), pushedPresenterTool);
			ActiveAnnotationWindow.ResetPointerDevicesToCursor();
		}

		/// <summary>
		/// Sets whether the annotation window is visible.
		/// </summary>
		/// <param name="isVisible">Whether the annotation window is visible.</param>
		public void SetActiveAnnotationWindowVisible(bool isVisible)
		{
			if (ActiveAnnotationWindow != null)
			{
				// While hidden on the screenshot view the window shows backgroundImage; when
				// visible no background image is shown.
				ActiveAnnotationWindow.View = CurrentView;
				if (isVisible)
					ActiveAnnotationWindow.ViewBackgroundImage = null;
				else
				{
					if (CurrentView == AnnotationViews.Screenshot)
						ActiveAnnotationWindow.ViewBackgroundImage = backgroundImage;
					else
						ActiveAnnotationWindow.ViewBackgroundImage = null;
				}
				ActiveAnnotationWindow.IsVisible = isVisible;
				if (isVisible)
				{
					UpdateAll();
				}
			}
		}

		/// <summary>
		/// Gets or sets whether annotations are visible on the current window.
		/// </summary>
		public bool IsAnnotationVisible
		{
			get
			{
				return isAnnotationVisible;
			}
			private set
			{
				if (isAnnotationVisible != value)
				{
					ActiveAnnotationWindow.Invoke(() =>
					{
						// Showing sets the flag before ExitTemporaryPointerMode so the tool
						// selection is applied instead of being pushed again.
						if (value)
						{
							isAnnotationVisible = true;
							ExitTemporaryPointerMode();
						}
						else
						{
							// Hiding records the tool and selects Pointer before the flag is
							// cleared, since selection is only remembered once the flag is false.
							EnterTemporaryPointerMode();
							HandleAnnotationToolSelected(GetPresenterDeviceId(), AnnotationTool.Pointer);
							isAnnotationVisible = false;
							ActiveAnnotationWindow.ResetCursorToPointerDevice(GetPresenterDeviceId());
						}
						SetActiveAnnotationWindowVisible(isAnnotationVisible);
						OnAnnotationStatusChanged();
						Update();
					});
				}
			}
		}

		/// <summary>
		/// Gets or sets whether to show cursors.
		/// </summary>
		public bool IsShowingCursors
		{
			get
			{
				return isShowingCursors;
			}
			set
			{
				// The flag is set even when unchanged and the whole surface is always redrawn.
				isShowingCursors = value;
				UpdateAll();
			}
		}

		/// <summary>
		/// Hides the annotations of all devices.
		/// </summary>
		public void HideDrawingAnnotations()
		{
			if (wereAnnotationsVisibleWhenHidden != null)
				throw new InvalidOperationException("Hide/Restore drawing annotations must be called sequentially and from the same thread (usually via try/finally to guarantee their sequence)");
			// A second Hide before Restore throws, because the saved visibilities would be
			// overwritten.
			wereAnnotationsVisibleWhenHidden = new Dictionary<PointerDevice, bool>();
			foreach (var device in pointerDevices.Values)
			{
				wereAnnotationsVisibleWhenHidden[device] = device.areAnnotationsVisible;
				device.areAnnotationsVisible = false;
			}
			ReloadAnnotations();
		}

		/// <summary>
		/// Restores visibility and annotations that were hidden via a call to <code>HideDrawingAnnotations</code>.
		/// </summary>
		public void RestoreDrawingAnnotations()
		{
			// Must follow HideDrawingAnnotations; devices added since the hide keep their own
			// visibility.
			foreach (var device in pointerDevices.Values)
			{
				if (wereAnnotationsVisibleWhenHidden.ContainsKey(device))
				{
					device.areAnnotationsVisible = wereAnnotationsVisibleWhenHidden[device];
				}
			}
			wereAnnotationsVisibleWhenHidden = null;
			ReloadAnnotations();
		}

		/// <summary>
		/// Toggles the visibility of annotations on the presenter device.
		/// </summary>
		public void ToggleAnnotationVisibility()
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				var device = GetPresenterPointerDevice();
				// For the real presenter, the order around the flag matches the
				// IsAnnotationVisible setter so the pushed tool is applied when showing; any other
				// device just flips its flag.
				if (device.id == GetPresenterDeviceId())
				{
					if (device.areAnnotationsVisible)
					{
						EnterTemporaryPointerMode();
						HandleAnnotationToolSelected(device.id, AnnotationTool.Pointer);
						device.areAnnotationsVisible = false;
					}
					else
					{
						device.areAnnotationsVisible = true;
						ExitTemporaryPointerMode();
					}
				}
				else
				{
					device.areAnnotationsVisible = !device.areAnnotationsVisible;
				}
				ReloadAnnotations();
				OnAnnotationStatusChanged();
			});
		}

		/// <summary>
		/// Sets whether the specified device's annotations are visible.
		/// </summary>
		/// <param name="multiUserName">The multi user name of the user whose state is being changed.</param>
		/// <param name="areVisible">Whether annotations are visible.</param>
		public void SetDeviceAnnotationsVisible(string multiUserName, bool areVisible)
		{
			// An unknown multiUserName does nothing, since this overload does not create devices.
			var device = GetDevice(multiUserName);
			if (device != null)
			{
				SetDeviceAnnotationsVisible(device.id, areVisible);
			}
		}

		/// <summary>
		/// Sets whether the specified device's annotations are visible.
		/// </summary>
		/// <param name="deviceId">The ID of the device whose state is being changed.</param>
		/// <param name="areVisible">Whether annotations are visible.</param>
		public void SetDeviceAnnotationsVisible(uint deviceId, bool areVisible)
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				var device = GetDevice(deviceId);
				if (device != null)
				{
					// The presenter follows the same order around Pointer as
					// ToggleAnnotationVisibility; other devices only change their flag before the
					// replay.
					if (deviceId == GetPresenterDeviceId())
					{
						if (!areVisible)
						{
							EnterTemporaryPointerMode();
							HandleAnnotationToolSelected(GetPresenterDeviceId(), AnnotationTool.Pointer);
							device.areAnnotationsVisible = areVisible;
						}
						else
						{
							device.areAnnotationsVisible = areVisible;
							ExitTemporaryPointerMode();
						}
					}
					else
					{
						device.areAnnotationsVisible = areVisible;
					}
					ReloadAnnotations();
				}
			});
		}

		private void ReloadAnnotations()
		{
			log.Debug("Reloading annotations...");
			ActiveAnnotationWindow.Invoke(() =>
			{
				// Undo is off for the replay so redrawn strokes push no undo items and collect no
				// metas; finally turns it back on even if the replay fails.
				isUndoEnabled = false;
				try
				{
					// The metas are copied out before the lists are cleared because replaying adds
					// them back through HandleDrew.
					IList<IAnnotationMetaCommand> metasToKeep = new List<IAnnotationMetaCommand>(metaCommands);
					foreach (var device in pointerDevices.Values)
					{
						device.metaCommands.Clear();
					}
					metaCommands.Clear();
					ClearSurfaces();
					// The highlight extent is reset before the replay rebuilds it.
					highlightsPresentRect = new Rectangle(-1, -1, 0, 0);
					LoadAnnotations(metasToKeep, Size.Width, Size.Height);
					dirtyRect = new Rectangle(0, 0, Size.Width, Size.Height);
					Update(true, true);
					// The display is refreshed synchronously so it shows the replayed state at
					// once.
					ActiveAnnotationWindow.ForceSynchronousRefreshDisplay();
				}
				finally
				{
					isUndoEnabled = true;
				}
			});
			log.Debug("Annotations reloaded");
		}

		protected override void InitSurfaces()
		{
			//need this to lock down and be on the gui thread...
			Invoke(() =>
			{
				// The display size is stored statically on the pointer message type so incoming
				// messages can relate to the current surface.
				SteamPunkMessaging.PointerInputMessage.DisplayWidth = Size.Width;
				SteamPunkMessaging.PointerInputMessage.DisplayHeight = Size.Height;

				// Existing surfaces mean this is a resize, and their old size is kept for
				// replaying metas afterwards.
				bool wasSizeChanged = false;
				int previousWidth = 0;
				int previousHeight = 0;
				var metasForCurrentView = new List<IAnnotationMetaCommand>(metaCommands);
				if (annotationSurface != null)
				{
					wasSizeChanged = true;
					previousWidth = annotationSurface.Width;
					previousHeight = annotationSurface.Height;
				}
				// The field is set directly, skipping the setter's tool handling, so annotations
				// are visible after every initialization.
				isAnnotationVisible = true;
				base.InitSurfaces();
				annotationRect = new Rectangle(0, 0, 0, 0);

				// The live surfaces are kept aside while each saved view is rebuilt on surfaces of
				// its own.
				var displayedLayer = annotationSurface;
				var displayedHighlighter = highlighterSurface;

				// Each saved view with a bitmap is rebuilt: the layers are pointed at fresh
				// clones, the view's metas are replayed with the previous size, and the resulting
				// metas and stacks are stored back into the view.
				foreach (var viewId in viewAnnotations.Keys)
				{
					AnnotationManagerState s = viewAnnotations[viewId];
					if (s.annotationSurface != null && s.annotationSurface.Width > 0)
					{
						//create a new surface for each view to accomodate size change & clone to retain current
						if(s.annotationSurface != null)
							s.annotationSurface.Dispose();
						if(s.highlighterSurface!=null)
							s.highlighterSurface.Dispose();
						s.annotationSurface = (Bitmap)annotationSurface.Clone();
						s.highlighterSurface = (Bitmap)highlighterSurface.Clone();
						annotationSurface = s.annotationSurface;
						highlighterSurface = s.highlighterSurface;
						foreach (var device in pointerDevices.Values)
							device.metaCommands.Clear();
						metaCommands.Clear();
						undoStack.Clear();
						redoStack.Clear();

						LoadAnnotations(s.stateMetaCommands, previousWidth, previousHeight);

						s.stateMetaCommands = new List<IAnnotationMetaCommand>(metaCommands);
						s.undoStack = undoStack.Clone();
						s.redoStack = redoStack.Clone();
						s.highlightsPresentRect = highlightsPresentRect;
					}
				}
				// The live layers are put back after the views are rebuilt, so the displayed view
				// is not replaced by a saved one.
				annotationSurface = displayedLayer;
				highlighterSurface = displayedHighlighter;

				//fix all of the graphics drawables
				foreach (var device in pointerDevices.Values)
				{
					// Every device on a drawing tool reselects it so its drawable is rebuilt on
					// the new surfaces.
					if (device.currentTool.ToolType != AnnotationTool.Pointer)
						HandleAnnotationToolSelected(device.id, device.currentTool.ToolType);
				}

				// Re-draw annotations on resize
				if (wasSizeChanged)
				{
					// On resize the current view's metas are replayed onto cleared layers, the
					// history is dropped, and a file-based background is reloaded at the new size.
					foreach (var device in pointerDevices.Values)
						device.metaCommands.Clear();
					metaCommands.Clear();
					undoStack.Clear();
					redoStack.Clear();
					ClearSurfaces();
					highlightsPresentRect = new Rectangle(-1, -1, 0, 0);
					annotationRect = new Rectangle(0, 0, 0, 0);
					LoadAnnotations(metasForCurrentView, previousWidth, previousHeight);
					dirtyRect = new Rectangle(0, 0, Size.Width, Size.Height);
					if (backgroundImage != null && backgroundImageFilename != null)
						SetBackgroundImage();
					UpdateAll();
				}
				else
				{
					log.Debug("Clearing...");
					// A first initialization clears without an undo item.
					Clear(false);
					log.Debug("Cleared");
				}
			});
		}

		protected override bool AreDeviceAnnotationsVisible(uint deviceId)
		{
			// Reads through GetDevice, so asking for an unknown id registers a device whose flag
			// is returned.
			return GetDevice(deviceId).areAnnotationsVisible;
		}

		private void MapToRegion(ref SteamPunkMessaging.PointerInputMessage pointerInputMsg)
		{
			// Devices with a dual-board priority keep their coordinates and are only clamped;
			// other devices' coordinates are halved into their region.
			if (isDualBoardPriorityDevice(pointerInputMsg.MultiUserPriority))
			{
				clampToRegion(ref pointerInputMsg);
			}
			else
			{
				// Each region takes half of the incoming coordinate plus its offset, so X=800 in
				// TopRight on a 1920-wide surface becomes 960+400=1360.
				if (pointerInputMsg.MultiUserRegion == MultiUserRegion.TopLeft)
				{
					pointerInputMsg.X = pointerInputMsg.X / 2;
				}
				else if (pointerInputMsg.MultiUserRegion == MultiUserRegion.TopRight)
				{
					pointerInputMsg.X = Size.Width / 2 + (pointerInputMsg.X / 2);
				}
				else if (pointerInputMsg.MultiUserRegion == MultiUserRegion.MiddleLeft)
				{
					pointerInputMsg.X = pointerInputMsg.X / 2;
					pointerInputMsg.Y = pointerInputMsg.Y / 2;
				}
				else if (pointerInputMsg.MultiUserRegion == MultiUserRegion.MiddleRight)
				{
					pointerInputMsg.X = Size.Width / 2 + (pointerInputMsg.X / 2);
					pointerInputMsg.Y = pointerInputMsg.Y / 2;
				}
				else if (pointerInputMsg.MultiUserRegion == MultiUserRegion.BottomLeft)
				{
					pointerInputMsg.X = pointerInputMsg.X / 2;
					pointerInputMsg.Y = Size.Height / 2 + (pointerInputMsg.Y / 2);
				}
				else if (pointerInputMsg.MultiUserRegion == MultiUserRegion.BottomRight)
				{
					pointerInputMsg.X = Size.Width / 2 + (pointerInputMsg.X / 2);
					pointerInputMsg.Y = Size.Height / 2 + (pointerInputMsg.Y / 2);
				}

				// Clamping runs after mapping, so halving cannot push a sample past the region's
				// edge.
				clampToRegion(ref pointerInputMsg);
			}
		}

		private void clampToRegion(ref SteamPunkMessaging.PointerInputMessage pointerInputMsg)
		{
			//half of current tool size, so pointer stopping at the edges hits the press
			int halfOfToolSize = 0;
			// The full tool width is read here and each bound adds or subtracts half of it,
			// rounded up.
			PointerDevice device = GetDevice(pointerInputMsg.DeviceId);
			if (device != null)
			{
				halfOfToolSize = device.currentTool.SizeProperty.Width;
			}
			// On 1920x1080, TopLeft bounds are X=0, Width=959, and with a 10-pixel tool and the
			// 5-pixel border: leftBoundLower=5, rightBoundUpper=959-3-5=951,
			// bottomBoundLower=1079-5=1074.
			int leftBoundLower = (GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).X + (int)Math.Ceiling(halfOfToolSize / 2.0));
			int leftBoundUpper = (GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).X + (int)Math.Ceiling(multiUserBorderPenWidth / 2.0) + (int)Math.Ceiling(halfOfToolSize / 2.0));
			int rightBoundLower = ((GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Width) + GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).X - (int)Math.Ceiling(halfOfToolSize / 2.0));
			int rightBoundUpper = ((GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Width) + GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).X - (int)Math.Ceiling(multiUserBorderPenWidth / 2.0) - (int)Math.Ceiling(halfOfToolSize / 2.0));
			int topBoundLower = (GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Y + (int)Math.Ceiling(halfOfToolSize / 2.0));
			int topBoundUpper = (GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Y + (int)Math.Ceiling(multiUserBorderPenWidth / 2.0) + (int)Math.Ceiling(halfOfToolSize / 2.0));
			int bottomBoundLower = ((GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Height) + GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Y - (int)Math.Ceiling(halfOfToolSize / 2.0));
			int bottomBoundUpper = ((GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Height) + GetMultiUserRegionBounds(pointerInputMsg.MultiUserRegion).Y - (int)Math.Ceiling(multiUserBorderPenWidth / 2.0) - (int)Math.Ceiling(halfOfToolSize / 2.0));

			// The Upper bounds, which add half the border width, apply only on the sides a
			// dividing line touches: BottomLeft's right and top edges, for example, while
			// FullScreen uses only Lower bounds.
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.BottomLeft)
			{
				if (pointerInputMsg.X < leftBoundLower)
				{
					pointerInputMsg.X = leftBoundLower;
				}
				else if (pointerInputMsg.X > rightBoundUpper)
				{
					pointerInputMsg.X = rightBoundUpper;
				}
				if (pointerInputMsg.Y < topBoundUpper)
				{
					pointerInputMsg.Y = topBoundUpper;
				}
				else if (pointerInputMsg.Y > bottomBoundLower)
				{
					pointerInputMsg.Y = bottomBoundLower;
				}
			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.BottomRight)
			{
				if (pointerInputMsg.X < leftBoundUpper)
				{
					pointerInputMsg.X = leftBoundUpper;
				}
				else if (pointerInputMsg.X > rightBoundLower)
				{
					pointerInputMsg.X = rightBoundLower;
				}
				if (pointerInputMsg.Y < topBoundUpper)
				{
					pointerInputMsg.Y = topBoundUpper;
				}
				else if (pointerInputMsg.Y > bottomBoundLower)
				{
					pointerInputMsg.Y = bottomBoundLower;
				}
			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.MiddleRight)
			{
				if (pointerInputMsg.X < leftBoundUpper)
				{
					pointerInputMsg.X = leftBoundUpper;
				}
				else if (pointerInputMsg.X > rightBoundLower)
				{
					pointerInputMsg.X = rightBoundLower;
				}
				if (pointerInputMsg.Y < topBoundLower)
				{
					pointerInputMsg.Y = topBoundLower;
				}
				else if (pointerInputMsg.Y > bottomBoundUpper)
				{
					pointerInputMsg.Y = bottomBoundUpper;
				}
			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.MiddleLeft)
			{
				if (pointerInputMsg.X < leftBoundLower)
				{
					pointerInputMsg.X = leftBoundLower;
				}
				else if (pointerInputMsg.X > rightBoundUpper)
				{
					pointerInputMsg.X = rightBoundUpper;
				}
				if (pointerInputMsg.Y < topBoundLower)
				{
					pointerInputMsg.Y = topBoundLower;
				}
				else if (pointerInputMsg.Y > bottomBoundUpper)
				{
					pointerInputMsg.Y = bottomBoundUpper;
				}
			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.TopRight)
			{
				if (pointerInputMsg.X < leftBoundUpper)
				{
					pointerInputMsg.X = leftBoundUpper;
				}
				else if (pointerInputMsg.X > rightBoundLower)
				{
					pointerInputMsg.X = rightBoundLower;
				}
				if (pointerInputMsg.Y < topBoundLower)
				{
					pointerInputMsg.Y = topBoundLower;
				}
				else if (pointerInputMsg.Y > bottomBoundLower)
				{
					pointerInputMsg.Y = bottomBoundLower;
				}
			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.TopLeft)
			{
				if (pointerInputMsg.X < leftBoundLower)
				{
					pointerInputMsg.X = leftBoundLower;
				}
				else if (pointerInputMsg.X > rightBoundUpper)
				{
					pointerInputMsg.X = rightBoundUpper;
				}
				if (pointerInputMsg.Y < topBoundLower)
				{
					pointerInputMsg.Y = topBoundLower;
				}
				else if (pointerInputMsg.Y > bottomBoundLower)
				{
					pointerInputMsg.Y = bottomBoundLower;
				}

			}
			if (pointerInputMsg.MultiUserRegion == MultiUserRegion.FullScreen)
			{
				if (pointerInputMsg.X < leftBoundLower)
				{
					pointerInputMsg.X = leftBoundLower;
				}
				else if (pointerInputMsg.X > rightBoundLower)
				{
					pointerInputMsg.X = rightBoundLower;
				}
				if (pointerInputMsg.Y < topBoundLower)
				{
					pointerInputMsg.Y = topBoundLower;
				}
				else if (pointerInputMsg.Y > bottomBoundLower)
				{
					pointerInputMsg.Y = bottomBoundLower;
				}
			}
		}

		private int CalcDistance(SteamPunkMessaging.PointerInputMessage piMsg, DeferredDraw deferredDraw)
		{
			var deltaX = (float)(piMsg.X - deferredDraw.point.X);
			var deltaY = (float)(piMsg.Y - deferredDraw.point.Y);
			// Euclidean distance truncated to int, so (0,0) to (3,4) gives 5 and (0,0) to (1,1)
			// gives 1.
			return (int)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
		}
		private int CalcDistance(SteamPunkMessaging.PointerInputMessage piMsg, int x, int y)
		{
			var deltaX = (float)(piMsg.X - x);
			var deltaY = (float)(piMsg.Y - y);
			return (int)Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
		}
		private void ProcessPointerInputMessage(SteamPunkMessaging.PointerInputMessage pointerInputMsg, bool force)
		{
			PointerDevice device = GetDevice(pointerInputMsg.DeviceId);
			// Inactive devices are ignored; hidden annotations are ignored unless force is set.
			if (device.isActive && (device.areAnnotationsVisible || force))
			{
				// Without force, a device on Pointer or without a tool queues nothing.
				if (force || (device.currentTool != null && device.currentTool.ToolType != AnnotationTool.Pointer))
				{
					MapToRegion(ref pointerInputMsg);

					// Samples inside a hot zone are dropped after region mapping, so the zones are
					// compared with surface coordinates.
					if (IsInHotZone(pointerInputMsg.X, pointerInputMsg.Y))
						return;

					// The threshold is 2 pixels except for a pen with a button down, which uses
					// the message's PrecisionThreshold. A move from (100,100) to (101,101)
					// measures 1 and is dropped unless the button state changed.
					int precisionThreshold = 2;
					if (device.currentTool != null && device.currentTool.ToolType == AnnotationTool.Pen)
					{
						if (pointerInputMsg.IsLeftButtonDown || pointerInputMsg.IsRightButtonDown)
						{
							precisionThreshold = pointerInputMsg.PrecisionThreshold;
						}
					}

					//clamping because we're using input device change as event trigger, mostly for pen
					//but we want to have move events on usb mouse without buttons down events
					if (device.previousProcessedWasLeftDown != pointerInputMsg.IsLeftButtonDown
							|| device.previousProcessedWasRightDown != pointerInputMsg.IsRightButtonDown
							|| CalcDistance(pointerInputMsg, device.previousProcessedX, device.previousProcessedY) >= precisionThreshold)
					{
						// The values recorded here are the base for the next sample's comparison
						// and for IsMovingAnnotationTools.
						device.previousProcessedWasLeftDown = pointerInputMsg.IsLeftButtonDown;
						device.previousProcessedWasRightDown = pointerInputMsg.IsRightButtonDown;
						device.previousProcessedX = pointerInputMsg.X;
						device.previousProcessedY = pointerInputMsg.Y;

						//now we alert the render thread to draw
						DeferredDraw d = new DeferredDraw();
						d.device = device;
						d.point.X = pointerInputMsg.X;
						d.point.Y = pointerInputMsg.Y;
						d.isLeftButtonDown = pointerInputMsg.IsLeftButtonDown;
						d.isRightButtonDown = pointerInputMsg.IsRightButtonDown;
						lock (deferredDrawQueueLock)
						{
							deferredDraws.Add(d);
						}
					}
				}
			}
		}

		//just adding offsets for use based on region for now.
		public Rectangle GetMultiUserRegionBounds(MultiUserRegion region)
		{
			// On 1920x1080, TopRight is LTRB(960,0,1919,1079), so its right and bottom edges stop
			// one pixel short of the surface size.
			if (region == MultiUserRegion.TopLeft)
			{
				return Rectangle.FromLTRB(0, 0, Size.Width / 2 - 1, Size.Height - 1);
			}
			else if (region == MultiUserRegion.TopRight)
			{
				return Rectangle.FromLTRB(Size.Width / 2, 0, Size.Width - 1, Size.Height - 1);
			}
			else if (region == MultiUserRegion.MiddleLeft)
			{
				return Rectangle.FromLTRB(0, 0, Size.Width / 2 - 1, Size.Height / 2 - 1);
			}
			else if (region == MultiUserRegion.MiddleRight)
			{
				return Rectangle.FromLTRB(Size.Width / 2 - 1, 0, Size.Width - 1, Size.Height / 2 - 1);
			}
			else if (region == MultiUserRegion.BottomLeft)
			{
				return Rectangle.FromLTRB(0, Size.Height / 2, Size.Width / 2 - 1, Size.Height - 1);
			}
			else if (region == MultiUserRegion.BottomRight)
			{
				return Rectangle.FromLTRB(Size.Width / 2, Size.Height / 2, Size.Width - 1, Size.Height - 1);
			}
			else // Unassigned or FullScreen
			{
				// FullScreen, Unassigned and any other region cover the whole surface with right
				// and bottom at the full size.
				return Rectangle.FromLTRB(0, 0, Size.Width, Size.Height);
			}
		}

		private void HandlePointerInputMessage(SteamPunkMessaging.PointerInputMessage pointerInputMsg)
		{
			// Input is ignored until a window is set.
			if (ActiveAnnotationWindow != null)
			{
				ProcessPointerInputMessage(pointerInputMsg, false);

			}
		}

		private void HandleHotZoneMessage(SteamPunkMessaging.HotZoneMessage hotZoneMessage)
		{
			if (ActiveAnnotationWindow != null)
			{
				// A zero width or height removes the zone; any other size adds it or updates the
				// existing one with the same name.
				if (hotZoneMessage.Width == 0 || hotZoneMessage.Height == 0)
				{
					hotZones.Remove(hotZoneMessage.Name);
				}
				else
				{
					HotZone h = null;
					if (hotZones.ContainsKey(hotZoneMessage.Name))
					{
						h = hotZones[hotZoneMessage.Name];
					}
					else
					{
						h = new HotZone
						{
							rect = new Rectangle()
						};
						h.name = hotZoneMessage.Name;
						hotZones[h.name] = h;
					}
					h.rect.X = hotZoneMessage.Left;
					h.rect.Y = hotZoneMessage.Top;
					h.rect.Width = hotZoneMessage.Width;
					h.rect.Height = hotZoneMessage.Height;
				}
			}
		}

		private void HandleButtonClickMessage(ButtonClickDeviceMessage buttonClickMsg)
		{
			if (ActiveAnnotationWindow != null)
			{
				// Lesson buttons map to clear, visibility toggle, undo and redo; on the tools page
				// only EndClass is handled.
				if (buttonClickMsg.PageId == PageId.Lesson)
				{
					switch ((LessonButtonId)buttonClickMsg.ButtonId)
					{
						case LessonButtonId.Clear:
							ClearAllAnnotations();
							break;
						case LessonButtonId.Annotate:
							ToggleAnnotationVisibility();
							break;
						case LessonButtonId.Undo:
							Undo();
							break;
						case LessonButtonId.Redo:
							Redo();
							break;
					}
				}
				else if (buttonClickMsg.PageId == PageId.LessonTools && buttonClickMsg.ButtonId == (ushort)LessonToolButtonId.EndClass)
				{
					HandleEndClassButtonMessage();
				}
			}
		}

		private void HandleStudentDeviceVisibleMessage(StudentDeviceVisibleMessage deviceVisibleMsg)
		{
			if (ActiveAnnotationWindow != null)
			{
				SetDeviceAnnotationsVisible(deviceVisibleMsg.MultiUserName, deviceVisibleMsg.IsVisible);
			}
		}

		private void HandleMultiUserModeChangedMessage(MultiUserModeChangedMessage modeChangedMsg)
		{
			if (ActiveAnnotationWindow != null)
			{
				// Check for and ignore duplicate messages
				if (modeChangedMsg.MultiUserMode != currentMultiUserMode)
				{
					log.Debug("Handling MU mode changing...");

					ActiveAnnotationWindow.Invoke(() =>
					{
						// Leaving NotConnected hides the screen sorter of the lesson zone
						// presenter.
						if(currentMultiUserMode == MultiUserMode.NotConnected)
						{
							// Hide the screen sorter when entering multi-user mode.
							ApplicationContainer.Instance.ResolveConcrete<IPresenterManager>().LessonZonePresenter.DisplayScreenSorter(false);
						}
				
						try
						{
							// Status events are held back for the whole change and raised once at
							// the end.
							isBulkChangingAnnotationStatus = true;
							bool wasScreenCaptured = false;
							if (modeChangedMsg.MultiUserMode != MultiUserMode.NotConnected)
							{
								// Only the first step into multi-user mode saves the background
								// and the current view, so NotConnected can restore them later.
								if (currentMultiUserMode == MultiUserMode.NotConnected)
								{
									preMultiUserBackgroundImage = backgroundImage != null ? (Bitmap)backgroundImage.Clone() : null;
									SaveView(CurrentView);
								}

								// A fixed background captures the screen once per session, and
								// each later mode draws it again from that capture.
								if (multiUserSession.UseFixedBackground)
								{
									if (multiUserBackgroundImage == null)
									{
										// Redraw to make sure there isn't an incomplete capture
										bool prevShowCursor = isShowingCursors;
										// Cursors and borders are switched off for a redraw before
										// capturing, so they do not end up in the capture; finally
										// restores both.
										isShowingCursors = false;
										allowMultiUserBorders = false;
										try
										{
											Update(new Rectangle(0, 0, Size.Width, Size.Height), true, true);
											ActiveAnnotationWindow.ForceSynchronousRefreshDisplay();
										}
										finally
										{
											allowMultiUserBorders = true;
											isShowingCursors = prevShowCursor;
										}

										// Capture a copy of what is on the screen now
										multiUserBackgroundImage = ActiveAnnotationWindow.CaptureScreen();
										wasScreenCaptured = true;
									}

									// Draw the annotations on that copy
									if (backgroundImage != null)
										backgroundImage.Dispose();
									// The composed background is an opaque 24-bit bitmap filled
									// white, with the capture drawn over it per mode.
									backgroundImage = new Bitmap(Size.Width, Size.Height, PixelFormat.Format24bppRgb);
									using (Graphics g = Graphics.FromImage(backgroundImage))
									{
										g.FillRectangle(Brushes.White, new Rectangle(0, 0, Size.Width, Size.Height));
										if (modeChangedMsg.MultiUserMode == MultiUserMode.DualView)
										{
											g.DrawImage(multiUserBackgroundImage, new Rectangle(0, 0, Size.Width, Size.Height), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
										}
										else if (modeChangedMsg.MultiUserMode == MultiUserMode.QuadView)
										{
											// QuadView draws the capture into each half at half
											// width, keeping aspect and centred vertically: a
											// 1920x1080 capture on 1920x1080 is 960x540 at
											// y=540-270=270.
											float aspectRatio = (float)multiUserBackgroundImage.Height / multiUserBackgroundImage.Width;
											float quadViewHeight = (Size.Width / 2f) * aspectRatio;
											g.DrawImage(multiUserBackgroundImage, new Rectangle(0, (Size.Height / 2) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
											g.DrawImage(multiUserBackgroundImage, new Rectangle(Size.Width / 2, (Size.Height / 2) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
										}
										else if (modeChangedMsg.MultiUserMode == MultiUserMode.FourWayView)
										{
											// FourWayView draws four half-width copies centred on
											// the quarter lines; with the same sizes they start at
											// y=0 and y=540.
											float aspectRatio = (float)multiUserBackgroundImage.Height / multiUserBackgroundImage.Width;
											float quadViewHeight = (Size.Width / 2f) * aspectRatio;
											g.DrawImage(multiUserBackgroundImage, new Rectangle(0, (Size.Height / 4) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
											g.DrawImage(multiUserBackgroundImage, new Rectangle(0, (3 * Size.Height / 4) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
											g.DrawImage(multiUserBackgroundImage, new Rectangle(Size.Width / 2, (Size.Height / 4) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
											g.DrawImage(multiUserBackgroundImage, new Rectangle(Size.Width / 2, (3 * Size.Height / 4) - ((int)quadViewHeight / 2), Size.Width / 2, (int)quadViewHeight), new Rectangle(0, 0, multiUserBackgroundImage.Width, multiUserBackgroundImage.Height), GraphicsUnit.Pixel);
										}
									}
								}
								else
								{
									// Moving to a mode without a fixed background drops the
									// capture and puts back the pre-session background, or none.
									if (multiUserBackgroundImage != null)
									{
										multiUserBackgroundImage.Dispose();
										multiUserBackgroundImage = null;

										if (preMultiUserBackgroundImage != null)
										{
											// Switching to a mode without a fixed background puts
											// a copy of the pre-session background back, so
											// preMultiUserBackgroundImage stays a separate object.
											if (backgroundImage != null)
												backgroundImage.Dispose();
											backgroundImage = (Bitmap)preMultiUserBackgroundImage.Clone();
										}
										else
										{
											RemoveBackgroundImage();
										}
									}
								}
							}
							else
							{
								// Returning to NotConnected hands the pre-session bitmap itself to
								// backgroundImage, so preMultiUserBackgroundImage is set to null
								// instead of being disposed.
								if (multiUserBackgroundImage != null)
								{
									multiUserBackgroundImage.Dispose();
									multiUserBackgroundImage = null;
								}

								if (preMultiUserBackgroundImage != null)
								{
									if (backgroundImage != null)
									{
										backgroundImage.Dispose();
									}

									backgroundImage = preMultiUserBackgroundImage;
								}
								else
								{
									RemoveBackgroundImage();
								}
								preMultiUserBackgroundImage = null;
								// The view saved on entry is restored, bringing back the
								// presenter's layers and history.
								RestoreView(CurrentView);
							}


							// After a capture, every annotation and the whole history are removed;
							// otherwise only non-presenter devices lose their annotations.
							if (wasScreenCaptured)
							{
								// We've captured the screen and already cleared the annotations.  Remove metas just to be sure.
								ClearSurfaces();
								metaCommands.Clear();
								foreach (var device in pointerDevices.Values)
								{
									device.metaCommands.Clear();
								}
								undoStack.Clear();
								redoStack.Clear();
							}
							else
							{
								// Clear student annotation bitmaps; we're starting a new "session" with new regions and new priorities
								uint presenterId = GetPresenterDeviceId();
								// Every tracked device except the presenter is collected, whether
								// or not it had a palette.
								List<uint> otherDeviceIds = new List<uint>();
								foreach (var device in pointerDevices.Values)
								{
									if (device.id != presenterId)
									{
										otherDeviceIds.Add(device.id);
									}
								}
								RemoveDeviceAnnotations(otherDeviceIds);
							}

							// Palettes are bound again before the mode is recorded, and the whole
							// surface is redrawn with the new borders.
							AssignAllStudentPalettes();
							currentMultiUserMode = modeChangedMsg.MultiUserMode;
							Update(new Rectangle(0, 0, Size.Width, Size.Height), true, true);

							// Cleared before the call below so the event can fire; finally clears
							// it again if an exception is logged.
							isBulkChangingAnnotationStatus = false;
							OnAnnotationStatusChanged();
						}
						catch (Exception e)
						{
							log.Error("Error while handling MultiUserModeChangedMessage", e);
						}
						finally
						{
							isBulkChangingAnnotationStatus = false;
						}
					});
					log.Debug("Handled MU mode changed");
				}
			}
		}

		private void HandleResetPointerDevicesToCursorMessage(ResetPointerDevicesToCursorMessage msg)
		{
			if (ActiveAnnotationWindow != null)
			{
				ResetPointerDevicesToCursor();

			}
		}

		private void HandleMultiUserSessionEndedMessage(MultiUserSessionEndedMessage msg)
		{
			ActiveAnnotationWindow.Invoke(() =>
			{
				// Each device is reset and switched to Pointer when the session ends.
				foreach(var device in pointerDevices.Values)
				{
					device.Reset();
					HandleAnnotationToolSelected(device.id, AnnotationTool.Pointer);
				}
			});
		}

		private void HandleStudentDeviceConnectionMessage(StudentDeviceConnectionMessage studentDevConnectionMsg)
		{
			if (ActiveAnnotationWindow != null)
			{
				// Connection changes are handled only while a multi-user mode is active.
				if (currentMultiUserMode != MultiUserMode.NotConnected)
				{
					log.Debug("Handling StudentDeviceConnectionMessage for event " + studentDevConnectionMsg.ConnectionEventType);
					if (studentDevConnectionMsg.ConnectionEventType == StudentDeviceConnectionEventType.Disconnecting)
					{
						RemoveDevice(studentDevConnectionMsg.DeviceId, false);
					}
					else if (studentDevConnectionMsg.ConnectionEventType == StudentDeviceConnectionEventType.Connected)
					{
						AddDevice(studentDevConnectionMsg.DeviceId);
					}
					else if (studentDevConnectionMsg.ConnectionEventType == StudentDeviceConnectionEventType.StudentBecomesPresenter && multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null)
					{
						// A student who becomes presenter loses a visible palette bound to its
						// device; force is needed because the id is now the presenter's.
						var newPresenterId = multiUserSession.Presenter.DeviceMessenger.DeviceId;
						ActiveAnnotationWindow.Invoke(() =>
							{
								foreach (var device in studentPalettes)
								{
									if (device.IsVisible && device.DeviceId == newPresenterId)
									{
										log.Debug("Removing former student device for presenter " + newPresenterId);
										RemoveDevice(newPresenterId, true);
										break;
									}
								}
							});
					}
				}
			}
		}

		private void HandlePresenterDeviceDisconnectingMessage(PresenterDeviceDisconnectingMessage presenterDevDisconnectingMsg)
		{
			//Remove our tracking of the presenter if its device disconnects so that we don't leave the presenter tool drawn.	
			if (multiUserSession.Presenter != null && multiUserSession.Presenter.DeviceMessenger != null && multiUserSession.Presenter.DeviceMessenger.DeviceId == presenterDevDisconnectingMsg.DeviceId)
			{
				log.Debug("Handling a presenter device disconnecting with deviceId: " + presenterDevDisconnectingMsg.DeviceId);
				// Removing the entry lets a later GetDevice for that id create a new device with
				// default state.
				pointerDevices.Remove(presenterDevDisconnectingMsg.DeviceId);
			}
		}

		private void ClearAllAnnotations()
		{
			// In multi-user mode only the presenter's annotations are removed, by replay and with
			// no undo item; otherwise ClearAll records an undo item.
			if (multiUserSession.MultiUserMode != MultiUserMode.NotConnected)
				RemoveDeviceAnnotations(GetPresenterDeviceId());
			else
				ClearAll();
		}

		private void HandleEndClassButtonMessage()
		{
			log.Debug("Handling End Class button message.");
			// The current dirty flag is passed through unchanged, then all history and every saved
			// view are dropped.
			ClearAll(CurrentViewIsDirty);
			undoStack.Clear();
			redoStack.Clear();
			viewAnnotations = new Dictionary<AnnotationViews, AnnotationManagerState>();
			IsAnnotationVisible = true;
			OnAnnotationStatusChanged();
		}

		private void RemoveDevice(uint deviceId, bool force)
		{
			// Without force, device 0 and the presenter are never removed.
			if (force || (deviceId != 0 && deviceId != GetPresenterDeviceId()))
			{
				ActiveAnnotationWindow.Invoke(() =>
					{
						// Only a device bound to a palette is removed; the palette is taken off
						// the canvas and marked Unassigned.
						StudentPalette palette = studentPalettes.Where(p => p.DeviceId == deviceId).FirstOrDefault();
						if (palette != null)
						{
							log.Debug("Removing device " + deviceId);
							RemoveEntity(palette);
							palette.Region = MultiUserRegion.Unassigned;
							RemoveDeviceAnnotations(deviceId);
							// The presenter keeps its device entry even when forced; other devices
							// are deactivated and then removed.
							if (!IsDeviceIdPresenterDevice(deviceId))
							{
								GetDevice(deviceId).isActive = false;
								//do not remove the presenter device, only remove the others
								pointerDevices.Remove(deviceId);
							}
							UpdateAll();
						}
					});
			}
		}

		private void AssignStudentPalette(uint deviceId, StudentPalette studentPalette, MultiUserRegion region)
		{
			var device = GetDevice(deviceId);
			device.isActive = true;
			// The device takes the palette's name, "1" to "4", which also picks its numbered
			// cursor table.
			device.multiUserName = studentPalette.Name;
			AddEntity(studentPalette);
			// The palette is positioned before its Region is set, so PositionStudentPalette counts
			// only the other palettes already in that region.
			PositionStudentPalette(studentPalette, region);
			studentPalette.Region = region;
			studentPalette.DeviceId = deviceId;
			studentPalette.SelectDefaults();
			// The cursor starts at the default spot for the palette's name and region.
			device.cursorPos = GetDefaultCursorPos(studentPalette.Name, studentPalette.Region);
			IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
			StudentDeviceAssignmentMessage assignMessage = new StudentDeviceAssignmentMessage();
			assignMessage.DeviceId = deviceId;
			assignMessage.AssignedRegion = region;
			assignMessage.AssignedName = studentPalette.Name;
			// A StudentDeviceAssignmentMessage tells the rest of the program which region and name
			// the device now has.
			mr.HandleMessage(assignMessage);
		}

		private void AddDevice(uint deviceId)
		{
			if (deviceId != 0 && deviceId != GetPresenterDeviceId())
			{
				// Queued with InvokeAsync, so the caller does not wait for the palette to be
				// bound.
				ActiveAnnotationWindow.InvokeAsync(() =>
					{
						MultiUserRegion region = multiUserSession.GetAssignedRegionForStudentDevice(deviceId);
						if (region != MultiUserRegion.Unassigned)
						{
							if (region == MultiUserRegion.FullScreen)
							{
								int priority = multiUserSession.GetMultiUserPriorityForStudentDevice(deviceId);
								// Full-screen dual-board devices take palettes from index 2 on,
								// leaving the first two free for others; other full-screen devices
								// take the first unassigned palette.
								if (isDualBoardPriorityDevice(priority))
								{
									//Full screen dual board devices do not occupy tabs with express visualizer
									for (int i = 2; i < studentPalettes.Count(); i++)
									{
										if (studentPalettes[i].Region == MultiUserRegion.Unassigned)
										{
											AssignStudentPalette(deviceId, studentPalettes[i], region);
											UpdateAll();
											break;
										}
									}
								}
								else
								{
									foreach (var studentPalette in studentPalettes)
									{
										if (studentPalette.Region == MultiUserRegion.Unassigned)
										{
											AssignStudentPalette(deviceId, studentPalette, region);
											UpdateAll();
											break;
										}
									}
								}
							}
							else
							{
								// Devices in split regions always use the palette fixed for that
								// region, replacing any earlier binding.
								AssignStudentPalette(deviceId, studentPalettes[RegionToPaletteIndex(region)], region);
								UpdateAll();
							}
						}
					});
			}
		}

		private int RegionToPaletteIndex(MultiUserRegion region)
		{
			// Left regions map to palette 0, right ones to 1, BottomLeft to 2 and BottomRight to
			// 3; any other region falls back to 0.
			int index = 0;
			switch (region)
			{
				case MultiUserRegion.TopLeft:
				case MultiUserRegion.MiddleLeft:
					{
						index = 0;
						break;
					}
				case MultiUserRegion.TopRight:
				case MultiUserRegion.MiddleRight:
					{
						index = 1;
						break;
					}
				case MultiUserRegion.BottomLeft:
					{
						index = 2;
						break;
					}
				case MultiUserRegion.BottomRight:
					{
						index = 3;
						break;
					}
			}
			return index;
		}

		private void PositionStudentPalette(GraphicalEntity palette, MultiUserRegion region)
		{
			if (region == MultiUserRegion.FullScreen)
			{
				// The palette's Name must parse as a number; on 1920x1080 palette "2" goes to
				// (1656,4) and palette "3" to (4,944).
				int devNumber = int.Parse(palette.Name) - 1;
				switch (devNumber)
				{
					case 0:
						palette.MoveTo(4, 4);
						break;
					case 1:
						palette.MoveTo(Size.Width - 264, 4);
						break;
					case 2:
						palette.MoveTo(4, Size.Height - 136);
						break;
					case 3:
						palette.MoveTo(Size.Width - 264, Size.Height - 136);
						break;
				}
			}
			else
			{
				// Other palettes already in the region set the slot: on a 1920-wide surface a
				// TopRight palette goes to (964,4) when none is there and to (1656,4) when one is.
				int occupiedCount = studentPalettes.Where(otherPalette => otherPalette.Region == region).Count();
				if (occupiedCount == 0)
				{
					if (region == MultiUserRegion.TopLeft)
					{
						palette.MoveTo(4, 4);
					}
					else if (region == MultiUserRegion.TopRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, 4);
					}
					else if (region == MultiUserRegion.MiddleLeft)
					{
						palette.MoveTo(4, 4);
					}
					else if (region == MultiUserRegion.MiddleRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, 4);
					}
					else if (region == MultiUserRegion.BottomRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, Size.Height / 2 + 4);
					}
					else if (region == MultiUserRegion.BottomLeft)
					{
						palette.MoveTo(4, Size.Height / 2 + 4);
					}
				}
				else if (occupiedCount == 1)
				{
					if (region == MultiUserRegion.TopLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, 4);
					}
					else if (region == MultiUserRegion.TopRight)
					{
						palette.MoveTo(Size.Width - 264, 4);
					}
					else if (region == MultiUserRegion.MiddleLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, 4);
					}
					else if (region == MultiUserRegion.MiddleRight)
					{
						palette.MoveTo(Size.Width - 264, 4);
					}
					else if (region == MultiUserRegion.BottomRight)
					{
						palette.MoveTo(Size.Width - 264, Size.Height - 136);
					}
					else if (region == MultiUserRegion.BottomLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, Size.Height - 136);
					}
				}
				else if (occupiedCount == 2)
				{
					if (region == MultiUserRegion.TopLeft)
					{
						palette.MoveTo(4, Size.Height - 136);
					}
					else if (region == MultiUserRegion.TopRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, Size.Height - 136);
					}
					else if (region == MultiUserRegion.MiddleLeft)
					{
						palette.MoveTo(4, Size.Height / 2 - 136);
					}
					else if (region == MultiUserRegion.MiddleRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, Size.Height / 2 - 136);
					}
					else if (region == MultiUserRegion.BottomRight)
					{
						palette.MoveTo(Size.Width / 2 + 4, Size.Height - 136);
					}
					else if (region == MultiUserRegion.BottomLeft)
					{
						palette.MoveTo(4, Size.Height - 136);
					}
				}
				else if (occupiedCount == 3)
				{
					if (region == MultiUserRegion.TopLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, Size.Height - 136);
					}
					else if (region == MultiUserRegion.TopRight)
					{
						palette.MoveTo(Size.Width - 264, Size.Height - 136);
					}
					else if (region == MultiUserRegion.MiddleLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, Size.Height / 2 - 136);
					}
					else if (region == MultiUserRegion.MiddleRight)
					{
						palette.MoveTo(Size.Width - 264, Size.Height / 2 - 136);
					}
					else if (region == MultiUserRegion.BottomRight)
					{
						palette.MoveTo(Size.Width - 264, Size.Height - 136);
					}
					else if (region == MultiUserRegion.BottomLeft)
					{
						palette.MoveTo(Size.Width / 2 - 264, Size.Height - 136);
					}
				}
			}
		}

		private bool isDualBoardPriorityDevice(StudentAnnotationDevicePresenter device)
		{
			bool prio = false;
			// A null device is not a dual-board device.
			if (device != null)
			{
				prio = (device.MultiUserPriority == MultiUserPriority.DualBoardPriority
					|| device.MultiUserPriority == MultiUserPriority.DualBoardSecondaryPriority);
			}
			return prio;
		}

		private bool isDualBoardPriorityDevice(int priority)
		{
			bool prio = false;
			prio = (priority == MultiUserPriority.DualBoardPriority
				|| priority == MultiUserPriority.DualBoardSecondaryPriority);
			return prio;
		}

		private void AssignAllStudentPalettes()
		{
			// Make all unassigned until the conditions dictate otherwise
			foreach (var studentPalette in studentPalettes)
			{
				// Every palette is unbound and taken off the canvas before the active regions bind
				// them again.
				studentPalette.Region = MultiUserRegion.Unassigned;
				RemoveEntity(studentPalette);
			}

			// paletteIdx counts palettes used, one per split region and one per full-screen list
			// slot; palettes from that index on are treated as unused below.
			int paletteIdx = 0;
			foreach (var region in multiUserSession.ActiveRegions)
			{
				if (region == MultiUserRegion.FullScreen)
				{
					List<StudentAnnotationDevicePresenter> deviceList;
					// Fewer than four devices: a list of four null slots is seeded so each device
					// lands at a fixed index. Dual-board devices go to index 2 (primary) or 3
					// (secondary), and others fill the first free slot in order of appearance.
					// The list stays at four entries, and null entries still use up a palette
					// index.
					if (multiUserSession.GetStudentDevicesInRegion(region).Count() < 4)
					{
						var presenters = new List<StudentAnnotationDevicePresenter>();
						presenters.Add(null);
						presenters.Add(null);
						presenters.Add(null);
						presenters.Add(null);
						deviceList = presenters;

						for (int i = 0; i < multiUserSession.GetStudentDevicesInRegion(region).Count(); ++i)
						{
							if (isDualBoardPriorityDevice(multiUserSession.GetStudentDevicesInRegion(region).ElementAt(i)))
							{
								//Dual-board devices get their palette inserted at the end because they are not assigned a tab with express visualizer
								deviceList[multiUserSession.GetStudentDevicesInRegion(region).ElementAt(i).MultiUserPriority == MultiUserPriority.DualBoardPriority ? 2 : 3] = multiUserSession.GetStudentDevicesInRegion(region).ElementAt(i);
							}
							else
							{
								deviceList[deviceList.IndexOf(null)] = multiUserSession.GetStudentDevicesInRegion(region).ElementAt(i);
							}
						}
					}
					else
					{
						deviceList = multiUserSession.GetStudentDevicesInRegion(region).ToList();
					}
					// Null slots still move paletteIdx on, so a device keeps the same palette
					// index it would have with all four slots filled.
					foreach (var device in deviceList)
					{
						//Need to keep palette index mutually exclusive from the region we're looping through
						if (device != null)
						{
							AssignStudentPalette(device.DeviceMessenger.DeviceId, studentPalettes[paletteIdx], region);
						}
						paletteIdx++;
					}
				}
				else
				{
					// Each region takes one palette
					foreach (var device in multiUserSession.GetStudentDevicesInRegion(region))
					{
						// Split regions bind through RegionToPaletteIndex, not paletteIdx, and use
						// one index per region.
						AssignStudentPalette(device.DeviceMessenger.DeviceId, studentPalettes[RegionToPaletteIndex(region)], region);
					}
					paletteIdx++;
				}

			}

			// A non-presenter device still bound to an unused palette, and named after it, is made
			// inactive and announced with the name "Inactive".
			for (int i = paletteIdx; i < studentPalettes.Length; ++i)
			{
				uint studentPaletteDeviceId = studentPalettes[i].DeviceId;
				PointerDevice studentPaletteDevice = GetDevice(studentPaletteDeviceId);
				string studentPaletteMultiUserName = studentPaletteDevice.multiUserName;
				//if student palette device is not presenter device, make devices in region inactive
				if (studentPaletteDeviceId != GetPresenterDeviceId())
				{
					if (studentPaletteDevice != null && !string.IsNullOrEmpty(studentPaletteMultiUserName) && studentPaletteDevice.multiUserName.Equals((i+1).ToString()))
					{
						GetDevice(studentPalettes[i].DeviceId).isActive = false;
						IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
						StudentDeviceAssignmentMessage assignMessage = new StudentDeviceAssignmentMessage();
						assignMessage.DeviceId = studentPalettes[i].DeviceId;
						assignMessage.AssignedRegion = MultiUserRegion.Unassigned;
						assignMessage.AssignedName = "Inactive";
						mr.HandleMessage(assignMessage);
					}
				}

			}
			for (int i = 0; i < studentPalettes.Length; ++i)
			{
				// Cursors of visible palettes are put back at their region's default spot, with
				// the previous position matching, so the next cursor rectangle starts there.
				if (studentPalettes[i].IsVisible)
					//otherwise cursor jumps simply because panel changes size
					GetDevice(studentPalettes[i].DeviceId).cursorPos = GetDevice(studentPalettes[i].DeviceId).previousCursorPos = GetDefaultCursorPos(studentPalettes[i].Name, studentPalettes[i].Region);
			}
			UpdateAll();
		}

		private Point GetDefaultCursorPos(string multiUserName, MultiUserRegion region)
		{
			Point pos = new Point();
			// Full screen spreads names "1" to "4" over the corners 100 pixels in, with the centre
			// for any other name; split regions use the middle of their quarter, so TopRight on
			// 1920x1080 gives (1440,540).
			if (region == MultiUserRegion.FullScreen)
			{
				if (multiUserName == "1")
				{
					pos.X = 100;
					pos.Y = 100;
				}
				else if (multiUserName == "2")
				{
					pos.X = Size.Width - 100;
					pos.Y = 100;
				}
				else if (multiUserName == "3")
				{
					pos.X = 100;
					pos.Y = Size.Height - 100;
				}
				else if (multiUserName == "4")
				{
					pos.X = Size.Width - 100;
					pos.Y = Size.Height - 100;
				}
				else
				{
					pos.X = Size.Width / 2;
					pos.Y = Size.Height / 2;
				}
			}
			else if (region == MultiUserRegion.TopLeft)
			{
				pos.X = (Size.Width) / 4;
				pos.Y = (Size.Height) / 2;
			}
			else if (region == MultiUserRegion.TopRight)
			{
				pos.X = (Size.Width) - ((Size.Width) / 4);
				pos.Y = (Size.Height) / 2;
			}
			else if (region == MultiUserRegion.MiddleLeft)
			{
				pos.X = (Size.Width) / 4;
				pos.Y = (Size.Height) / 4;
			}
			else if (region == MultiUserRegion.MiddleRight)
			{
				pos.X = (Size.Width) - ((Size.Width) / 4);
				pos.Y = (Size.Height) / 4;
			}
			else if (region == MultiUserRegion.BottomLeft)
			{
				pos.X = (Size.Width) / 4;
				pos.Y = (Size.Height) - ((Size.Height) / 4);
			}
			else if (region == MultiUserRegion.BottomRight)
			{
				pos.X = (Size.Width) - ((Size.Width) / 4);
				pos.Y = (Size.Height) - ((Size.Height) / 4);
			}
			return pos;
		}

		public bool IsInHotZone(int x, int y)
		{
			bool inHotZone = false;
			// Rectangle.Contains excludes the right and bottom edges, so a zone at (0,0) of size
			// 100x50 contains (99,49) but not (100,0).
			foreach (HotZone h in hotZones.Values)
			{
				if (h.rect.Contains(x, y))
				{
					inHotZone = true;
					break;
				}
			}
			return inHotZone;
		}

		public override void Dispose()
		{
			// The flag stops the drawing loop after its current pass; Join waits up to a second
			// and the reference is dropped either way.
			continueRunning = false;
			if (deferredDrawThread != null)
			{
				deferredDrawThread.Join(1000);
				deferredDrawThread = null;
			}
			IMessageRouter mr = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
			mr.RemoveHandler<SteamPunkMessaging.PointerInputMessage>(HandlePointerInputMessage);
			mr.RemoveHandler<SteamPunkMessaging.HotZoneMessage>(HandleHotZoneMessage);
			mr.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickMessage);
			base.Dispose();
		}
	}
}
