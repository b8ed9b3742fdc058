/*
 * Turns a device's notes page into desktop annotation notes. Sketch samples become annotation meta
 * commands buffered on the selected note. Posting builds or rebuilds a graphical entity from those
 * commands, styles and places it on the annotation canvas, and records the share in the usage log.
 * Notes are kept per device id in a static map, so a later presenter for the same device picks up
 * the earlier list. The constructor subscribes four device-filtered handlers and Dispose removes
 * them. Most operations index notes with current, so a note must be selected through NewNote
 * before sketching, styling or posting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Lightwave.Core;
using Lightwave.Core.Presenters;
using Lightwave.Core.Views;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop.Annotation;
using garviNo.Desktop.SRS;
using garviNo.Device;
using static garviNo.Device.ControlMap;
using garviNo.Device.DeviceMessages;
using garviNo.Starfish.UsageReporting;
using garviNo.Cornerstone.Domain.Repositories;

namespace garviNo.Desktop
{
    public class DesktopNotesPresenter : NotesPresenterBase
    {
        /// <summary>
        /// Static and resolved at type initialization, so the container must already provide the
        /// log manager, usage log and usage repository when this class is first used.
        /// </summary>
        private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(DesktopNotesPresenter));
        private static IUsageLog usageLog = ApplicationContainer.Instance.ResolveConcrete<IUsageLog>();
        private static IUsageRepository usageRepository = ApplicationContainer.Instance.ResolveConcrete<IUsageRepository>();

        /// <summary>
        /// Gets the configured screen resolution on the device.
        /// </summary>
        private static readonly Size DeviceScreenResolution = new Size(8000, 5100);

        /// <summary>
        /// notes locked on notes 20 shouldn't really be expand able, so we won't track it
        /// </summary>
        private const int MAX_NOTES = 20;

        /// <summary>
        /// This map is static, so it is shared by every presenter instance.
        /// </summary>
        private static IDictionary<uint, List<NotesDrawing>> notesDrawingMap = new Dictionary<uint, List<NotesDrawing>>();
        /// <summary>
        /// Last meta built from a sample that reached the builder below; a following pen-up sample
        /// re-adds this same object after setting its IsLeftButtonDown to false, instead of
        /// building a new command.
        /// </summary>
        private AnnotationMetaCommand lastMeta;

        /// <summary>
        /// Index into notes of the selected note, or -1 for none. Construction and Reset set -1,
        /// even when the map already held notes for this device.
        /// </summary>
        private int current = -1;

        /// <summary>
        /// Per-presenter count of first posts; its parity alternates a new note's starting position
        /// between (300,300) and (200,200).
        /// </summary>
        private int postCount;

        /// <summary>
        /// Same list object that notesDrawingMap holds for this device, so additions, removals and
        /// clears here are what any other presenter for that device sees.
        /// </summary>
        private List<NotesDrawing> notes;
        /// <summary>
        /// Maps the color values that come from the device into annotation tool ids
        /// </summary>
        private static readonly Dictionary<short, short> ToolColorMap = new Dictionary<short, short>()
                                                                                  {
                                                                                      { -1, (short) AnnotationColor.White },
                                                                                      { 0, (short) AnnotationColor.Black },
                                                                                      { 14937, (short) AnnotationColor.Blue },
                                                                                      { 9609, (short) AnnotationColor.Green },
                                                                                      { -5916, (short) AnnotationColor.Orange },
                                                                                      { -1052, (short) AnnotationColor.Red },
                                                                                      { -96, (short) AnnotationColor.Yellow }
                                                                                  };

        /// <summary>
        /// Maps the pen width values that come from the device into sizes
        /// </summary>
        private static readonly Dictionary<int, Sizes> PenWidthSizeMap = new Dictionary<int, Sizes>()
                                                                                   {
                                                                                       { 3, Sizes.Thin },
                                                                                       { 5, Sizes.Medium },
                                                                                       { 7, Sizes.Thick }
                                                                                   };

        /// <summary>
        /// A simple data structure for holding our device sketchings
        /// </summary>
        internal class NotesDrawing
        {
            /// <summary>
            /// Style index set from sketch samples or the style buttons; PostNote gives 0 to 4 a
            /// background image and any other value the transparent mouse-over look.
            /// </summary>
            internal byte Style;
            /// <summary>
            /// Committed commands, replayed in order into the entity on every post.
            /// </summary>
            internal List<IAnnotationMetaCommand> annotationMetaCommands = new List<IAnnotationMetaCommand>();
            /// <summary>
            /// Commands received since the last post; AddCommand buffers them here until
            /// CommitMetas moves them.
            /// </summary>
            private List<IAnnotationMetaCommand> pendingMetaCommands = new List<IAnnotationMetaCommand>();

            /// <summary>
            /// Width in pixels of an etch a sketch to an absolute 10,000 point
            /// coordinate system.
            /// </summary>
            private const int MinWidth = 480;

            internal bool IsPosted { get; set; }
            internal Guid Id { get; set; }
            internal GraphicalEntity Entity { get; set; }

            internal void AddCommand(IAnnotationMetaCommand metaCommand) {
                pendingMetaCommands.Add(metaCommand);
            }

            /// <summary>
            /// Appends the pending commands to the committed list in arrival order, then empties
            /// the pending list so none is committed twice.
            /// </summary>
            internal void CommitMetas() {
                foreach (IAnnotationMetaCommand meta in pendingMetaCommands) {
                    annotationMetaCommands.Add(meta);
                }
                pendingMetaCommands.Clear();
            }

            /// <summary>
            /// True once anything has been drawn on the note, whether posted or not; NewNote checks
            /// this on the last note to decide whether a new one is needed.
            /// </summary>
            internal bool HasAnnotations
            {
                get { return annotationMetaCommands.Count > 0 || pendingMetaCommands.Count > 0; }
            }

            /// <summary>
            /// Disposes the entity only if a post has created one; the note's commands and its
            /// place in the list are kept.
            /// </summary>
            internal void CloseNote() {
                if (Entity != null) {
                    Entity.DisposeEntity();
                }
            }
        }

        /// <summary>
        /// Handlers are subscribed here and stay until Dispose. The device's list is looked up in
        /// the shared map or created and stored there, so presenters for different devices keep
        /// separate notes.
        /// </summary>
        public DesktopNotesPresenter(INotesView view, IDeviceTransceiver deviceMessenger) : base(view, deviceMessenger) {
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.AddHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.AddHandler<SketchDataDeviceMessage>(HandleSketchDataDeviceMessage);
            messageRouter.AddHandler<RequestLogicalClassDeviceMessage>(HandleRequestLogicalClassDeviceMessage);
            messageRouter.AddHandler<RequestNotesDeviceMessage>(HandleRequestNotesDeviceMessage);
            if (notesDrawingMap.ContainsKey(deviceMessenger.DeviceId)) {
                notes = notesDrawingMap[deviceMessenger.DeviceId];
            }
            else {
                notes = new List<NotesDrawing>();
                notesDrawingMap.Add(deviceMessenger.DeviceId, notes);
            }
        }

        /// <summary>
        /// Requires current to index an existing note. Each sample that reaches the builder becomes
        /// one queued meta command and overwrites the note's Style with the sample's style; nothing
        /// is drawn until PostNote commits the queue. A pen-up sample with no earlier stored meta
        /// is stored like any other sample, with the button flag false.
        /// </summary>
        public override void SketchData(SketchDataDeviceMessage data) {
            if (!data.IsPenDown && lastMeta != null) {
                lastMeta.IsLeftButtonDown = data.IsPenDown;
                notes[current].AddCommand(lastMeta);
                return;
            }

            // A color that is not a ToolColorMap key and whose bits 0xFFE0 are all set is treated
            // as a raw flagged color. For example, 0xFFE3 has those bits set and ends up as color 3
            // once the mask is removed below.
            bool isOmegaColor = !ToolColorMap.ContainsKey(data.PenColor) && (data.PenColor & 0xFFE0) == 0xFFE0;

            // The device is sending us spurious colors which are explicitly not defined in ToolColorMap, force a reset
            if (!isOmegaColor && !ToolColorMap.ContainsKey(data.PenColor)) {
                // Unknown colors are rewritten to -1, which is a ToolColorMap key, so the map
                // lookup in the initializer below cannot fail.
                data.PenColor = -1;
                log.Error("Sketch data contained a pen color that was not in ToolColorMap. Setting the pen color to the default.");
            }

            // Any pen type other than the sketch pen is treated as the highlighter.
            AnnotationMetaCommand meta = new AnnotationMetaCommand
                                              {
                                                  AnnotationToolId = (short) (data.PenType == Defines.PEN_TYPE_SKETCHPEN ? AnnotationTool.Sketch : AnnotationTool.Highlighter),
                                                  PosX = data.X,
                                                  PosY = data.Y,
                                                  // The sketch version matches up with the device, the highlight version does not
                                                  Color = !isOmegaColor ? ToolColorMap[data.PenColor] : (short) (data.PenColor  & ~0xFFE0), // Remove any color flags in the upper bits
                                                  IsLeftButtonDown = data.IsPenDown,
                                              };

            // Only the sketch pen's width is read; an unmapped width is logged and falls back to
            // Thin. Example: width 5 maps to Medium, while width 4 is not a key and becomes Thin.
            if (data.PenType == Defines.PEN_TYPE_SKETCHPEN) {
                if (!PenWidthSizeMap.ContainsKey(data.PenWidth)) {
                    meta.Width = (short) Sizes.Thin;
                    log.Error("X,Y sketch data contained a pen width that is not mapped to an annotation tool size!");
                } else {
                    meta.Width = (short) PenWidthSizeMap[data.PenWidth];
                }
            }
            else {
                // Highlight tool color is in meta_data.color and width is set to the default width
                meta.Width = (short) Sizes.Thin;
            }
            notes[current].AddCommand(meta);
            notes[current].Style = data.Style;
            // Remembered so that a pen-up sample can end the stroke by re-adding this command.
            lastMeta = meta;
        }

        /// <summary>
        /// Maps the six style buttons to styles 0 through 5 on the current note; any other value
        /// leaves Style unchanged but is still logged.
        /// </summary>
        public override void NotesStyleChanged(NotesButtonId notesStyle) {
            switch (notesStyle) {
                case NotesButtonId.Style1Select:
                    notes[current].Style = 0;
                    break;
                case NotesButtonId.Style2Select:
                    notes[current].Style = 1;
                    break;
                case NotesButtonId.Style3Select:
                    notes[current].Style = 2;
                    break;
                case NotesButtonId.Style4Select:
                    notes[current].Style = 3;
                    break;
                case NotesButtonId.Style5Select:
                    notes[current].Style = 4;
                    break;
                case NotesButtonId.Style6Select:
                    notes[current].Style = 5;
                    break;
            }
            log.Debug(string.Format("[NotesStyleChanged] Mapped notesStyle[{0}] {1} to internal style {2}", current, notesStyle, notes[current].Style));
        }

        /// <summary>
        /// The whole post runs inside one try, so any exception raised inside it is logged and not
        /// rethrown. This includes current not indexing a note, or a null CurrentTeachingSession.
        /// </summary>
        private void PostNote(bool processPending) {
            try {
                NotesDrawing nd = notes[current];

                // create a gentity
                if (nd.Entity == null) {
                    // handle default notes sizing
                    int width = (int)(ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().Size.Width * 0.2);

                    // Only on a note's first post: the width is a fifth of the annotation canvas
                    // width and the height follows the 5100:8000 device ratio. Example: a
                    // 1920-wide canvas gives width 384 and height (int)(384 × 0.6375) = 244.
                    double aspect = DeviceScreenResolution.Height/(double) DeviceScreenResolution.Width;
                    int height = (int) (width*aspect);
                    nd.Entity = new GraphicalEntity
                                                {
                                                    UseAutomaticWidths = true,
                                                    ApplySplineSmoothing = true,
                                                    Size = new Size(width, height)
                                                };
                }
                // Pending commands are committed and the entity is reset, then every committed
                // command is added back, so each post redraws the note from its full history
                // rather than appending to it.
                nd.CommitMetas();
                nd.Entity.Reset();

                foreach (IAnnotationMetaCommand meta in nd.annotationMetaCommands) {
                    nd.Entity.AddMeta(meta);
                }

                // Styles 0 to 4 get an opaque background image and no hover background; any other
                // style, such as 5 from the sixth style button, has no background and shows the
                // transparent image only on mouse-over.
                if (nd.Style == 0) {
                    nd.Entity.SetBackground("Notes/NotesBackgroundWhite.png");
                    nd.Entity.RemoveMouseOverBackground();
                } else if (nd.Style == 1) {
                    nd.Entity.SetBackground("Notes/NotesBackgroundBlue.png");
                    nd.Entity.RemoveMouseOverBackground();
                } else if (nd.Style == 2) {
                    nd.Entity.SetBackground("Notes/NotesBackgroundGreen.png");
                    nd.Entity.RemoveMouseOverBackground();
                } else if (nd.Style == 3) {
                    nd.Entity.SetBackground("Notes/NotesBackgroundYellow.png");
                    nd.Entity.RemoveMouseOverBackground();
                } else if (nd.Style == 4) {
                    nd.Entity.SetBackground("Notes/NotesBackgroundPink.png");
                    nd.Entity.RemoveMouseOverBackground();
                } else {
                    nd.Entity.RemoveBackground();
                    nd.Entity.SetMouseOverBackground("Notes/NotesBackgroundTransparent.png");
                }
                log.Debug("Posting Note style " + nd.Style+",  IsPosted: " + nd.IsPosted);
                nd.Entity.Commit(DeviceScreenResolution);
                // An entity not yet on a canvas is added to the annotation manager; one already
                // there from an earlier post is brought to the front instead.
                if (nd.Entity.ParentCanvas == null) {
                    ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().AddEntity(nd.Entity);
                }
                else {
                    nd.Entity.BringToFront();
                }
                // Position is set only on a note's first post, so reposting does not move a note
                // back. The first such post makes postCount 1, which is odd, so it goes to
                // (300,300); the next makes it 2 and goes to (200,200).
                if (!nd.IsPosted) {
                    if (++postCount % 2 == 0) {
                        nd.Entity.MoveTo(200, 200);
                    } else {
                        nd.Entity.MoveTo(300, 300);
                    }
                }
                // The refresh covers the entity's global bounds after commit and placement.
                ApplicationContainer.Instance.ResolveConcrete<IAnnotationManager>().Update(nd.Entity.GlobalBounds,false,false);
                nd.IsPosted = true;
                // Records the share against the current teaching session's id, keyed by the note's
                // Guid.
                usageLog.AddDistinct(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession.Id.ToString(), "NOTE_SHARED", nd.Id.ToString()));
            } catch (Exception ex) {
                log.Error("Error posting note", ex);
            }
        }

        /// <summary>
        /// Logs the selected note's id and whether it was already posted, then delegates to the
        /// private overload.
        /// </summary>
        public override void PostNote() {
            log.Debug("[PostNote] Posting note [ " + notes[current].Id + "].  refresh [" + notes[current].IsPosted + "]");
            PostNote(true);
        }

        /// <summary>
        /// Adds a note only when the list is empty or its last note has strokes, so a blank last
        /// note is reused. Either way current moves to the last note, even from an earlier one.
        /// Example: three notes with the third blank selects index 2 without adding.
        /// </summary>
        public override void NewNote() {
            if (notes.Count == 0) {
                AddNote();
            } else if(notes.Count > 0 && notes[notes.Count - 1].HasAnnotations) {
                AddNote();
            }
            current = notes.Count - 1;
            log.Debug("[NewNote] current note: " + current);
        }

        /// <summary>
        /// A new note starts at style 0 (white background) with a fresh Guid, and its creation is
        /// logged against the current teaching session under that Guid.
        /// </summary>
        private void AddNote() {
            log.Debug("[AddNote] Add new note");
            Guid newGuid = Guid.NewGuid();
            notes.Add(new NotesDrawing { Id = newGuid, Style = 0 });

            usageLog.AddDistinct(usageRepository.Create("SESSIONID", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().CurrentTeachingSession.Id.ToString(), "NOTE_CREATED", newGuid.ToString()));
        }

        /// <summary>
        /// Removes the selected note, then selects the one before it. Example: deleting index 2 of
        /// four leaves current at 1. Deleting index 0 keeps current at 0, now the former second
        /// note. Deleting the only note creates a blank one at index 0.
        /// </summary>
        public override void DeleteNote() {
            log.Debug("[DeleteNote] Deleting note: " + current);
            notes.RemoveAt(current);
            if (notes.Count > 0) {
                PreviousNote();
            } else {
                NewNote();
            }
        }

        /// <summary>
        /// Moves forward only while a later note exists; at the last note current stays put and
        /// nothing wraps.
        /// </summary>
        public override void NextNote() {
            log.Debug("[NextNote] Moving to next note");
            if (current + 1 < notes.Count) {
                current++;
            }
            log.Debug("[NextNote] Moved to " + current);
        }

        /// <summary>
        /// Moves back only while an earlier note exists; from 0 or -1 current is unchanged.
        /// </summary>
        public override void PreviousNote() {
            log.Debug("[PreviousNote] Moving to previous note");
            if (current - 1 >= 0) {
                current--;
            }
            log.Debug("[PreviousNote] Moved to " + current);
        }
        
        /// <summary>
        /// The note entities are closed and the notes are cleared; current goes back to -1, so the
        /// device's next notes request starts a fresh note. The Reset button starts it at once.
        /// </summary>
        public override void Reset() {
            log.Debug("[Reset] Resetting");
            HandleEndClassButtonMessage();
            // Clearing this list also empties the device's entry in notesDrawingMap, since both
            // refer to the same list.
            notes.Clear();
            current = -1;
        }

        // The device's notes page has no clear, undo or redo buttons; as in DesktopLessonZonePresenter
        // these are not implemented.
        public override void ClearAll() {
            throw new NotImplementedException();
        }

        public override void Undo() {
            throw new NotImplementedException();
        }

        public override void Redo() {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Removes the four handlers added in the constructor; the device's notes stay in the
        /// static map for the next presenter on that device.
        /// </summary>
        public override void Dispose() {
            IMessageRouter messageRouter = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            messageRouter.RemoveHandler<ButtonClickDeviceMessage>(HandleButtonClickDeviceMessage);
            messageRouter.RemoveHandler<SketchDataDeviceMessage>(HandleSketchDataDeviceMessage);
            messageRouter.RemoveHandler<RequestLogicalClassDeviceMessage>(HandleRequestLogicalClassDeviceMessage);
            messageRouter.RemoveHandler<RequestNotesDeviceMessage>(HandleRequestNotesDeviceMessage);
            base.Dispose();
        }

        /// <summary>
        /// Notes-page buttons count only from this presenter's device; the quiz builder's End_Class
        /// button is matched from any device and closes this presenter's note entities.
        /// </summary>
        private void HandleButtonClickDeviceMessage(ButtonClickDeviceMessage buttonMsg) {
            if (buttonMsg.PageId == PageId.LessonNotes && buttonMsg.DeviceId == DeviceMessenger.DeviceId) {
                switch ((NotesButtonId)buttonMsg.ButtonId) {
                    case NotesButtonId.Style1Select:
                    case NotesButtonId.Style2Select:
                    case NotesButtonId.Style3Select:
                    case NotesButtonId.Style4Select:
                    case NotesButtonId.Style5Select:
                    case NotesButtonId.Style6Select:
                        log.Debug("[HandleMessage] Handling notes style changed");
                        NotesStyleChanged((NotesButtonId)buttonMsg.ButtonId);
                        break;
                    case NotesButtonId.PostNoteForViewing:
                        log.Debug("[HandleMessage] Handling request to post note");
                        PostNote();
                        break;
                    case NotesButtonId.PreviousNote:
                        log.Debug("[HandleMessage] Handling message for previous note");
                        PreviousNote();
                        break;
                    case NotesButtonId.NextNote:
                        log.Debug("[HandleMessage] Handling message for next note");
                        NextNote();
                        break;
                    case NotesButtonId.NewNote:
                        log.Debug("[HandleMessage] Handling message for new note");
                        NewNote();
                        break;
                    case NotesButtonId.DeleteNote:
                        log.Debug("[HandleMessage] Handling message for delete note");
                        DeleteNote();
                        break;
                    case NotesButtonId.Reset:
                        log.Debug("[HandleMessage] Handling message for reset notes");
                        // Reset leaves current at -1, so NewNote runs at once to give the device a
                        // blank note at index 0.
                        Reset();
                        NewNote();
                        break;
                }
            } else if (buttonMsg.PageId == PageId.QuizBuilderQuiz && buttonMsg.ButtonId == QuizBuilderQuizButtonId.End_Class) {
                HandleEndClassButtonMessage();
            }
        }

        /// <summary>
        /// Clears the notes without starting a new one, leaving current at -1.
        /// </summary>
        private void HandleRequestLogicalClassDeviceMessage(RequestLogicalClassDeviceMessage requestClassMsg) {
            if (requestClassMsg.DeviceId == DeviceMessenger.DeviceId) {
                log.Debug("[HandleMessage] Handling request for logical class");
                Reset();
            }
        }

        /// <summary>
        /// Only this device's samples reach SketchData.
        /// </summary>
        private void HandleSketchDataDeviceMessage(SketchDataDeviceMessage sketchMsg) {
            if (sketchMsg.DeviceId == DeviceMessenger.DeviceId) {
                SketchData(sketchMsg);
            }
        }

        /// <summary>
        /// With current at 19 (MAX_NOTES - 1) the request is ignored; at any other index, including
        /// -1 after a reset, NewNote runs, and it may still reuse a blank last note.
        /// </summary>
        private void HandleRequestNotesDeviceMessage(RequestNotesDeviceMessage requestMsg) {
            if (requestMsg.DeviceId == DeviceMessenger.DeviceId) {
                log.Debug("[HandleMessage] Handling request for notes");
                if (current != MAX_NOTES - 1)
                    NewNote();
            }
        }

        /// <summary>
        /// Closes each note's entity but leaves the notes list and current unchanged.
        /// </summary>
        private void HandleEndClassButtonMessage() {
            if (notes != null) {
                foreach (var note in notes) {
                    note.CloseNote();
                }
            }
        }
        
    }
}
