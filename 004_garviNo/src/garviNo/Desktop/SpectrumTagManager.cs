/*
 * Turns question settings into a binary payload that is rendered as a tag image and saved as a
 * PNG, and decodes payloads of tags found in live video frames back into question objects that are
 * announced to clients. Start must run before any scan method, because it resolves the video feed
 * and registers the create, scanner-control and copy message handlers. The current and previous
 * scan modes decide when the frame handler is registered and what a scanner-control message
 * restores. The last create request is kept so the same tag can be rebuilt later, and BuildPayload
 * and ExtractQuestionPayload must agree byte for byte on the payload layout.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Utility;
using garviNo.TagBase;
using garviNo.TagDetection;
using Lightwave.Core;
using AnswerFormat = garviNo.Cornerstone.Domain.Entities.AnswerFormat;
using SteamPunkMessaging;

namespace garviNo.Desktop
{
	public class SpectrumTagManager : ISpectrumTagManager
	{
		#region Members

        /// <summary>
        /// Off means no frame handler is registered; All and One differ only in the single-tag flag
        /// passed to FindTags.
        /// </summary>
        private enum ScanMode { Off, All, One };

        private enum EncodedQuestionType { MC3, MC4, MC5, MC6, TF, YN, Numeric, ShortAnswer };

        /// <summary>
        /// One bit per choice position A to F, shared by BuildPayload and ExtractQuestionPayload.
        /// For example, B and D correct give 0x2 | 0x8 = 0x0A.
        /// </summary>
        private enum MCAnswerCorrectBitMask { ACorrect = 0x1, BCorrect = 0x2, CCorrect = 0x4, DCorrect = 0x8, ECorrect = 0x10, FCorrect = 0x20 };

		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(SpectrumTagManager));
        private  ITagProcessor tagProcessor; 
        private  IVideoFeed videoFeed;
        private int frameHandlerId = -1;
		private string lastTagFilename;
        /// <summary>
        /// Mode in force before the last mode change; HandleTagScannerControlMessage uses it to
        /// restore scanning after an action that is neither All nor Single.
        /// </summary>
        private ScanMode previousScanMode;
        private ScanMode currentScanMode = ScanMode.Off;
        /// <summary>
        /// A single message instance is reused for every announcement, so HasChanged must be reset
        /// after each send.
        /// </summary>
        private TagScanCompleteMessage completeMsg = new TagScanCompleteMessage();
        
        /// <summary>
        /// Counts frames while other handlers share the feed, so that only every tenth frame is
        /// scanned.
        /// </summary>
        private int videoFrameCycle = 0;
        /// <summary>
        /// Tags from the last announcement that counted as a change; compared by payload to decide
        /// HasChanged.
        /// </summary>
        private IList<TagInfo> previousAnnouncedInfos = new List<TagInfo>();
		#endregion

		#region Constructors

		public SpectrumTagManager()
		{
			tagProcessor = ApplicationContainer.Instance.ResolveConcrete<ITagProcessor>();
		}

        #endregion

		/// <summary>
		/// Latest create request. CreateAndSaveTag reads every tag setting from it, so a tag can be
		/// regenerated without a new message.
		/// </summary>
		private CreateTagMessage lastCreateMessage {get;set;}

        #region ISpectrumTagManager Members

        /// <summary>
        /// Resolving the feed here, not in the constructor, means StartScan methods called before
        /// Start have no feed to register with.
        /// </summary>
        public void Start()
        {
            videoFeed = ApplicationContainer.Instance.ResolveConcrete<IVideoFeed>();

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<CreateTagMessage>(HandleCreateTagMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<TagScannerControlMessage>(HandleTagScannerControlMessage);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<CopyTagMessage>(HandleCopyTagMessage);
            
        }

        /// <summary>
        /// The handler is registered only on the move out of Off, so switching between One and All
        /// never registers it twice.
        /// </summary>
        public void StartScanForAllTags()
        {
            if (currentScanMode == ScanMode.Off)
            {
                videoFeed.RegisterFrameHandler(HandleVideoFrame);
            }

            previousScanMode = currentScanMode;
            currentScanMode = ScanMode.All;
        }

        public void StartScanForSingleTag()
        {
            if (currentScanMode == ScanMode.Off)
            {
                videoFeed.RegisterFrameHandler(HandleVideoFrame);
            }

            previousScanMode = currentScanMode;
            currentScanMode = ScanMode.One;
        }

        public void StopScanning()
        {
            // Unregistering only when a mode is active pairs each unregister with the single
            // register done on leaving Off.
            if (currentScanMode != ScanMode.Off)
            {
                videoFeed.UnregisterFrameHandler(HandleVideoFrame);
            }

            previousScanMode = currentScanMode;
            currentScanMode = ScanMode.Off;

            if (previousAnnouncedInfos != null)
            {
                // Emptying the list makes the first frame with any tags after the next start count
                // as changed.
                previousAnnouncedInfos.Clear();
            }
        }

        #endregion

        /// <summary>
        /// Runs for each frame the feed delivers. It decodes every tag found, fills its display
        /// fields from the decoded question and publishes a TagScanCompleteMessage, with HasChanged
        /// set only when the set of payloads differs from the last changed set.
        /// </summary>
        private void HandleVideoFrame(Bitmap bitmap)
        {
            bool doScan = true;

            // Give CPU to UI thread
            if (videoFeed.NumberOfHandlers > 1)
            {
                // With other handlers on the feed, the counter goes 1, 2, … 9 with no scan, and at
                // 10 it resets and the frame is scanned, so frames 10, 20, 30 are processed.
                if (++videoFrameCycle == 10)
                {
                    videoFrameCycle = 0;
                }
                else
                {
                    doScan = false;
                }

                Thread.CurrentThread.Priority = ThreadPriority.Normal;
            }
            else
            {
                // With this manager as the only handler, each frame is scanned, but after a
                // half-second pause at below-normal priority, which limits how often scans run.
                Thread.Sleep(500);
                Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
            }

            if (doScan)
            {
                // The second argument is true only in single-tag mode.
                TagInfo[] tags = tagProcessor.FindTags(bitmap, currentScanMode == ScanMode.One);

                if (tags == null)
                {
                    // A null result is treated as no tags, so the comparison and announcement
                    // below still run and clients can clear what they show.
                    tags = new TagInfo[0];
                }
                else
                {
                    TagInfo info = null;

                    for (int i = 0; i < tags.Count(); i++)
                    {
                        info = tags[i];
                        // Tags whose payload cannot be decoded keep their fields unchanged but
                        // still stay in the array and are announced.
                        IQuestion question = ExtractQuestionPayload(ref info);
                        if (question == null)
                        {
                            continue;
                        }
                        info.ShortDescription = question.Description;
                        if (question.Standard != null)
                        {
                            info.Standard = question.Standard.NodeLabel;
                        }
                        else
                        {
                            info.Standard = null;
                        }

						if(question.QuestionType == QuestionType.ShortAnswer)
						{
							// For short answers with a correct answer, the first response choice
							// holds the text or numeric-plus-margin string built by
							// ExtractQuestionPayload.
							if(question.HasCorrectAnswer)
								info.CorrectAnswer = question.ResponseChoices.First().Stem;
							else
								info.CorrectAnswer = question.AnswerString;
						}
						else
						{
							info.CorrectAnswer = question.AnswerString;
						}

						info.QuestionType = question.QuestionTypeDisplayString;
                        
                    }

                }

                // Changed means the count differs or some new payload is absent from the last set.
                // Previous [A, B] and new [B, C] is a change because C is new. [A, A] against [A,
                // B] is not, because each new payload appears in the old set.
                if (tags.Length != previousAnnouncedInfos.Count || AreAnyPayloadsDifferent(tags, previousAnnouncedInfos))
                {
                    // The mode is checked again so a frame handled after StopScanning neither
                    // refills the list nor marks a change.
                    if (currentScanMode != ScanMode.Off)
                    {
                        previousAnnouncedInfos = new List<TagInfo>(tags);
                        completeMsg.HasChanged = true;
                    }
                }

                //Always announce something since the client needs it to refresh the graphics
                if (currentScanMode != ScanMode.Off)
                {
                    completeMsg.Tags = tags;
                    ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(completeMsg);
                    // Resetting right after the send keeps the next frame from reporting a change
                    // that was already announced.
                    completeMsg.HasChanged = false;
                }
            }
        }

        /// <summary>
        /// True when some tag in l has a payload that no tag in r has. Tags only in r are not
        /// checked, so callers also compare counts.
        /// </summary>
        private bool AreAnyPayloadsDifferent(IEnumerable<TagInfo> l, IEnumerable<TagInfo> r)
        {
            return !l.All(x => ContainsPayload(r, x.Payload));
        }

        private bool ContainsPayload(IEnumerable<TagInfo> infos, byte[] payload)
        {
            return infos.Any(x => x.PayloadEquals(payload));
        }

        /// <summary>
        /// Deletes PNG files in the tag folder that were created more than ten minutes ago. Any
        /// error ends the sweep and is only logged, so tag creation goes on.
        /// </summary>
        private void CleanTagDirectory(string dir)
        {
            try
            {
                foreach (string file in Directory.GetFiles(dir + Path.DirectorySeparatorChar, "*.png"))
                {
                    FileInfo info = new FileInfo(file);
                    if (info.CreationTime < DateTime.Now.Subtract(new TimeSpan(0, 10, 0)))
                    {
                        File.Delete(file);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Failed to cleanup files in tag images folder", ex);
            }

        }

		/// <summary>
		/// Builds a tag image from lastCreateMessage, saves it under a unique data filename in the
		/// Tags area and returns that path. Errors are logged, not thrown: a failure before the
		/// path is known returns an empty string, and a later failure returns the path even though
		/// no file may have been saved.
		/// </summary>
		private string CreateAndSaveTag(bool cleanTagDir)
		{
			var filename = string.Empty;
			
			// The Guid made below only names the file; BuildPayload writes its own new Guid into
			// the payload, so the two ids differ.
			try
			{
				// Generate a tag ID for this tag, to be encoded in the payload, and also
				// to be used as the filename to store the tag image as
				Guid tagId = Guid.NewGuid();
				
				// Generate the tag
                Bitmap tagBitmap = CreateTag(lastCreateMessage.QuestionType, lastCreateMessage.AnswerFormat, lastCreateMessage.NumChoices, lastCreateMessage.CorrectNumericAnswer, lastCreateMessage.NumericMarginOfError, lastCreateMessage.CorrectTextAnswer, lastCreateMessage.CorrectMcAnswers, lastCreateMessage.CorrectYNOrTFAnswer,lastCreateMessage.Description,lastCreateMessage.StandardId, lastCreateMessage.Orientation, lastCreateMessage.IsAnyCorrectAnswer);
				
				// Save the tag to disk
                filename = ApplicationContainer.Instance.ResolveConcrete<IPlatformPathManager>()
                    .GetUniqueDataFilename("Tags", tagId, ".png");

                // Need to create directory for tag image?
                var tagDirectory = Path.GetDirectoryName(filename);
                if (!Directory.Exists(tagDirectory))
                {
                    Directory.CreateDirectory(tagDirectory);
                }

                // Cleaning runs before the new file is saved, so the tag just created is never
                // removed by this sweep.
                if (cleanTagDir)
                {
                    CleanTagDirectory(tagDirectory);
                }

                tagBitmap.Save(filename);
                // Updated only after a successful save, so a failed attempt leaves the earlier
                // filename in place.
                lastTagFilename = filename;
                                
                log.Debug("Created new tag, filenameId: " + tagId);
            }
            catch (Exception ex)
            {
                log.Error("Failed to create tag", ex);
            }

			return filename;
		}

        /// <summary>
        /// Rebuilds a tag from the stored create request and sends the result to clients as a
        /// TagCreatedMessage. Errors caught inside CreateAndSaveTag reach this method only as an
        /// empty filename, so ErrorText stays empty for them.
        /// </summary>
        private string RegenerateLastTag()
        {
            string errorText = string.Empty;
            string imageFilename = string.Empty;
            try
            {
                imageFilename = CreateAndSaveTag(/*cleanTagDir*/true);
            }
            catch (Exception ex)
            {
                log.Error("Failed to create tag", ex);
                errorText = ex.Message;
            }

            // Le'ts have the result sent back to client
            TagCreatedMessage tagCreatedMessage = new TagCreatedMessage
            {
                ErrorText = errorText,
                TagImageFilename = imageFilename
            };

            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(tagCreatedMessage);
            return imageFilename;
        }

        /// <summary>
        /// Returns the file that was current before the call, then regenerates the tag so a fresh
        /// file becomes current. Each call therefore hands out the previous tag, creates a new file
        /// and sends a TagCreatedMessage.
        /// </summary>
        public string GetLastTagFilename()
        {
            string filename = lastTagFilename;
            lastTagFilename = RegenerateLastTag();
            return filename;
        }

		/// <summary>
		/// Stores the request before building, because CreateAndSaveTag reads all tag settings from
		/// lastCreateMessage and later regenerations reuse it.
		/// </summary>
		private void HandleCreateTagMessage(CreateTagMessage createTagMessage)
		{
            lastCreateMessage = createTagMessage;
            string errorText = string.Empty;
            string imageFilename = string.Empty;
            try
            {
                imageFilename = CreateAndSaveTag(/*cleanTagDir*/true);
            }
            catch (Exception ex)
            {
                log.Error("Failed to create tag", ex);
                errorText = ex.Message;
            }

            // Le'ts have the result sent back to client
            TagCreatedMessage tagCreatedMessage = new TagCreatedMessage
                                                  {
                                                      ErrorText = errorText,
                                                      TagImageFilename = imageFilename
                                                  };

			ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(tagCreatedMessage);	
            
        }

		/// <summary>
		/// All and Single start the matching scan. Any other action returns to the mode in force
		/// before the last change.
		/// </summary>
		private void HandleTagScannerControlMessage(TagScannerControlMessage controlMsg)
		{
            if (controlMsg.Action == TagScannerAction.All)
            {
                StartScanForAllTags();
            }
            else if (controlMsg.Action == TagScannerAction.Single)
            {
                StartScanForSingleTag();
            }
            else
            {
                // If scanning was off before the last change, the other action turns it off again.
                if (previousScanMode == ScanMode.Off)
                {
                    StopScanning();
                }
                else
                {
                    // Mode is restored only when it differs from the current one. For example,
                    // during All a Single request sets previous All and current One, and the next
                    // other action calls StartScanForAllTags.
                    if (previousScanMode == ScanMode.One && previousScanMode != currentScanMode)
                    {
                        StartScanForSingleTag();
                    }
                    else if (previousScanMode == ScanMode.All && previousScanMode != currentScanMode)
                    {
                        StartScanForAllTags();
                    }
                }
            }
		}

        private void HandleCopyTagMessage(CopyTagMessage copyTagMessage)
        {
			// Places the image file named in the message on the clipboard.
			ApplicationContainer.Instance.ResolveConcrete<IInputAutomationManager>().PlaceImageOnClipboard(copyTagMessage.ImagePath);
        }

        /// <summary>
        /// Encodes the settings with BuildPayload and asks the tag processor to render the payload
        /// on an opaque light grey background.
        /// </summary>
        public Bitmap CreateTag(QuestionType questionType, AnswerFormat answerFormat,int numChoices, double correctNumericAnswer, double numericMarginOfError, String correctTextAnswer, MCAnswerChoice[] correctMcAnswers, bool correctYNOrTFAnswer, String description, uint standardId,TagOrientation orientation, bool hasCorrectAnswer)
        {
            // Build the payload
            byte[] payload = BuildPayload(questionType, answerFormat, numChoices, correctNumericAnswer, numericMarginOfError, correctTextAnswer, correctMcAnswers, correctYNOrTFAnswer, description, standardId, hasCorrectAnswer);
            
            // Create the tag
            Color bgColor = System.Drawing.Color.FromArgb(255, 240, 240, 240);
            return tagProcessor.CreateTag(payload, bgColor);
            
        }

        /// <summary>
        /// Decodes a payload written by BuildPayload into a new question object with its response
        /// choices. Any read error is logged as a warning. It returns null when the error comes
        /// before the question is created, otherwise the question filled so far.
        /// </summary>
        public IQuestion ExtractQuestionPayload(ref TagInfo tagInfo)
        {
            IQuestion question = null;

            try
            {
                using (var ms = new MemoryStream(tagInfo.Payload))
                {
                    using (var br = new BinaryReader(ms))
                    {
                        // The 16 bytes read here are the Guid BuildPayload wrote with ToByteArray.
                        Guid id = new Guid(br.ReadBytes(16));

                        var questionTypeNum = br.ReadByte(); // Question type
                        var questionType = (QuestionType)questionTypeNum;

                        string description = br.ReadString(); // Description
                        // Zero means no standard; any other value is looked up by simple id.
                        var standardId = br.ReadUInt32(); 


                        question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
                        question.QuestionType = questionType;
                        question.Id = id;
                        question.Description = description;

                        // The payload id is used as both the question id and the tag id.
                        question.TagId = id;

                        IStandard standard = null;
                        if (standardId > 0)
                        {
                            standard = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>().GetBySimpleId(standardId);
                        }
                        question.Standard = standard;

                        if (questionType == QuestionType.MultipleChoice)
                        {
                            var answerFormat = (AnswerFormat)br.ReadByte();
                            question.AnswerFormat = answerFormat;

                            var numChoices = br.ReadByte(); // num choices
                            var correctMask = br.ReadByte(); // correct bitmask

                            // Credit is 1.0 for each position whose bit is set in the mask. With
                            // numChoices 4 and mask 0x0A, B and D get 1.0 and A and C get 0.0. The
                            // mask has no bit past F, so a seventh choice always gets 0.0.
                            for (int i = 0; i < numChoices; i++)
                            {
                                double credit = 0.0;
                                if (i == 0 && (correctMask & (byte)MCAnswerCorrectBitMask.ACorrect) > 0)
                                {
                                    credit = 1.0;
                                }
                                if (i == 1 && (correctMask & (byte)MCAnswerCorrectBitMask.BCorrect) > 0)
                                {
                                    credit = 1.0;
                                }
                                if (i == 2 && (correctMask & (byte)MCAnswerCorrectBitMask.CCorrect) > 0)
                                {
                                    credit = 1.0;
                                }
                                if (i == 3 && (correctMask & (byte)MCAnswerCorrectBitMask.DCorrect) > 0)
                                {
                                    credit = 1.0;
                                }
                                if (i == 4 && (correctMask & (byte)MCAnswerCorrectBitMask.ECorrect) > 0)
                                {
                                    credit = 1.0;
                                }
                                if (i == 5 && (correctMask & (byte)MCAnswerCorrectBitMask.FCorrect) > 0)
                                {
                                    credit = 1.0;
                                }

                                // Choice labels are letters when the answer format is ALPHA and
                                // numbers otherwise.
                                AddResponseChoice(question, GetMCChoiceStemFromPosition(i, answerFormat == AnswerFormat.ALPHA), credit);
                            }
                        }
                        else if (questionType == QuestionType.ShortAnswer)
                        {
                            // The answer block is read only when this flag is 1; with 0, the
                            // question gets no response choices.
                            var hasCorrect = br.ReadByte() == 1 ? true : false;

                            if (hasCorrect)
                            {
                                // Zero marks a text answer and one a numeric answer with a margin,
                                // matching the mode byte BuildPayload writes.
                                var isTextAnswer = br.ReadByte() == 0 ? true : false;
                                if (isTextAnswer)
                                {
                                    var textAnswer = br.ReadString();
                                    AddResponseChoice(question, textAnswer, 1.0);
                                }
                                else
                                {
                                    // The numbers were narrowed to float when written, so they are
                                    // read back as Single.
                                    var numAnswer = br.ReadSingle();
                                    var moe = br.ReadSingle();

                                    // The number and its margin become one text choice of the form
                                    // "answer +/- margin"; the # pattern prints no digits that are
                                    // not needed.
                                    AddResponseChoice(question, numAnswer.ToString("############.############") + " +/- " + moe.ToString("############.############"), 1.0);
                                }
                            }

                        }
                        else if (questionType == QuestionType.YesNo)
                        {
                            // 0 means no correct answer, 1 Yes and 2 No; any other value adds no
                            // choices.
                            var correctNumeric = br.ReadByte();

                            if (correctNumeric == 0) //none
                            {
                                AddResponseChoice(question, DomainStrings.DesktopYes, 0.0);
                                AddResponseChoice(question, DomainStrings.DesktopNo, 0.0);
                            }
                            if (correctNumeric == 1) //yes
                            {
                                AddResponseChoice(question, DomainStrings.DesktopYes, 1.0);
                                AddResponseChoice(question, DomainStrings.DesktopNo, 0.0);
                            }
                            if (correctNumeric == 2) //no
                            {
                                AddResponseChoice(question, DomainStrings.DesktopYes, 0.0);
                                AddResponseChoice(question, DomainStrings.DesktopNo, 1.0);
                            }
                        }
                        else if (questionType == QuestionType.TrueFalse)
                        {
                            var correctNumeric = br.ReadByte();

                            // Same codes as Yes/No: 0 none, 1 True, 2 False; any other value adds
                            // no choices.
                            if (correctNumeric == 0)
                            {
                                AddResponseChoice(question, DomainStrings.DesktopTrue, 0.0);
                                AddResponseChoice(question, DomainStrings.DesktopFalse, 0.0);
                            }
                            if (correctNumeric == 1)
                            {
                                AddResponseChoice(question, DomainStrings.DesktopTrue, 1.0);
                                AddResponseChoice(question, DomainStrings.DesktopFalse, 0.0);
                            }
                            if (correctNumeric == 2)
                            {
                                AddResponseChoice(question, DomainStrings.DesktopTrue, 0.0);
                                AddResponseChoice(question, DomainStrings.DesktopFalse, 1.0);
                            }
						}
						else if(questionType == QuestionType.Essay)
						{
							// When the flag is 1, a string is expected next. BuildPayload writes
							// that string only when the answer text is not empty, so a set flag
							// with empty text makes this read fail.
							var hasCorrect = br.ReadByte() == 1 ? true : false;
													
							if(hasCorrect)
							{
								var textAnswer = br.ReadString();
							
								AddResponseChoice(question, textAnswer, 1.0);
							}
							
						}
					}
                   
                }
            }
            catch (Exception ex)
            {
                log.Warn("Exception parsing tag", ex);
            }

            return question;
        }

        /// <summary>
        /// Creates a choice through the repository and links it both ways, into the question's list
        /// and back to the question.
        /// </summary>
        private IResponseChoice AddResponseChoice(IQuestion question, String stem,double creditValue)
        {
            IResponseChoice responseChoice = ApplicationContainer.Instance.ResolveConcrete<IResponseChoiceRepository>().Create();
            responseChoice.Stem = stem;
            responseChoice.CreditValue = creditValue;
            question.ResponseChoices.Add(responseChoice);
            responseChoice.Question = question;
            return responseChoice;
        }

        /// <summary>
        /// Maps positions 0 to 6 to the localized letter or number label. Any other position is
        /// logged and yields an empty string.
        /// </summary>
        private String GetMCChoiceStemFromPosition(int position, bool isAlphaChoice)
        {
            if (isAlphaChoice)
            {
                if (position == 0) { return DomainStrings.DesktopMCAlphaChoice0; }
                if (position == 1) { return DomainStrings.DesktopMCAlphaChoice1; }
                if (position == 2) { return DomainStrings.DesktopMCAlphaChoice2; }
                if (position == 3) { return DomainStrings.DesktopMCAlphaChoice3; }
                if (position == 4) { return DomainStrings.DesktopMCAlphaChoice4; }
                if (position == 5) { return DomainStrings.DesktopMCAlphaChoice5; }
                if (position == 6) { return DomainStrings.DesktopMCAlphaChoice6; }
                log.Warn("Invalid choice position specified for MC choice");
            }
            else
            {
                if (position == 0) { return DomainStrings.DesktopMCNumericChoice0; }
                if (position == 1) { return DomainStrings.DesktopMCNumericChoice1; }
                if (position == 2) { return DomainStrings.DesktopMCNumericChoice2; }
                if (position == 3) { return DomainStrings.DesktopMCNumericChoice3; }
                if (position == 4) { return DomainStrings.DesktopMCNumericChoice4; }
                if (position == 5) { return DomainStrings.DesktopMCNumericChoice5; }
                if (position == 6) { return DomainStrings.DesktopMCNumericChoice6; }
                log.Warn("Invalid choice position specified for MC choice");
            }

            return String.Empty;
        }

        /// <summary>
        /// Writes the tag payload that ExtractQuestionPayload reads back, so field order and widths
        /// must stay in step on both sides. The layout is a 16-byte id, one question-type byte, the
        /// description as a BinaryWriter length-prefixed string, the standard id as a 4-byte uint,
        /// then a block that depends on the type. Any type other than MultipleChoice, ShortAnswer, TF, YN
        /// or Essay throws ArgumentException.
        /// </summary>
        public byte[] BuildPayload(QuestionType questionType, AnswerFormat answerFormat,int numChoices, double correctNumericAnswer, double numericMarginOfError, String correctTextAnswer, MCAnswerChoice[] correctMcAnswers, bool correctYNOrTFAnswer, String description, uint standardId, bool hasCorrectAnswer)
        {
            byte[] payload = null;

            using (var ms = new MemoryStream())
            {
                using (var bw = new BinaryWriter(ms))
                {
                    // write id
                    Guid tagId = Guid.NewGuid();
                    // This id is the one readers see as question and tag id; it differs from the
                    // filename id in CreateAndSaveTag.
                    log.Debug("building payload with id of " + tagId);
                    bw.Write(tagId.ToByteArray());

                    // write question type
                    bw.Write((byte)questionType);

                    // write description
                    if (description == null)
                        description = string.Empty;

                    // Null is replaced with an empty string because BinaryWriter cannot write a
                    // null string. The string is length-prefixed, so the reader needs no separate
                    // length.
                    bw.Write(description);

                    // write standard id
                    bw.Write(standardId);

                    // write specific question type data  
                    if (questionType == QuestionType.MultipleChoice)
                    {
                        // Each listed answer sets its bit, so duplicates do no harm. A null array
                        // makes the foreach throw.
                        byte mcCorrect = 0;
                    
                        foreach (MCAnswerChoice answerChoice in correctMcAnswers)
                        {
                            if (answerChoice == MCAnswerChoice.A) { mcCorrect |= (byte)MCAnswerCorrectBitMask.ACorrect; }
                            if (answerChoice == MCAnswerChoice.B) { mcCorrect |= (byte)MCAnswerCorrectBitMask.BCorrect; }
                            if (answerChoice == MCAnswerChoice.C) { mcCorrect |= (byte)MCAnswerCorrectBitMask.CCorrect; }
                            if (answerChoice == MCAnswerChoice.D) { mcCorrect |= (byte) MCAnswerCorrectBitMask.DCorrect; }
                            if (answerChoice == MCAnswerChoice.E) { mcCorrect |= (byte)MCAnswerCorrectBitMask.ECorrect; }
                            if (answerChoice == MCAnswerChoice.F) { mcCorrect |= (byte) MCAnswerCorrectBitMask.FCorrect; }
                        }

                        bw.Write((byte)answerFormat);
                        // Stored as one byte, so counts above 255 wrap; the reader builds one
                        // choice per counted position.
                        bw.Write((byte)numChoices);
                        bw.Write(mcCorrect);
                    }
                    else if (questionType == QuestionType.ShortAnswer)
                    {
                        // The flag is written first, but the answer block below is written whether
                        // or not it is set, so a reader that skips it on 0 leaves those bytes
                        // unread.
                        bw.Write((byte)(hasCorrectAnswer ? 1 : 0));
						
						// Non-empty text selects text mode (0); otherwise numeric mode (1) writes
						// the answer and margin as floats.
						if(!string.IsNullOrEmpty(correctTextAnswer))
						{
							// Text is cut to 12 characters, counted as chars, not encoded bytes.
							if(correctTextAnswer.Length > 12)
							{
								correctTextAnswer = correctTextAnswer.Substring(0,12);
							}
							
							bw.Write((byte)0);
							bw.Write(correctTextAnswer);
						}
						else
						{
							bw.Write((byte)1);
							bw.Write((float)correctNumericAnswer);
							bw.Write((float)numericMarginOfError);
						}
                        log.Debug( string.Format("HasCorrect:{0} CorrectText:{1} Numeric:{2} MOE:{3}",hasCorrectAnswer,correctTextAnswer,correctNumericAnswer,numericMarginOfError));
                    }
                    else if(questionType == QuestionType.TrueFalse || questionType == QuestionType.YesNo)
					{

                        if (hasCorrectAnswer)
                        {
                            // True or Yes is 1 and False or No is 2; 0 is kept for no correct
                            // answer.
                            bw.Write(correctYNOrTFAnswer ? (byte)1 : (byte)2); //none,yes,no
                        }
                        else
                        {
                            bw.Write((byte)0); //none
                        }
					}
					else if(questionType == QuestionType.Essay)
					{
						// Essay text is cut to 70 characters and written only when not empty,
						// after the has-correct byte.
						bw.Write((byte)(hasCorrectAnswer ? 1 : 0));
						
						if(!string.IsNullOrEmpty(correctTextAnswer))
						{
							if(correctTextAnswer.Length > 70)
							{
								correctTextAnswer = correctTextAnswer.Substring(0,70);
							}
							
							bw.Write(correctTextAnswer);
						}
                    }
                    else
                    {
                        throw new ArgumentException("Unsupported question type used for tag creation");
                    }
                }
                // The array is taken after the writer is disposed; MemoryStream.ToArray still
                // returns the contents of a closed stream.
                payload = ms.ToArray();
            }
            return payload;
        }

    }
}
