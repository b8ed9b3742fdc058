/*
 * Reads a binary test into the container's header info and its lists of questions, narratives,
 * matching groups, instructions, headers and footers. Load walks a fixed header and then record
 * tables whose entries hold stored stream offsets; for each record it seeks to those offsets and
 * reads size-prefixed blocks, sending them to the string-pool loop, ParseVariables or ReadWPData.
 * ReadWPData passes each word-processor block through Encrypt, splits it into text, rulers,
 * styles, fonts, sections, tables, cells and embedded objects, and hands objects to the picture,
 * field, hyperlink, equation and graph parsers. An item's variables are parsed before its text so
 * that variable, equation and graph objects can resolve against them. CheckCount tests many counts
 * read from the data against the bytes available, and ReadBytesWithin caps reads at the stream
 * end.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
#endregion

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Keeps per-record scratch state in instance fields rather than locals. The offsets and sizes
    /// read from one question, narrative or group record are overwritten by the next, so each is
    /// meaningful only inside the loop iteration that set it. Load is the entry point; ReadWPData
    /// and the Parse methods are helpers it calls once per block.
    /// </summary>
    public class ExamViewTestV5 : ExamViewContentContainer
    {
        /// <summary>
        /// Carrier for an embedded object's payload inside ReadWPData, where only oldBlock is
        /// filled. It receives the bytes that follow the object's length word and is passed to the
        /// parser chosen by the object's type.
        /// </summary>
        public struct WPOBJCONVERT  //This is for some data streams
        {
            public byte[] newBlock;
            public long newMaxSize;
            public byte[] oldBlock;
            public long oldMaxSize;
        }

        #region Constants
		private const int EQ_TEMPLATE_FENCE = 0;
		private const int EQ_TEMPLATE_RADICAL = 1;
		private const int EQ_TEMPLATE_SUBSCRIPT = 2;
		private const int EQ_TEMPLATE_SUMMATION = 3;
		private const int EQ_TEMPLATE_INTEGRAL = 4;
		private const int EQ_TEMPLATE_LINES = 5;
		private const int EQ_TEMPLATE_ARROWS = 6;
		private const int EQ_TEMPLATE_SETS = 7;
		private const int EQ_TEMPLATE_MATRIX = 8;
		private const int EQ_CODE_END_OF_SLOT = 0;
		private const int EQ_CODE_TEMPLATE = 1;
		private const int EQ_CODE_ALIGNMENT = 2;
		private const int EQ_CODE_EMBELLISHMENT = 3;
		private const int EQ_CODE_STYLECHANGE = 9;
		private const int EQ_CODE_VARIABLE = 10;
		private const int EQ_CODE_SHAPE = 11;
		private const int EQ_CODE_CARRIAGE_RETURN = 13;
		/// <summary>
		/// Question-type codes compared against the integer value of QuestionObj.Type in Load's
		/// switch. TF through MA each have their own 24-byte layout there; SA_TYPE through OT_TYPE,
		/// and any value outside 0 to 13, go to the default branch, which reads the short-answer
		/// layout.
		/// </summary>
		private const int TF_TYPE = 0;
		private const int MTF_TYPE = 1;
		private const int MC_TYPE = 2;
		private const int MR_TYPE = 3;
		private const int BI_TYPE = 4;
		private const int YN_TYPE = 5;
		private const int NR_TYPE = 6;
		private const int CO_TYPE = 7;
		private const int MA_TYPE = 8;
		private const int SA_TYPE = 9;
		private const int PR_TYPE = 10;
		private const int ES_TYPE = 11;
		private const int CA_TYPE = 12;
		private const int OT_TYPE = 13;
		/// <summary>
		/// Graph equation-type codes matched against each slot's equationType in
		/// ParseEVGraphObject. Load also uses three of them as plain numbers: GRAPH_EQ_FUNCR (14)
		/// sizes the instruction, leave-space, default-points and type-order arrays, and
		/// GRAPH_EQ_LINEPOINT (16) and GRAPH_EQ_VECTOR (21) are the byte widths of MiscName and
		/// OtherName. Changing any of these values therefore shifts the test-header layout as well
		/// as the graph switch.
		/// </summary>
		private const int GRAPH_EQ_FUNCX = 0;
		private const int GRAPH_EQ_FUNCY = 1;
		private const int GRAPH_EQ_PARABOLA = 2;
		private const int GRAPH_EQ_CIRCLE = 3;
		private const int GRAPH_EQ_ELLIPSE = 4;
		private const int GRAPH_EQ_HYPERBOLA = 5;
		private const int GRAPH_EQ_POINT = 6;
		private const int GRAPH_EQ_SEGMENT = 7;
		private const int GRAPH_EQ_POLYNOMIAL = 8;
		private const int GRAPH_EQ_PARAMETRIC = 9;
		private const int GRAPH_EQ_NORMALCURVE = 10;
		private const int GRAPH_EQ_PICTURE = 11;
		private const int GRAPH_EQ_TEXT = 12;
		private const int GRAPH_EQ_COMPOUND = 13;
		private const int GRAPH_EQ_FUNCR = 14;
		private const int GRAPH_EQ_POINTTHETA = 15;
		private const int GRAPH_EQ_LINEPOINT = 16;
		private const int GRAPH_EQ_LINESEGMENT = 17;
		private const int GRAPH_EQ_RAY = 18;
		private const int GRAPH_EQ_LINE = 19;
		private const int GRAPH_EQ_BOXWHISKER = 20;
		private const int GRAPH_EQ_VECTOR = 21;
		private const int GRAPH_EQ_SHAPE = 22;
		private const int GRAPH_EQ_PIECHART = 23;
        #endregion

        #region Local variables

        /// <summary>
        /// Per-question metadata offsets read from each question record. Load only tests each one
        /// for being greater than zero, which decides whether the next length-prefixed string in
        /// the question's string pool belongs to that field; the values are never used as seek
        /// positions. An offset of zero or less leaves its field empty and takes nothing from the
        /// pool.
        /// </summary>
        int difficultyOffset;		
        int referenceOffset;
		int learningObjectiveOffset;
		int nationalStandardOffset;
		/// <summary>
		/// Reallocated with 51 entries for every question, so index i lines up with
		/// TestHeaderInfo.StateNames[i] and QuestionInfo.StateStandard[i].
		/// </summary>
		int[] stateStandardOffset;
		int localStandardOffset;
		int topicOffset;
		int keywordsOffset;
		int miscOffset;
		int notesOffset;
		int copyrightOffset;
		int linkOffset;
		/// <summary>
		/// blockSize keeps the last string-pool size word read; stringData holds that pool as text,
		/// which the metadata loop indexes character by character.
		/// </summary>
		long blockSize;
		string stringData;

        #region Question stuff
        /// <summary>
        /// Stored positions of the question and answer word-processor blocks. The code seeks to
        /// each value minus 16, and a value of 16 or less means that block is absent.
        /// </summary>
        long questionOffset;
        long WpAnswerOffset;
        /// <summary>
        /// Stored position of the question's metadata string pool. Like the other offsets it is
        /// used minus 16, and 16 or less means there is no pool.
        /// </summary>
        int stringOffset;
        #endregion

        #region narrative stuff
        /// <summary>
        /// Stored position of a narrative's word-processor block, used minus 16. Unlike question
        /// blocks, it is read without a presence test.
        /// </summary>
        long wpNarrativeOffset;        
        #endregion

        #region matching group stuff
        /// <summary>
        /// Stored position of a matching group's choices block, used minus 16 and read without a
        /// presence test.
        /// </summary>
        long choicesOffset;
        #endregion

        /// <summary>
        /// varOffset and totalSize are shared by the question, narrative and matching-group loops
        /// and are overwritten by each record. varOffset locates the variable block; totalSize
        /// gates variable parsing only for questions.
        /// </summary>
        long varOffset;
        int totalSize;
        #endregion

        /// <summary>
        /// Platform and version go to the base class and nothing is read here. Load reads the
        /// header from the reader's current position but resolves every stored offset as an
        /// absolute stream position.
        /// </summary>
        internal ExamViewTestV5(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
            : base(platformOrigin, majorVersion, minorVersion)
        {
        }

        /// <summary>
        /// Reads the whole test in one fixed order. Header fields come first, then 340-byte
        /// question records, 320-byte narrative records and 44-byte matching-group records, then
        /// the instruction, header and footer blocks. Each record's payload is reached by seeking
        /// to its stored offset, so the running record position is kept separately and the reader
        /// seeks back to it before every record. Any exception is written to the console, ends
        /// loading and is rethrown to the caller.
        /// </summary>
        internal override void Load(BinaryReader reader)
        {
            // Nothing is rolled back on failure: objects already added to Questions, Narratives,
            // MatchingGroups and the other lists before an exception stay in those lists.
            try
            {
                // One utilities instance serves the header and question sections. The narrative
                // and matching-group loops replace it with a fresh instance for every record.
                ExamViewUtilities examViewUtilitiesObj = new ExamViewUtilities();

                #region Header Info

                // Fixed-width byte fields: 180 bytes for the name and 21 for the password. Nothing
                // in the header is located by offset, so every width here must match the stored
                // layout exactly; one wrong width shifts every later field and every count read
                // after it.
                TestHeaderInfo.Name = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(180));
                TestHeaderInfo.Password = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(21));
                TestHeaderInfo.ShowTestTitle = reader.ReadInt32() > 0;
                // Filler is skipped with ReadChars. BinaryReader.ReadChars counts characters in
                // the reader's encoding, so each of these skips moves by its stated number of
                // bytes only when every character decodes from one byte.
                char[] TestDummyData = reader.ReadChars(3);

                // GRAPH_EQ_FUNCR is 14, so 14 instruction flags are read. Each true flag later
                // makes the instruction loop read one size-prefixed block, in the same index
                // order; a false flag consumes nothing there.
                TestHeaderInfo.HasWPInstruction = new Boolean[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    TestHeaderInfo.HasWPInstruction[i] = reader.ReadInt32() > 0;
                }

                // Three header flags, used by the header loop near the end in the same way as the
                // instruction flags.
                TestHeaderInfo.HasHeader = new Boolean[3];

                for (int i = 0; i < 3; i++)
                {
                    TestHeaderInfo.HasHeader[i] = reader.ReadInt32() > 0;
                }

                // Two footer flags, consumed by the footer loop in the same way.
                TestHeaderInfo.HasFooter = new Boolean[2];
                for (int i = 0; i < 2; i++)
                {
                    TestHeaderInfo.HasFooter[i] = reader.ReadInt32() > 0;
                }

                // The layout read after this point is fixed for this class whatever TestVersion
                // holds; 4 filler characters follow it.
                TestHeaderInfo.TestVersion = reader.ReadInt32();
                char[] TestDummyData1 = reader.ReadChars(4);

                // The three maximum IDs are read as unsigned 32-bit values, and a fourth unsigned
                // word after them is discarded.
                TestHeaderInfo.MaxQuestionId = reader.ReadUInt32();
                TestHeaderInfo.MaxNarrativeId = reader.ReadUInt32();
                TestHeaderInfo.MaxGroupId = reader.ReadUInt32();
                UInt32 TestDummyDat2 = reader.ReadUInt32();

                // 51 state slots, each a 2-byte name plus 2 filler characters. The slot index is
                // what ties a question's stateStandardOffset[i] to StateNames[i] when objStateInfo
                // is filled.
                TestHeaderInfo.StateNames = new string[51];
                for (int i = 0; i < 51; i++)
                {
                    TestHeaderInfo.StateNames[i] = string.Empty;
                    // Appending to string.Empty simply assigns the decoded two-byte name.
                    TestHeaderInfo.StateNames[i] += examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(2));
                    char[] TestDummyData2 = reader.ReadChars(2);
                }

                // 14 leave-space flags, also sized by GRAPH_EQ_FUNCR.
                TestHeaderInfo.LeaveSpace = new Boolean[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    TestHeaderInfo.LeaveSpace[i] = reader.ReadInt32() > 0;
                }

                // 13 display flags read as 32-bit words. Only a value above zero counts as true,
                // so a negative stored value reads as false.
                TestHeaderInfo.Show = new Boolean[13];
                for (int i = 0; i < 13; i++)
                {
                    TestHeaderInfo.Show[i] = reader.ReadInt32() > 0;
                }

                TestHeaderInfo.ShowRationale = reader.ReadInt32() > 0;
                TestHeaderInfo.ShowFeedback = reader.ReadInt32() > 0;
                TestHeaderInfo.ExtraVerticalSpace = reader.ReadInt32();
                TestHeaderInfo.BimodalDisplayType = reader.ReadInt32();
                TestHeaderInfo.StartingPageNumber = reader.ReadInt32();
                TestHeaderInfo.NumColumns = reader.ReadInt32();

                // Two single-byte settings, followed by two filler characters before the font
                // table.
                TestHeaderInfo.SectionPageBreak = reader.ReadByte();
                TestHeaderInfo.ShowAnswerLines = reader.ReadByte();

                char[] TestHeaderDummyChar = reader.ReadChars(2);

                // Seven fixed font records. When filler characters take one byte each, every
                // record is 56 bytes: 2 mask, 33 name, 3 single bytes, 4 face, 2 filler, 4 mask, 2
                // point size, 4 color and 2 filler.
                TestHeaderInfo.Font = new globalFontInfo[7];
                for (int i = 0; i < 7; i++)
                {
                    TestHeaderInfo.Font[i] = new globalFontInfo();
                    TestHeaderInfo.Font[i].DataMask = reader.ReadUInt16();
                    TestHeaderInfo.Font[i].FontName = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(33));
                    TestHeaderInfo.Font[i].PitchAndFamily = reader.ReadByte();
                    TestHeaderInfo.Font[i].CharSet = reader.ReadByte();
                    TestHeaderInfo.Font[i].OutPrecision = reader.ReadByte();
                    TestHeaderInfo.Font[i].TextFace = reader.ReadUInt32();
                    char[] TestFontStyleDummy = reader.ReadChars(2);
                    TestHeaderInfo.Font[i].TextMask = reader.ReadUInt32();
                    TestHeaderInfo.Font[i].PointSize = reader.ReadUInt16();
                    TestHeaderInfo.Font[i].TextColor = reader.ReadUInt32();
                    char[] TestFontColorDummy = reader.ReadChars(2);
                }

                TestHeaderInfo.NumberStyle = reader.ReadInt32();
                TestHeaderInfo.ChoiceStyle = reader.ReadInt32();
                // ChoiceChar is one byte and is followed by 3 filler characters before the next
                // 32-bit field.
                TestHeaderInfo.ChoiceChar = reader.ReadByte();
                char[] TestHeaderDummyShort1 = reader.ReadChars(3);
                // The enum casts accept any stored integer, including values with no named member;
                // nothing is validated here.
                TestHeaderInfo.McChoiceSequence = (MultipleChoiceSequence)reader.ReadInt32();
                TestHeaderInfo.StartingQuestionNumber = reader.ReadInt32();
                TestHeaderInfo.TfShowChoices = reader.ReadByte();
                TestHeaderInfo.McConservePaper = reader.ReadByte();
                TestHeaderInfo.NumberContinuously = reader.ReadByte();
                // 21-byte quick-style identifier, then 4 filler characters.
                TestHeaderInfo.QuickStyleID = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(21));

                char[] TestQuickyStyleDummy = reader.ReadChars(4);


                // 14 default point values, one per slot, read as signed 32-bit integers.
                TestHeaderInfo.DefaultPoints = new Int32[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    TestHeaderInfo.DefaultPoints[i] = reader.ReadInt32();
                }
                TestHeaderInfo.DisplayPlacement = (DisplayPoints)reader.ReadInt32();
                TestHeaderInfo.UseQBPoints = reader.ReadByte();

                char[] TestHeaderDummyShort2 = reader.ReadChars(3);
                // These three counts drive the question, narrative and matching-group loops. Their
                // record tables sit back to back right after the bank table, so the loops share
                // one running position instead of reading a table offset.
                TestHeaderInfo.NumQuestions = reader.ReadInt32();
                TestHeaderInfo.NumNarratives = reader.ReadInt32();
                TestHeaderInfo.NumMatchingGroups = reader.ReadInt32();
                // Any stored value above 0 counts as locked.
                TestHeaderInfo.LockedForEditing = reader.ReadUInt32() > 0;
                        
                // 14 type-order entries.
                TestHeaderInfo.TypeOrder = new Int32[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    TestHeaderInfo.TypeOrder[i] = reader.ReadInt32();
                }

                // Label and name widths are 4, 16, 4 and 21 bytes; the two middle widths come from
                // GRAPH_EQ_LINEPOINT and GRAPH_EQ_VECTOR. 3 filler characters follow.
                TestHeaderInfo.MiscLabel = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(4));
                TestHeaderInfo.MiscName = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(GRAPH_EQ_LINEPOINT));
                TestHeaderInfo.OtherLabel = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(4));
                TestHeaderInfo.OtherName = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(GRAPH_EQ_VECTOR));
                char[] TestHeaderDummyData = reader.ReadChars(3);
                TestHeaderInfo.numBanks = reader.ReadInt32();

                // Each bank record below is 512 bytes: 180 name, 4 ID, two 31-byte languages, 261
                // path, 1 filler and 4 alternate ID. CheckCount rejects a negative count, or one
                // whose records would not fit in the bytes left. For example, 10 banks need 5120
                // bytes remaining, or an InvalidDataException is thrown before the array is
                // allocated.
                CheckCount(TestHeaderInfo.numBanks, 512, reader.BaseStream.Length - reader.BaseStream.Position);
                TestHeaderInfo.BankDetails = new BankDetails[TestHeaderInfo.numBanks];
                for (int i = 0; i < TestHeaderInfo.numBanks; i++)
                {
                    TestHeaderInfo.BankDetails[i] = new BankDetails();
                    TestHeaderInfo.BankDetails[i].BankName = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(180));
                    TestHeaderInfo.BankDetails[i].BankId = reader.ReadInt32();
                    TestHeaderInfo.BankDetails[i].Language = new string[2];
                    for (int j = 0; j < 2; j++)
                    {
                        TestHeaderInfo.BankDetails[i].Language[j] = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(31));
                    }

                    // 261-byte alternate path, followed by one filler character before the
                    // alternate bank ID.
                    TestHeaderInfo.BankDetails[i].AlternateBankPath = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(261));
                    char[] TestDummyData24 = reader.ReadChars(1);
                    TestHeaderInfo.BankDetails[i].AlternateBankID = reader.ReadInt32();
                }

                #endregion

                #region Question Info

                // After the question, narrative and group tables, this same running position also
                // moves forward by each instruction, header and footer block's size, and it is the
                // only thing that locates those blocks.
                long CurrentQuestionHeadPosition = reader.BaseStream.Position;

                for (int index = 0; index < TestHeaderInfo.NumQuestions; index++)
                {
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    ExamViewQuestion QuestionObj = new ExamViewQuestion();
                    // The question is added to Questions before its fields are read, so if a later
                    // read throws, a partly filled question remains in the list.
                    Questions.Add(QuestionObj);
                    QuestionObj.QuestionId = reader.ReadInt32();
                    QuestionObj.BankId = reader.ReadInt32();
                    // Type is cast from the stored integer without a check; the switch below
                    // compares that integer with the *_TYPE constants.
                    QuestionObj.Type = (QuestionType)reader.ReadInt32();
                    QuestionObj.NarrativeId = reader.ReadInt32();
                    QuestionObj.narrativeBankID = reader.ReadInt32();
                    // Both offsets are stored as 32-bit integers and widened to long. The code
                    // seeks to each one minus 16 only after the fixed record has been read.
                    questionOffset = reader.ReadInt32();
                    WpAnswerOffset = reader.ReadInt32();
                    QuestionObj.QuestionType = new QuestionTypes();

                    // Every branch consumes exactly 24 bytes when filler characters take one byte
                    // each, so the fields after the switch sit at the same record position
                    // whatever the type. For example, the true/false branch reads a 4-byte answer
                    // and 20 filler bytes, and the bimodal branch reads six 4-byte fields.
                    switch ((int)QuestionObj.Type)
                    {
                        case TF_TYPE:
                            {
                                QuestionObj.QuestionType.tf = new TrueFalseTag();
                                QuestionObj.QuestionType.tf.Answer = reader.ReadInt32();
                                char[] TestDummyData3 = reader.ReadChars(20);
                            }
                            break;
                        case MTF_TYPE:
                            {
                                QuestionObj.QuestionType.mtf = new ModifiedTrueFalseTag();
                                QuestionObj.QuestionType.mtf.AnswerHeight = reader.ReadInt32();
                                QuestionObj.QuestionType.mtf.Answer = reader.ReadInt32();
                                char[] TestDummyData6 = reader.ReadChars(16);
                            }
                            break;
                        case MC_TYPE:
                            {
                                QuestionObj.QuestionType.mc = new MultipleChoiceTag();
                                QuestionObj.QuestionType.mc.Answer = reader.ReadInt32();
                                QuestionObj.QuestionType.mc.Scramble = reader.ReadInt32();
                                QuestionObj.QuestionType.mc.Choices = reader.ReadInt32();
                                QuestionObj.QuestionType.mc.Columns = reader.ReadInt32();
                                char[] TestDummyData7 = reader.ReadChars(8);
                            }
                            break;
                        case MR_TYPE:
                            {
                                QuestionObj.QuestionType.mr = new MultipleResponseTag();
                                QuestionObj.QuestionType.mr.Answers = reader.ReadInt32();
                                QuestionObj.QuestionType.mr.Scramble = reader.ReadInt32();
                                QuestionObj.QuestionType.mr.Choices = reader.ReadInt32();
                                QuestionObj.QuestionType.mr.Columns = reader.ReadInt32();
                                char[] TestDummyData8 = reader.ReadChars(8);
                            }
                            break;
                        case BI_TYPE:
                            {
                                QuestionObj.QuestionType.bi = new BimodalTag();
                                QuestionObj.QuestionType.bi.Answer = reader.ReadInt32();
                                QuestionObj.QuestionType.bi.Scramble = reader.ReadInt32();
                                QuestionObj.QuestionType.bi.Choices = reader.ReadInt32();
                                QuestionObj.QuestionType.bi.Columns = reader.ReadInt32();
                                QuestionObj.QuestionType.bi.DisplayMode = reader.ReadInt32();
                                QuestionObj.QuestionType.bi.AnswerHeight = reader.ReadInt32();
                            }
                            break;
                        case YN_TYPE:
                            {
                                QuestionObj.QuestionType.yn = new YesNoTag();
                                QuestionObj.QuestionType.yn.Answer = reader.ReadInt32();
                                char[] TestDummyData9 = reader.ReadChars(20);
                            }
                            break;
                        case NR_TYPE:
                            {
                                QuestionObj.QuestionType.nr = new NumericResponseTag();
                                QuestionObj.QuestionType.nr.AnswerHeight = reader.ReadInt32();
                                QuestionObj.QuestionType.nr.GridType = reader.ReadInt32();
                                QuestionObj.QuestionType.nr.NumAnswerBoxes = reader.ReadInt32();
                                QuestionObj.QuestionType.nr.NumDecimalPlaces = reader.ReadInt32();
                                char[] TestDummyData10 = reader.ReadChars(8);
                            }
                            break;
                        case CO_TYPE:
                            {
                                QuestionObj.QuestionType.co = new CompletionTag();
                                QuestionObj.QuestionType.co.AnswerHeight = reader.ReadInt32();
                                char[] TestDummyData11 = reader.ReadChars(20);
                            }
                            break;
                        // A matching question carries the group ID and group bank ID that link it
                        // to a matching-group record read later; 12 filler bytes complete its 24
                        // bytes.
                        case MA_TYPE:
                            {
                                QuestionObj.QuestionType.ma = new MatchingTag();
                                QuestionObj.QuestionType.ma.GroupId = reader.ReadInt32();
                                QuestionObj.QuestionType.ma.GroupBankId = reader.ReadInt32();
                                QuestionObj.QuestionType.ma.Answer = reader.ReadInt32();
                                char[] TestDummyData18 = reader.ReadChars(12);
                            }
                            break;
                        // Short answer through other (codes 9 to 13), and any unknown code, all
                        // read one answer height and 20 filler bytes here, so an unrecognized type
                        // still keeps the record aligned.
                        default:
                            {
                                QuestionObj.QuestionType.sa = new ShortAnswerTag();
                                QuestionObj.QuestionType.sa.AnswerHeight = reader.ReadInt32();
                                char[] TestDummyData34 = reader.ReadChars(20);
                            }
                            break;
                    }

                    // These IDs are read as signed 32-bit values and cast to ulong. In the default
                    // unchecked context a stored -1 becomes 18446744073709551615 rather than
                    // failing.
                    QuestionObj.VarGroupId = (ulong)reader.ReadInt32();
                    QuestionObj.CreateTime = (ulong)reader.ReadInt32();
                    QuestionObj.NumVariables = reader.ReadInt32();
                    // totalSize goes into the shared field. Later it decides, together with the
                    // variable block's own size word, whether this question's variables are
                    // parsed.
                    totalSize = reader.ReadInt32();
                    QuestionObj.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                    stringOffset = reader.ReadInt32();
                    // From here on, each metadata offset is checked only for being positive when
                    // the string pool is parsed.
                    difficultyOffset = reader.ReadInt32();

                    referenceOffset = reader.ReadInt32();
                    learningObjectiveOffset = reader.ReadInt32();
                    nationalStandardOffset = reader.ReadInt32();

                    // A fresh array of 51 for each question, so no state offsets carry over from
                    // the previous record.
                    stateStandardOffset = new int[51];

                    for (int i = 0; i < 51; i++)
                    {
                        stateStandardOffset[i] = reader.ReadInt32();
                    }

                    localStandardOffset = reader.ReadInt32();
                    topicOffset = reader.ReadInt32();
                    keywordsOffset = reader.ReadInt32();
                    miscOffset = reader.ReadInt32();
                    notesOffset = reader.ReadInt32();
                    copyrightOffset = reader.ReadInt32();
                    linkOffset = reader.ReadInt32();
                    QuestionObj.AnswerSpace = reader.ReadInt32();
                    QuestionObj.QuestionInfo = new QuestionInformation();
                    QuestionObj.QuestionInfo.Points = reader.ReadInt32();
                    // Four single bytes end the record.
                    QuestionObj.ExcludeFromTest = reader.ReadByte();
                    QuestionObj.UsedOnStateTest = reader.ReadByte();
                    QuestionObj.MrPartialCredit = reader.ReadByte();
                    QuestionObj.FixedWidth = reader.ReadByte();
                    // The fixed question record is 340 bytes: 28 for the seven leading fields, 24
                    // for the type branch, 32 for the eight fields from VarGroupId to
                    // difficultyOffset, 12 for three more offsets, 204 for the 51 state offsets,
                    // 28 for seven more offsets, 8 for answer space and points, and 4 single
                    // bytes. The running position moves forward now, before the seeks below move
                    // the stream.
                    CurrentQuestionHeadPosition = CurrentQuestionHeadPosition + 340;

                    ////////////////////////////////////////////////////////////////////////////////////////////////
                    // Question Information begins here
                    ////////////////////////////////////////////////////////////////////////////////////////////////
                    int currentPosition = 0;

                    // A stored offset is treated as 16 past the stream position. So stringOffset
                    // 1040 seeks to 1024, and any value of 16 or less means this question has no
                    // string pool.
                    if (stringOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(stringOffset - 16, SeekOrigin.Begin);

                        // The pool begins with a 32-bit size, and ReadBytesWithin then reads that
                        // many bytes, or fewer if the stream ends first. When the size is zero or
                        // negative, none of the QuestionInfo string fields are assigned at all.
                        int EvSize = reader.ReadInt32();
                        blockSize = EvSize;
                        ushort Length = 0;
                        
                        if (EvSize > 0)
                        {
                            stringData = examViewUtilitiesObj.GetDefaultString(ReadBytesWithin(reader, EvSize));
                            QuestionObj.QuestionInfo.Difficulty = string.Empty;
                            // In pool order, each present field is stored as a length in the
                            // character at currentPosition, one more character that is skipped,
                            // and then the text. Copying stops at the first of: Length characters
                            // taken, currentPosition reaching EvSize, or a '\0' character.
                            // currentPosition stays where it stopped, ready for the next present
                            // field. For example, a pool whose first character has code 4,
                            // followed by any character and then "Easy", sets Difficulty to "Easy"
                            // and leaves currentPosition at 6.
                            if (difficultyOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;

                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Difficulty += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            // Every field below repeats the same read, so the order of these
                            // blocks must match the order in which the pool stores its strings. A
                            // field whose offset is not positive stays empty and takes nothing
                            // from the pool.
                            QuestionObj.QuestionInfo.Reference = string.Empty;

                            if (referenceOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Reference += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.LearningObjective = string.Empty;

                            if (learningObjectiveOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.LearningObjective += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.NationalStandard = string.Empty;

                            if (nationalStandardOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.NationalStandard += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            // All 51 state standards use the same length-prefixed read, in slot
                            // order, between the national and local standards.
                            QuestionObj.QuestionInfo.StateStandard = new string[51];
                            for (int i = 0; i < 51; i++)
                            {
                                QuestionObj.QuestionInfo.StateStandard[i] = string.Empty;
                                if (stateStandardOffset[i] > 0)
                                {
                                    Length = Convert.ToUInt16(stringData[currentPosition]);
                                    currentPosition += 2;
                                    while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                    {
                                        QuestionObj.QuestionInfo.StateStandard[i] += stringData[currentPosition];
                                        currentPosition++;
                                        Length--;
                                    }
                                    // The dictionary is created only when at least one state
                                    // standard is present, so objStateInfo stays null for a
                                    // question that has none. It is keyed by the state name in the
                                    // same slot; when two slots share a name, the later slot's
                                    // text replaces the earlier one.
                                    if (QuestionObj.objStateInfo == null)
                                        QuestionObj.objStateInfo = new Dictionary<string, string>();
                                    QuestionObj.objStateInfo[TestHeaderInfo.StateNames[i]] = QuestionObj.QuestionInfo.StateStandard[i];
                                }
                            }

                            QuestionObj.QuestionInfo.LocalStandard = string.Empty;
                            if (localStandardOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.LocalStandard += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.Topic = string.Empty;
                            if (topicOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Topic += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.Keywords = string.Empty;

                            if (keywordsOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Keywords += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.MiscString = string.Empty;

                            if (miscOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.MiscString += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.Notes = string.Empty;

                            if (notesOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Notes += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            QuestionObj.QuestionInfo.Copyright = string.Empty;

                            if (copyrightOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.Copyright += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }

                            // LinkString is the last field in this sequence, so any pool content
                            // after it is not read.
                            QuestionObj.QuestionInfo.LinkString = string.Empty;

                            if (linkOffset > 0)
                            {
                                Length = Convert.ToUInt16(stringData[currentPosition]);
                                currentPosition += 2;
                                while ((Length > 0) && (currentPosition < EvSize) && (stringData[currentPosition] != '\0'))
                                {
                                    QuestionObj.QuestionInfo.LinkString += stringData[currentPosition];
                                    currentPosition++;
                                    Length--;
                                }
                            }
                        }
                    }

                    // Variables must be parsed before the question and answer text, because
                    // ReadWPData resolves variable, equation and graph objects against
                    // AllVariables. As for narratives and groups, a size word that counts its own
                    // 4 bytes is read at the offset.
                    if (varOffset - 16 > 0)
                    {
                        // Questions, unlike narratives and groups, need totalSize above zero as
                        // well as a size word above 4 before their variables are parsed. Otherwise
                        // AllVariables is left as it was when the question was created.
                        reader.BaseStream.Seek(varOffset - 16, System.IO.SeekOrigin.Begin);
                        Int32 evsize = reader.ReadInt32();
                        if (totalSize > 0 && evsize > 4)
                        {
                            QuestionObj.AllVariables = ParseVariables(reader, evsize - 4, QuestionObj.NumVariables);
                        }
                    }

                    // A new table list is created for each word-processor block and filled by
                    // ExtractingTablesInfo through its ref parameter.
                    List<Table> lsttables;

                    // Question text is parsed only when a question block offset is present; its
                    // variables, if any, are already attached from the step above.
                    if (questionOffset - 16 > 0)
                    {                        
                        lsttables = new List<Table>();
                        reader.BaseStream.Seek(questionOffset - 16, System.IO.SeekOrigin.Begin);
                        // ReadWPData reads its size word from the current position, which the seek
                        // just set.
                        QuestionObj.QuestionWPData = ReadWPData(reader,QuestionObj.AllVariables, QuestionSectionType.Question);
                        // Horizontal alignment is updated only when the block contains table
                        // cells.
                        if (QuestionObj.QuestionWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(QuestionObj.QuestionWPData);
                        }
                        // ExtractingTablesInfo returns the text that replaces WPTextString and
                        // fills lsttables. It takes the block's table, cell, object and style
                        // lists along with the question type.
                        QuestionObj.QuestionWPData.WPTextString = examViewUtilitiesObj.ExtractingTablesInfo(QuestionObj.QuestionWPData.WPTextString, QuestionSectionType.Question.ToString(), (int)QuestionObj.QuestionWPData.NumTables, (int)QuestionObj.QuestionWPData.NumCells, QuestionObj.Type, QuestionObj.QuestionWPData.tableList, QuestionObj.QuestionWPData.cellList, ref lsttables, QuestionObj.QuestionWPData.objectList, QuestionObj.QuestionWPData.styleList);                       
                        QuestionObj.QuestionWPData.TablesInfo = lsttables;
                        // RemoveUnwantedStyleRecords receives the length of the extracted question
                        // text and runs only when that text is non-empty.
                        if (QuestionObj.QuestionWPData!=null && !string.IsNullOrEmpty(QuestionObj.ExtractedValues.QuestionText))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(QuestionObj.QuestionWPData, QuestionObj.ExtractedValues.QuestionText.Length);
                        }
                    }

                    // The answer block goes through the same steps as the question block, but its
                    // styles are trimmed against the length of the extracted rationale.
                    if (WpAnswerOffset - 16 > 0)
                    {                        
                        lsttables = new List<Table>();
                        reader.BaseStream.Seek(WpAnswerOffset - 16, System.IO.SeekOrigin.Begin);
                        QuestionObj.AnswerWPData = ReadWPData(reader,QuestionObj.AllVariables, QuestionSectionType.Answer);
                        if (QuestionObj.AnswerWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(QuestionObj.AnswerWPData);
                        }
                        QuestionObj.AnswerWPData.WPTextString = examViewUtilitiesObj.ExtractingTablesInfo(QuestionObj.AnswerWPData.WPTextString, QuestionSectionType.Answer.ToString(), (int)QuestionObj.AnswerWPData.NumTables, (int)QuestionObj.AnswerWPData.NumCells, QuestionObj.Type, QuestionObj.AnswerWPData.tableList, QuestionObj.AnswerWPData.cellList, ref lsttables, QuestionObj.AnswerWPData.objectList, QuestionObj.AnswerWPData.styleList);                        
                        QuestionObj.AnswerWPData.TablesInfo = lsttables;
                        if (QuestionObj.AnswerWPData!=null && !string.IsNullOrEmpty(QuestionObj.ExtractedValues.Rationale))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(QuestionObj.AnswerWPData, QuestionObj.ExtractedValues.Rationale.Length);
                        }
                    }
                }

                #endregion

                #region Narrative info
                // Narrative records directly follow the last question record, because
                // CurrentQuestionHeadPosition already points past it. Each is 320 bytes: 8 for two
                // IDs, 26 name, 251 reference, 2 filler, 2 single bytes, 3 filler, 4 block offset
                // and 24 for the six variable-group fields.
                for (int index = 0; index < TestHeaderInfo.NumNarratives; index++)
                {
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    ExamViewNarrative NarrativeObj = new ExamViewNarrative();
                    List<Table> lsttables = new List<Table>();
                    NarrativeObj.NarrativeId = reader.ReadInt32();
                    NarrativeObj.BankId = reader.ReadInt32();
                    NarrativeObj.Name = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(26));
                    NarrativeObj.Reference = examViewUtilitiesObj.GetDefaultString(reader.ReadBytes(251));
                    char[] TestNarrDummyData = reader.ReadChars(2);
                    NarrativeObj.ShowOnlyOnce = reader.ReadByte();
                    NarrativeObj.fixedWidth = reader.ReadByte();
                    char[] TestArrDummyData = reader.ReadChars(3);
                    // Stored like the other offsets, 16 past the position the code seeks to.
                    wpNarrativeOffset = reader.ReadInt32();
                    NarrativeObj.VarGroupRecord = new VariableFileGroupRecord();
                    NarrativeObj.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    NarrativeObj.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    NarrativeObj.VarGroupRecord.NumVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    NarrativeObj.VarGroupRecord.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                    // The position moves forward before the seeks below, so the next iteration
                    // starts at the following record.
                    CurrentQuestionHeadPosition = CurrentQuestionHeadPosition + 320;
                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, System.IO.SeekOrigin.Begin);
                        // As for questions, narratives and groups read a size word at the variable
                        // offset. That size includes its own 4 bytes, hence the -4. A size of 4 or
                        // less means there are no variables.
                        Int32 evsize = reader.ReadInt32();
                        if (evsize > 4)
                        {
                            NarrativeObj.AllVariables = ParseVariables(reader, evsize-4, NarrativeObj.VarGroupRecord.NumVariables);
                        }
                    }
                    // The narrative block is read without checking that the offset is above 16, so
                    // every narrative record must carry a valid block position.
                    reader.BaseStream.Seek(wpNarrativeOffset - 16, System.IO.SeekOrigin.Begin);
                    NarrativeObj.NarrativeWPData = ReadWPData(reader,NarrativeObj.AllVariables, QuestionSectionType.Narrative);
                    if (NarrativeObj.NarrativeWPData.NumCells > 0)
                    {
                        ExamViewUtilities.UpdateHorizontalAlignment(NarrativeObj.NarrativeWPData);
                    }
                    // A fresh utilities instance is created for each narrative before table
                    // extraction.
                    examViewUtilitiesObj = new ExamViewUtilities();
                    // Narratives pass QuestionType.Other as the type argument.
                    NarrativeObj.NarrativeWPData.WPTextString = examViewUtilitiesObj.ExtractingTablesInfo(NarrativeObj.NarrativeWPData.WPTextString, QuestionSectionType.Narrative.ToString(), (int)NarrativeObj.NarrativeWPData.NumTables, (int)NarrativeObj.NarrativeWPData.NumCells, QuestionType.Other, NarrativeObj.NarrativeWPData.tableList, NarrativeObj.NarrativeWPData.cellList, ref lsttables, NarrativeObj.NarrativeWPData.objectList, NarrativeObj.NarrativeWPData.styleList);
                    NarrativeObj.NarrativeWPData.TablesInfo = lsttables;
                    // Style trimming uses the length of the narrative text and is skipped when
                    // that text is empty.
                    if (NarrativeObj.NarrativeWPData!=null && !string.IsNullOrEmpty(NarrativeObj.NarrativeText))
                    {
                        ExamViewUtilities.RemoveUnwantedStyleRecords(NarrativeObj.NarrativeWPData, NarrativeObj.NarrativeText.Length);
                    }
                    // Unlike a question, a narrative is added only after all of its parsing has
                    // succeeded.
                    Narratives.Add(NarrativeObj);
                }
                #endregion

                #region Matching group info
                // Matching-group records follow the narratives. Each holds five 32-bit fields
                // (group ID, bank ID, choice count, column count and choices offset), then the
                // same six-field variable-group block that narratives use.
                for (int index = 0; index < TestHeaderInfo.NumMatchingGroups; index++)
                {
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    ExamViewMatchingGroups MatchingGroupsObj = new ExamViewMatchingGroups();
                    List<Table> lsttables = new List<Table>();
                    // Signed 32-bit values are cast to UInt64 and UInt32, so negative stored
                    // values wrap to large unsigned numbers.
                    MatchingGroupsObj.GroupID = (UInt64)reader.ReadInt32();
                    MatchingGroupsObj.BankId = (UInt32)reader.ReadInt32();
                    MatchingGroupsObj.NumChoices = reader.ReadInt32();
                    MatchingGroupsObj.NumColumns = reader.ReadInt32();
                    choicesOffset = reader.ReadInt32();
                    MatchingGroupsObj.VarGroupRecord = new VariableFileGroupRecord();
                    MatchingGroupsObj.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    MatchingGroupsObj.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    MatchingGroupsObj.VarGroupRecord.NumVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    MatchingGroupsObj.VarGroupRecord.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                    // Each matching-group record is 44 bytes.
                    CurrentQuestionHeadPosition = CurrentQuestionHeadPosition + 44;
                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, System.IO.SeekOrigin.Begin);
                        Int32 evsize = reader.ReadInt32();
                        if (evsize > 4)
                        {
                            MatchingGroupsObj.AllVariables = ParseVariables(reader, evsize-4, MatchingGroupsObj.VarGroupRecord.NumVariables);
                        }
                    }
                    // The choices block is read without a presence test, so each group record
                    // needs a valid choices offset.
                    reader.BaseStream.Seek(choicesOffset - 16, System.IO.SeekOrigin.Begin);
                    MatchingGroupsObj.MatchingWPData = ReadWPData(reader,MatchingGroupsObj.AllVariables, QuestionSectionType.MatchingGroup);
                    if (MatchingGroupsObj.MatchingWPData.NumCells > 0)
                    {
                        ExamViewUtilities.UpdateHorizontalAlignment(MatchingGroupsObj.MatchingWPData);
                    }
                    examViewUtilitiesObj = new ExamViewUtilities();
                    MatchingGroupsObj.MatchingWPData.WPTextString = examViewUtilitiesObj.ExtractingTablesInfo(MatchingGroupsObj.MatchingWPData.WPTextString, QuestionSectionType.MatchingGroup.ToString(), (int)MatchingGroupsObj.MatchingWPData.NumTables, (int)MatchingGroupsObj.MatchingWPData.NumCells, QuestionType.Other, MatchingGroupsObj.MatchingWPData.tableList, MatchingGroupsObj.MatchingWPData.cellList, ref lsttables, MatchingGroupsObj.MatchingWPData.objectList, MatchingGroupsObj.MatchingWPData.styleList);
                    MatchingGroupsObj.MatchingWPData.TablesInfo = lsttables;
                    // The group's text is split into question text and answers using the group ID,
                    // the full Questions list and NumChoices. Questions is complete at this point
                    // because every question record is read before any group.
                    using (ExamViewUtilities EvUtils = new ExamViewUtilities())
                    {
                        string matchingGroupText = string.Empty;
                        if (MatchingGroupsObj.MatchingWPData != null)
                        {
                            matchingGroupText = MatchingGroupsObj.MatchingWPData.WPTextString;
                        }
                        Dictionary<string, object> matchingQueText = EvUtils.ExtractQuestionTextandAnswers(matchingGroupText, (long)MatchingGroupsObj.GroupID, Questions, MatchingGroupsObj.NumChoices);
                        EvUtils.AddingExtractedValuesToMatchingGroup(MatchingGroupsObj, matchingQueText);
                    }
                    // Style trimming runs after the extraction above and uses the length of the
                    // extracted question text.
                    if (MatchingGroupsObj.MatchingWPData != null && !string.IsNullOrEmpty(MatchingGroupsObj.ExtractedValues.QuestionText))
                    {
                        ExamViewUtilities.RemoveUnwantedStyleRecords(MatchingGroupsObj.MatchingWPData, MatchingGroupsObj.ExtractedValues.QuestionText.Length);
                    }
                    MatchingGroups.Add(MatchingGroupsObj);
                }
                #endregion

                #region Instructions ,headers and footers
                // Instruction, header and footer blocks follow the matching groups back to back. A
                // present block starts with a 32-bit size that includes its own 4 bytes, so the
                // running position moves by that size and size minus 4 bytes are read. A slot
                // whose flag is false consumes nothing, but an empty object is still added, so
                // Instructions, Headers and Footers gain 14, 3 and 2 entries.
                int ReadDataSize = 0;

                for (int index = 0; index < GRAPH_EQ_FUNCR; index++)
                {
                    ExamViewInstructions InstructionsObj = new ExamViewInstructions();
                    ReadDataSize = 0;
                    // The seek brings the stream back from wherever the previous payload read left
                    // it.
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    if (TestHeaderInfo.HasWPInstruction[index])
                    {
                        ReadDataSize = reader.ReadInt32();
                        CurrentQuestionHeadPosition += ReadDataSize;
                        // ReadBytesWithin caps the read at the bytes left in the stream, so a
                        // block that is cut short yields a shorter array.
                        byte[] EvData = ReadBytesWithin(reader, ReadDataSize - 4);

                        // The raw bytes go through Encrypt, the same step ReadWPData applies to
                        // word-processor blocks, and the result replaces them.
                        EvData = Encrypt(EvData);

                        // Only blocks of at least 60 bytes are stored. A smaller block is still
                        // consumed, so a size of 40 moves the position by 40 and leaves
                        // InstructionData unset.
                        if (ReadDataSize >= 60)
                        {
                            InstructionsObj.InstructionData = ConvertByteArrayToString(EvData);
                        }
                    }
                    Instructions.Add(InstructionsObj);
                }

                // The three header slots repeat the instruction logic, using HasHeader.
                for (int index = 0; index < 3; index++)
                {
                    ExamViewHeaders HeaderObj = new ExamViewHeaders();
                    ReadDataSize = 0;
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    if (TestHeaderInfo.HasHeader[index])
                    {
                        ReadDataSize = reader.ReadInt32();
                        CurrentQuestionHeadPosition += ReadDataSize;
                        byte[] EvData = ReadBytesWithin(reader, ReadDataSize - 4);

                        EvData = Encrypt(EvData);

                        if (ReadDataSize >= 60)
                        {
                            HeaderObj.HeaderData = ConvertByteArrayToString(EvData);
                        }
                    }
                    Headers.Add(HeaderObj);
                }

                // The two footer slots repeat it again, using HasFooter.
                for (int index = 0; index < 2; index++)
                {
                    ExamViewFooters FooterObj = new ExamViewFooters();
                    ReadDataSize = 0;
                    reader.BaseStream.Seek(CurrentQuestionHeadPosition, SeekOrigin.Begin);
                    if (TestHeaderInfo.HasFooter[index])
                    {
                        ReadDataSize = reader.ReadInt32();
                        CurrentQuestionHeadPosition += ReadDataSize;
                        byte[] EvData = ReadBytesWithin(reader, ReadDataSize - 4);

                        EvData = Encrypt(EvData);

                        if (ReadDataSize >= 60)
                        {
                            FooterObj.FooterData = ConvertByteArrayToString(EvData);
                        }
                    }
                    Footers.Add(FooterObj);
                }

                // Linking variable names to testlevel variable objects
                using (ExamViewUtilities evUtil = new ExamViewUtilities())
                {
                    // Runs after every question and narrative has been loaded, because it is given
                    // both complete lists.
                    evUtil.HandleLinkedVariableNames(Questions, Narratives);
                }
                #endregion
            }
            catch (Exception innerExObj)
            {
                // Every failure, including CheckCount's InvalidDataException, is written to the
                // console and rethrown to the caller.
                System.Console.Out.WriteLine("Error reading tst " + innerExObj.ToString());
                // A bare throw passes the same exception to the caller with its original stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Reads one size-prefixed word-processor block from the reader's current position and
        /// returns it as a WordProcessorData. The 32-bit size counts its own 4 bytes; the remaining
        /// bytes go through Encrypt and are parsed from a MemoryStream. A 56-byte header of
        /// fourteen 32-bit values gives the text length and the count of each record kind, and the
        /// sections follow in a fixed order, with their starts computed from those counts. Embedded
        /// objects become pictures, fields, hyperlinks, variables, equations and graphs, and
        /// AllVariables resolves variable, equation and graph content.
        /// </summary>
        private WordProcessorData ReadWPData(BinaryReader reader, ExamViewVariables[] AllVariables, QuestionSectionType objtype)
        {
            // Shared scratch buffer for fixed-size reads. Several sections replace it with a
            // buffer of another size, and the table section resets it to 4 bytes.
            byte[] Data4 = new byte[sizeof(int)];
            ExamViewUtilities examViewUtilitiesObj = new ExamViewUtilities();
            long EvSize = reader.ReadInt32();
            // A size below 4 gives a negative count, which BinaryReader.ReadBytes rejects with an
            // ArgumentOutOfRangeException.
            byte[] EvDataBlock = ReadBytesWithin(reader, (int)EvSize - 4);
            EvDataBlock = Encrypt(EvDataBlock);

            // At the end of the block, MemoryStream.Read returns fewer bytes than asked instead of
            // throwing, so a short block leaves earlier bytes in Data4 for the next conversion.
            MemoryStream inputStream = new MemoryStream(EvDataBlock);

            WordProcessorData objWordProcessData = new WordProcessorData();
            #region Reading Word Processor Data From Disk

            objWordProcessData.WPblockSize = EvSize;

            // The fourteen header words are read in this order and sit at block positions 0 to 52.
            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.DataVersion = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.TextLength = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumRulers = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumRulerData = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumStyles = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumStyleData = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumFontNames = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumStyleSheets = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumSections = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumTables = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumCells = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.NumObjects = BitConverter.ToInt32(Data4, 0);

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.WideChars = BitConverter.ToInt32(Data4, 0) > 0;

            inputStream.Read(Data4, 0, sizeof(System.Int32));
            objWordProcessData.ContentFlags = BitConverter.ToInt32(Data4, 0);

            // Each count times its record size must fit in the decoded block. For example, 100
            // cells at 52 bytes need 5200 bytes, so a 4000-byte block throws InvalidDataException
            // before any array is allocated.
            long blockLength = EvDataBlock.Length;
            CheckCount(objWordProcessData.TextLength, 1, blockLength);
            CheckCount(objWordProcessData.NumRulers, 12, blockLength);
            CheckCount(objWordProcessData.NumRulerData, 168, blockLength);
            CheckCount(objWordProcessData.NumStyles, 12, blockLength);
            CheckCount(objWordProcessData.NumStyleData, 24, blockLength);
            CheckCount(objWordProcessData.NumFontNames, 33, blockLength);
            CheckCount(objWordProcessData.NumSections, 144, blockLength);
            CheckCount(objWordProcessData.NumTables, 20, blockLength);
            CheckCount(objWordProcessData.NumCells, 52, blockLength);
            CheckCount(objWordProcessData.NumObjects, 72, blockLength);

            ////////////////////////////////////////////////////////////////////////////////////////////////////////
            //  Calculating the Offset positions
            ////////////////////////////////////////////////////////////////////////////////////////////////////
            long InputHeaderPosition = 60;
            // Each BackPositionStart value is the position just past the section it names, which
            // is where the next section starts. Positions are counted as if the 4-byte size word
            // still led the block, so every seek below subtracts 4; 60 is the 56 header bytes plus
            // that word. With TextLength 10, the text is read from block index 56, its terminator
            // sits at 66, and the ruler records start at 60 + 11 - 4 = 67.
            long BackPositionStartText = InputHeaderPosition + (objWordProcessData.TextLength + 1);   // adding one. String is Null terminated . . !!!!
            long BackPositionStartRulerRecord = BackPositionStartText + objWordProcessData.NumRulers * 12;
            long BackPositionStartRulerData = BackPositionStartRulerRecord + objWordProcessData.NumRulerData * 168;
            long BackPositionStartStyleRecord = BackPositionStartRulerData + objWordProcessData.NumStyles * 12;
            long BackPositionStartStyleData = BackPositionStartStyleRecord + objWordProcessData.NumStyleData * 24;
            long BackPositionStartFontName = BackPositionStartStyleData + objWordProcessData.NumFontNames * 33;
            // Style sheets take 60 bytes each. Nothing reads them; the section seek simply starts
            // past their region.
            long BackPositionStartStyleSheet = BackPositionStartFontName + objWordProcessData.NumStyleSheets * 60;
            long BackPositionStartSection = BackPositionStartStyleSheet + objWordProcessData.NumSections * 144;
            long BackPositionStartTableRecord = BackPositionStartSection + objWordProcessData.NumTables * 20;
            long BackPositionStartCell = BackPositionStartTableRecord + objWordProcessData.NumCells * 52;
            long BackPositionStartTObject = BackPositionStartCell + objWordProcessData.NumObjects * 72;

            #region  Copy the strings
            // Encoding.Default depends on the runtime: it is the system ANSI code page on .NET
            // Framework and UTF-8 on .NET Core and later, so the same bytes can decode
            // differently.
            inputStream.Seek((int)(InputHeaderPosition - 4), System.IO.SeekOrigin.Begin);
            byte[] TextString = new byte[objWordProcessData.TextLength];
            inputStream.Read(TextString, 0, (int)objWordProcessData.TextLength);
            objWordProcessData.WPTextString = System.Text.Encoding.Default.GetString(TextString);
            #endregion

            #region Copy the Ruler Records
            // Ruler records are 12 bytes: begin position, data index, style-sheet ID and 2 filler
            // bytes.
            inputStream.Seek((int)BackPositionStartText - 4, System.IO.SeekOrigin.Begin);

            objWordProcessData.rulerList = new RulerRecord[(int)objWordProcessData.NumRulers];
            for (int index = 0; index < objWordProcessData.NumRulers; index++)
            {
                objWordProcessData.rulerList[index] = new RulerRecord();

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.rulerList[index].beginPos = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.rulerList[index].dataIndex = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerList[index].styleSheetID = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
            }
            #endregion

            #region Copy the ruler Data
            // Ruler data records are 168 bytes: 8 for the margin and justification words, 4 flags,
            // 12 border, 4 shading, 12 for six spacing and tab words, and 128 for 32 tab stops of
            // 4 bytes each.
            inputStream.Seek((int)(BackPositionStartRulerRecord - 4), System.IO.SeekOrigin.Begin);
            objWordProcessData.rulerDataList = new RulerDataRecord[objWordProcessData.NumRulerData];
            for (int rlcnt = 0; rlcnt < objWordProcessData.NumRulerData; rlcnt++)
            {
                objWordProcessData.rulerDataList[rlcnt] = new RulerDataRecord();
                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].left = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].right = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].first = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].just = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.rulerDataList[rlcnt].rulerFlags = BitConverter.ToUInt32(Data4, 0);

                objWordProcessData.rulerDataList[rlcnt].border = new BorderRecord();

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.left = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.top = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.right = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.bottom = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.middle = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].border.gap = BitConverter.ToUInt16(Data4, 0);

                objWordProcessData.rulerDataList[rlcnt].shading = new ShadingRecord();

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].shading.patternType = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.rulerDataList[rlcnt].shading.foreColor = Data4[0];

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.rulerDataList[rlcnt].shading.backColor = Data4[0];

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].spaceBefore = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].spaceAfter = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].spaceType = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].spaceValue = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].defaultTab = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.rulerDataList[rlcnt].numTabs = BitConverter.ToInt16(Data4, 0);

                // All 32 tab slots are read whatever numTabs holds, which keeps the record size
                // fixed.
                objWordProcessData.rulerDataList[rlcnt].tab = new TabRecord[32];

                for (int index2 = 0; index2 < 32; index2++)
                {
                    objWordProcessData.rulerDataList[rlcnt].tab[index2] = new TabRecord();
                    inputStream.Read(Data4, 0, 2);
                    objWordProcessData.rulerDataList[rlcnt].tab[index2].position = BitConverter.ToInt16(Data4, 0);

                    inputStream.Read(Data4, 0, 1);
                    objWordProcessData.rulerDataList[rlcnt].tab[index2].verb = (char)Data4[0];

                    inputStream.Read(Data4, 0, 1);
                    objWordProcessData.rulerDataList[rlcnt].tab[index2].leader = (char)Data4[0];
                }
                // Border info and a shading brush are derived from the raw records as soon as each
                // ruler is read.
                objWordProcessData.rulerDataList[rlcnt].borderInfo = examViewUtilitiesObj.GetBorderInfo(objWordProcessData.rulerDataList[rlcnt].border);
                objWordProcessData.rulerDataList[rlcnt].shadingBrush = examViewUtilitiesObj.MakeShadingBrush(objWordProcessData.rulerDataList[rlcnt].shading);
            }
            #endregion

            #region Style Record
            // Style records are 12 bytes: begin position, data index, style-sheet index and 2
            // filler bytes. CellIndex starts at -1 for every style.
            inputStream.Seek((int)(BackPositionStartRulerData - 4), System.IO.SeekOrigin.Begin);

            objWordProcessData.styleList = new StyleRecord[objWordProcessData.NumStyles];
            for (int rlcnt = 0; rlcnt < objWordProcessData.NumStyles; rlcnt++)
            {
                objWordProcessData.styleList[rlcnt] = new StyleRecord();
                inputStream.Read(Data4, 0, 4);
                objWordProcessData.styleList[rlcnt].beginPos = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.styleList[rlcnt].dataIndex = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.styleList[rlcnt].styleSheetIndex = BitConverter.ToUInt16(Data4, 0);
                inputStream.Read(Data4, 0, 2);
                objWordProcessData.styleList[rlcnt].CellIndex = -1;
            }
            #endregion

            #region Transfer the Style Data Block
            // Style data records are 24 bytes: point size, 2 filler bytes, face, font-name index,
            // weight, four single-byte font fields and text color.
            inputStream.Seek((int)(BackPositionStartStyleRecord - 4), System.IO.SeekOrigin.Begin);

            objWordProcessData.styleDataList = new StyleDataRecord[objWordProcessData.NumStyleData];
            for (int rlcnt = 0; rlcnt < objWordProcessData.NumStyleData; rlcnt++)
            {
                objWordProcessData.styleDataList[rlcnt] = new StyleDataRecord();
                inputStream.Read(Data4, 0, 2);
                objWordProcessData.styleDataList[rlcnt].pointSize = BitConverter.ToInt16(Data4, 0);
                inputStream.Read(Data4, 0, 2);

                inputStream.Read(Data4, 0, 4);

                objWordProcessData.styleDataList[rlcnt].face = (Textface)BitConverter.ToUInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.styleDataList[rlcnt].fontNameIndex = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.styleDataList[rlcnt].lfWeight = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.styleDataList[rlcnt].lfPitchAndFamily = (char)Data4[0];

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.styleDataList[rlcnt].lfCharSet = (char)Data4[0];

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.styleDataList[rlcnt].lfOutPrecision = (char)Data4[0];

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.styleDataList[rlcnt].lfQuality = (char)Data4[0];

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.styleDataList[rlcnt].textColor = BitConverter.ToInt32(Data4, 0);
            }
            #endregion

            #region     Copy font name list
            // Font names are fixed 33-byte fields. Data4 is replaced by a 33-byte buffer here, and
            // the 4-byte section reads that follow decode only its first 4 bytes.
            inputStream.Seek((int)(BackPositionStartStyleData - 4), System.IO.SeekOrigin.Begin);
            objWordProcessData.fontName = new string[objWordProcessData.NumFontNames];
            for (int index = 0; index < objWordProcessData.NumFontNames; index++)
            {
                Data4 = new byte[33];
                inputStream.Read(Data4, 0, 33);
                // The name goes through ConvertByteArrayToString and then GetString, as the
                // fixed-width strings in the object parsers also do.
                objWordProcessData.fontName[index] = (GetString(ConvertByteArrayToString(Data4)));
            }

            #endregion

            #region    Transfer the sectionList Records
            // Section records are 144 bytes: 4 begin position, 16 paper rectangle, 44 for eleven
            // 32-bit settings, and 40 each for the ten left and ten right column edges. Seeking to
            // the style-sheet end steps over the whole style-sheet region.
            inputStream.Seek((int)(BackPositionStartStyleSheet - 4), System.IO.SeekOrigin.Begin);
            objWordProcessData.sectionList = new SectionRecord[objWordProcessData.NumSections];

            for (int index = 0; index < objWordProcessData.NumSections; index++)
            {
                objWordProcessData.sectionList[index] = new SectionRecord();
                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].beginPos = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].paperRect.left = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].paperRect.top = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].paperRect.right = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].paperRect.bottom = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].flags = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].topMargin = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].bottomMargin = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].orientation = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].sectionTop = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                // Two of the eleven settings are booleans stored as 32-bit words, true only when
                // above zero.
                objWordProcessData.sectionList[index].equalColumnWidth = BitConverter.ToInt32(Data4, 0) > 0;

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].lineBetween = BitConverter.ToInt32(Data4, 0) > 0;

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].columnGap = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].verticalGap = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].numColumns = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.sectionList[index].sectionType = BitConverter.ToInt32(Data4, 0);

                objWordProcessData.sectionList[index].columnLeft = new int[10];

                for (int icnt = 0; icnt < 10; icnt++)
                {
                    inputStream.Read(Data4, 0, 4);
                    objWordProcessData.sectionList[index].columnLeft[icnt] = BitConverter.ToInt32(Data4, 0);
                }

                objWordProcessData.sectionList[index].columnRight = new int[10];

                for (int icnt1 = 0; icnt1 < 10; icnt1++)
                {
                    inputStream.Read(Data4, 0, 4);
                    objWordProcessData.sectionList[index].columnRight[icnt1] = BitConverter.ToInt32(Data4, 0);
                }
            }
            #endregion

            #region Table Record
            Data4 = new byte[sizeof(Int32)];
            // Table records are 20 bytes: begin position, flags, start cell, end cell, style ID
            // and 2 filler bytes.
            inputStream.Seek((int)(BackPositionStartSection - 4), System.IO.SeekOrigin.Begin);
            objWordProcessData.tableList = new TableRecord[(int)objWordProcessData.NumTables];
            for (int index = 0; index < objWordProcessData.NumTables; index++)
            {
                objWordProcessData.tableList[index] = new TableRecord();
                inputStream.Read(Data4, 0, sizeof(Int32));
                objWordProcessData.tableList[index].beginPos = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, sizeof(Int32));
                objWordProcessData.tableList[index].flags = ((TableFlags)BitConverter.ToInt32(Data4, 0));

                inputStream.Read(Data4, 0, sizeof(Int32));
                objWordProcessData.tableList[index].startCell = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, sizeof(Int32));
                objWordProcessData.tableList[index].endCell = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.tableList[index].styleID = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
            }
            #endregion

            #region     Copying the cells recordsec
            Data4 = new byte[sizeof(Int32)];
            // Cell records are 52 bytes: 4 begin position, 12 border, 4 shading, 4 flags, 4
            // vertical position, 4 for offset and justification, 14 for seven size and gap words,
            // 4 selection flag and 2 filler bytes.
            inputStream.Seek((int)(BackPositionStartTableRecord - 4), System.IO.SeekOrigin.Begin);

            objWordProcessData.cellList = new CellRecord[(int)objWordProcessData.NumCells];

            for (int index = 0; index < objWordProcessData.NumCells; index++)
            {
                objWordProcessData.cellList[index] = new CellRecord();
                inputStream.Read(Data4, 0, sizeof(Int32));
                objWordProcessData.cellList[index].beginPos = BitConverter.ToInt32(Data4, 0);

                objWordProcessData.cellList[index].border = new BorderRecord();

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.left = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.top = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.right = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.bottom = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.middle = BitConverter.ToUInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].border.gap = BitConverter.ToUInt16(Data4, 0);


                objWordProcessData.cellList[index].shading = new ShadingRecord();

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].shading.patternType = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.cellList[index].shading.foreColor = Data4[0];

                inputStream.Read(Data4, 0, 1);
                objWordProcessData.cellList[index].shading.backColor = Data4[0];

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.cellList[index].flags = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.cellList[index].vPosition = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].xOffset = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].just = BitConverter.ToInt16(Data4, 0);
                // The same justification word is also cast to VerticalAlignment, so just and
                // vAlignment hold one stored value.
                objWordProcessData.cellList[index].vAlignment = (VerticalAlignment)objWordProcessData.cellList[index].just;

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].cellHeight = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].hPosition = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].cellWidth = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].topGap = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].horizGap = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].fixedHeight = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 2);
                objWordProcessData.cellList[index].textHeight = BitConverter.ToInt16(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.cellList[index].isSelected = BitConverter.ToInt32(Data4, 0) > 0;

                inputStream.Read(Data4, 0, 2);

                objWordProcessData.cellList[index].borderInfo = examViewUtilitiesObj.GetBorderInfo(objWordProcessData.cellList[index].border);
                objWordProcessData.cellList[index].shadingBrush = examViewUtilitiesObj.MakeShadingBrush(objWordProcessData.cellList[index].shading);
            }
            #endregion

            #region Copying the object Records
            // Object records are 72 bytes: 4 begin position, 16 frame, 16 margins and nine 32-bit
            // fields ending with objectData, the position of the object's payload. CellIndex
            // starts at -1 for every object.
            objWordProcessData.objectList = new ObjectRecord[(int)objWordProcessData.NumObjects];
            Data4 = new byte[4];

            inputStream.Seek((int)(BackPositionStartCell - 4), System.IO.SeekOrigin.Begin); //go to the bginning of the object

            int hpos;

            for (int index = 0; index < objWordProcessData.NumObjects; index++)
            {
                objWordProcessData.objectList[index] = new ObjectRecord();
                objWordProcessData.objectList[index].CellIndex = -1;

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].beginPos = BitConverter.ToInt32(Data4, 0);

                objWordProcessData.objectList[index].frameRect = new RECT();

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].frameRect.left = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].frameRect.top = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].frameRect.right = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].frameRect.bottom = BitConverter.ToInt32(Data4, 0);

                objWordProcessData.objectList[index].margins = new RECT();

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].margins.left = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].margins.top = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].margins.right = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].margins.bottom = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].flags = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].objType = (ObjectType)BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].baseLine = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].minWidth = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].minHeight = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].maxWidth = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].maxHeight = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, 4);
                objWordProcessData.objectList[index].ObjectProc = BitConverter.ToInt32(Data4, 0);

                inputStream.Read(Data4, 0, sizeof(uint));
                objWordProcessData.objectList[index].objectData = BitConverter.ToUInt32(Data4, 0);

                // The record position is saved so that the loop can return here after reading the
                // payload elsewhere in the block.
                hpos = (int)inputStream.Position;

                // objectData is a block position counted with the size word, hence the -4; a value
                // of 4 or less means there is no payload. The payload starts with its own 32-bit
                // length, which is checked against the whole stream before the array is allocated.
                if (objWordProcessData.objectList[index].objectData > 4)   //Extract the embedded obj data
                {
                    inputStream.Seek((int)((long)objWordProcessData.objectList[index].objectData - 4), System.IO.SeekOrigin.Begin);
                    inputStream.Read(Data4, 0, 4);

                    long newArraySize = BitConverter.ToInt32(Data4, 0);
                    CheckCount(newArraySize, 1, inputStream.Length);
                    WPOBJCONVERT Objconv = new WPOBJCONVERT();
                    Objconv.oldBlock = new byte[newArraySize];
                    inputStream.Read(Objconv.oldBlock, 0, (int)newArraySize);

                    // Object types not listed here keep only their record; their payload is read
                    // but not parsed.
                    switch (objWordProcessData.objectList[index].objType)
                    {
                        case ObjectType.PICTURE:
                            objWordProcessData.objectList[index].PictureObject = ParseEVPictureObject(Objconv.oldBlock);
                            break;
                        case ObjectType.FIELD:
                            objWordProcessData.objectList[index].FieldObject = ParseEVFieldObject(Objconv.oldBlock);
                            break;
                        case ObjectType.HYPERLINK:
                            objWordProcessData.objectList[index].HyperlinkObject = ParseEVHyperlinkObject(Objconv.oldBlock);
                            break;
                        case ObjectType.VARIABLE:
                            string variableObjText = ConvertByteArrayToString(Objconv.oldBlock);
                            // ExtractingVariableInfo is called when there are variables or the
                            // payload text is non-empty. It receives the object index along with
                            // the whole WordProcessorData.
                            if (AllVariables != null || !string.IsNullOrEmpty(variableObjText))
                            {
                                ExamViewUtilities.ExtractingVariableInfo(AllVariables, objWordProcessData, index, variableObjText);
                            }
                            break;
                        case ObjectType.EQUATION:
                        case ObjectType.EQUATION5:
                            {
                                WPEquation objWpEq = new WPEquation();
                                // The draw rectangle is taken from the object record before
                                // parsing, and ParseEVEquationObject produces the equation bitmap
                                // using the same variables.
                                objWpEq.objEQRect = objWpEq.GetEquationDrawRect(objWordProcessData.objectList[index]);
                                objWordProcessData.objectList[index].EquationObject = ParseEVEquationObject(Objconv.oldBlock, objWpEq, AllVariables);
                            }
                            break;
                        case ObjectType.GRAPH:
                        case ObjectType.GRAPH5:
                            {
                                // The graph is parsed first and then rendered to a bitmap sized
                                // from the object record, evaluated against AllVariables.
                                objWordProcessData.objectList[index].GraphObject = ParseEVGraphObject(Objconv.oldBlock);
                                WPGraph objWpGraph = new WPGraph();
                                objWpGraph.objGraphRect = objWpGraph.GetGraphDrawRect(objWordProcessData.objectList[index]);
                                objWordProcessData.objectList[index].GraphObject.graphBitmap = objWpGraph.ConvertGraphObjectToBitmap(objWordProcessData.objectList[index].GraphObject, AllVariables);
                            }
                            break;
                    }
                }
                // The stream goes back to the record table so the next object record is read in
                // sequence.
                inputStream.Seek(hpos, System.IO.SeekOrigin.Begin);
            }
            #endregion           

            // Placeholders are added only after every object has been parsed, and the section type
            // is passed along.
            ExamViewUtilities.AddingObjectPlaceHolders(objtype, objWordProcessData);
            #endregion

            return objWordProcessData;
        }

        #region Parse EV picture object
        /// <summary>
        /// Parses a picture payload. A 12-byte header holds format type, format flags, ideal width
        /// and ideal height. When flag bit 1 is set, a 32-bit description length and that many
        /// description bytes follow, and the header grows by 4 plus that length. dataSize is what
        /// the block holds beyond the header, so a 1000-byte block with a 20-byte description gives
        /// 1000 - 36 = 964. BMP data becomes a bitmap built from its info header, metafile data a
        /// Metafile, and any other format stays raw bytes.
        /// </summary>
        private ExamViewPicture ParseEVPictureObject(byte[] EVPictureBlock)
        {
            MemoryStream inputBlock = new MemoryStream(EVPictureBlock);

            Byte[] Data4;
            string DescString;

            ExamViewPicture objEvPicture = new ExamViewPicture();

            int PictureCompareSize = 12;
            long offset = 0;

            Data4 = new byte[sizeof(short)];
            inputBlock.Read(Data4, 0, sizeof(short));
            objEvPicture.formatType = BitConverter.ToInt16(Data4, 0);

            Data4 = new byte[sizeof(short)];
            inputBlock.Read(Data4, 0, sizeof(short));
            objEvPicture.formatFlags = BitConverter.ToInt16(Data4, 0);

            Data4 = new byte[sizeof(int)];
            inputBlock.Read(Data4, 0, sizeof(int));
            objEvPicture.idealWidth = BitConverter.ToInt32(Data4, 0);

            Data4 = new byte[sizeof(int)];
            inputBlock.Read(Data4, 0, sizeof(int));
            objEvPicture.idealHeight = BitConverter.ToInt32(Data4, 0);

            if ((objEvPicture.formatFlags & 1) > 0)
            {
                Data4 = new byte[sizeof(int)];
                inputBlock.Read(Data4, 0, sizeof(int));
                offset = BitConverter.ToInt32(Data4, 0);

                // The description length is checked against the block size before allocation; a
                // negative length throws InvalidDataException.
                CheckCount(offset, 1, EVPictureBlock.Length);
                Data4 = new byte[offset];
                inputBlock.Read(Data4, 0, (int)offset);
                DescString = ConvertByteArrayToString(Data4);

                PictureCompareSize = PictureCompareSize + (int)offset + 4;
            }

            objEvPicture.dataSize = EVPictureBlock.Length - PictureCompareSize;

            if (objEvPicture.formatType == (int)ExamViewPictureFormat.pictureTypeBMP)
            {
                objEvPicture.pDIB = new PDIB();

                // The info header is read field by field, 40 bytes in all, before the pixel
                // buffer.
                Data4 = new byte[sizeof(uint)];
                inputBlock.Read(Data4, 0, sizeof(uint));
                objEvPicture.pDIB.biSize = BitConverter.ToUInt32(Data4, 0);

                Data4 = new byte[sizeof(int)];
                inputBlock.Read(Data4, 0, sizeof(int));
                objEvPicture.pDIB.biWidth = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(int)];
                inputBlock.Read(Data4, 0, sizeof(int));
                objEvPicture.pDIB.biHeight = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(ushort)];
                inputBlock.Read(Data4, 0, sizeof(ushort));
                objEvPicture.pDIB.biPlanes = BitConverter.ToUInt16(Data4, 0);

                Data4 = new byte[sizeof(ushort)];
                inputBlock.Read(Data4, 0, sizeof(ushort));
                objEvPicture.pDIB.biBitCount = BitConverter.ToUInt16(Data4, 0);

                Data4 = new byte[sizeof(uint)];
                inputBlock.Read(Data4, 0, sizeof(uint));
                objEvPicture.pDIB.biCompression = BitConverter.ToUInt32(Data4, 0);

                Data4 = new byte[sizeof(uint)];
                inputBlock.Read(Data4, 0, sizeof(uint));
                objEvPicture.pDIB.biSizeImage = BitConverter.ToUInt32(Data4, 0);

                Data4 = new byte[sizeof(int)];
                inputBlock.Read(Data4, 0, sizeof(int));
                objEvPicture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(int)];
                inputBlock.Read(Data4, 0, sizeof(int));
                objEvPicture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(uint)];
                inputBlock.Read(Data4, 0, sizeof(uint));
                objEvPicture.pDIB.biClrUsed = BitConverter.ToUInt32(Data4, 0);

                Data4 = new byte[sizeof(uint)];
                inputBlock.Read(Data4, 0, sizeof(uint));
                objEvPicture.pDIB.biClrImportant = BitConverter.ToUInt32(Data4, 0);

                // The pixel buffer is dataSize bytes and goes to ConvertRawDataToBitMap with the
                // width, height, bit count and colors-used values from the info header.
                byte[] buf = new byte[objEvPicture.dataSize];
                inputBlock.Read(buf, 0, (int)objEvPicture.dataSize);

                ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();

                objEvPicture.pDIB.ImageBitmap = objExamViewUtilities.ConvertRawDataToBitMap(buf, (int)objEvPicture.pDIB.biWidth, (int)objEvPicture.pDIB.biHeight, objEvPicture.pDIB.biBitCount, (int)objEvPicture.pDIB.biClrUsed);
            }
            else if (objEvPicture.formatType == (int)ExamViewPictureFormat.pictureTypeMeta)
            {
                byte[] buf = new byte[objEvPicture.dataSize];
                inputBlock.Read(buf, 0, (int)objEvPicture.dataSize);
                // The metafile is built from an in-memory copy of the payload bytes.
                Stream mstream = new MemoryStream(buf);
                Metafile pMetaFile = new Metafile(mstream);
                objEvPicture.pMetaFile = pMetaFile;
            }
            else
            {
                byte[] buf = new byte[objEvPicture.dataSize];
                inputBlock.Read(buf, 0, (int)objEvPicture.dataSize);
                // Other formats keep their payload bytes uninterpreted in pUnknown.
                objEvPicture.pUnknown = buf;
            };
            return objEvPicture;
        }
        #endregion

        #region Parse EV Equation object
        /// <summary>
        /// Parses an equation payload. It starts with a 32-bit DataSize and that many bytes of
        /// equation data, then a fixed 21-byte condition, a 32-bit alt-text length and the alt
        /// text, 4 more bytes, and a 32-bit preferences size. For DataSize 100 and 8 alt-text
        /// bytes, the condition is at 104, the alt-text length at 125, the text at 129 to 136 and
        /// the preferences size at 141. The header is unpacked from position 4, the preferences
        /// from that size word, and the drawing data from 4 bytes before where the header ended.
        /// </summary>
        private ExamViewEquation ParseEVEquationObject(byte[] EqBlock, WPEquation objWPEq, ExamViewVariables[] AllVariables)
        {
            MemoryStream inputBlock = new MemoryStream(EqBlock);
            ExamViewEquation objEvEquation = new ExamViewEquation();
            EquationRecord objEvEqRecord = new EquationRecord();
            Byte[] Data4;
            long Position = inputBlock.Position;

            try
            {
                // Version 5 is set on the WPEquation before any unpacking.
                objWPEq.fVersion = 5;

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, sizeof(Int32));
                Int32 DataSize = BitConverter.ToInt32(Data4, 0);
                objEvEqRecord.DataSize = DataSize;

                // The condition length is fixed, so the condition is always read.
                int ConditionLength = 21;

                objEvEqRecord.condition = string.Empty;

                if (ConditionLength > 0)
                {
                    Data4 = new byte[ConditionLength];
                    inputBlock.Seek(DataSize + 4, SeekOrigin.Begin);
                    inputBlock.Read(Data4, 0, ConditionLength);
                    objEvEqRecord.condition = ConvertByteArrayToString(Data4);
                }

                inputBlock.Seek(DataSize + ConditionLength + 4, SeekOrigin.Begin);
                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, sizeof(Int32));
                Int32 altTextLength = BitConverter.ToInt32(Data4, 0);

                if (altTextLength > 0)
                {
                    // Only a positive length reaches CheckCount, which rejects one longer than the
                    // whole payload.
                    CheckCount(altTextLength, 1, EqBlock.Length);
                    Data4 = new byte[altTextLength];
                    inputBlock.Read(Data4, 0, altTextLength);
                    objEvEquation.altText = ConvertByteArrayToString(Data4);
                }

                // forwardSeekLength is the position of the preferences size word; it is also
                // passed to InitNUnpackDrawingEQ.
                int forwardSeekLength = sizeof(Int32) + DataSize + ConditionLength + sizeof(Int32) + sizeof(Int32);

                if (altTextLength > 0)
                {
                    forwardSeekLength = forwardSeekLength + altTextLength;
                }

                inputBlock.Seek(forwardSeekLength, SeekOrigin.Begin);

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, sizeof(Int32));
                int EvSize = BitConverter.ToInt32(Data4, 0);
                int PicCompSize = 244;

                int tempSize = EvSize - PicCompSize;

                inputBlock.Seek(4, SeekOrigin.Begin);

                objWPEq.UnpackEquationHeader(objEvEqRecord, inputBlock);
                Position = inputBlock.Position;

                // For an alt-text length that is not negative, this is the same position as
                // forwardSeekLength, so UnpackPrefs starts at the size word just read.
                inputBlock.Seek(DataSize + ConditionLength + altTextLength + sizeof(Int32) + sizeof(Int32) + sizeof(Int32), SeekOrigin.Begin);

                // A preferences size of zero or less falls back to default preferences.
                if (EvSize > 0)
                {
                    objWPEq.UnpackPrefs(objEvEqRecord, inputBlock);
                }
                else
                {
                    objWPEq.SetDefaultPreferences(objEvEqRecord);
                }

                // Drawing data is unpacked starting 4 bytes before the point where header
                // unpacking stopped.
                Position = Position - sizeof(Int32);
                inputBlock.Seek(Position, SeekOrigin.Begin);
                objEvEquation.equationBitmap = objWPEq.InitNUnpackDrawingEQ(objEvEqRecord, inputBlock, forwardSeekLength, Position, AllVariables);
                objEvEquation.isDisplayed = objWPEq.IsEquationDisplayed(objEvEqRecord.condition);
                objEvEquation.eqRecord = objEvEqRecord;
            }
            catch (Exception exObj)
            {
                // throw exObj rethrows the same object but restarts its stack trace at this line,
                // unlike a bare throw.
                throw exObj;
            }
            return objEvEquation;
        }
        #endregion

        #region Parse EV Graph object
        /// <summary>
        /// Parses a graph payload. The header holds a version, four 16-byte coordinate strings, a
        /// 1001-byte alt text, 3 filler bytes, type, equation count and flags, two 104-byte axis
        /// records and three display words. Equations start at byte 1512 whatever the header
        /// consumed, each in a 1060-byte slot whose first 80 bytes are common fields; the rest
        /// depend on equationType. A picture equation also carries a bitmap header and pixel bytes
        /// after its slot, which moves every later slot.
        /// </summary>
        private ExamViewGraph ParseEVGraphObject(byte[] GraphBlock)
        {
            Byte[] Data4 = new byte[sizeof(Int32)];
            int hpos = 0;
            int questionSectionoffset = 1512; //1512 offset for unpacking equations

            MemoryStream inputBlock = new MemoryStream(GraphBlock);

            ExamViewGraph objEvGraph = new ExamViewGraph();

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.dataVersion = (ulong)BitConverter.ToInt32(Data4, 0);

            Data4 = new byte[16];
            inputBlock.Read(Data4, 0, 16);
            objEvGraph.centerX = GetString(ConvertByteArrayToString(Data4));

            inputBlock.Read(Data4, 0, 16);
            objEvGraph.centerY = GetString(ConvertByteArrayToString(Data4));

            inputBlock.Read(Data4, 0, 16);
            objEvGraph.minX = GetString(ConvertByteArrayToString(Data4));

            inputBlock.Read(Data4, 0, 16);
            objEvGraph.minY = GetString(ConvertByteArrayToString(Data4));

            Data4 = new byte[1001];
            inputBlock.Read(Data4, 0, 1001);
            objEvGraph.altText = GetString(ConvertByteArrayToString(Data4));

            Data4 = new byte[sizeof(Int32)];
            inputBlock.Read(Data4, 0, 3);     // Dummy Data - Alignment

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.graphType = BitConverter.ToInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.numEquations = BitConverter.ToInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.flags = BitConverter.ToInt32(Data4, 0);

            objEvGraph.axis = new WPGraphAxisRecordW[2];
            // Each axis record is 104 bytes: 10 skipped, a 9-byte label, 1 filler, an 8-byte
            // double, four 32-bit values, a font block and two 16-bit tick flags.
            for (int temp = 0; temp < 2; temp++)
            {
                objEvGraph.axis[temp] = new WPGraphAxisRecordW();
                // Data4 is 10 bytes here so that it can hold the skipped field, the label and the
                // double.
                Data4 = new byte[10];
                inputBlock.Read(Data4, 0, 10);

                inputBlock.Read(Data4, 0, 9);
                objEvGraph.axis[temp].label = GetString(ConvertByteArrayToString(Data4));

                inputBlock.Read(Data4, 0, 1);     // Dummy Data - Alignment

                inputBlock.Read(Data4, 0, 8);
                objEvGraph.axis[temp].unitsPerTick = BitConverter.ToDouble(Data4, 0);

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].ticksPerInch = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].ticksPerLabel = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].axisWidth = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].axisColor = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 2);

                objEvGraph.axis[temp].fontInfo = new globalFontInfo();
                objEvGraph.axis[temp].fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                Data4 = new byte[33];
                inputBlock.Read(Data4, 0, 33);
                objEvGraph.axis[temp].fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                // ReadByte returns -1 at the end of the block, and Convert.ToByte(-1) throws
                // OverflowException, so a font block cut short fails here.
                objEvGraph.axis[temp].fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());

                objEvGraph.axis[temp].fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());

                objEvGraph.axis[temp].fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                inputBlock.Read(Data4, 0, 2); // Dummy Data - Alignment

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 2);
                objEvGraph.axis[temp].fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.axis[temp].fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 2); // Dummy Data - Alignment

                inputBlock.Read(Data4, 0, 2);
                objEvGraph.axis[temp].showTickMarks = BitConverter.ToUInt16(Data4, 0) > 0;

                inputBlock.Read(Data4, 0, 2);
                objEvGraph.axis[temp].labelTickMarks = BitConverter.ToUInt16(Data4, 0) > 0;
            }

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.display = new WPGraphDisplayRecordW();
            objEvGraph.display.backgroundStyle = BitConverter.ToInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.display.backgroundPattern = BitConverter.ToInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvGraph.display.backgroundColor = BitConverter.ToInt32(Data4, 0);


            // Equations begin at byte 1512 of the block, not where the header reads stopped.
            inputBlock.Seek(questionSectionoffset, SeekOrigin.Begin);

            long questionSectionoffseteq = questionSectionoffset;

            // Every equation needs at least a full 1060-byte slot, so 3 equations need 3180 bytes;
            // a negative count throws InvalidDataException.
            CheckCount(objEvGraph.numEquations, 1060, GraphBlock.Length);
            objEvGraph.wpEq = new WPGraphEquationRecordW[objEvGraph.numEquations];
            for (int eqCount = 0; eqCount < objEvGraph.numEquations; eqCount++)
            {
                objEvGraph.wpEq[eqCount] = new WPGraphEquationRecordW();

                // Each slot is reached by an absolute seek, so a branch that reads fewer bytes
                // than its slot holds does not shift the next equation.
                inputBlock.Seek(questionSectionoffseteq, SeekOrigin.Begin);

                hpos = (int)inputBlock.Position;

                Data4 = new byte[16];
                inputBlock.Read(Data4, 0, 16);
                objEvGraph.wpEq[eqCount].minDomain = GetString(ConvertByteArrayToString(Data4));

                inputBlock.Read(Data4, 0, 16);
                objEvGraph.wpEq[eqCount].maxDomain = GetString(ConvertByteArrayToString(Data4));

                inputBlock.Read(Data4, 0, 16);
                objEvGraph.wpEq[eqCount].condition = GetString(ConvertByteArrayToString(Data4));

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].equationType = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].relation = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].pattern = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].color = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].shade = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].continuous = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvGraph.wpEq[eqCount].drawingSpeed = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(short)];
                inputBlock.Read(Data4, 0, sizeof(short));
                // The 16-bit value is cast to byte, which keeps only its low 8 bits.
                objEvGraph.wpEq[eqCount].drawEquation = (byte)BitConverter.ToUInt16(Data4, 0);

                inputBlock.Read(Data4, 0, sizeof(short));
                objEvGraph.wpEq[eqCount].drawArrows = (byte)BitConverter.ToUInt16(Data4, 0);

                // The next slot starts 1060 bytes later; the picture branch adds its trailing data
                // on top of that.
                questionSectionoffseteq = questionSectionoffseteq + 1060;
                objEvGraph.wpEq[eqCount].info = new WPGraphEqRecordW();

                int graphEquationType = objEvGraph.wpEq[eqCount].equationType;

                // An equationType outside the listed codes leaves info with no record set.
                switch (graphEquationType)
                {
                    #region Picture
                    case GRAPH_EQ_PICTURE:
                        {
                            Data4 = new byte[sizeof(UInt32)];
                            // Two 4-byte reads land in the same buffer, so pictureSize comes from
                            // the second one.
                            inputBlock.Read(Data4, 0, sizeof(UInt32));
                            inputBlock.Read(Data4, 0, 4);     // Dummy Data - Alignment

                            objEvGraph.wpEq[eqCount].info.picture = new WPGraphEqPictureRecordW();
                            objEvGraph.wpEq[eqCount].info.picture.pictureSize = BitConverter.ToUInt32(Data4, 0);

                            Data4 = new byte[31];
                            inputBlock.Read(Data4, 0, 31);
                            objEvGraph.wpEq[eqCount].info.picture.pictureName = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.picture.xOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.picture.yOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.picture.width = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.picture.height = GetString(ConvertByteArrayToString(Data4));

                            objEvGraph.wpEq[eqCount].info.picture.pDIB = new PDIB();

                            // The bitmap info header and pixels sit after this slot's 1060 bytes,
                            // so the stream moves to the slot start plus 1060.
                            inputBlock.Seek(hpos, SeekOrigin.Begin);
                            inputBlock.Seek(1060, SeekOrigin.Current);

                            hpos = (int)inputBlock.Position;

                            Data4 = new byte[sizeof(uint)];
                            inputBlock.Read(Data4, 0, sizeof(uint));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biSize = BitConverter.ToUInt32(Data4, 0);

                            Data4 = new byte[sizeof(int)];
                            inputBlock.Read(Data4, 0, sizeof(int));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biWidth = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(int));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biHeight = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(ushort)];
                            inputBlock.Read(Data4, 0, sizeof(ushort));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[sizeof(ushort)];
                            inputBlock.Read(Data4, 0, sizeof(ushort));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[sizeof(uint)];
                            inputBlock.Read(Data4, 0, sizeof(uint));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biCompression = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(uint));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(Data4, 0);

                            Data4 = new byte[sizeof(int)];
                            inputBlock.Read(Data4, 0, sizeof(int));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(int));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(uint)];
                            inputBlock.Read(Data4, 0, sizeof(uint));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(uint));
                            objEvGraph.wpEq[eqCount].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(Data4, 0);

                            // pictureSize is checked against the whole payload before the pixel
                            // buffer is allocated.
                            CheckCount(objEvGraph.wpEq[eqCount].info.picture.pictureSize, 1, GraphBlock.Length);
                            byte[] buf = new byte[objEvGraph.wpEq[eqCount].info.picture.pictureSize];
                            inputBlock.Read(buf, 0, (int)objEvGraph.wpEq[eqCount].info.picture.pictureSize);

                            ExamViewUtilities objExamViewUtilities = new ExamViewUtilities();

                            objEvGraph.wpEq[eqCount].info.picture.pDIB.ImageBitmap = objExamViewUtilities.ConvertRawDataToBitMap(buf, (int)objEvGraph.wpEq[eqCount].info.picture.pDIB.biWidth, (int)objEvGraph.wpEq[eqCount].info.picture.pDIB.biHeight, objEvGraph.wpEq[eqCount].info.picture.pDIB.biBitCount, (int)objEvGraph.wpEq[eqCount].info.picture.pDIB.biClrUsed);

                            // Later slots also move by pictureSize: a slot at 1512 with
                            // pictureSize 2000 puts the next slot at 1512 + 1060 + 2000 = 4572.
                            questionSectionoffseteq = questionSectionoffseteq + (int)objEvGraph.wpEq[eqCount].info.picture.pictureSize;
                        }
                        break;
                    #endregion

                    #region Function x or Function y or Function r
                    // x, y and r functions share one layout, a single 51-byte function string.
                    case GRAPH_EQ_FUNCX:
                    case GRAPH_EQ_FUNCY:
                    case GRAPH_EQ_FUNCR:
                        {
                            Data4 = new byte[51];
                            inputBlock.Read(Data4, 0, 51);

                            objEvGraph.wpEq[eqCount].info.function = new WPGraphEqFunctionRecordW();
                            objEvGraph.wpEq[eqCount].info.function.f = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region PArabola
                    // A 32-bit type, then three 16-byte strings read into a 32-byte buffer whose
                    // last 16 bytes stay zero for every conversion.
                    case GRAPH_EQ_PARABOLA:
                        {
                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));

                            objEvGraph.wpEq[eqCount].info.parabola = new WPGraphEqParabolaRecordW();
                            objEvGraph.wpEq[eqCount].info.parabola.type = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[32];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.parabola.a = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.parabola.h = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.parabola.k = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Circle
                    // A 32-bit type, then radius and centre as three 16-byte strings.
                    case GRAPH_EQ_CIRCLE:
                        {
                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));

                            objEvGraph.wpEq[eqCount].info.circle = new WPGraphEqCircleRecordW();
                            objEvGraph.wpEq[eqCount].info.circle.type = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.circle.r = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.circle.h = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.circle.k = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Ellipse
                    case GRAPH_EQ_ELLIPSE:
                        {
                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));

                            objEvGraph.wpEq[eqCount].info.ellipse = new WPGraphEqEllipseRecordW();
                            objEvGraph.wpEq[eqCount].info.ellipse.type = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ellipse.a = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ellipse.b = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ellipse.h = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ellipse.k = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Hyperbola
                    case GRAPH_EQ_HYPERBOLA:
                        {
                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));

                            objEvGraph.wpEq[eqCount].info.hyperbola = new WPGraphEqHyperbolaRecordW();
                            objEvGraph.wpEq[eqCount].info.hyperbola.type = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.hyperbola.a = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.hyperbola.b = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.hyperbola.h = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.hyperbola.k = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Point and LinePoint
                    // Points and line points share one layout: three 16-byte strings, three 32-bit
                    // style values and a font block like the axis one.
                    case GRAPH_EQ_POINT:
                    case GRAPH_EQ_LINEPOINT:
                        {
                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);

                            objEvGraph.wpEq[eqCount].info.point = new WPGraphEqPointRecordW();
                            objEvGraph.wpEq[eqCount].info.point.x = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.point.y = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.point.labelText = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.point.pointStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.point.labelStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.point.labelPosition = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(short)];
                            inputBlock.Read(Data4, 0, sizeof(short));

                            objEvGraph.wpEq[eqCount].info.point.fontInfo = new globalFontInfo();
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());

                            objEvGraph.wpEq[eqCount].info.point.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());

                            objEvGraph.wpEq[eqCount].info.point.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.point.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);
                        }
                        break;
                    #endregion

                    #region Line segment and segment
                    // Segments and line segments hold two points in that layout, one after the
                    // other.
                    case GRAPH_EQ_SEGMENT:
                    case GRAPH_EQ_LINESEGMENT:
                        {
                            objEvGraph.wpEq[eqCount].info.segment = new WPGraphEqSegmentRecordW();
                            objEvGraph.wpEq[eqCount].info.segment.point = new WPGraphEqPointRecordW[2];

                            for (int temp = 0; temp < 2; temp++)
                            {
                                Data4 = new byte[16];
                                inputBlock.Read(Data4, 0, 16);

                                objEvGraph.wpEq[eqCount].info.segment.point[temp] = new WPGraphEqPointRecordW();
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].x = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].y = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].labelText = GetString(ConvertByteArrayToString(Data4));

                                Data4 = new byte[sizeof(Int32)];
                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].pointStyle = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].labelStyle = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].labelPosition = BitConverter.ToInt32(Data4, 0);

                                Data4 = new byte[sizeof(short)];
                                inputBlock.Read(Data4, 0, sizeof(short));

                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo = new globalFontInfo();
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                                Data4 = new byte[33];
                                inputBlock.Read(Data4, 0, 33);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                                Data4 = new byte[sizeof(Int32)];
                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, 2);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.segment.point[temp].fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);
                            }
                        }
                        break;
                    #endregion

                    #region Polynomial
                    // A 32-bit type and three 16-byte strings, followed by two points.
                    case GRAPH_EQ_POLYNOMIAL:
                        {
                            objEvGraph.wpEq[eqCount].info.polynomial = new WPGraphEqPolynomialRecordW();

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.polynomial.type = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.polynomial.scaleFactor = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.polynomial.verticalShift = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.polynomial.slopeAtZero = GetString(ConvertByteArrayToString(Data4));

                            objEvGraph.wpEq[eqCount].info.polynomial.point = new WPGraphEqPointRecordW[2];

                            for (int temp = 0; temp < 2; temp++)
                            {
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp] = new WPGraphEqPointRecordW();

                                Data4 = new byte[16];
                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].x = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].y = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].labelText = GetString(ConvertByteArrayToString(Data4));

                                Data4 = new byte[sizeof(Int32)];
                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].pointStyle = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].labelStyle = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].labelPosition = BitConverter.ToInt32(Data4, 0);

                                objEvGraph.wpEq[eqCount].info.text = new WPGraphEqTextRecordW();
                                objEvGraph.wpEq[eqCount].info.text.fontInfo = new globalFontInfo();

                                Data4 = new byte[sizeof(ushort)];
                                inputBlock.Read(Data4, 0, sizeof(ushort));
                                objEvGraph.wpEq[eqCount].info.text.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo = new globalFontInfo();
                                Data4 = new byte[33];
                                inputBlock.Read(Data4, 0, 33);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                                Data4 = new byte[sizeof(Int32)];
                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, 2);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.polynomial.point[temp].fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, 2);
                            }
                        }
                        break;
                    #endregion

                    #region Parametric
                    // Two 51-byte function strings, f and g.
                    case GRAPH_EQ_PARAMETRIC:
                        {
                            objEvGraph.wpEq[eqCount].info.parametric = new WPGraphEqParametricRecordW();
                            Data4 = new byte[51];
                            inputBlock.Read(Data4, 0, 51);
                            objEvGraph.wpEq[eqCount].info.parametric.f = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 51);
                            objEvGraph.wpEq[eqCount].info.parametric.g = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Normimal Curve
                    // Five 16-byte strings and a shade flag that is true only when its stored word
                    // is above zero.
                    case GRAPH_EQ_NORMALCURVE:
                        {
                            objEvGraph.wpEq[eqCount].info.normal = new WPGraphEqNormalRecordW();

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.normal.mean = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.normal.standardDeviation = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.normal.shadeMin = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.normal.shadeMax = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.normal.scale = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.normal.shade = BitConverter.ToInt32(Data4, 0) > 0;
                        }
                        break;
                    #endregion

                    #region Shape
                    // A 31-byte shape name and four 16-byte placement strings.
                    case GRAPH_EQ_SHAPE:
                        {
                            objEvGraph.wpEq[eqCount].info.shape = new WPGraphEqShapeRecordW();

                            Data4 = new byte[31];
                            inputBlock.Read(Data4, 0, 31);
                            objEvGraph.wpEq[eqCount].info.shape.shapeName = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.shape.xOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.shape.yOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.shape.width = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.shape.height = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Text
                    // 31-byte text and 1 filler byte, then a font block, then three 16-byte
                    // strings for centre and rotation.
                    case GRAPH_EQ_TEXT:
                        {
                            Data4 = new byte[31];
                            inputBlock.Read(Data4, 0, 31);

                            objEvGraph.wpEq[eqCount].info.text = new WPGraphEqTextRecordW();
                            objEvGraph.wpEq[eqCount].info.text.text = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 1);

                            Data4 = new byte[sizeof(short)];
                            inputBlock.Read(Data4, 0, sizeof(short));
                            objEvGraph.wpEq[eqCount].info.text.fontInfo = new globalFontInfo();
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(uint)];
                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.text.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.text.centerX = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.text.centerY = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.text.rotation = GetString(ConvertByteArrayToString(Data4));
                        }
                        break;
                    #endregion

                    #region Piechart
                    // Seven 16-byte strings, a direction, a font block and 12 fixed slices of 64
                    // bytes each: three 16-byte strings and four 32-bit values.
                    case GRAPH_EQ_PIECHART:
                        {
                            objEvGraph.wpEq[eqCount].info.piechart = new WPGraphEqPieChartRecordW();

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.xOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.yOffset = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.width = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.height = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.startAngle = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.pieHeight = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.piechart.gap = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.piechart.direction = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(short)];
                            inputBlock.Read(Data4, 0, sizeof(short));
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo = new globalFontInfo();
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.piechart.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);

                            objEvGraph.wpEq[eqCount].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                            for (int temp = 0; temp < 12; temp++)
                            {
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp] = new WPGraphEqPieSliceRecordW();

                                Data4 = new byte[16];
                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].degree = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].label = GetString(ConvertByteArrayToString(Data4));

                                inputBlock.Read(Data4, 0, 16);
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].explodeDistance = GetString(ConvertByteArrayToString(Data4));

                                Data4 = new byte[sizeof(Int32)];
                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].linePattern = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].lineColor = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].faceShade = BitConverter.ToInt32(Data4, 0);

                                inputBlock.Read(Data4, 0, sizeof(Int32));
                                objEvGraph.wpEq[eqCount].info.piechart.slice[temp].faceColor = BitConverter.ToUInt32(Data4, 0);
                            }
                        }
                        break;
                    #endregion

                    #region Compound
                    // Each inclusion flag is one 32-bit word, true only when above zero.
                    case GRAPH_EQ_COMPOUND:
                        {
                            objEvGraph.wpEq[eqCount].info.compound = new WPGraphEqCompoundRecordW();
                            objEvGraph.wpEq[eqCount].info.compound.includeEquation = new bool[50];  // MAX_GRAPHFUNCTIONS = 50

                            Data4 = new byte[4];
                            for (int temp = 0; temp < 50; temp++)
                            {
                                inputBlock.Read(Data4, 0, 4);
                                objEvGraph.wpEq[eqCount].info.compound.includeEquation[temp] = (BitConverter.ToInt32(Data4, 0) > 0);
                            }
                        }
                        break;
                    #endregion

                    #region PointTheta
                    case GRAPH_EQ_POINTTHETA:
                        {
                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);

                            objEvGraph.wpEq[eqCount].info.pointTheta = new WPGraphEqPointThetaRecordW();
                            objEvGraph.wpEq[eqCount].info.pointTheta.r = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.pointTheta.theta = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.pointTheta.labelText = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.pointTheta.pointStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.pointTheta.labelStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.pointTheta.labelPosition = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(short)];
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo = new globalFontInfo();

                            inputBlock.Read(Data4, 0, sizeof(short));
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());

                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());

                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.pointTheta.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);
                        }
                        break;
                    #endregion

                    #region Ray
                    case GRAPH_EQ_RAY:
                        {
                            objEvGraph.wpEq[eqCount].info.ray = new WPGraphEqRayRecordW();

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.ray.type = BitConverter.ToInt32(Data4, 0);

                            objEvGraph.wpEq[eqCount].info.ray.endPoint = new WPGraphEqPointRecordW();

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.x = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.y = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.labelText = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.pointStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.labelStyle = BitConverter.ToInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, sizeof(Int32));
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.labelPosition = BitConverter.ToInt32(Data4, 0);

                            Data4 = new byte[sizeof(ushort)];
                            inputBlock.Read(Data4, 0, sizeof(ushort));

                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo = new globalFontInfo();
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);
                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.ray.endPoint.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);
                            inputBlock.Read(Data4, 0, 2);
                        }
                        break;
                    #endregion

                    #region Line
                    // Nothing is read for a line; the fixed slot advance still steps over its
                    // bytes.
                    case GRAPH_EQ_LINE:
                        {

                        }
                        break;
                    #endregion

                    #region Box and Whisker
                    // Five 16-byte summary strings and a 32-bit point style.
                    case GRAPH_EQ_BOXWHISKER:
                        {
                            objEvGraph.wpEq[eqCount].info.boxWhisker = new WPGraphEqBoxWhiskerRecordW();

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.lowerExtreme = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.lowerQuartile = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.median = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.upperQuartile = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.upperExtreme = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(Int32)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.boxWhisker.pointStyle = BitConverter.ToInt32(Data4, 0);
                        }
                        break;
                    #endregion

                    #region Vector
                    // Three 16-byte strings followed by a font block.
                    case GRAPH_EQ_VECTOR:
                        {
                            objEvGraph.wpEq[eqCount].info.vector = new WPGraphEqVectorRecordW();

                            Data4 = new byte[16];
                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.vector.startValue = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.vector.endValue = GetString(ConvertByteArrayToString(Data4));

                            inputBlock.Read(Data4, 0, 16);
                            objEvGraph.wpEq[eqCount].info.vector.labelText = GetString(ConvertByteArrayToString(Data4));

                            Data4 = new byte[sizeof(short)];
                            inputBlock.Read(Data4, 0, sizeof(short));

                            objEvGraph.wpEq[eqCount].info.vector.fontInfo = new globalFontInfo();
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.DataMask = BitConverter.ToUInt16(Data4, 0);

                            Data4 = new byte[33];
                            inputBlock.Read(Data4, 0, 33);
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.FontName = GetString(ConvertByteArrayToString(Data4));
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.PitchAndFamily = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.CharSet = Convert.ToByte(inputBlock.ReadByte());
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.OutPrecision = Convert.ToByte(inputBlock.ReadByte());

                            Data4 = new byte[sizeof(uint)];
                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.TextFace = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.TextMask = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.PointSize = BitConverter.ToUInt16(Data4, 0);

                            inputBlock.Read(Data4, 0, 4);
                            objEvGraph.wpEq[eqCount].info.vector.fontInfo.TextColor = BitConverter.ToUInt32(Data4, 0);

                            inputBlock.Read(Data4, 0, 2);
                        }
                        break;
                    #endregion
                }
            }
            return (objEvGraph);
        }
        #endregion

        #region Parse EV Hyperlink object
        /// <summary>
        /// Parses a hyperlink payload laid out as an 81-byte display text, a 301-byte URL, 2 filler
        /// bytes and five 32-bit values, 404 bytes in all. Each text field goes through
        /// ConvertByteArrayToString and GetString.
        /// </summary>
        private ExamViewHypelink ParseEVHyperlinkObject(byte[] HyperlinkBlock)
        {
            MemoryStream inputBlock = new MemoryStream(HyperlinkBlock);
            Byte[] Data4;

            ExamViewHypelink objEvHyperlink = new ExamViewHypelink();

            Data4 = new byte[81];
            inputBlock.Read(Data4, 0, 81);
            objEvHyperlink.DisplayText = GetString(ConvertByteArrayToString(Data4));

            Data4 = new byte[301];
            inputBlock.Read(Data4, 0, 301);
            objEvHyperlink.UrlText = GetString(ConvertByteArrayToString(Data4));

            inputBlock.Read(Data4, 0, 2);

            Data4 = new byte[sizeof(Int32)];
            inputBlock.Read(Data4, 0, 4);
            objEvHyperlink.Displaycolor = BitConverter.ToUInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvHyperlink.AddStyles = BitConverter.ToUInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvHyperlink.DeleteStyles = BitConverter.ToUInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvHyperlink.NewWindow = BitConverter.ToInt32(Data4, 0);

            inputBlock.Read(Data4, 0, 4);
            objEvHyperlink.Reserved = BitConverter.ToUInt32(Data4, 0);
            return objEvHyperlink;
        }
        #endregion

        #region Parse EV Field Object
        /// <summary>
        /// Parses a field payload of 46 bytes: a 16-bit ID, a 16-bit justification, a 41-byte name
        /// and one filler byte.
        /// </summary>
        private ExamViewField ParseEVFieldObject(byte[] EVFieldBlock)
        {
            MemoryStream inputBlock = new MemoryStream(EVFieldBlock);
            Byte[] Data4;

            ExamViewField objEvField = new ExamViewField();

            Data4 = new byte[sizeof(ushort)];
            inputBlock.Read(Data4, 0, sizeof(ushort));
            objEvField.FieldID = BitConverter.ToInt16(Data4, 0);

            inputBlock.Read(Data4, 0, sizeof(ushort));
            objEvField.Justification = BitConverter.ToInt16(Data4, 0);

            Data4 = new byte[41];
            inputBlock.Read(Data4, 0, 41);
            objEvField.FieldName = GetString(ConvertByteArrayToString(Data4));
            inputBlock.Read(Data4, 0, 1);

            return objEvField;
        }
        #endregion

        #region Parse Variables Object
        /// <summary>
        /// Reads dataSize bytes of variable data from the reader, capped at the stream end, and
        /// splits them into NumVariables records. Each record has a 40-byte fixed part (eight
        /// 32-bit values and a double), then the name, 1 filler byte, the definition, 1 filler
        /// byte, the string value and 8 filler bytes, with the three lengths taken from the fixed
        /// part. A variable whose name, definition and string lengths are 1, 3 and 2 therefore
        /// takes 40 + 1 + 1 + 3 + 1 + 2 + 8 = 56 bytes.
        /// </summary>
        private ExamViewVariables[] ParseVariables(BinaryReader reader, int dataSize, int NumVariables)
        {
            byte[] streambytes = ReadBytesWithin(reader, dataSize);

            MemoryStream inputBlock = new MemoryStream(streambytes);
            byte[] Data4;

            // NumVariables times 48 must fit in the bytes read; a negative count throws
            // InvalidDataException.
            CheckCount(NumVariables, 48, streambytes.Length);
            ExamViewVariables[] objEvVariable = new ExamViewVariables[NumVariables];

            for (int i = 0; i < NumVariables; i++)
            {
                objEvVariable[i] = new ExamViewVariables();
                objEvVariable[i].stringValue = "";
                objEvVariable[i].name = "";
                objEvVariable[i].definition = "";

                Data4 = new byte[sizeof(Int32)];
                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].nameLength = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].defLength = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].stringLength = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].varType = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].algType = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].format = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].numDecimalPlaces = BitConverter.ToInt32(Data4, 0);

                inputBlock.Read(Data4, 0, 4);
                objEvVariable[i].flags = BitConverter.ToInt32(Data4, 0);

                Data4 = new byte[sizeof(double)];
                inputBlock.Read(Data4, 0, 8);
                objEvVariable[i].value = (double)BitConverter.ToDouble(Data4, 0);

                // A name length of zero or less stores "(condition)" as the name and reads no name
                // bytes, but the filler byte after the name is still consumed.
                if (objEvVariable[i].nameLength > 0)
                {
                    CheckCount(objEvVariable[i].nameLength, 1, streambytes.Length);
                    Data4 = new byte[objEvVariable[i].nameLength];
                    inputBlock.Read(Data4, 0, objEvVariable[i].nameLength);
                    objEvVariable[i].name = ConvertByteArrayToString(Data4);
                }
                else
                {
                    objEvVariable[i].name = "(condition)";
                }

                inputBlock.Read(Data4, 0, 1);     // Dummy offset

                // Definition and string lengths are checked without a positive test first, so a
                // negative value throws InvalidDataException, while zero gives an empty array.
                CheckCount(objEvVariable[i].defLength, 1, streambytes.Length);
                Data4 = new byte[objEvVariable[i].defLength];
                inputBlock.Read(Data4, 0, objEvVariable[i].defLength);
                objEvVariable[i].definition = ConvertByteArrayToString(Data4);

                inputBlock.Read(Data4, 0, 1);     // Dummy offset

                CheckCount(objEvVariable[i].stringLength, 1, streambytes.Length);
                Data4 = new byte[objEvVariable[i].stringLength];
                inputBlock.Read(Data4, 0, objEvVariable[i].stringLength);

                // Each byte becomes the char with the same code, so bytes above 127 map to the
                // matching Latin-1 characters rather than going through ConvertByteArrayToString.
                for (int x = 0; x < Data4.Length; x++)
                {
                    objEvVariable[i].stringValue = objEvVariable[i].stringValue + Convert.ToChar(Data4[x]);
                }

                Data4 = new byte[8];
                inputBlock.Read(Data4, 0, 8);     // Dummy offset
            }

            return objEvVariable;
        }
        #endregion

        /// <summary>
        /// Throws InvalidDataException when count is negative, or when count records of recordSize
        /// bytes would need more than the available bytes; zero always passes. For example, 10
        /// records of 512 bytes need 5120, so with 4000 available it throws. All three values are
        /// longs, so multiplying a 32-bit count by the record sizes used here does not overflow.
        /// </summary>
        private static void CheckCount(long count, long recordSize, long available)
        {
            if (count < 0 || count * recordSize > available)
            {
                throw new InvalidDataException("Record count exceeds the size of the data block.");
            }
        }

        /// <summary>
        /// Reads up to count bytes but never more than remain in the stream, so a size word that
        /// runs past the end gives a shorter array. remaining is floored at 0 for a position beyond
        /// the end, and a negative count still reaches ReadBytes, which rejects it.
        /// </summary>
        private static byte[] ReadBytesWithin(BinaryReader reader, long count)
        {
            long remaining = Math.Max(0, reader.BaseStream.Length - reader.BaseStream.Position);
            return reader.ReadBytes((int)Math.Min(count, remaining));
        }
    }
}
