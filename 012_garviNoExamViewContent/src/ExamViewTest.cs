/*
 * Reads an ExamView test file from a BinaryReader into the container's test header, questions,
 * narratives and matching groups. Load walks the stream strictly in file order: the fixed header
 * and bank list, then each question's fixed fields, packed info strings, variables and optional
 * question and answer word-processor blocks, then narratives and matching groups with their own
 * variables and optional block. ReadWPData loads one length-prefixed word-processor block into
 * memory and unpacks its text, rulers, styles, fonts, sections, tables, cells and objects, passing
 * embedded pictures, fields, hyperlinks, variables, equations and graphs to the ParseEV helpers.
 * CheckRecordCount tests each count or length taken from the file against the bytes left before
 * any array is sized from it. The offset fields and info string are instance state rewritten for
 * every question, so one instance should run only one Load at a time.
 */
namespace garviNo.ExamViewContent
{

    #region Imports
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Drawing.Imaging;
    using System.Text;
    using garviNo;
    using System.Linq;
    using System.Drawing;
    #endregion

    /// <summary>
    /// Test-level content container whose only non-private members are the internal constructor,
    /// the Load override and the nested WPOBJCONVERT struct. Questions, Narratives, MatchingGroups
    /// and TestHeaderInfo come from the base class and are filled by Load. Every other method is a
    /// private reader that works on a byte block already taken from the stream, except
    /// ParseVariables, which takes its block from the reader itself.
    /// </summary>
    public class ExamViewTest : ExamViewContentContainer
    {
        /// <summary>
        /// Equation template identifiers, one unbroken run from 0 to 8. Equation records themselves
        /// are unpacked by WPEquation in ParseEVEquationObject, not by code in this class, so these
        /// names do not steer any parsing shown here.
        /// </summary>
        private const int EQ_TEMPLATE_FENCE = 0;
        private const int EQ_TEMPLATE_RADICAL = 1;
        private const int EQ_TEMPLATE_SUBSCRIPT = 2;
        private const int EQ_TEMPLATE_SUMMATION = 3;
        private const int EQ_TEMPLATE_INTEGRAL = 4;
        private const int EQ_TEMPLATE_LINES = 5;
        private const int EQ_TEMPLATE_ARROWS = 6;
        private const int EQ_TEMPLATE_SETS = 7;
        private const int EQ_TEMPLATE_MATRIX = 8;
        /// <summary>
        /// Equation record codes. The numbering has gaps, jumping from 3 to 9 and from 11 to 13, so
        /// a new code cannot be assumed from its place in the list.
        /// </summary>
        private const int EQ_CODE_END_OF_SLOT = 0;
        private const int EQ_CODE_TEMPLATE = 1;
        private const int EQ_CODE_ALIGNMENT = 2;
        private const int EQ_CODE_EMBELLISHMENT = 3;
        private const int EQ_CODE_STYLECHANGE = 9;
        private const int EQ_CODE_VARIABLE = 10;
        private const int EQ_CODE_SHAPE = 11;
        private const int EQ_CODE_CARRIAGE_RETURN = 13;
        /// <summary>
        /// Fourteen question-type numbers, 0 through 13. That is the same count as the
        /// fourteen-entry per-type arrays filled from the test header: HasWPInstruction,
        /// LeaveSpace, DefaultPoints and TypeOrder.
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
        /// Graph equation kinds 0 through 23. ParseEVGraphObject switches on the bare numbers
        /// instead of these names: 11 matches GRAPH_EQ_PICTURE, 0, 1 and 14 share the
        /// single-function layout, 6 and 16 share the point layout, 7 and 17 share the two-point
        /// segment layout, and 19 carries no extra data.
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

        /// <summary>
        /// Presence flags for the packed info strings of the question now being read. Load
        /// overwrites all of them for every question and only tests whether each is above zero; the
        /// value is never used as a position into the string data.
        /// </summary>
        private int difficultyOffset;
        private int referenceOffset;
        private int learningObjectiveOffset;
        private int nationalStandardOffset;
        /// <summary>
        /// One presence flag per state slot. It is reallocated with 51 entries for every question,
        /// one per entry of the header's StateNames array.
        /// </summary>
        private int[] stateStandardOffset;
        private int localStandardOffset;
        private int topicOffset;
        private int keywordsOffset;
        private int miscOffset;
        private int notesOffset;
        private int copyrightOffset;
        private int linkOffset;
        /// <summary>
        /// Size of the most recent question's info block, including the block's own 4-byte length
        /// field; it is replaced for each question that has an info block.
        /// </summary>
        private long blockSize;
        /// <summary>
        /// All info strings of the most recent question, read in one piece and then split by Load
        /// by walking from one 0 character to the next.
        /// </summary>
        private string stringData;
        /// <summary>
        /// True when the Mono runtime type can be resolved. It selects the Mono paths in Load and
        /// ReadWPData: the call made before reading, the counted text decode and the Symbol-font
        /// character remap.
        /// </summary>
        bool MonoPlatform = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Hands the platform origin and the version numbers straight to the base container; no
        /// file data is read until Load is called.
        /// </summary>
        internal ExamViewTest(ExamViewPlatformOrigin platformOrigin, Int32 majorVersion, Int32 minorVersion) : base(platformOrigin, majorVersion, minorVersion)
        {
        }

        // Load - from an ExamView SST File
        // **************************************************
        internal override void Load(System.IO.BinaryReader reader)
        {
            // Load reads the stream in order with no seeking, so every field below, including
            // bytes read only to be skipped, must be consumed in exactly this order; one read of
            // the wrong width shifts every field after it. The catch rethrows whatever was raised,
            // including InvalidDataException from CheckRecordCount, so a malformed file reaches
            // the caller with the container holding whatever was already added.
            try
            {
                // This call runs before any word-processor block is read, because on Mono
                // ReadWPData looks characters up in WPEquation.SymbolCharTable.
                if (MonoPlatform)
                {
                    WPEquation.FillFSCSymbol();
                }

                // Test Header **********************
                TestHeaderInfo.Name = this.ReadWCharString(reader, 360);
                // The 42 bytes after the test name are passed through Encrypt before being decoded
                // as the password string, instead of being read as text directly.
                byte[] GarbleArray = reader.ReadBytes(42);
                TestHeaderInfo.Password = this.ReadWCharString(Encrypt(GarbleArray));
                // Header flags are stored as 32-bit values; here any nonzero value counts as true,
                // negative values included.
                TestHeaderInfo.ShowTestTitle = reader.ReadUInt32() != 0;
                // Fourteen flags, one per question type, matching the fourteen type numbers
                // declared above.
                TestHeaderInfo.HasWPInstruction = new bool[14];
                for (int i = 0; i < 14; i++)
                {
                    TestHeaderInfo.HasWPInstruction[i] = reader.ReadUInt32() != 0;
                }
                // Three header flags followed by two footer flags, each a 4-byte value.
                TestHeaderInfo.HasHeader = new bool[3];
                for (int i = 0; i < 3; i++)
                {
                    TestHeaderInfo.HasHeader[i] = reader.ReadUInt32() != 0;
                }
                TestHeaderInfo.HasFooter = new bool[2];
                for (int i = 0; i < 2; i++)
                {
                    TestHeaderInfo.HasFooter[i] = reader.ReadUInt32() != 0;
                }
                TestHeaderInfo.TestVersion = reader.ReadInt32();
                // Two bytes between TestVersion and MaxQuestionId are read and dropped so that the
                // next field starts at the right byte.
                reader.ReadUInt16();
                // The highest question, narrative and group ids are kept as read; nothing in this
                // method checks them against the ids of the records that follow.
                TestHeaderInfo.MaxQuestionId = reader.ReadUInt32();
                TestHeaderInfo.MaxNarrativeId = reader.ReadUInt32();
                TestHeaderInfo.MaxGroupId = reader.ReadUInt32();
                // Four bytes are skipped between the group id and the state names.
                reader.ReadUInt32();
                TestHeaderInfo.StateNames = new string[51];

                // Each of the 51 state names is built by appending four consecutive 2-byte reads,
                // so one entry spans 8 bytes of the file. The order of StateNames matters later:
                // slot n keys the state standard read from slot n of each question into
                // objStateInfo.
                for (int i = 0; i < 51; i++)
                {
                    TestHeaderInfo.StateNames[i] = string.Empty;
                    TestHeaderInfo.StateNames[i] += this.ReadWCharString(reader, 2);
                    TestHeaderInfo.StateNames[i] += this.ReadWCharString(reader, 2);
                    TestHeaderInfo.StateNames[i] += this.ReadWCharString(reader, 2);
                    TestHeaderInfo.StateNames[i] += this.ReadWCharString(reader, 2);
                }
                // Four more bytes are skipped between the state names and the LeaveSpace flags.
                reader.ReadInt32();
                TestHeaderInfo.LeaveSpace = new bool[14];
                for (int i = 0; i < 14; i++)
                {
                    // These flags test for a value above zero rather than nonzero, so a negative
                    // stored value reads as false here, unlike the earlier header flags.
                    TestHeaderInfo.LeaveSpace[i] = reader.ReadInt32() > 0;
                }

                TestHeaderInfo.Show = new bool[13];
                for (int i = 0; i < 13; i++)
                {
                    TestHeaderInfo.Show[i] = reader.ReadInt32() > 0;
                }
                TestHeaderInfo.ShowRationale = reader.ReadInt32() > 0;
                TestHeaderInfo.ShowFeedback = reader.ReadInt32() > 0;
                // The next six values are single Int32 settings, followed by four single-byte
                // settings.
                TestHeaderInfo.ExtraVerticalSpace = reader.ReadInt32();
                TestHeaderInfo.BimodalDisplayType = reader.ReadInt32();
                TestHeaderInfo.StartingPageNumber = reader.ReadInt32();
                TestHeaderInfo.NumColumns = reader.ReadInt32();
                TestHeaderInfo.SectionPageBreak = reader.ReadByte();
                TestHeaderInfo.ShowAnswerLines = reader.ReadByte();
                TestHeaderInfo.VerticalLine = reader.ReadByte();
                TestHeaderInfo.HorizontalLine = reader.ReadByte();
                // Seven font records of 88 bytes each: a 2-byte mask, a 66-byte name, three single
                // bytes, one skipped byte, two 4-byte values, a 2-byte point size, a 4-byte colour
                // and 2 trailing bytes skipped.
                TestHeaderInfo.Font = new globalFontInfo[7];
                for (int i = 0; i < 7; i++)
                {
                    TestHeaderInfo.Font[i] = new globalFontInfo();
                    TestHeaderInfo.Font[i].DataMask = reader.ReadUInt16();
                    TestHeaderInfo.Font[i].FontName = this.ReadWCharString(reader, 66);
                    TestHeaderInfo.Font[i].PitchAndFamily = reader.ReadByte();
                    TestHeaderInfo.Font[i].CharSet = reader.ReadByte();
                    TestHeaderInfo.Font[i].OutPrecision = reader.ReadByte();
                    reader.ReadByte();
                    TestHeaderInfo.Font[i].TextFace = reader.ReadUInt32();
                    TestHeaderInfo.Font[i].TextMask = reader.ReadUInt32();
                    TestHeaderInfo.Font[i].PointSize = reader.ReadUInt16();
                    TestHeaderInfo.Font[i].TextColor = reader.ReadUInt32();
                    reader.ReadBytes(2);
                }

                TestHeaderInfo.NumberStyle = reader.ReadInt32();
                TestHeaderInfo.ChoiceStyle = reader.ReadInt32();
                TestHeaderInfo.ChoiceChar = reader.ReadByte();
                // Three bytes after the single ChoiceChar byte are skipped before the
                // multiple-choice sequence value.
                reader.ReadBytes(3);
                // The raw Int32 is cast straight to MultipleChoiceSequence; a value with no named
                // member is kept as the cast number without error.
                TestHeaderInfo.McChoiceSequence = (MultipleChoiceSequence)reader.ReadInt32();
                TestHeaderInfo.StartingQuestionNumber = reader.ReadInt32();
                TestHeaderInfo.TfShowChoices = reader.ReadByte();
                TestHeaderInfo.McConservePaper = reader.ReadByte();
                TestHeaderInfo.NumberContinuously = reader.ReadByte();
                TestHeaderInfo.AllowMixedTypes = reader.ReadByte();
                // QuickStyleID is a fixed 42-byte text field.
                TestHeaderInfo.QuickStyleID = this.ReadWCharString(reader, 42);
                // Fourteen default point values, one per question type.
                TestHeaderInfo.DefaultPoints = new int[14];
                for (int i = 0; i < 14; i++)
                {
                    TestHeaderInfo.DefaultPoints[i] = reader.ReadInt32();
                }
                TestHeaderInfo.DisplayPlacement = (DisplayPoints)reader.ReadInt32();
                // Two bytes before UseQBPoints and three after it are skipped.
                reader.ReadBytes(2);
                TestHeaderInfo.UseQBPoints = reader.ReadByte();
                reader.ReadBytes(3);
                // These three counts drive the question, narrative and matching-group loops below.
                // A count larger than the data ends when a BinaryReader read reaches the end of
                // the stream and throws EndOfStreamException.
                TestHeaderInfo.NumQuestions = reader.ReadInt32();
                TestHeaderInfo.NumNarratives = reader.ReadInt32();
                TestHeaderInfo.NumMatchingGroups = reader.ReadInt32();
                // Any stored value above 0 counts as locked.
                TestHeaderInfo.LockedForEditing = reader.ReadUInt32() > 0;
                // Fourteen type-order values, one per question type, read as plain Int32 values.
                TestHeaderInfo.TypeOrder = new int[14];
                for (int i = 0; i < 14; i++)
                {
                    TestHeaderInfo.TypeOrder[i] = reader.ReadInt32();
                }
                // Label and name fields of 8, 32, 8 and 42 bytes, followed by 2 skipped bytes.
                TestHeaderInfo.MiscLabel = this.ReadWCharString(reader, 8);
                TestHeaderInfo.MiscName = this.ReadWCharString(reader, 32);
                TestHeaderInfo.OtherLabel = this.ReadWCharString(reader, 8);
                TestHeaderInfo.OtherName = this.ReadWCharString(reader, 42);
                reader.ReadBytes(2);
                TestHeaderInfo.numBanks = reader.ReadInt32();
                // Each bank record is 1016 bytes: a 4-byte id, a 360-byte name, two 62-byte
                // languages, a 522-byte path, a 4-byte alternate id and 2 skipped bytes. With 3
                // banks at least 3048 bytes must remain, or InvalidDataException is thrown before
                // the array is allocated; a negative count is rejected the same way.
                CheckRecordCount(TestHeaderInfo.numBanks, 1016, RemainingBytes(reader));
                TestHeaderInfo.BankDetails = new BankDetails[TestHeaderInfo.numBanks];
                for (int i = 0; i < TestHeaderInfo.numBanks; i++)
                {
                    TestHeaderInfo.BankDetails[i] = new BankDetails();
                    TestHeaderInfo.BankDetails[i].BankId = reader.ReadInt32();
                    TestHeaderInfo.BankDetails[i].BankName = this.ReadWCharString(reader, 360);
                    TestHeaderInfo.BankDetails[i].Language = new String[2];

                    for (int j = 0; j < 2; j++)
                    {
                        TestHeaderInfo.BankDetails[i].Language[j] = this.ReadWCharString(reader, 62);
                    }
                    TestHeaderInfo.BankDetails[i].AlternateBankPath = this.ReadWCharString(reader, 522);
                    TestHeaderInfo.BankDetails[i].AlternateBankID = reader.ReadInt32();
                    reader.ReadBytes(2);
                }

                // Questions ************************
                for (int Questioncount = 0; Questioncount < TestHeaderInfo.NumQuestions; Questioncount++)
                {
                    // The question is added to Questions before its fields are read, so if any
                    // later read throws, the partly read question is still in the list.
                    ExamViewQuestion Question = new ExamViewQuestion();
                    this.Questions.Add(Question);
                    Question.QuestionId = reader.ReadInt32();
                    Question.BankId = reader.ReadInt32();
                    // Type is cast from the raw Int32 and decides below which tag class receives
                    // the 24 bytes of type-specific data.
                    Question.Type = (QuestionType)reader.ReadInt32();
                    Question.NarrativeId = reader.ReadInt32();
                    Question.narrativeBankID = reader.ReadInt32();
                    // Two integers say whether a question block and an answer block follow; any
                    // value above zero means present. Both blocks, when present, come after the
                    // info strings and the variables.
                    int iHasQuestionWP = reader.ReadInt32();
                    bool hasQuestionWP = iHasQuestionWP > 0;
                    int iHasAnswerWP = reader.ReadInt32();
                    bool hasAnswerWP = iHasAnswerWP > 0;
                    Question.QuestionType = new QuestionTypes();

                    // Every branch consumes exactly 24 bytes, the fixed size of the type-specific
                    // area. For example true/false reads a 4-byte answer and skips 20, multiple
                    // choice reads four Int32 values and skips 8, matching reads three and skips
                    // 12, and bimodal reads six Int32 values with nothing skipped.
                    switch (Question.Type)
                    {
                        case QuestionType.TrueFalse:
                            Question.QuestionType.tf = new TrueFalseTag();
                            Question.QuestionType.tf.Answer = reader.ReadInt32();
                            reader.ReadBytes(20);
                            break;
                        case QuestionType.ModifiedTrueFalse:
                            Question.QuestionType.mtf = new ModifiedTrueFalseTag();
                            Question.QuestionType.mtf.AnswerHeight = reader.ReadInt32();
                            Question.QuestionType.mtf.Answer = reader.ReadInt32();
                            reader.ReadBytes(16);
                            break;
                        case QuestionType.MultipleChoice:
                            Question.QuestionType.mc = new MultipleChoiceTag();
                            Question.QuestionType.mc.Answer = reader.ReadInt32();
                            Question.QuestionType.mc.Scramble = reader.ReadInt32();
                            Question.QuestionType.mc.Choices = reader.ReadInt32();
                            Question.QuestionType.mc.Columns = reader.ReadInt32();
                            reader.ReadBytes(8);
                            break;
                        case QuestionType.MultipleResponse:
                            Question.QuestionType.mr = new MultipleResponseTag();
                            Question.QuestionType.mr.Answers = reader.ReadInt32();
                            Question.QuestionType.mr.Scramble = reader.ReadInt32();
                            Question.QuestionType.mr.Choices = reader.ReadInt32();
                            Question.QuestionType.mr.Columns = reader.ReadInt32();
                            reader.ReadBytes(8);
                            break;
                        case QuestionType.Bimodal:
                            Question.QuestionType.bi = new BimodalTag();
                            Question.QuestionType.bi.Answer = reader.ReadInt32();
                            Question.QuestionType.bi.Scramble = reader.ReadInt32();
                            Question.QuestionType.bi.Choices = reader.ReadInt32();
                            Question.QuestionType.bi.Columns = reader.ReadInt32();
                            Question.QuestionType.bi.DisplayMode = reader.ReadInt32();
                            Question.QuestionType.bi.AnswerHeight = reader.ReadInt32();
                            break;
                        case QuestionType.YesNo:
                            Question.QuestionType.yn = new YesNoTag();
                            Question.QuestionType.yn.Answer = reader.ReadInt32();
                            reader.ReadBytes(20);
                            break;
                        case QuestionType.NumericResponse:
                            Question.QuestionType.nr = new NumericResponseTag();
                            Question.QuestionType.nr.AnswerHeight = reader.ReadInt32();
                            Question.QuestionType.nr.GridType = reader.ReadInt32();
                            Question.QuestionType.nr.NumAnswerBoxes = reader.ReadInt32();
                            Question.QuestionType.nr.NumDecimalPlaces = reader.ReadInt32();
                            reader.ReadBytes(8);
                            break;
                        case QuestionType.Completion:
                            Question.QuestionType.co = new CompletionTag();
                            Question.QuestionType.co.AnswerHeight = reader.ReadInt32();
                            reader.ReadBytes(20);
                            break;
                        case QuestionType.Matching:
                            Question.QuestionType.ma = new MatchingTag();
                            Question.QuestionType.ma.GroupId = reader.ReadInt32();
                            Question.QuestionType.ma.GroupBankId = reader.ReadInt32();
                            Question.QuestionType.ma.Answer = reader.ReadInt32();
                            reader.ReadBytes(12);
                            break;
                        case QuestionType.ShortAnswer:
                            Question.QuestionType.sa = new ShortAnswerTag();
                            Question.QuestionType.sa.AnswerHeight = reader.ReadInt32();
                            reader.ReadBytes(20);
                            break;
                        // Any type not named above, QuestionType.Other included, is stored as a
                        // short-answer tag; only its first 4 bytes are kept as AnswerHeight and
                        // the remaining 20 are skipped.
                        default:
                            Question.QuestionType.sa = new ShortAnswerTag();
                            Question.QuestionType.sa.AnswerHeight = reader.ReadInt32();
                            reader.ReadBytes(20);
                            break;
                    }
                    // VarGroupId and CreateTime are read as signed Int32 and cast to ulong, so a
                    // negative stored value becomes a very large number instead of failing.
                    Question.VarGroupId = (ulong)reader.ReadInt32();
                    Question.CreateTime = (ulong)reader.ReadInt32();
                    Question.NumVariables = reader.ReadInt32();
                    Question.Flags = reader.ReadInt32();
                    // From here to notesOffset the values serve only as presence flags for the
                    // packed info strings read below; the order of the checks there must match the
                    // order of these reads.
                    this.difficultyOffset = reader.ReadInt32();
                    this.referenceOffset = reader.ReadInt32();
                    this.learningObjectiveOffset = reader.ReadInt32();
                    this.nationalStandardOffset = reader.ReadInt32();
                    // The array is reallocated for each question, so no state flag carries over
                    // from the previous question.
                    this.stateStandardOffset = new Int32[51];
                    for (int i = 0; i < 51; i++)
                    {
                        this.stateStandardOffset[i] = reader.ReadInt32();
                    }
                    this.localStandardOffset = reader.ReadInt32();
                    this.topicOffset = reader.ReadInt32();
                    this.keywordsOffset = reader.ReadInt32();
                    this.miscOffset = reader.ReadInt32();
                    this.notesOffset = reader.ReadInt32();
                    // Unlike the other flags, the 51 GUID presence flags are kept on the question
                    // itself, in Question.guidOffset.
                    Question.guidOffset = new Int32[51];
                    for (int i = 0; i < 51; i++)
                    {
                        Question.guidOffset[i] = reader.ReadInt32();
                    }
                    this.copyrightOffset = reader.ReadInt32();
                    this.linkOffset = reader.ReadInt32();
                    // AnswerSpace, the point value and four single-byte settings close the fixed
                    // part of the question record.
                    Question.AnswerSpace = reader.ReadInt32();
                    Question.QuestionInfo = new QuestionInformation();
                    Question.QuestionInfo.Points = reader.ReadInt32();
                    Question.ExcludeFromTest = reader.ReadByte();
                    Question.UsedOnStateTest = reader.ReadByte();
                    Question.MrPartialCredit = reader.ReadByte();
                    Question.FixedWidth = reader.ReadByte();

                    // Cursor into stringData shared by every info field below; each present field
                    // starts just after the 0 character that ended the field before it.
                    int QuestionSST_Pos = 0;
                    // The info block length counts its own 4 bytes, so a value of 4 or less means
                    // no strings follow; the info text fields are then never assigned and keep
                    // whatever QuestionInformation starts with.
                    int infoBlockSize = reader.ReadInt32();
                    if (infoBlockSize > 4)
                    {
                        // Checks that infoBlockSize - 4 bytes remain in the stream before reading
                        // them as one string.
                        CheckRecordCount(infoBlockSize - 4, 1, RemainingBytes(reader));
                        blockSize = infoBlockSize;
                        // stringData holds all present fields back to back, each ended by a 0
                        // character, and each is found by walking forward. With difficulty "E" and
                        // reference "R1" present, stringData is E, 0, R, 1, 0: difficulty stops at
                        // index 1, the reference step moves to 2 and reads "R1", stopping at index
                        // 4.
                        stringData = this.ReadWCharStringExtra(reader, infoBlockSize - 4);
                        Question.QuestionInfo.Difficulty = string.Empty;
                        // Difficulty is first when present, so it starts at index 0 with no
                        // terminator to step over.
                        if (difficultyOffset > 0)
                        {
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Difficulty += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        // Every later field has the same three steps: set an empty default, step
                        // over the previous terminator, then copy characters up to the next 0.
                        Question.QuestionInfo.Reference = string.Empty;
                        if (referenceOffset > 0)
                        {
                            // A position above zero means an earlier field was read and the cursor
                            // sits on its terminator, which is stepped over before this field is
                            // copied.
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Reference += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.LearningObjective = string.Empty;
                        if (learningObjectiveOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.LearningObjective += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.NationalStandard = string.Empty;
                        if (nationalStandardOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.NationalStandard += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        // StateStandard always gets 51 entries, left empty for every slot whose
                        // flag is zero or less.
                        Question.QuestionInfo.StateStandard = new String[51];
                        for (int StateCount = 0; StateCount < 51; StateCount++)
                        {
                            Question.QuestionInfo.StateStandard[StateCount] = string.Empty;
                            if (stateStandardOffset[StateCount] > 0)
                            {
                                if (QuestionSST_Pos > 0)
                                {
                                    QuestionSST_Pos += 1;
                                }
                                while (stringData[QuestionSST_Pos] != 0)
                                {
                                    Question.QuestionInfo.StateStandard[StateCount] += stringData[QuestionSST_Pos];
                                    QuestionSST_Pos++;
                                }

                                // TO HANDLE MULTIPLE STATE STANDARDS WE ARE ADDING NEW VARIABLE CALLED objStateInfo.
                                if (Question.objStateInfo == null)
                                {
                                    // The dictionary is created only when a state standard is
                                    // found, so a question with none keeps objStateInfo as it was.
                                    Question.objStateInfo = new Dictionary<String, String>();
                                }
                                // Entries are keyed by the header's state name for the same slot;
                                // two slots with the same name leave the later slot's value.
                                Question.objStateInfo[TestHeaderInfo.StateNames[StateCount]] = Question.QuestionInfo.StateStandard[StateCount];

                            }
                        }
                        Question.QuestionInfo.LocalStandard = string.Empty;
                        if (localStandardOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.LocalStandard += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.Topic = string.Empty;
                        if (topicOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Topic += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.Keywords = string.Empty;
                        if (keywordsOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Keywords += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.MiscString = string.Empty;
                        if (miscOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.MiscString += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.Notes = string.Empty;
                        if (notesOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Notes += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        String[] GuidString = new String[51];
                        for (int GuidCount = 0; GuidCount < 51; GuidCount++)
                        {
                            GuidString[GuidCount] = string.Empty;
                            if (Question.guidOffset[GuidCount] > 0)
                            {
                                if (QuestionSST_Pos > 0)
                                {
                                    QuestionSST_Pos += 1;
                                }
                                while (stringData[QuestionSST_Pos] != 0)
                                {
                                    GuidString[GuidCount] += stringData[QuestionSST_Pos];
                                    QuestionSST_Pos++;
                                }
                            }
                        }
                        Question.QuestionInfo.Copyright = string.Empty;
                        if (copyrightOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.Copyright += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                        Question.QuestionInfo.LinkString = string.Empty;
                        if (linkOffset > 0)
                        {
                            if (QuestionSST_Pos > 0)
                            {
                                QuestionSST_Pos += 1;
                            }
                            while (stringData[QuestionSST_Pos] != 0)
                            {
                                Question.QuestionInfo.LinkString += stringData[QuestionSST_Pos];
                                QuestionSST_Pos++;
                            }
                        }
                    }
                    // The variable block is also length-prefixed with its own 4 bytes, so
                    // ParseVariables receives varSize - 4 together with the question's
                    // NumVariables. With nothing beyond the prefix, AllVariables is left as it was
                    // and is passed on that way to ReadWPData.
                    int varSize = reader.ReadInt32();
                    if (varSize - 4 > 0)
                    {
                        Question.AllVariables = this.ParseVariables(reader, varSize - 4, Question.NumVariables);
                    }

                    // One utility instance serves both the question block and the answer block of
                    // this question.
                    ExamViewUtilities objUtilty = new ExamViewUtilities();
                    // Each present block gets a new list, so the tables of the question block and
                    // those of the answer block stay apart.
                    List<Table> tablesCollection;
                    // The question block precedes the answer block in the file, so these two ifs
                    // must stay in this order.
                    if (hasQuestionWP)
                    {
                        tablesCollection = new List<Table>();
                        Question.QuestionWPData = this.ReadWPData(reader, Question.AllVariables, QuestionSectionType.Question);

                        // Horizontal alignment is adjusted only when the block contains table
                        // cells.
                        if (Question.QuestionWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(Question.QuestionWPData);
                        }

                        // ExtractingTablesInfo returns the text that replaces WPTextString and
                        // fills tablesCollection through ref; it receives the table, cell, object
                        // and style lists read by ReadWPData together with the question type.
                        Question.QuestionWPData.WPTextString = objUtilty.ExtractingTablesInfo(Question.QuestionWPData.WPTextString, QuestionSectionType.Question.ToString(), (int)Question.QuestionWPData.NumTables, (int)Question.QuestionWPData.NumCells, Question.Type, Question.QuestionWPData.tableList, Question.QuestionWPData.cellList, ref tablesCollection, Question.QuestionWPData.objectList, Question.QuestionWPData.styleList);

                        Question.QuestionWPData.TablesInfo = tablesCollection;

                        // Style records are trimmed only when the question's ExtractedValues hold
                        // non-empty question text, passing that text's length.
                        if (Question.QuestionWPData != null && !String.IsNullOrEmpty(Question.ExtractedValues.QuestionText))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(Question.QuestionWPData, Question.ExtractedValues.QuestionText.Length);
                        }
                    }
                    if (hasAnswerWP)
                    {
                        tablesCollection = new List<Table>();
                        // The answer block is read the same way as the question block, and its
                        // section type is passed on to ReadWPData.
                        Question.AnswerWPData = this.ReadWPData(reader, Question.AllVariables, QuestionSectionType.Answer);

                        if (Question.AnswerWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(Question.AnswerWPData);
                        }

                        Question.AnswerWPData.WPTextString = objUtilty.ExtractingTablesInfo(Question.AnswerWPData.WPTextString, QuestionSectionType.Answer.ToString(), (int)Question.AnswerWPData.NumTables, (int)Question.AnswerWPData.NumCells, Question.Type, Question.AnswerWPData.tableList, Question.AnswerWPData.cellList, ref tablesCollection, Question.AnswerWPData.objectList, Question.AnswerWPData.styleList);

                        Question.AnswerWPData.TablesInfo = tablesCollection;

                        // The answer block is trimmed against the length of the extracted
                        // Rationale, not against the question text.
                        if (Question.AnswerWPData != null && !String.IsNullOrEmpty(Question.ExtractedValues.Rationale))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(Question.AnswerWPData, Question.ExtractedValues.Rationale.Length);
                        }
                    }
                }

                //Narratives ******************
                for (int narrativecount = 0; narrativecount < TestHeaderInfo.NumNarratives; narrativecount++)
                {
                    // A narrative record is read in the same order as the tail of a question:
                    // fixed fields, a variable group header, a length-prefixed variable block,
                    // then an optional word-processor block.
                    ExamViewNarrative Narrative = new ExamViewNarrative();
                    // Each narrative starts a fresh table list, which is filled only when the
                    // narrative has a block.
                    List<Table> tablesCollection = new List<Table>();
                    Narrative.NarrativeId = reader.ReadInt32();
                    Narrative.BankId = reader.ReadInt32();
                    // Name and reference are fixed-width fields of 52 and 502 bytes.
                    Narrative.Name = this.ReadWCharString(reader, 52);
                    Narrative.Reference = this.ReadWCharString(reader, 502);
                    Narrative.ShowOnlyOnce = reader.ReadByte();
                    Narrative.fixedWidth = reader.ReadByte();
                    // One byte is skipped before the has-block integer and three bytes after it.
                    reader.ReadByte();
                    int iHasWP = reader.ReadInt32();
                    bool hasWP = iHasWP > 0;
                    reader.ReadBytes(3);
                    Narrative.VarGroupRecord = new VariableFileGroupRecord();

                    // Group id and create time are stored signed and cast to ulong, as for
                    // questions, so negative values become very large.
                    Narrative.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    Narrative.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    Narrative.VarGroupRecord.NumVariables = reader.ReadInt32();
                    Narrative.VarGroupRecord.Flags = reader.ReadInt32();

                    // ndataSize counts its own 4 bytes; 4 or less means no variables, leaving
                    // AllVariables as it was for ReadWPData.
                    int ndataSize = reader.ReadInt32();
                    if (ndataSize > 4)
                    {
                        Narrative.AllVariables = this.ParseVariables(reader, ndataSize - 4, Narrative.VarGroupRecord.NumVariables);
                    }
                    if (hasWP)
                    {
                        Narrative.NarrativeWPData = this.ReadWPData(reader, Narrative.AllVariables, QuestionSectionType.Narrative);
                        if (Narrative.NarrativeWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(Narrative.NarrativeWPData);
                        }

                        ExamViewUtilities objUtilty = new ExamViewUtilities();
                        // Narratives pass QuestionType.Other to the table extraction, since a
                        // narrative belongs to no question type.
                        Narrative.NarrativeWPData.WPTextString = objUtilty.ExtractingTablesInfo(Narrative.NarrativeWPData.WPTextString, QuestionSectionType.Narrative.ToString(), (int)Narrative.NarrativeWPData.NumTables, (int)Narrative.NarrativeWPData.NumCells, QuestionType.Other, Narrative.NarrativeWPData.tableList, Narrative.NarrativeWPData.cellList, ref tablesCollection, Narrative.NarrativeWPData.objectList, Narrative.NarrativeWPData.styleList);
                        Narrative.NarrativeWPData.TablesInfo = tablesCollection;

                        // Trimming uses the length of NarrativeText and runs only when that text
                        // is non-empty.
                        if (Narrative.NarrativeWPData != null && !String.IsNullOrEmpty(Narrative.NarrativeText))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(Narrative.NarrativeWPData, Narrative.NarrativeText.Length);
                        }
                    }
                    // Narratives are added only after being read in full, unlike questions, so a
                    // failure inside a narrative leaves it out of the list.
                    Narratives.Add(Narrative);
                }

                // Matching Group ******************
                for (int MatchingGroupcount = 0; MatchingGroupcount < TestHeaderInfo.NumMatchingGroups; MatchingGroupcount++)
                {
                    // Matching groups follow the narratives and are read after every question,
                    // which the extraction step below needs, since it receives the full Questions
                    // list.
                    ExamViewMatchingGroups MatchingGroup = new ExamViewMatchingGroups();
                    List<Table> tablesCollection = new List<Table>();
                    MatchingGroup.GroupID = reader.ReadUInt32();
                    MatchingGroup.BankId = reader.ReadUInt32();
                    MatchingGroup.NumChoices = reader.ReadInt32();
                    MatchingGroup.NumColumns = reader.ReadInt32();
                    // The has-block flag is an Int32, followed by a one-byte fixedWidth and three
                    // skipped bytes.
                    int iHasWP = reader.ReadInt32();
                    bool hasWP = iHasWP > 0;
                    MatchingGroup.fixedWidth = reader.ReadByte();
                    reader.ReadBytes(3);
                    MatchingGroup.VarGroupRecord = new VariableFileGroupRecord();
                    MatchingGroup.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    MatchingGroup.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    MatchingGroup.VarGroupRecord.NumVariables = reader.ReadInt32();
                    MatchingGroup.VarGroupRecord.Flags = reader.ReadInt32();

                    // As for narratives, a variable block of 4 bytes or less means no variables.
                    int ndataSize = reader.ReadInt32();
                    if (ndataSize > 4)
                    {
                        MatchingGroup.AllVariables = this.ParseVariables(reader, ndataSize - 4, MatchingGroup.VarGroupRecord.NumVariables);
                    }
                    if (hasWP)
                    {
                        MatchingGroup.MatchingWPData = this.ReadWPData(reader, MatchingGroup.AllVariables, QuestionSectionType.MatchingGroup);
                        if (MatchingGroup.MatchingWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(MatchingGroup.MatchingWPData);
                        }

                        ExamViewUtilities objUtilty = new ExamViewUtilities();
                        MatchingGroup.MatchingWPData.WPTextString = objUtilty.ExtractingTablesInfo(MatchingGroup.MatchingWPData.WPTextString, QuestionSectionType.MatchingGroup.ToString(), (int)MatchingGroup.MatchingWPData.NumTables, (int)MatchingGroup.MatchingWPData.NumCells, QuestionType.Other, MatchingGroup.MatchingWPData.tableList, MatchingGroup.MatchingWPData.cellList, ref tablesCollection, MatchingGroup.MatchingWPData.objectList, MatchingGroup.MatchingWPData.styleList);

                        MatchingGroup.MatchingWPData.TablesInfo = tablesCollection;
                    }

                    // Extraction runs for every group, even one without a block, in which case an
                    // empty string is passed. The group's id, every loaded question and NumChoices
                    // go in with the text, and the extracted details are then copied onto the
                    // group.
                    using (ExamViewUtilities objUtility = new ExamViewUtilities())
                    {
                        string wpString = string.Empty;
                        if (MatchingGroup.MatchingWPData != null)
                            wpString = MatchingGroup.MatchingWPData.WPTextString;
                        var extractedDetails = objUtility.ExtractQuestionTextandAnswers(wpString, (long)MatchingGroup.GroupID, this.Questions, MatchingGroup.NumChoices);
                        objUtility.AddingExtractedValuesToMatchingGroup(MatchingGroup, extractedDetails);
                    }

                    // This comes after the extraction step and reads the group's
                    // ExtractedValues.QuestionText, trimming style records against its length when
                    // it is non-empty.
                    if (MatchingGroup.MatchingWPData != null && !String.IsNullOrEmpty(MatchingGroup.ExtractedValues.QuestionText))
                    {
                        ExamViewUtilities.RemoveUnwantedStyleRecords(MatchingGroup.MatchingWPData, MatchingGroup.ExtractedValues.QuestionText.Length);
                    }

                    // Groups are added only after being read in full.
                    this.MatchingGroups.Add(MatchingGroup);
                }

                // Linked variable names are resolved once, after every question and narrative is
                // in place.
                using (ExamViewUtilities objUtilty = new ExamViewUtilities())
                {
                    objUtilty.HandleLinkedVariableNames(Questions, Narratives);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        // ReadWPData - Extract the Word Processor Data from an ExamView SST File
        // **************************************************
        private WordProcessorData ReadWPData(BinaryReader reader, ExamViewVariables[] AllVariables, QuestionSectionType objtype)
        {
            // Reads one length-prefixed block whole into memory, then seeks around inside it.
            // Positions are computed as if the 4-byte length were part of the block, while WPBlock
            // starts just after that length, so every Seek below subtracts 4.
            byte[] Block = new byte[4];
            byte[] BlockChar;
            // This utility instance turns border and shading records into display objects for
            // rulers and cells.
            ExamViewUtilities objUtility = new ExamViewUtilities();

            // Length counts its own 4 bytes; only Length - 4 bytes are read from the reader, after
            // checking that that many remain.
            long Length = reader.ReadInt32();
            CheckRecordCount(Length - 4, 1, RemainingBytes(reader));
            byte[] WPBlock = reader.ReadBytes((int)(Length - 4));
            MemoryStream WPStream = new MemoryStream(WPBlock);
            // currPos saves the position of the next object record while an object's payload is
            // read elsewhere in the block.
            int currPos = 0;
            WordProcessorData wppack = new WordProcessorData();

            // READ THE WORD PROCESSOR HEADER
            wppack.WPblockSize = Length;
            // The header holds fourteen Int32 values, 56 bytes; with the 4-byte length in front
            // that is the 60-byte WPHeaderSize used below.
            WPStream.Read(Block, 0, 4);
            wppack.DataVersion = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.TextLength = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumRulers = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumRulerData = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumStyles = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumStyleData = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumFontNames = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumStyleSheets = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumSections = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumTables = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumCells = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            wppack.NumObjects = BitConverter.ToInt32(Block, 0);
            WPStream.Read(Block, 0, 4);
            // WideChars is stored as read, and the reads below use the wide positions whatever it
            // holds.
            wppack.WideChars = BitConverter.ToInt32(Block, 0) > 0;
            WPStream.Read(Block, 0, 4);
            wppack.ContentFlags = BitConverter.ToInt32(Block, 0);

            // EVERY COUNT MUST FIT INSIDE THE WORD PROCESSOR BLOCK
            CheckRecordCount(wppack.TextLength, 2, WPBlock.Length);
            // Each size passed is the bytes one record of that kind takes: text 2 per character,
            // rulers 12, ruler data 168, styles 12, style data 24, font names 66, style sheets 60,
            // sections 144, tables 20, cells 52, objects 72. Each count is checked against the
            // whole block on its own, and a negative count throws before any array is sized from
            // it.
            CheckRecordCount(wppack.NumRulers, 12, WPBlock.Length);
            CheckRecordCount(wppack.NumRulerData, 168, WPBlock.Length);
            CheckRecordCount(wppack.NumStyles, 12, WPBlock.Length);
            CheckRecordCount(wppack.NumStyleData, 24, WPBlock.Length);
            CheckRecordCount(wppack.NumFontNames, 66, WPBlock.Length);
            CheckRecordCount(wppack.NumStyleSheets, 60, WPBlock.Length);
            CheckRecordCount(wppack.NumSections, 144, WPBlock.Length);
            CheckRecordCount(wppack.NumTables, 20, WPBlock.Length);
            CheckRecordCount(wppack.NumCells, 52, WPBlock.Length);
            CheckRecordCount(wppack.NumObjects, 72, WPBlock.Length);

            // CALCULATE ALL THE SIZES FOR THE WORD PROCESSOR DATA
            long WPHeaderSize = 60;
            // TextSize counts one terminating character, so a TextLength of 10 gives 11
            // characters, which is 22 bytes in the wide layout.
            long TextSize = wppack.TextLength + 1;
            long RulerSize = wppack.NumRulers * 12;
            long RulerDataSize = wppack.NumRulerData * 168;
            long StyleSize = wppack.NumStyles * 12;
            long StyleDataSize = wppack.NumStyleData * 24;
            // Font names are sized here at 33 bytes each; the wide positions below add another 33
            // per name to reach the 66 bytes a wide name takes.
            long FontNameSize = wppack.NumFontNames * 33;
            long StyleSheetSize = wppack.NumStyleSheets * 60;
            long SectionDataSize = wppack.NumSections * 144;
            long TableDataSize = wppack.NumTables * 20;
            long CellDataSize = wppack.NumCells * 52;
            long ObjectDataSize = wppack.NumObjects * 72;

            // Narrow-layout positions, each part directly after the one before; the reads below
            // use the W positions instead.
            long TextPos = WPHeaderSize;
            long RulerPos = TextPos + TextSize;
            long RulerDataPos = RulerPos + RulerSize;
            long StylePos = RulerDataPos + RulerDataSize;
            long StyleDataPos = StylePos + StyleSize;
            long FontNamePos = StyleDataPos + StyleDataSize;
            long StyleSheetPos = FontNamePos + FontNameSize;
            long SectionDataPos = StyleSheetPos + StyleSheetSize;
            long TableDataPos = SectionDataPos + SectionDataSize;
            long CellDataPos = TableDataPos + TableDataSize;
            long ObjectDataPos = CellDataPos + CellDataSize;

            // Wide-layout positions, with 2 bytes per text character and 66 per font name.
            // Example: TextLength 10, 2 rulers, 1 ruler data record, no styles and 1 font name put
            // the text at 60, rulers at 60 + 22 = 82, ruler data at 82 + 24 = 106, styles, style
            // data and font names at 106 + 168 = 274, and style sheets at 274 + 66 = 340.
            long TextPosW = WPHeaderSize;
            long RulerPosW = TextPosW + (TextSize * 2);
            long RulerDataPosW = RulerPosW + RulerSize;
            long StylePosW = RulerDataPosW + RulerDataSize;
            long StyleDataPosW = StylePosW + StyleSize;
            long FontNamePosW = StyleDataPosW + StyleDataSize;
            // Adding NumFontNames * 33 a second time makes each font name take 66 bytes here,
            // matching the 66 bytes read per name below.
            long StyleSheetPosW = FontNamePosW + FontNameSize + (wppack.NumFontNames * 33);
            long SectionDataPosW = StyleSheetPosW + StyleSheetSize;
            long TableDataPosW = SectionDataPosW + SectionDataSize;
            long CellDataPosW = TableDataPosW + TableDataSize;
            long ObjectDataPosW = CellDataPosW + CellDataSize;

            // READ THE WORD PROCESSOR TEXT
            WPStream.Seek(TextPosW - 4, SeekOrigin.Begin);
            // Only TextLength characters are read, so the terminator counted in TextSize is not
            // included. With TextPosW at 60 the seek lands on 56 in WPBlock, exactly where the
            // header reads ended.
            int TextSizeW = (int)wppack.TextLength * 2;
            BlockChar = new byte[TextSizeW];
            WPStream.Read(BlockChar, 0, TextSizeW);

            // Off Mono the whole byte array is decoded; on Mono the character count is passed as
            // well.
            if (!MonoPlatform)
                wppack.WPTextString = this.ReadWCharString(BlockChar);
            else
                wppack.WPTextString = this.ReadWCharString(BlockChar, (int)wppack.TextLength);

            // READ THE RULERS
            WPStream.Seek(RulerPosW - 4, SeekOrigin.Begin);
            // Each ruler record is 12 bytes: begin position, data index, a 2-byte style-sheet id
            // and 2 skipped bytes, taken by the last 2-byte read.
            wppack.rulerList = new RulerRecord[wppack.NumRulers];
            for (int i = 0; i < wppack.NumRulers; i++)
            {
                wppack.rulerList[i] = new RulerRecord();
                WPStream.Read(Block, 0, 4);
                wppack.rulerList[i].beginPos = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.rulerList[i].dataIndex = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerList[i].styleSheetID = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
            }

            // READ THE RULER DATA
            WPStream.Seek(RulerDataPosW - 4, SeekOrigin.Begin);
            // Ruler data records are 168 bytes: 40 bytes of fixed fields followed by 32 tab
            // entries of 4 bytes each, all 32 read whatever numTabs holds.
            wppack.rulerDataList = new RulerDataRecord[wppack.NumRulerData];
            for (int i = 0; i < wppack.NumRulerData; i++)
            {
                wppack.rulerDataList[i] = new RulerDataRecord();
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].left = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].right = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].first = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].just = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.rulerDataList[i].rulerFlags = BitConverter.ToUInt32(Block, 0);

                wppack.rulerDataList[i].border = new BorderRecord();
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.left = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.top = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.right = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.bottom = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.middle = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].border.gap = BitConverter.ToUInt16(Block, 0);

                // Shading is a 2-byte pattern type and two single-byte colours, 4 bytes in all.
                wppack.rulerDataList[i].shading = new ShadingRecord();
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].shading.patternType = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 1);
                wppack.rulerDataList[i].shading.foreColor = Block[0];
                WPStream.Read(Block, 0, 1);
                wppack.rulerDataList[i].shading.backColor = Block[0];
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].spaceBefore = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].spaceAfter = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].spaceType = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].spaceValue = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].defaultTab = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.rulerDataList[i].numTabs = BitConverter.ToInt16(Block, 0);
                // Each tab entry is a 2-byte position and two single bytes stored as chars.
                wppack.rulerDataList[i].tab = new TabRecord[32];
                for (int j = 0; j < 32; j++)
                {
                    wppack.rulerDataList[i].tab[j] = new TabRecord();
                    WPStream.Read(Block, 0, 2);
                    wppack.rulerDataList[i].tab[j].position = BitConverter.ToInt16(Block, 0);
                    WPStream.Read(Block, 0, 1);
                    wppack.rulerDataList[i].tab[j].verb = (char)Block[0];
                    WPStream.Read(Block, 0, 1);
                    wppack.rulerDataList[i].tab[j].leader = (char)Block[0];
                }
                // Border and shading values are turned into display objects as each record is
                // read.
                wppack.rulerDataList[i].borderInfo = objUtility.GetBorderInfo(wppack.rulerDataList[i].border);
                wppack.rulerDataList[i].shadingBrush = objUtility.MakeShadingBrush(wppack.rulerDataList[i].shading);
            }

            // READ THE STYLES
            WPStream.Seek(StylePosW - 4, SeekOrigin.Begin);
            // Style records are 12 bytes: begin position, index into styleDataList, style-sheet
            // index and 2 skipped bytes. CellIndex is not stored in the file and starts at -1.
            wppack.styleList = new StyleRecord[wppack.NumStyles];
            for (int i = 0; i < wppack.NumStyles; i++)
            {
                wppack.styleList[i] = new StyleRecord();
                WPStream.Read(Block, 0, 4);
                wppack.styleList[i].beginPos = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.styleList[i].dataIndex = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.styleList[i].styleSheetIndex = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.styleList[i].CellIndex = -1;
            }

            // READ THE STYLE DATA
            WPStream.Seek(StyleDataPosW - 4, SeekOrigin.Begin);
            // Style data records are 24 bytes; the 2 bytes after pointSize are skipped.
            wppack.styleDataList = new StyleDataRecord[wppack.NumStyleData];
            for (int i = 0; i < wppack.NumStyleData; i++)
            {
                wppack.styleDataList[i] = new StyleDataRecord();
                WPStream.Read(Block, 0, 2);
                wppack.styleDataList[i].pointSize = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                WPStream.Read(Block, 0, 4);
                // The face value is cast straight to Textface, so an unnamed combination is kept
                // as its number.
                wppack.styleDataList[i].face = (Textface)BitConverter.ToUInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.styleDataList[i].fontNameIndex = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.styleDataList[i].lfWeight = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 1);
                wppack.styleDataList[i].lfPitchAndFamily = (char)Block[0];
                WPStream.Read(Block, 0, 1);
                wppack.styleDataList[i].lfCharSet = (char)Block[0];
                WPStream.Read(Block, 0, 1);
                wppack.styleDataList[i].lfOutPrecision = (char)Block[0];
                WPStream.Read(Block, 0, 1);
                wppack.styleDataList[i].lfQuality = (char)Block[0];
                WPStream.Read(Block, 0, 4);
                wppack.styleDataList[i].textColor = BitConverter.ToInt32(Block, 0);
            }

            // READ THE FONT NAMES
            WPStream.Seek(FontNamePosW - 4, SeekOrigin.Begin);
            // Each font name is a fixed 66-byte field decoded on its own.
            wppack.fontName = new string[wppack.NumFontNames];
            for (int i = 0; i < wppack.NumFontNames; i++)
            {
                BlockChar = new byte[66];
                WPStream.Read(BlockChar, 0, 66);
                wppack.fontName[i] = this.ReadWCharString(BlockChar);
            }

            // On Mono, text in styles whose font name equals "Symbol", compared without case, is
            // rewritten through WPEquation.SymbolCharTable. Finding the font follows dataIndex
            // into styleDataList and then fontNameIndex into fontName, and either index out of
            // range throws. Only WPTextString changes, and this runs before sections, tables,
            // cells and objects are read.
            if (MonoPlatform)
            {
                // Get list of styles with Symbol font
                var symbolStyles = wppack.styleList.Where(sl => string.Compare(wppack.fontName[wppack.styleDataList[sl.dataIndex].fontNameIndex], "Symbol", true) == 0).ToList();

                // Get positions for all styles
                var stylesPos = wppack.styleList.Select(p => p.beginPos);

                // The list from ToList is never null; the count test alone decides whether any run
                // is rewritten.
                if (symbolStyles != null && symbolStyles.Count > 0)
                {
                    string tempString;
                    foreach (StyleRecord styl in symbolStyles)
                    {
                        // Copied to a local so the lambda below captures this iteration's style.
                        StyleRecord sty = styl;

                        // A run ends at the smallest style begin position greater than its own;
                        // null means no later style, so the run goes to the end of the text.
                        long? NextPos = stylesPos.Where(p => p > sty.beginPos).OrderBy(p => p).Select(p => (long?)p).FirstOrDefault();

                        // A NextPos that is found is always greater than beginPos, so the branch
                        // taken depends on whether a later style exists.
                        if (NextPos != sty.beginPos && NextPos != null)
                        {
                            // the symbol text was in the middle of the whole text
                            tempString = wppack.WPTextString.Substring((int)sty.beginPos, (int)(NextPos.Value - sty.beginPos));
                            // The run is turned into UTF-32 bytes and walked byte by byte, not
                            // character by character. A character whose little-endian UTF-32 bytes
                            // are 61 F0 00 00 leaves only 0x61, since zero bytes and 0xF0 bytes
                            // are dropped; each byte left is mapped through SymbolCharTable when
                            // it has an entry and otherwise kept as that code point.
                            byte[] tempChar = System.Text.Encoding.UTF32.GetBytes(tempString);
                            // The original run is removed and the rebuilt string inserted at the
                            // same begin position.
                            wppack.WPTextString = wppack.WPTextString.Remove((int)sty.beginPos, tempString.Length);
                            tempString = "";
                            for (int charPos = 0; charPos < tempChar.GetLength(0); charPos++)
                            {
                                if (tempChar[charPos] != 0 && tempChar[charPos] != 0xF0)
                                {
                                    if (WPEquation.SymbolCharTable.ContainsKey(tempChar[charPos]))
                                    {
                                        tempString += Char.ConvertFromUtf32(WPEquation.SymbolCharTable[tempChar[charPos]]);
                                    }
                                    else
                                    {
                                        tempString += Char.ConvertFromUtf32(tempChar[charPos]);
                                    }
                                }
                            }
                            wppack.WPTextString = wppack.WPTextString.Insert((int)sty.beginPos, tempString);
                        }
                        else
                        {
                            // the symbol text was at the end of the whole text
                            tempString = wppack.WPTextString.Substring((int)sty.beginPos);
                            // Same conversion as above, for a run that reaches the end of the
                            // text.
                            byte[] tempChar = System.Text.Encoding.UTF32.GetBytes(tempString);
                            wppack.WPTextString = wppack.WPTextString.Remove((int)sty.beginPos);
                            tempString = "";
                            for (int charPos = 0; charPos < tempChar.GetLength(0); charPos++)
                            {
                                if (tempChar[charPos] != 0 && tempChar[charPos] != 0xF0)
                                {
                                    if (WPEquation.SymbolCharTable.ContainsKey(tempChar[charPos]))
                                    {
                                        tempString += Char.ConvertFromUtf32(WPEquation.SymbolCharTable[tempChar[charPos]]);
                                    }
                                    else
                                    {
                                        tempString += Char.ConvertFromUtf32(tempChar[charPos]);
                                    }
                                }
                            }
                            wppack.WPTextString = wppack.WPTextString.Insert((int)sty.beginPos, tempString);
                        }

                    }
                }
            }

            // READ THE SECTIONS
            WPStream.Seek(SectionDataPosW - 4, SeekOrigin.Begin);
            // Section records are 144 bytes: 64 bytes of fixed fields, then ten left and ten right
            // column positions of 4 bytes each.
            wppack.sectionList = new SectionRecord[wppack.NumSections];
            for (int i = 0; i < wppack.NumSections; i++)
            {
                wppack.sectionList[i] = new SectionRecord();
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].beginPos = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].paperRect.left = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].paperRect.top = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].paperRect.right = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].paperRect.bottom = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].flags = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].topMargin = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].bottomMargin = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].orientation = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].sectionTop = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                // Both column flags treat any value above zero as true.
                wppack.sectionList[i].equalColumnWidth = BitConverter.ToInt32(Block, 0) > 0;
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].lineBetween = BitConverter.ToInt32(Block, 0) > 0;
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].columnGap = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].verticalGap = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].numColumns = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.sectionList[i].sectionType = BitConverter.ToInt32(Block, 0);
                wppack.sectionList[i].columnLeft = new Int32[10];
                for (int j = 0; j < 10; j++)
                {
                    WPStream.Read(Block, 0, 4);
                    wppack.sectionList[i].columnLeft[j] = BitConverter.ToInt32(Block, 0);
                }

                wppack.sectionList[i].columnRight = new Int32[10];
                for (int j = 0; j < 10; j++)
                {
                    WPStream.Read(Block, 0, 4);
                    wppack.sectionList[i].columnRight[j] = BitConverter.ToInt32(Block, 0);
                }
            }
            Block = new byte[4];

            // READ TABLES
            WPStream.Seek(TableDataPosW - 4, SeekOrigin.Begin);
            // Table records are 20 bytes: begin position, flags, start and end cell indexes, a
            // 2-byte style id and 2 skipped bytes.
            wppack.tableList = new TableRecord[wppack.NumTables];
            for (int i = 0; i < wppack.NumTables; i++)
            {
                wppack.tableList[i] = new TableRecord();
                WPStream.Read(Block, 0, 4);
                wppack.tableList[i].beginPos = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                // Flags are cast straight to TableFlags, keeping unnamed bits.
                wppack.tableList[i].flags = (TableFlags)BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.tableList[i].startCell = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.tableList[i].endCell = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.tableList[i].styleID = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
            }
            Block = new byte[4];

            // READ THE CELLS
            WPStream.Seek(CellDataPosW - 4, SeekOrigin.Begin);
            // Cell records are 52 bytes; the last 2-byte read skips the closing pad.
            wppack.cellList = new CellRecord[wppack.NumCells];
            for (int i = 0; i < wppack.NumCells; i++)
            {
                wppack.cellList[i] = new CellRecord();
                WPStream.Read(Block, 0, 4);
                wppack.cellList[i].beginPos = BitConverter.ToInt32(Block, 0);
                wppack.cellList[i].border = new BorderRecord();
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.left = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.top = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.right = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.bottom = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.middle = BitConverter.ToUInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].border.gap = BitConverter.ToUInt16(Block, 0);
                wppack.cellList[i].shading = new ShadingRecord();
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].shading.patternType = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 1);
                wppack.cellList[i].shading.foreColor = Block[0];
                WPStream.Read(Block, 0, 1);
                wppack.cellList[i].shading.backColor = Block[0];
                WPStream.Read(Block, 0, 4);
                wppack.cellList[i].flags = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.cellList[i].vPosition = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].xOffset = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].just = BitConverter.ToInt16(Block, 0);
                // vAlignment is taken from the same just value as the cell's justification, not
                // from a separate field.
                wppack.cellList[i].vAlignment = (VerticalAlignment)wppack.cellList[i].just;
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].cellHeight = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].hPosition = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].cellWidth = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].topGap = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].horizGap = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].fixedHeight = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 2);
                wppack.cellList[i].textHeight = BitConverter.ToInt16(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.cellList[i].isSelected = BitConverter.ToInt32(Block, 0) > 0;
                WPStream.Read(Block, 0, 2);


                // As for ruler data, border and shading become display objects as each cell is
                // read.
                wppack.cellList[i].borderInfo = objUtility.GetBorderInfo(wppack.cellList[i].border);
                wppack.cellList[i].shadingBrush = objUtility.MakeShadingBrush(wppack.cellList[i].shading);
            }

            // READ THE OBJECTS (PICTURES)
            wppack.objectList = new ObjectRecord[wppack.NumObjects];
            // Each 72-byte object record ends with objectData, the position within the block of
            // the object's payload, counted like the other positions from before the block's
            // 4-byte length.
            WPStream.Seek(ObjectDataPosW - 4, SeekOrigin.Begin);
            for (int i = 0; i < wppack.NumObjects; i++)
            {
                wppack.objectList[i] = new ObjectRecord();
                // CellIndex is not stored in the file and starts at -1, like the styles.
                wppack.objectList[i].CellIndex = -1;
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].beginPos = BitConverter.ToInt32(Block, 0);
                wppack.objectList[i].frameRect = new RECT();
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].frameRect.left = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].frameRect.top = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].frameRect.right = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].frameRect.bottom = BitConverter.ToInt32(Block, 0);
                wppack.objectList[i].margins = new RECT();
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].margins.left = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].margins.top = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].margins.right = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].margins.bottom = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].flags = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].objType = (ObjectType)BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].baseLine = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].minWidth = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].minHeight = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].maxWidth = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].maxHeight = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].ObjectProc = BitConverter.ToInt32(Block, 0);
                WPStream.Read(Block, 0, 4);
                wppack.objectList[i].objectData = BitConverter.ToUInt32(Block, 0);

                // The position after this record is saved so the loop returns to the next record
                // once the payload elsewhere in the block has been read.
                currPos = (int)WPStream.Position;
                // A value of 4 or less means no payload; the object keeps only its record fields.
                if (wppack.objectList[i].objectData > 4)
                {
                    // READ THE PICTURE/BITMAP OBJECT
                    WPStream.Seek((long)wppack.objectList[i].objectData - 4, SeekOrigin.Begin);
                    // The payload begins with its own 4-byte size, checked against the bytes left
                    // in the block before the buffer is made; WPBlock is reused to hold it.
                    WPStream.Read(Block, 0, 4);
                    long oldSize = BitConverter.ToInt32(Block, 0);
                    CheckRecordCount(oldSize, 1, WPStream.Length - WPStream.Position);
                    WPBlock = new byte[oldSize];
                    WPStream.Read(WPBlock, 0, (int)oldSize);

                    // Object types not listed here keep no parsed payload.
                    switch (wppack.objectList[i].objType)
                    {
                        case ObjectType.PICTURE:
                            wppack.objectList[i].PictureObject = this.ParseEVPictureObject(WPBlock);
                            break;
                        case ObjectType.FIELD:
                            wppack.objectList[i].FieldObject = this.ParseEVFieldObject(WPBlock);
                            break;
                        case ObjectType.HYPERLINK:
                            wppack.objectList[i].HyperlinkObject = this.ParseEVHyperlinkObject(WPBlock);
                            break;
                        case ObjectType.VARIABLE:
                            string VariableBlock = this.ReadWCharString(WPBlock);
                            // Variable text is handed on when either the variable array exists or
                            // the text is non-empty.
                            if (AllVariables != null || !String.IsNullOrEmpty(VariableBlock))
                            {
                                ExamViewUtilities.ExtractingVariableInfo(AllVariables, wppack, i, VariableBlock);
                            }
                            break;
                        case ObjectType.EQUATION5:
                            // The equation's draw rectangle is computed from the object record
                            // before the payload is parsed, and the parser also receives the
                            // block's variables.
                            WPEquation objWPEq = new WPEquation();
                            objWPEq.objEQRect = objWPEq.GetEquationDrawRect(wppack.objectList[i]);
                            wppack.objectList[i].EquationObject = this.ParseEVEquationObject(WPBlock, objWPEq, AllVariables);
                            break;
                        case ObjectType.GRAPH5:
                            // The graph is parsed first and then drawn to a bitmap from the object
                            // record's rectangle and the variables.
                            wppack.objectList[i].GraphObject = this.ParseEVGraphObject(WPBlock);
                            WPGraph objWPGraph = new WPGraph();
                            objWPGraph.objGraphRect = objWPGraph.GetGraphDrawRect(wppack.objectList[i]);
                            wppack.objectList[i].GraphObject.graphBitmap = objWPGraph.ConvertGraphObjectToBitmap(wppack.objectList[i].GraphObject, AllVariables);
                            break;
                    }
                }
                // Returns to the next object record no matter whether a payload was read.
                WPStream.Seek(currPos, SeekOrigin.Begin);
            }

            // AddingObjectPlaceHolders runs once every object is in objectList, taking the section
            // type of this block.
            ExamViewUtilities.AddingObjectPlaceHolders(objtype, wppack);

            return wppack;
        }

        // ParseEVPictureObject - Extract the Picture within the Word Processor Data
        // **************************************************
        private ExamViewPicture ParseEVPictureObject(byte[] EVPictureBlock)
        {
            // A picture payload starts with a 12-byte header: a 2-byte format type, 2-byte flags,
            // ideal width and ideal height. When bit 1 of the flags is set, a name follows as a
            // 4-byte character count and that many 2-byte characters.
            MemoryStream EVPictureStream = new MemoryStream(EVPictureBlock);
            byte[] BlockChar;
            ExamViewPicture evPicture = new ExamViewPicture();
            // dataOffset counts the bytes before the image data, starting with the 12-byte header.
            int dataOffset = 12;
            long nameLength = 0;
            BlockChar = new byte[2];
            EVPictureStream.Read(BlockChar, 0, 2);
            evPicture.formatType = BitConverter.ToInt16(BlockChar, 0);
            BlockChar = new byte[2];
            EVPictureStream.Read(BlockChar, 0, 2);
            evPicture.formatFlags = BitConverter.ToInt16(BlockChar, 0);
            BlockChar = new byte[4];
            EVPictureStream.Read(BlockChar, 0, 4);
            evPicture.idealWidth = BitConverter.ToInt32(BlockChar, 0);
            BlockChar = new byte[4];
            EVPictureStream.Read(BlockChar, 0, 4);
            evPicture.idealHeight = BitConverter.ToInt32(BlockChar, 0);

            if ((evPicture.formatFlags & 1) > 0)
            {
                EVPictureStream.Read(BlockChar, 0, 4);
                nameLength = BitConverter.ToInt32(BlockChar, 0);
                // The name length is checked against the bytes left in the payload before its
                // buffer is sized.
                CheckRecordCount(nameLength, 2, EVPictureStream.Length - EVPictureStream.Position);
                BlockChar = new byte[(nameLength * 2)];
                EVPictureStream.Read(BlockChar, 0, (int)nameLength * 2);
                string evPictureName = this.ReadWCharString(BlockChar);
                // With a 5-character name, dataOffset becomes 12 + 10 + 4 = 26, and a 1000-byte
                // payload leaves dataSize 974.
                dataOffset += (int)(nameLength * 2) + 4;
            }

            evPicture.dataSize = EVPictureBlock.Length - dataOffset;

            // Format 1: the 40 bytes of bitmap header fields are read in BITMAPINFOHEADER order,
            // then up to dataSize following bytes are converted to a bitmap using the header's
            // width, height, bit count and colours-used count.
            if (evPicture.formatType == 1)  // PICT_DIB Format
            {
                evPicture.pDIB = new PDIB();
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biSize = BitConverter.ToUInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biWidth = BitConverter.ToInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biHeight = BitConverter.ToInt32(BlockChar, 0);
                BlockChar = new byte[2];
                EVPictureStream.Read(BlockChar, 0, 2);
                evPicture.pDIB.biPlanes = BitConverter.ToUInt16(BlockChar, 0);
                BlockChar = new byte[2];
                EVPictureStream.Read(BlockChar, 0, 2);
                evPicture.pDIB.biBitCount = BitConverter.ToUInt16(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biCompression = BitConverter.ToUInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biSizeImage = BitConverter.ToUInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biClrUsed = BitConverter.ToUInt32(BlockChar, 0);
                BlockChar = new byte[4];
                EVPictureStream.Read(BlockChar, 0, 4);
                evPicture.pDIB.biClrImportant = BitConverter.ToUInt32(BlockChar, 0);

                byte[] bitMapData = new byte[evPicture.dataSize];
                EVPictureStream.Read(bitMapData, 0, (int)evPicture.dataSize);

                ExamViewUtilities objUtility = new ExamViewUtilities();
                evPicture.pDIB.ImageBitmap = objUtility.ConvertRawDataToBitMap(bitMapData,(int) evPicture.pDIB.biWidth, (int)evPicture.pDIB.biHeight, evPicture.pDIB.biBitCount, (int)evPicture.pDIB.biClrUsed);
            }
            else if (evPicture.formatType == 2)     // Metafile
            {
                // Format 2: the remaining dataSize bytes are loaded as a System.Drawing Metafile
                // from a memory stream.
                byte[] DataBlock = new byte[(int)(evPicture.dataSize)];
                EVPictureStream.Read(DataBlock, 0, (int)evPicture.dataSize);
                Stream pictureStream = new MemoryStream(DataBlock);
                Metafile metafile = new Metafile(pictureStream);
                evPicture.pMetaFile = metafile;
            }
            else
            {
                // Any other format keeps its raw bytes in pUnknown.
                byte[] DataBlock = new byte[(int)(evPicture.dataSize)];
                EVPictureStream.Read(DataBlock, 0, (int)evPicture.dataSize);
                evPicture.pUnknown = DataBlock;
            }

            return evPicture;

        }

        // ParseEVEquationObject - Extract the Equation within the Word Processor Data
        // **************************************************
        private ExamViewEquation ParseEVEquationObject(byte[] EqBlock, WPEquation objWPEq, ExamViewVariables[] AllVariables)
        {
            // The equation payload starts with a 4-byte DataSize and that many bytes of equation
            // data, then a 42-byte condition string, a 4-byte AlternateSize and that many bytes of
            // alternate text, and further data reached through the offsets below.
            MemoryStream WPEquationStream = new MemoryStream(EqBlock);

            ExamViewEquation result = new ExamViewEquation();
            EquationRecord evEQRecord = new EquationRecord();
            byte[] BlockChar;
            Int32 eqSize = 0;
            Int64 pos = WPEquationStream.Position;
            try
            {
                // fVersion is set on the WPEquation before any unpacking.
                objWPEq.fVersion = 6;
                BlockChar = new byte[4];
                WPEquationStream.Read(BlockChar, 0, 4);
                Int32 DataSize = BitConverter.ToInt32(BlockChar, 0);
                evEQRecord.DataSize = DataSize;
                // ConditionSize is fixed at 42, so the condition is always read.
                Int32 ConditionSize = 42;
                evEQRecord.condition = "";
                if (ConditionSize > 0)
                {
                    BlockChar = new byte[ConditionSize];
                    // The condition sits right after the equation data, at DataSize + 4.
                    WPEquationStream.Seek(DataSize + 4, SeekOrigin.Begin);
                    WPEquationStream.Read(BlockChar, 0, ConditionSize);
                    evEQRecord.condition = this.ReadWCharString(BlockChar);
                }

                // AlternateSize is read just after the condition; when positive it is checked
                // against the bytes left before the alternate text is read.
                WPEquationStream.Seek(DataSize + ConditionSize + 4, SeekOrigin.Begin);
                WPEquationStream.Read(BlockChar, 0, 4);
                Int32 AlternateSize = BitConverter.ToInt32(BlockChar, 0);
                if (AlternateSize > 0)
                {
                    CheckRecordCount(AlternateSize, 1, WPEquationStream.Length - WPEquationStream.Position);
                    BlockChar = new byte[AlternateSize];
                    WPEquationStream.Read(BlockChar, 0, AlternateSize);
                    result.altText = this.ReadWCharString(BlockChar);
                }
                // Example: DataSize 100 and AlternateSize 20 give 4 + 100 + 42 + 4 + 4 + 20 = 174,
                // and the seek after the header unpack below lands on the same 174.
                Int32 tempHeaderSize = 4 + DataSize + ConditionSize +
                4 + 4;

                if (AlternateSize > 0)
                {
                    tempHeaderSize += AlternateSize;
                }

                // The Int32 at tempHeaderSize decides whether preferences are unpacked or defaults
                // are set.
                WPEquationStream.Seek(tempHeaderSize, SeekOrigin.Begin);
                WPEquationStream.Read(BlockChar, 0, 4);
                Int32 dataSize = BitConverter.ToInt32(BlockChar, 0);
                Int32 FixedSize = 244;
                Int32 prefsSize = dataSize - FixedSize;
                Int32 HeaderSize = 244 + (eqSize / 2);
                // The header unpack starts right after the leading DataSize value.
                WPEquationStream.Seek(4, SeekOrigin.Begin);
                objWPEq.UnpackEquationHeader(evEQRecord, WPEquationStream);
                // pos records where the header unpack stopped; the stream then jumps to the
                // preference data and afterwards comes back to 4 bytes before pos for the drawing
                // data.
                pos = WPEquationStream.Position;
                WPEquationStream.Seek(DataSize + ConditionSize + AlternateSize + 4 +
                4 + 4, SeekOrigin.Begin);
                if (dataSize > 0)
                {
                    objWPEq.UnpackPrefs(evEQRecord, WPEquationStream);
                }
                else
                {
                    objWPEq.SetDefaultPreferences(evEQRecord);
                }
                // If the header unpack ended at byte 300, the drawing unpack begins at 296.
                pos -= 4;
                WPEquationStream.Seek(pos, SeekOrigin.Begin);

                // The drawing is rendered to a bitmap from the record, the header offset, the
                // resume position and the variables; whether it is shown is decided from the
                // condition string.
                result.equationBitmap = objWPEq.InitNUnpackDrawingEQ(evEQRecord, WPEquationStream, tempHeaderSize, pos, AllVariables);
                result.isDisplayed = objWPEq.IsEquationDisplayed(evEQRecord.condition);
                result.eqRecord = evEQRecord;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        // ParseEVGraphObject - Extract the Graph within the Word Processor Data
        // **************************************************
        private ExamViewGraph ParseEVGraphObject(byte[] GraphBlock)
        {
            // A graph payload is a fixed header (version, four 32-byte coordinate strings, a
            // 2002-byte alternate text, type, equation count, flags, two axis records and display
            // settings), followed from byte 2456 by numEquations records spaced 1796 bytes apart.
            byte[] BlockChar = new byte[4];
            int equationPointer = 0;
            int graphEquationSize = 2456;
            MemoryStream WPGraphStream = new MemoryStream(GraphBlock);

            ExamViewGraph EVGraph = new ExamViewGraph();
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.dataVersion = (ulong)BitConverter.ToInt32(BlockChar, 0);
            // Each of the four coordinate strings is a fixed 32-byte field read into the same
            // buffer.
            BlockChar = new byte[32];
            WPGraphStream.Read(BlockChar, 0, 32);
            EVGraph.centerX = this.ReadWCharString(BlockChar);
            WPGraphStream.Read(BlockChar, 0, 32);
            EVGraph.centerY = this.ReadWCharString(BlockChar);
            WPGraphStream.Read(BlockChar, 0, 32);
            EVGraph.minX = this.ReadWCharString(BlockChar);
            WPGraphStream.Read(BlockChar, 0, 32);
            EVGraph.minY = this.ReadWCharString(BlockChar);
            BlockChar = new byte[2002];
            WPGraphStream.Read(BlockChar, 0, 2002);
            EVGraph.altText = this.ReadWCharString(BlockChar);
            BlockChar = new byte[4];
            // Two bytes after the alternate text are skipped.
            WPGraphStream.Read(BlockChar, 0, 2);
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.graphType = BitConverter.ToInt32(BlockChar, 0);
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.numEquations = BitConverter.ToInt32(BlockChar, 0);
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.flags = BitConverter.ToInt32(BlockChar, 0);
            // Four bytes after the flags are skipped here.
            BlockChar = new byte[10];
            WPGraphStream.Read(BlockChar, 0, 4);

            EVGraph.axis = new WPGraphAxisRecordW[2];
            // Each axis record is an 18-byte label, 6 skipped bytes, a double, four Int32 values,
            // a font block and two tick flags; PointSize comes from the low 2 bytes of a 4-byte
            // read.
            for (int c = 0; c < 2; c++)
            {
                EVGraph.axis[c] = new WPGraphAxisRecordW();
                BlockChar = new byte[18];
                WPGraphStream.Read(BlockChar, 0, 18);
                EVGraph.axis[c].label = this.ReadWCharString(BlockChar);
                WPGraphStream.Read(BlockChar, 0, 6);
                WPGraphStream.Read(BlockChar, 0, 8);
                EVGraph.axis[c].unitsPerTick = BitConverter.ToDouble(BlockChar, 0);
                BlockChar = new byte[4];
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].ticksPerInch = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].ticksPerLabel = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].axisWidth = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].axisColor = BitConverter.ToInt32(BlockChar, 0);
                EVGraph.axis[c].fontInfo = new globalFontInfo();
                WPGraphStream.Read(BlockChar, 0, 2);
                EVGraph.axis[c].fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                BlockChar = new byte[66];
                WPGraphStream.Read(BlockChar, 0, 66);
                EVGraph.axis[c].fontInfo.FontName = this.ReadWCharString(BlockChar);
                EVGraph.axis[c].fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                EVGraph.axis[c].fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                EVGraph.axis[c].fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                WPGraphStream.Read(BlockChar, 0, 1);
                BlockChar = new byte[4];
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].showTickMarks = BitConverter.ToUInt32(BlockChar, 0) != 0;
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.axis[c].labelTickMarks = BitConverter.ToUInt32(BlockChar, 0) != 0;
            }
            // Display settings are three Int32 values.
            EVGraph.display = new WPGraphDisplayRecordW();
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.display.backgroundStyle = BitConverter.ToInt32(BlockChar, 0);
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.display.backgroundPattern = BitConverter.ToInt32(BlockChar, 0);
            WPGraphStream.Read(BlockChar, 0, 4);
            EVGraph.display.backgroundColor = BitConverter.ToInt32(BlockChar, 0);
            // Equations start at the fixed offset 2456 wherever the header reads ended.
            WPGraphStream.Seek(graphEquationSize, SeekOrigin.Begin);
            Int64 pos = graphEquationSize;
            // Each equation needs at least one byte, so a count above the payload length, or below
            // zero, throws here.
            CheckRecordCount(EVGraph.numEquations, 1, GraphBlock.Length);
            EVGraph.wpEq = new WPGraphEquationRecordW[EVGraph.numEquations];
            for (int d = 0; d < EVGraph.numEquations; d++)
            {
                EVGraph.wpEq[d] = new WPGraphEquationRecordW();
                // pos is advanced by 1796 for every equation, plus pictureSize for a picture, so
                // each record is found by an absolute seek and not by what the previous case read.
                // Example: equations start at 2456, and a first picture of 5000 bytes puts the
                // second at 2456 + 1796 + 5000 = 9252.
                WPGraphStream.Seek(pos, SeekOrigin.Begin);
                equationPointer = (int)WPGraphStream.Position;
                BlockChar = new byte[32];
                WPGraphStream.Read(BlockChar, 0, 32);
                EVGraph.wpEq[d].minDomain = this.ReadWCharString(BlockChar);
                WPGraphStream.Read(BlockChar, 0, 32);
                EVGraph.wpEq[d].maxDomain = this.ReadWCharString(BlockChar);
                WPGraphStream.Read(BlockChar, 0, 32);
                EVGraph.wpEq[d].condition = this.ReadWCharString(BlockChar);
                BlockChar = new byte[4];
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].equationType = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].relation = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].pattern = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].color = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].shade = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].continuous = BitConverter.ToInt32(BlockChar, 0);
                WPGraphStream.Read(BlockChar, 0, 4);
                EVGraph.wpEq[d].drawingSpeed = BitConverter.ToInt32(BlockChar, 0);
                // Two single-byte flags follow the common fields, then 2 bytes are skipped before
                // the kind-specific data.
                WPGraphStream.Read(BlockChar, 0, 1);
                EVGraph.wpEq[d].drawEquation = BlockChar[0];
                WPGraphStream.Read(BlockChar, 0, 1);
                EVGraph.wpEq[d].drawArrows = BlockChar[0];
                pos += 1796;
                EVGraph.wpEq[d].info = new WPGraphEqRecordW();
                BlockChar = new byte[4];
                WPGraphStream.Read(BlockChar, 0, 2);
                // Each case reads its kind's layout from just after the common fields; case 19 and
                // kinds not listed read nothing further.
                switch (EVGraph.wpEq[d].equationType)
                {
                    // Picture: 4 skipped bytes, the bitmap data size, a 62-byte name and four
                    // 32-byte placement strings. The bitmap header and data then start at the end
                    // of the 1796-byte record, reached by seeking from equationPointer.
                    case 11:
                        EVGraph.wpEq[d].info.picture = new WPGraphEqPictureRecordW();
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pictureSize = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[62];
                        WPGraphStream.Read(BlockChar, 0, 62);
                        EVGraph.wpEq[d].info.picture.pictureName = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.picture.xOffset = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.picture.yOffset = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.picture.width = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.picture.height = this.ReadWCharString(BlockChar);
                        WPGraphStream.Seek(equationPointer, SeekOrigin.Begin);
                        WPGraphStream.Seek(1796, SeekOrigin.Current);
                        equationPointer = (int)WPGraphStream.Position;
                        EVGraph.wpEq[d].info.picture.pDIB = new PDIB();
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biSize = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biWidth = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biHeight = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[2];
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[2];
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biCompression = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(BlockChar, 0);
                        // The picture size is checked against what remains before the bitmap
                        // buffer is allocated.
                        CheckRecordCount(EVGraph.wpEq[d].info.picture.pictureSize, 1, WPGraphStream.Length - WPGraphStream.Position);
                        byte[] bitmapData = new byte[EVGraph.wpEq[d].info.picture.pictureSize];
                        WPGraphStream.Read(bitmapData, 0, (int)EVGraph.wpEq[d].info.picture.pictureSize);

                        ExamViewUtilities objUtility = new ExamViewUtilities();

                        EVGraph.wpEq[d].info.picture.pDIB.ImageBitmap = objUtility.ConvertRawDataToBitMap(bitmapData,(int) (EVGraph.wpEq[d].info.picture.pDIB.biWidth),
                            (int)(EVGraph.wpEq[d].info.picture.pDIB.biHeight), EVGraph.wpEq[d].info.picture.pDIB.biBitCount,
                            (int)EVGraph.wpEq[d].info.picture.pDIB.biClrUsed);
                        // Moves the next equation past this picture's bitmap data.
                        pos += (int)EVGraph.wpEq[d].info.picture.pictureSize;
                        break;
                    // Function kinds share one 102-byte expression string.
                    case 0:
                    case 1:
                    case 14:
                        BlockChar = new byte[102];
                        WPGraphStream.Read(BlockChar, 0, 102);
                        EVGraph.wpEq[d].info.function = new WPGraphEqFunctionRecordW();
                        EVGraph.wpEq[d].info.function.f = this.ReadWCharString(BlockChar);
                        break;
                    // Parabola: a type, then three 32-byte strings; circle, hyperbola and
                    // polynomial begin the same way, and ellipse reads its type before its four
                    // strings.
                    case 2:
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.parabola = new WPGraphEqParabolaRecordW();
                        EVGraph.wpEq[d].info.parabola.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.parabola.a = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.parabola.h = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.parabola.k = this.ReadWCharString(BlockChar);
                        break;
                    case 3:
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.circle = new WPGraphEqCircleRecordW();
                        EVGraph.wpEq[d].info.circle.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.circle.r = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.circle.h = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.circle.k = this.ReadWCharString(BlockChar);
                        break;
                    case 4:
                        EVGraph.wpEq[d].info.ellipse = new WPGraphEqEllipseRecordW();
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ellipse.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ellipse.a = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ellipse.b = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ellipse.h = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ellipse.k = this.ReadWCharString(BlockChar);
                        break;
                    case 5:
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.hyperbola = new WPGraphEqHyperbolaRecordW();
                        EVGraph.wpEq[d].info.hyperbola.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.hyperbola.a = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.hyperbola.b = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.hyperbola.h = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.hyperbola.k = this.ReadWCharString(BlockChar);
                        break;
                    // Point kinds: x, y and label strings, three style Int32 values and a font
                    // block; PointSize comes from 2 bytes and the next 2 are skipped before
                    // TextColor.
                    case 6:
                    case 16:
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.point = new WPGraphEqPointRecordW();
                        EVGraph.wpEq[d].info.point.x = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.point.y = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.point.labelText = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.pointStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.labelStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.labelPosition = BitConverter.ToInt32(BlockChar, 0);
                        EVGraph.wpEq[d].info.point.fontInfo = new globalFontInfo();
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.point.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.point.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.point.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.point.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.point.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.point.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 2);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.point.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        break;
                    // Segment kinds read two point records of the same shape one after the other.
                    case 7:
                    case 17:
                        EVGraph.wpEq[d].info.segment = new WPGraphEqSegmentRecordW();
                        EVGraph.wpEq[d].info.segment.point = new WPGraphEqPointRecordW[2];
                        for (int k = 0; k < 2; k++)
                        {
                            EVGraph.wpEq[d].info.segment.point[k] = new WPGraphEqPointRecordW();
                            BlockChar = new byte[32];
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.segment.point[k].x = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.segment.point[k].y = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.segment.point[k].labelText = this.ReadWCharString(BlockChar);
                            BlockChar = new byte[4];
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].pointStyle = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].labelStyle = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].labelPosition = BitConverter.ToInt32(BlockChar, 0);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo = new globalFontInfo();
                            WPGraphStream.Read(BlockChar, 0, 2);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                            BlockChar = new byte[66];
                            WPGraphStream.Read(BlockChar, 0, 66);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.FontName = this.ReadWCharString(BlockChar);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                            WPGraphStream.Read(BlockChar, 0, 1);
                            BlockChar = new byte[4];
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.segment.point[k].fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        }
                        break;
                    // Polynomial: a type, three 32-byte strings and eight point records, all eight
                    // read whatever is in use.
                    case 8:
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.polynomial = new WPGraphEqPolynomialRecordW();
                        EVGraph.wpEq[d].info.polynomial.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.polynomial.scaleFactor = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.polynomial.verticalShift = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.polynomial.slopeAtZero = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.polynomial.point = new WPGraphEqPointRecordW[8];
                        for (int j = 0; j < 8; j++)
                        {
                            EVGraph.wpEq[d].info.polynomial.point[j] = new WPGraphEqPointRecordW();
                            BlockChar = new byte[32];
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.polynomial.point[j].x = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.polynomial.point[j].y = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.polynomial.point[j].labelText = this.ReadWCharString(BlockChar);
                            BlockChar = new byte[4];
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].pointStyle = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].labelStyle = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].labelPosition = BitConverter.ToInt32(BlockChar, 0);
                            EVGraph.wpEq[d].info.text = new WPGraphEqTextRecordW();
                            EVGraph.wpEq[d].info.text.fontInfo = new globalFontInfo();
                            BlockChar = new byte[2];
                            WPGraphStream.Read(BlockChar, 0, 2);
                            EVGraph.wpEq[d].info.text.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo = new globalFontInfo();
                            BlockChar = new byte[66];
                            WPGraphStream.Read(BlockChar, 0, 66);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.FontName = this.ReadWCharString(BlockChar);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                            WPGraphStream.Read(BlockChar, 0, 1);
                            BlockChar = new byte[4];
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.polynomial.point[j].fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        }
                        break;
                    // Parametric: two 102-byte expressions.
                    case 9:
                        BlockChar = new byte[102];
                        WPGraphStream.Read(BlockChar, 0, 102);
                        EVGraph.wpEq[d].info.parametric = new WPGraphEqParametricRecordW();
                        EVGraph.wpEq[d].info.parametric.f = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[102];
                        WPGraphStream.Read(BlockChar, 0, 102);
                        EVGraph.wpEq[d].info.parametric.g = this.ReadWCharString(BlockChar);
                        break;
                    // Normal curve: five 32-byte strings and a shade flag, the flag being the
                    // first 4 bytes of a 4-byte read into the 32-byte buffer.
                    case 10:
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.normal = new WPGraphEqNormalRecordW();
                        EVGraph.wpEq[d].info.normal.mean = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.normal.standardDeviation = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.normal.shadeMin = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.normal.shadeMax = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.normal.scale = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.normal.shade = BitConverter.ToInt32(BlockChar, 0) > 0;
                        break;
                    // Shape: a 62-byte name and four 32-byte placement strings.
                    case 22:
                        EVGraph.wpEq[d].info.shape = new WPGraphEqShapeRecordW();
                        BlockChar = new byte[62];
                        WPGraphStream.Read(BlockChar, 0, 62);
                        EVGraph.wpEq[d].info.shape.shapeName = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.shape.xOffset = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.shape.yOffset = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.shape.width = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.shape.height = this.ReadWCharString(BlockChar);
                        break;
                    // Text: a 62-byte text, 2 skipped bytes, a font block and three 32-byte
                    // placement strings.
                    case 12:
                        EVGraph.wpEq[d].info.text = new WPGraphEqTextRecordW();
                        BlockChar = new byte[62];
                        WPGraphStream.Read(BlockChar, 0, 62);
                        EVGraph.wpEq[d].info.text.text = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[2];
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.text.fontInfo = new globalFontInfo();
                        BlockChar = new byte[2];
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.text.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.text.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.text.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.text.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.text.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.text.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.text.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.text.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.text.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.text.centerX = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.text.centerY = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.text.rotation = this.ReadWCharString(BlockChar);
                        break;
                    // Pie chart: seven 32-byte strings, a direction, a font block and twelve slice
                    // records, all twelve read whatever is in use.
                    case 23:
                        EVGraph.wpEq[d].info.piechart = new WPGraphEqPieChartRecordW();
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.xOffset = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.yOffset = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.width = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.height = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.startAngle = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.pieHeight = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.piechart.gap = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.piechart.direction = BitConverter.ToInt32(BlockChar, 0);
                        EVGraph.wpEq[d].info.piechart.fontInfo = new globalFontInfo();
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.piechart.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.piechart.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.piechart.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.piechart.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.piechart.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.piechart.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.piechart.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.piechart.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.piechart.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        EVGraph.wpEq[d].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                        for (int j = 0; j < 12; j++)
                        {
                            EVGraph.wpEq[d].info.piechart.slice[j] = new WPGraphEqPieSliceRecordW();
                            BlockChar = new byte[32];
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.piechart.slice[j].degree = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.piechart.slice[j].label = this.ReadWCharString(BlockChar);
                            WPGraphStream.Read(BlockChar, 0, 32);
                            EVGraph.wpEq[d].info.piechart.slice[j].explodeDistance = this.ReadWCharString(BlockChar);
                            BlockChar = new byte[4];
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.piechart.slice[j].linePattern = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.piechart.slice[j].lineColor = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.piechart.slice[j].faceShade = BitConverter.ToInt32(BlockChar, 0);
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.piechart.slice[j].faceColor = BitConverter.ToUInt32(BlockChar, 0);
                        }
                        break;
                    // Compound: 204 inclusion flags of 4 bytes each, any value above zero counting
                    // as included.
                    case 13:
                        EVGraph.wpEq[d].info.compound = new WPGraphEqCompoundRecordW();
                        EVGraph.wpEq[d].info.compound.includeEquation = new bool[204];
                        BlockChar = new byte[4];
                        for (int k = 0; k < 204; k++)
                        {
                            WPGraphStream.Read(BlockChar, 0, 4);
                            EVGraph.wpEq[d].info.compound.includeEquation[k] = BitConverter.ToInt32(BlockChar, 0) > 0;
                        }
                        break;
                    // Point given by radius and angle: r, theta and label strings, then the same
                    // style values and font block as a point.
                    case 15:
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.pointTheta = new WPGraphEqPointThetaRecordW();
                        EVGraph.wpEq[d].info.pointTheta.r = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.pointTheta.theta = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.pointTheta.labelText = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.pointStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.labelStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.labelPosition = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo = new globalFontInfo();
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.pointTheta.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        break;
                    // Ray: a type and one end point record of the point layout.
                    case 18:
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray = new WPGraphEqRayRecordW();
                        EVGraph.wpEq[d].info.ray.type = BitConverter.ToInt32(BlockChar, 0);
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ray.endPoint = new WPGraphEqPointRecordW();
                        EVGraph.wpEq[d].info.ray.endPoint.x = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ray.endPoint.y = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.ray.endPoint.labelText = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.pointStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.labelStyle = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.labelPosition = BitConverter.ToInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo = new globalFontInfo();
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.ray.endPoint.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        break;
                    // The line kind carries nothing beyond the common fields.
                    case 19:
                        break;
                    // Box-and-whisker: five 32-byte value strings and a point style.
                    case 20:
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.boxWhisker = new WPGraphEqBoxWhiskerRecordW();
                        EVGraph.wpEq[d].info.boxWhisker.lowerExtreme = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.boxWhisker.lowerQuartile = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.boxWhisker.median = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.boxWhisker.upperQuartile = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.boxWhisker.upperExtreme = this.ReadWCharString(BlockChar);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.boxWhisker.pointStyle = BitConverter.ToInt32(BlockChar, 0);
                        break;
                    // Vector: start, end and label strings, then a font block.
                    case 21:
                        EVGraph.wpEq[d].info.vector = new WPGraphEqVectorRecordW();
                        BlockChar = new byte[32];
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.vector.startValue = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.vector.endValue = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 32);
                        EVGraph.wpEq[d].info.vector.labelText = this.ReadWCharString(BlockChar);
                        WPGraphStream.Read(BlockChar, 0, 2);
                        EVGraph.wpEq[d].info.vector.fontInfo = new globalFontInfo();
                        EVGraph.wpEq[d].info.vector.fontInfo.DataMask = BitConverter.ToUInt16(BlockChar, 0);
                        BlockChar = new byte[66];
                        WPGraphStream.Read(BlockChar, 0, 66);
                        EVGraph.wpEq[d].info.vector.fontInfo.FontName = this.ReadWCharString(BlockChar);
                        EVGraph.wpEq[d].info.vector.fontInfo.PitchAndFamily = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.vector.fontInfo.CharSet = Convert.ToByte(WPGraphStream.ReadByte());
                        EVGraph.wpEq[d].info.vector.fontInfo.OutPrecision = Convert.ToByte(WPGraphStream.ReadByte());
                        WPGraphStream.Read(BlockChar, 0, 1);
                        BlockChar = new byte[4];
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.vector.fontInfo.TextFace = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.vector.fontInfo.TextMask = BitConverter.ToUInt32(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.vector.fontInfo.PointSize = BitConverter.ToUInt16(BlockChar, 0);
                        WPGraphStream.Read(BlockChar, 0, 4);
                        EVGraph.wpEq[d].info.vector.fontInfo.TextColor = BitConverter.ToUInt32(BlockChar, 0);
                        break;
                    // Unknown kinds leave info with no sub-record set.
                    default:
                        break;
                }
            }
            return EVGraph;
        }

        // ParseEVHyperlinkObject - Extract the Hyperlink within the Word Processor Data
        // **************************************************
        private ExamViewHypelink ParseEVHyperlinkObject(byte[] HyperlinkBlock)
        {
            // Fixed layout: a 162-byte display text, a 602-byte URL, then five 4-byte values.
            MemoryStream evHyperlinkStream = new MemoryStream(HyperlinkBlock);
            byte[] BlockChar;
            ExamViewHypelink evHyperlink = new ExamViewHypelink();

            BlockChar = new byte[162];
            evHyperlinkStream.Read(BlockChar, 0, 162);
            evHyperlink.DisplayText = this.ReadWCharString(BlockChar);
            BlockChar = new byte[602];
            evHyperlinkStream.Read(BlockChar, 0, 602);
            evHyperlink.UrlText = this.ReadWCharString(BlockChar);
            BlockChar = new byte[4];
            evHyperlinkStream.Read(BlockChar, 0, 4);
            evHyperlink.Displaycolor = BitConverter.ToUInt32(BlockChar, 0);
            evHyperlinkStream.Read(BlockChar, 0, 4);
            evHyperlink.AddStyles = BitConverter.ToUInt32(BlockChar, 0);
            evHyperlinkStream.Read(BlockChar, 0, 4);
            evHyperlink.DeleteStyles = BitConverter.ToUInt32(BlockChar, 0);
            evHyperlinkStream.Read(BlockChar, 0, 4);
            evHyperlink.NewWindow = BitConverter.ToInt32(BlockChar, 0);
            evHyperlinkStream.Read(BlockChar, 0, 4);
            evHyperlink.Reserved = BitConverter.ToUInt32(BlockChar, 0);

            return evHyperlink;
        }

        // ParseEVFieldObject - Extract the Field within the Word Processor Data
        // **************************************************
        private ExamViewField ParseEVFieldObject(byte[] EVFieldBlock)
        {
            // Fixed layout: a 2-byte id, a 2-byte justification and an 82-byte name.
            MemoryStream evFieldStream = new MemoryStream(EVFieldBlock);
            byte[] BlockChar;
            ExamViewField evField = new ExamViewField();

            BlockChar = new byte[2];
            evFieldStream.Read(BlockChar, 0, 2);
            evField.FieldID = BitConverter.ToInt16(BlockChar, 0);
            evFieldStream.Read(BlockChar, 0, 2);
            evField.Justification = BitConverter.ToInt16(BlockChar, 0);
            BlockChar = new byte[82];
            evFieldStream.Read(BlockChar, 0, 82);
            evField.FieldName = this.ReadWCharString(BlockChar);

            return evField;
        }

        // ParseVariables - Extract the Variables within the Word Processor Data
        // **************************************************
        private ExamViewVariables[] ParseVariables(BinaryReader reader, int dataSize, int NumVariables)
        {
            // The whole variable block is read from the reader first and then parsed from memory.
            // Each variable has at least 40 fixed bytes, eight Int32 values and a double, so
            // NumVariables times 40 must fit in the block.
            CheckRecordCount(dataSize, 1, RemainingBytes(reader));
            byte[] varDataBlock = reader.ReadBytes(dataSize);

            MemoryStream evVariableStream = new MemoryStream(varDataBlock);
            byte[] BlockChar;
            CheckRecordCount(NumVariables, 40, varDataBlock.Length);
            ExamViewVariables[] EVViaribale = new ExamViewVariables[NumVariables];

            // After the fixed fields each variable holds its name, definition and string value as
            // 2-byte characters. The 2 bytes after the name and after the string value are always
            // skipped, and the 2 after the definition only when a definition is present.
            for (int var = 0; var < NumVariables; var++)
            {
                EVViaribale[var] = new ExamViewVariables();
                EVViaribale[var].stringValue = "";
                EVViaribale[var].name = "";
                EVViaribale[var].definition = "";
                BlockChar = new byte[4];
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].nameLength = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].defLength = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].stringLength = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].varType = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].algType = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].format = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].numDecimalPlaces = BitConverter.ToInt32(BlockChar, 0);
                evVariableStream.Read(BlockChar, 0, 4);
                EVViaribale[var].flags = BitConverter.ToInt32(BlockChar, 0);
                BlockChar = new byte[8];
                evVariableStream.Read(BlockChar, 0, 8);
                EVViaribale[var].value = (double)BitConverter.ToDouble(BlockChar, 0);

                // Each text length is checked against the bytes left before its buffer is made; a
                // nameless variable gets the name "(condition)".
                if (EVViaribale[var].nameLength > 0)
                {
                    CheckRecordCount(EVViaribale[var].nameLength, 2, evVariableStream.Length - evVariableStream.Position);
                    BlockChar = new byte[EVViaribale[var].nameLength * 2];
                    evVariableStream.Read(BlockChar, 0, EVViaribale[var].nameLength * 2);
                    EVViaribale[var].name = this.ReadWCharString(BlockChar, EVViaribale[var].nameLength);
                }
                else
                {
                    EVViaribale[var].name = "(condition)";
                }
                evVariableStream.Read(BlockChar, 0, 2);
                if (EVViaribale[var].defLength > 0)
                {
                    CheckRecordCount(EVViaribale[var].defLength, 2, evVariableStream.Length - evVariableStream.Position);
                    BlockChar = new byte[EVViaribale[var].defLength * 2];
                    evVariableStream.Read(BlockChar, 0, EVViaribale[var].defLength * 2);
                    EVViaribale[var].definition = this.ReadWCharString(BlockChar, EVViaribale[var].defLength);
                    evVariableStream.Read(BlockChar, 0, 2);
                }
                if (EVViaribale[var].stringLength > 0)
                {
                    CheckRecordCount(EVViaribale[var].stringLength, 2, evVariableStream.Length - evVariableStream.Position);
                    BlockChar = new byte[EVViaribale[var].stringLength * 2];
                    evVariableStream.Read(BlockChar, 0, EVViaribale[var].stringLength * 2);
                    // Each odd-indexed byte equal to 0xF0 is set to zero; with little-endian pairs
                    // this reads a character stored as U+F031 as U+0031.
                    for (int i = 1; i < BlockChar.Length; i += 2)
                    {
                        if (BlockChar[i] == 0xF0)
                        {
                            BlockChar[i] = 0;
                        }
                    }
                    EVViaribale[var].stringValue = this.ReadWCharString(BlockChar, EVViaribale[var].stringLength);
                }
                evVariableStream.Read(BlockChar, 0, 2);
            }

            return EVViaribale;
        }

        // CheckRecordCount - Ensure a count read from the file fits in the data that holds it
        // **************************************************
        private static void CheckRecordCount(long count, long recordSize, long availableBytes)
        {
            // The product is computed in long, and the counts passed are Int32 or UInt32 values,
            // whose products with these record sizes fit in long. Zero always passes; 3 banks of
            // 1016 bytes pass with 3048 bytes available and throw with 3047.
            if (count < 0 || count * recordSize > availableBytes)
            {
                throw new InvalidDataException("A record count in the test file exceeds the available data.");
            }
        }

        // RemainingBytes - Number of bytes left in the reader's stream, when known
        // **************************************************
        private static long RemainingBytes(BinaryReader reader)
        {
            // A stream that cannot seek reports long.MaxValue, so checks against it reject only
            // negative counts.
            Stream stream = reader.BaseStream;
            return stream.CanSeek ? stream.Length - stream.Position : long.MaxValue;
        }

        /// <summary>
        /// Value type holding a new and an old byte block, each paired with its own long maximum
        /// size.
        /// </summary>
        public struct WPOBJCONVERT
        {
            public byte[] newBlock;
            public long newMaxSize;
            public byte[] oldBlock;
            public long oldMaxSize;
        }

    }
}
