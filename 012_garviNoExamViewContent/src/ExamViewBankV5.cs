/*
 * Parses a binary question bank into header settings, questions, narratives and matching groups
 * held by the base container. Load reads a fixed-layout header, then walks back-to-back fixed-size
 * question, narrative and matching-group records with a running position. For each record it jumps
 * out to offset-addressed blocks for metadata strings, variables and word-processor content, then
 * seeks back before the next record. ReadWPData decodes each content block into rulers, styles,
 * fonts, sections, tables, cells and embedded objects, and hands object payloads to the picture,
 * field, hyperlink, equation and graph parsers. ParseVariables runs before ReadWPData for the same
 * record because those parsers take its variable array, and questions load before matching groups
 * because matching-group extraction is given the question list.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Drawing;

using garviNo;
using garviNo.ExamViewContent;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Container whose Load fills BankHeaderInfo, Questions, Narratives and MatchingGroups from one
    /// seekable binary stream. The private offset and size fields below are scratch state that
    /// every record overwrites, so at any moment they describe only the record currently being
    /// read.
    /// </summary>
    public class ExamViewBankV5 : ExamViewContentContainer
    {
        //Equation Data Template types
        private const int EQ_TEMPLATE_FENCE = 0;
        private const int EQ_TEMPLATE_RADICAL = 1;
        private const int EQ_TEMPLATE_SUBSCRIPT = 2;
        private const int EQ_TEMPLATE_SUMMATION = 3;
        private const int EQ_TEMPLATE_INTEGRAL = 4;
        private const int EQ_TEMPLATE_LINES = 5;
        private const int EQ_TEMPLATE_ARROWS = 6;
        private const int EQ_TEMPLATE_SETS = 7;
        private const int EQ_TEMPLATE_MATRIX = 8;

        //Equation Data Primitive Codes
        private const int EQ_CODE_END_OF_SLOT = 0;
        private const int EQ_CODE_TEMPLATE = 1;
        private const int EQ_CODE_ALIGNMENT = 2;
        private const int EQ_CODE_EMBELLISHMENT = 3;
        private const int EQ_CODE_STYLECHANGE = 9;
        private const int EQ_CODE_VARIABLE = 10;
        private const int EQ_CODE_SHAPE = 11;
        private const int EQ_CODE_CARRIAGE_RETURN = 13;

        //Old Question Types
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

        //Graph Object Equation Types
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
        /// In Load only the sign of these per-question offsets matters: a value above zero means
        /// the matching string is present in the string block. The strings themselves are read one
        /// after another in a fixed field order, not at these offsets.
        /// </summary>
        private int difficultyOffset;
        private int referenceOffset;
        private int learningObjectiveOffset;
        private int nationalStandardOffset;
        /// <summary>
        /// One offset per state, 51 entries, reallocated for each question; index j pairs with
        /// BankHeaderInfo.StateNames[j] and with QuestionInfo.StateStandard[j].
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
        /// Raw byte size of the most recent question string block, as read from its size field.
        /// </summary>
        private long blockSize;       
        /// <summary>
        /// Text of the current question's string block; the metadata loop walks it with a shared
        /// readIndex.
        /// </summary>
        private string stringData;
        /// <summary>
        /// Stored offsets sit 16 above the stream position of the block's size field, so Load seeks
        /// to the value minus 16 and skips the block when that result is not positive. For example,
        /// 0 or 16 both mean "no block".
        /// </summary>
        private long questionOffset;
        private long answerOffset;
        /// <summary>
        /// String-block offset for the current question, same minus-16 convention as the content
        /// offsets.
        /// </summary>
        private int stringOffset;
        /// <summary>
        /// Content-block offset for the current narrative; unlike the question offsets it is used
        /// without a presence check.
        /// </summary>
        private long wpNarrativeOffset;
        /// <summary>
        /// Content-block offset for the current matching group, also used without a presence check.
        /// </summary>
        private long choicesOffset;
        /// <summary>
        /// Variable-block offset shared by questions, narratives and matching groups; each record
        /// overwrites it before use.
        /// </summary>
        private long varOffset;
        /// <summary>
        /// Size field from the current record's variable group; for questions the variables are
        /// parsed only when it is positive.
        /// </summary>
        private int totalSize;

        /// <summary>
        /// Passes the platform origin and version numbers straight to the base container; all
        /// parsing happens later in Load.
        /// </summary>
        internal ExamViewBankV5(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
            : base(platformOrigin, majorVersion, minorVersion)
        {
        }

        /// <summary>
        /// Reads the whole bank from the reader's current position: a 2774-byte header, then
        /// NumQuestions question records of 340 bytes, then NumNarratives narrative records of 320
        /// bytes, then NumMatchingGroups group records spaced 44 bytes apart. Each record's
        /// strings, variables and content live elsewhere in the stream and are reached by absolute
        /// seeks. Any exception is written to the console and rethrown. Items added to Questions
        /// before the failure stay there.
        /// </summary>
        internal override void Load(BinaryReader reader)
        {
            // The catch at the bottom logs the exception text and rethrows it with a bare throw,
            // which keeps the original stack trace for the caller.
            try
            {
                // The header has a fixed layout; every field below is read in order, and the reads
                // add up to 2774 bytes from wherever the reader stood when Load was called.
                // Padding runs are consumed with ReadBytes so that later fields line up.
                ExamViewUtilities _utilities = new ExamViewUtilities();
                BankHeaderInfo.BankId = reader.ReadUInt32();
                // Text fields are fixed-width byte runs. GetDefaultString converts the whole run,
                // so the width read here decides where the next field starts, whatever the text
                // length inside it.
                BankHeaderInfo.Name = _utilities.GetDefaultString(reader.ReadBytes(180));
                BankHeaderInfo.Subtitle = _utilities.GetDefaultString(reader.ReadBytes(180));
                BankHeaderInfo.Author = _utilities.GetDefaultString(reader.ReadBytes(80));
                BankHeaderInfo.Publisher = _utilities.GetDefaultString(reader.ReadBytes(180));
                BankHeaderInfo.Copyright = _utilities.GetDefaultString(reader.ReadBytes(180));
                BankHeaderInfo.BookName = _utilities.GetDefaultString(reader.ReadBytes(80));
                BankHeaderInfo.CoverPicturePath = _utilities.GetDefaultString(reader.ReadBytes(128));
                // Sixty-two bytes between the cover picture path and the alternative bank path are
                // consumed and dropped.
                reader.ReadBytes(62);
                BankHeaderInfo.AlternativeBankPath = _utilities.GetDefaultString(reader.ReadBytes(261));
                BankHeaderInfo.AlternateBankId = reader.ReadUInt32();
                reader.ReadByte();
                BankHeaderInfo.Password = _utilities.GetDefaultString(reader.ReadBytes(128));
                BankHeaderInfo.StateObjectivesFilePath = _utilities.GetDefaultString(reader.ReadBytes(13));
                reader.ReadBytes(2);
                // Fourteen entries, one per question type number 0 to 13; GRAPH_EQ_FUNCR supplies
                // the count 14 here and in DefaultPoints and TypeOrder below.
                BankHeaderInfo.AvailableQuestionTypeCounts = new uint[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    BankHeaderInfo.AvailableQuestionTypeCounts[i] = reader.ReadUInt32();
                }

                // Thirty four-byte counts, 120 bytes in total.
                BankHeaderInfo.AvailableMatchingGroupCounts = new uint[30];
                for (int i = 0; i < 30; i++)
                {
                    BankHeaderInfo.AvailableMatchingGroupCounts[i] = reader.ReadUInt32();
                }
                // Any nonzero value counts as true here, while the Show flags further down treat
                // only positive values as true.
                BankHeaderInfo.OverrideTestPrefs = (reader.ReadUInt32() != 0);
                BankHeaderInfo.MaxQuestionId = reader.ReadUInt32();
                BankHeaderInfo.MaxNarrativeId = reader.ReadUInt32();
                BankHeaderInfo.MaxGroupId = reader.ReadUInt32();
                // Four bytes between MaxGroupId and the state names are skipped.
                reader.ReadBytes(4);
                // Fifty-one four-byte state name fields, 204 bytes. The index of each name is
                // reused later to label per-question state standards.
                BankHeaderInfo.StateNames = new string[51];
                for (int i = 0; i < 51; i++)
                {
                    // Starting from string.Empty and appending keeps each entry non-null even if
                    // GetDefaultString returns null, because C# concatenation with null yields the
                    // other operand.
                    BankHeaderInfo.StateNames[i] = string.Empty;
                    BankHeaderInfo.StateNames[i] += _utilities.GetDefaultString(reader.ReadBytes(4));
                }

                // Thirteen four-byte flags; a value is true only when positive, so zero and
                // negative values both give false.
                BankHeaderInfo.Show = new bool[13];
                for (int i = 0; i < 13; i++)
                {
                    BankHeaderInfo.Show[i] = (reader.ReadInt32() > 0);
                }
                BankHeaderInfo.ShowRationale = (reader.ReadInt32() > 0);
                BankHeaderInfo.ShowFeedback = (reader.ReadInt32() > 0);
                BankHeaderInfo.BimodalDisplayType = reader.ReadInt32();
                BankHeaderInfo.StartingPageNumber = reader.ReadInt32();
                BankHeaderInfo.NumColumns = reader.ReadInt32();
                BankHeaderInfo.SectionPageBreak = reader.ReadByte();
                reader.ReadBytes(2);
                // Seven font records of 56 bytes each, 392 bytes in total, including one leading
                // and one trailing pad byte per record.
                BankHeaderInfo.Font = new globalFontInfo[7];
                byte[] buffer = new byte[4];

                for (int i = 0; i < 7; i++)
                {
                    // Each font record starts with one pad byte that is read and discarded.
                    reader.ReadBytes(1);
                    BankHeaderInfo.Font[i] = new globalFontInfo();

                    BankHeaderInfo.Font[i].DataMask = reader.ReadUInt16();
                    BankHeaderInfo.Font[i].FontName = _utilities.GetDefaultString(reader.ReadBytes(33));
                    BankHeaderInfo.Font[i].PitchAndFamily = reader.ReadByte();
                    BankHeaderInfo.Font[i].CharSet = reader.ReadByte();
                    BankHeaderInfo.Font[i].OutPrecision = reader.ReadByte();
                    // Two bytes between OutPrecision and TextFace are skipped inside every font
                    // record.
                    reader.ReadBytes(2);
                    BankHeaderInfo.Font[i].TextFace = reader.ReadUInt32();
                    BankHeaderInfo.Font[i].TextMask = reader.ReadUInt32();

                    BankHeaderInfo.Font[i].PointSize = reader.ReadUInt16();
                    BankHeaderInfo.Font[i].TextColor = reader.ReadUInt32();
                    reader.ReadBytes(1);
                }
                // One byte after the seventh font record is skipped before the number style.
                reader.ReadBytes(1);
                BankHeaderInfo.NumberStyle = reader.ReadInt32();
                BankHeaderInfo.ChoiceStyle = reader.ReadInt32();
                BankHeaderInfo.ChoiceChar = reader.ReadByte();
                reader.ReadBytes(3);
                
                // A C# enum cast does not check range, so a stored value outside the named members
                // of MultipleChoiceSequence is kept as that raw number.
                BankHeaderInfo.McChoiceSequence = (MultipleChoiceSequence)(reader.ReadInt32());
              
                BankHeaderInfo.StartingQuestionNumber = reader.ReadInt32();
                BankHeaderInfo.TfShowChoices = reader.ReadByte();
                BankHeaderInfo.McConservePaper = reader.ReadByte();
                BankHeaderInfo.NumberContinuously = reader.ReadByte();
                reader.ReadBytes(1);
                // Fourteen default point values, one per question type number, read as signed
                // ints.
                BankHeaderInfo.DefaultPoints = new int[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    BankHeaderInfo.DefaultPoints[i] = reader.ReadInt32();
                }
                // Same unchecked enum cast as the choice sequence: any int is accepted.
                BankHeaderInfo.DisplayPlacement = (DisplayPoints)(reader.ReadInt32());
                // These three counts drive the question, narrative and matching-group loops below.
                // A zero or negative count makes its loop run no times, because the loop test i <
                // count fails at once.
                BankHeaderInfo.NumQuestions = reader.ReadInt32();
                BankHeaderInfo.NumNarratives = reader.ReadInt32();
                BankHeaderInfo.NumMatchingGroups = reader.ReadInt32();
                BankHeaderInfo.LockedForEditing = (reader.ReadUInt32() != 0);
                // Fourteen type-order entries follow the same per-type layout as DefaultPoints.
                BankHeaderInfo.TypeOrder = new int[GRAPH_EQ_FUNCR];
                for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                {
                    BankHeaderInfo.TypeOrder[i] = reader.ReadInt32();
                }

                BankHeaderInfo.MiscLabel = _utilities.GetDefaultString(reader.ReadBytes(4));
                BankHeaderInfo.MiscName = _utilities.GetDefaultString(reader.ReadBytes(128));
                BankHeaderInfo.OtherLabel = _utilities.GetDefaultString(reader.ReadBytes(4));
                BankHeaderInfo.OtherName = _utilities.GetDefaultString(reader.ReadBytes(128));
                // Three trailing pad bytes end the header; skipping them puts the stream exactly
                // at the first question record.
                reader.ReadBytes(3);

                // position is the cursor for the fixed-size records and advances by each record's
                // size. The reader itself jumps to string, variable and content blocks, so every
                // loop iteration seeks back to position first. Questions, narratives and matching
                // groups are stored back to back, and the later loops continue from wherever the
                // earlier ones stopped.
                long position = reader.BaseStream.Position;
                for (int i = 0; i < BankHeaderInfo.NumQuestions; i++)
                {
                    // Needed on every pass because the previous question's string, variable and
                    // content reads left the reader elsewhere in the stream.
                    reader.BaseStream.Seek(position, SeekOrigin.Begin);
                    ExamViewQuestion newQuestion = new ExamViewQuestion();

                    // The question joins Questions before any of its fields are read, so if
                    // parsing throws, the partly filled object is already in the list.
                    Questions.Add(newQuestion);

                    newQuestion.QuestionId = reader.ReadInt32();
                    newQuestion.BankId = reader.ReadInt32();
                    newQuestion.Type = (QuestionType)reader.ReadInt32();
                    newQuestion.NarrativeId = reader.ReadInt32();
                    newQuestion.narrativeBankID = reader.ReadInt32();
                    // Offsets of this question's question-text and answer content blocks, kept in
                    // fields until the record's fixed part has been read.
                    questionOffset = reader.ReadInt32();
                    answerOffset = reader.ReadInt32();
                    //pQuestionType == QuestionType
                    newQuestion.QuestionType = new QuestionTypes();

                    // The seven ints just read, question id through answer offset, are 28 bytes.
                    position += 28;
                    // Every branch consumes exactly 24 bytes, its fields plus padding, so the
                    // record length does not depend on the type. For example, multiple choice
                    // reads four ints (16 bytes) and skips 8. Type values 9 and above, or any
                    // value without a case, use the short-answer layout.
                    switch ((int)newQuestion.Type)
                    {
                        // True/false: one answer int, then 20 pad bytes.
                        case 0:
                            newQuestion.QuestionType.tf = new TrueFalseTag();
                            newQuestion.QuestionType.tf.Answer = reader.ReadInt32();
                            position += 4;
                            position += 20;//pad space
                            reader.ReadBytes(20);
                            break;
                        // Modified true/false: answer height and answer, then 16 pad bytes.
                        case 1:
                            newQuestion.QuestionType.mtf = new ModifiedTrueFalseTag();
                            newQuestion.QuestionType.mtf.AnswerHeight = reader.ReadInt32();
                            newQuestion.QuestionType.mtf.Answer = reader.ReadInt32();
                            position += 8;
                            reader.ReadBytes(16);
                            position += 16;//pad space
                            break;
                        // Multiple choice: answer, scramble, choice count and columns, then 8 pad
                        // bytes.
                        case 2:
                            newQuestion.QuestionType.mc = new MultipleChoiceTag();
                            newQuestion.QuestionType.mc.Answer = reader.ReadInt32();
                            newQuestion.QuestionType.mc.Scramble = reader.ReadInt32();
                            newQuestion.QuestionType.mc.Choices = reader.ReadInt32();
                            newQuestion.QuestionType.mc.Columns = reader.ReadInt32();
                            position += 16;
                            reader.ReadBytes(8);
                            position += 8;//pad space
                            break;
                        // Multiple response uses the same four-int shape as multiple choice, but
                        // its first int is stored as Answers.
                        case 3:
                            newQuestion.QuestionType.mr = new MultipleResponseTag();
                            newQuestion.QuestionType.mr.Answers = reader.ReadInt32();
                            newQuestion.QuestionType.mr.Scramble = reader.ReadInt32();
                            newQuestion.QuestionType.mr.Choices = reader.ReadInt32();
                            newQuestion.QuestionType.mr.Columns = reader.ReadInt32();
                            position += 16;
                            reader.ReadBytes(8);
                            position += 8;//pad space
                            break;
                        // Bimodal fills all 24 bytes with six ints, so it needs no padding.
                        case 4:
                            newQuestion.QuestionType.bi = new BimodalTag();
                            newQuestion.QuestionType.bi.Answer = reader.ReadInt32();
                            newQuestion.QuestionType.bi.Scramble = reader.ReadInt32();
                            newQuestion.QuestionType.bi.Choices = reader.ReadInt32();
                            newQuestion.QuestionType.bi.Columns = reader.ReadInt32();
                            newQuestion.QuestionType.bi.DisplayMode = reader.ReadInt32();
                            newQuestion.QuestionType.bi.AnswerHeight = reader.ReadInt32();
                            position += 24;
                            break;
                        // Yes/no: one answer int, then 20 pad bytes.
                        case 5:
                            newQuestion.QuestionType.yn = new YesNoTag();
                            newQuestion.QuestionType.yn.Answer = reader.ReadInt32();
                            position += 4;
                            reader.ReadBytes(20);
                            position += 20;//pad space
                            break;
                        // Numeric response: four ints describing the answer grid, then 8 pad
                        // bytes.
                        case 6:
                            newQuestion.QuestionType.nr = new NumericResponseTag();
                            newQuestion.QuestionType.nr.AnswerHeight = reader.ReadInt32();
                            newQuestion.QuestionType.nr.GridType = reader.ReadInt32();
                            newQuestion.QuestionType.nr.NumAnswerBoxes = reader.ReadInt32();
                            newQuestion.QuestionType.nr.NumDecimalPlaces = reader.ReadInt32();
                            position += 16;
                            reader.ReadBytes(8);
                            position += 8;//pad space
                            break;
                        // Completion: only an answer height, then 20 pad bytes.
                        case 7:
                            newQuestion.QuestionType.co = new CompletionTag();
                            newQuestion.QuestionType.co.AnswerHeight = reader.ReadInt32();
                            position += 4;
                            reader.ReadBytes(20);
                            position += 20;//pad space
                            break;
                        // Matching: group id, group bank id and answer link the question to a
                        // matching group record read later; 12 pad bytes follow.
                        case 8:
                            newQuestion.QuestionType.ma = new MatchingTag();
                            newQuestion.QuestionType.ma.GroupId = reader.ReadInt32();
                            newQuestion.QuestionType.ma.GroupBankId = reader.ReadInt32();
                            newQuestion.QuestionType.ma.Answer = reader.ReadInt32();
                            position += 12;
                            reader.ReadBytes(12);
                            position += 12;//pad space
                            break;
                        // Short answer and every remaining type: one answer height, then 20 pad
                        // bytes.
                        default:
                            newQuestion.QuestionType.sa = new ShortAnswerTag();
                            newQuestion.QuestionType.sa.AnswerHeight = reader.ReadInt32();
                            position += 4;
                            reader.ReadBytes(20);
                            position += 20;//pad space
                            break;
                    }
                    // Casting a signed int to ulong sign-extends, so a stored -1 would become
                    // 18446744073709551615 rather than being rejected.
                    newQuestion.VarGroupId = (ulong)reader.ReadInt32();
                    newQuestion.CreateTime = (ulong)reader.ReadInt32();
                    newQuestion.NumVariables = reader.ReadInt32();
                    totalSize = reader.ReadInt32();
                    newQuestion.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                    // Six ints from the variable group id through the variable offset, 24 bytes.
                    position += 24;
                    // Offsets of the string block and of each metadata string follow; in this
                    // method only whether each one is positive is used.
                    stringOffset = reader.ReadInt32();
                    difficultyOffset = reader.ReadInt32();
                    referenceOffset = reader.ReadInt32();
                    learningObjectiveOffset = reader.ReadInt32();
                    nationalStandardOffset = reader.ReadInt32();

                    // A fresh 51-entry array per question, so one question's state offsets cannot
                    // carry over into the next.
                    stateStandardOffset = new int[51];
                    for(int k = 0; k < 51; k++)
                    {
                        stateStandardOffset[k] = reader.ReadInt32();
                    }                                                
                    localStandardOffset = reader.ReadInt32();
                    topicOffset = reader.ReadInt32();
                    keywordsOffset = reader.ReadInt32();
                    miscOffset = reader.ReadInt32();
                    notesOffset = reader.ReadInt32();
                    copyrightOffset = reader.ReadInt32();
                    linkOffset = reader.ReadInt32();
                    newQuestion.AnswerSpace = reader.ReadInt32();
                    newQuestion.QuestionInfo = new QuestionInformation();
                    newQuestion.QuestionInfo.Points = reader.ReadInt32();
                    newQuestion.ExcludeFromTest = reader.ReadByte();
                    newQuestion.UsedOnStateTest = reader.ReadByte();
                    newQuestion.MrPartialCredit = reader.ReadByte();
                    newQuestion.FixedWidth = reader.ReadByte();
                    // The tail of the record is 264 bytes: 5 + 51 + 7 offset ints (252 bytes),
                    // answer space and points (8), and four single bytes (4). With 28 + 24 + 24
                    // before it, each question record is 340 bytes, so the second question starts
                    // 340 bytes after the first.
                    position += 264;

                    // readIndex is shared by all metadata fields. Each present field consumes its
                    // part of the block and leaves the index where the next field's count begins,
                    // so the fields must be read in exactly this order.
                    int readIndex = 0;
                    // An offset of 16 or less means the question has no string block, and every
                    // metadata string is then left as QuestionInformation's constructor set it.
                    if (stringOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(stringOffset - 16, SeekOrigin.Begin);

                        //string data
                        int raw_size = reader.ReadInt32();
                        blockSize = raw_size;
                        ushort strLength = 0;
                        // A size of zero or less skips the whole block, including the assignments
                        // of string.Empty below.
                        if (raw_size > 0)
                        {
                            // Rejects a size larger than the bytes remaining in the stream before
                            // allocating a buffer of that size.
                            CheckLength(reader.BaseStream, raw_size);
                            stringData = _utilities.GetDefaultString(reader.ReadBytes(raw_size));
                            newQuestion.QuestionInfo.Difficulty = string.Empty;
                            
                            // Each present field is read the same way. The count comes from the
                            // single char at readIndex, then readIndex moves on two positions.
                            // Characters are copied until the count runs out, readIndex reaches
                            // raw_size, or a NUL char is met. Example: a block starting with char
                            // 5, any char, then "Easy" and a NUL gives count 5. Four letters are
                            // copied, the copy stops at the NUL at index 6, and the next field's
                            // count is read there.
                            if (difficultyOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]); //first 2 bytes are unicode character count
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Difficulty += stringData[readIndex];
                                }
                            }

                            // Reference comes second in the fixed field order. Its count is read
                            // wherever the difficulty copy stopped, or at index 0 if no difficulty
                            // is present.
                            newQuestion.QuestionInfo.Reference = string.Empty;
                            if (referenceOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Reference += stringData[readIndex];
                                }
                            }

                            // Learning objective is third in the order, read the same way as the
                            // fields before it.
                            newQuestion.QuestionInfo.LearningObjective = string.Empty;
                            if (learningObjectiveOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.LearningObjective += stringData[readIndex];
                                }
                            }

                            // National standard comes fourth, just before the 51 state entries.
                            newQuestion.QuestionInfo.NationalStandard = string.Empty;
                            if (nationalStandardOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.NationalStandard += stringData[readIndex];
                                }
                            }
                            // All 51 state standards start empty, so states without an offset read
                            // back as empty strings, never null.
                            newQuestion.QuestionInfo.StateStandard = new string[51];
                            for (int j = 0; j < 51; j++)
                            {
                                newQuestion.QuestionInfo.StateStandard[j] = string.Empty;
                                // Only states with a positive offset consume a count and text from
                                // the block; the others leave readIndex untouched.
                                if (stateStandardOffset[j] > 0)
                                {
                                    strLength = Convert.ToUInt16(stringData[readIndex]);
                                    readIndex += 2;
                                    for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                    {
                                        newQuestion.QuestionInfo.StateStandard[j] += stringData[readIndex];
                                    }
                                    // objStateInfo is created only when at least one state
                                    // standard is present, so it stays null for questions without
                                    // any.
                                    if (newQuestion.objStateInfo == null)
                                    {
                                        newQuestion.objStateInfo = new Dictionary<string, string>();
                                    }
                                    // Keyed by the header's state name for index j; if two states
                                    // share a name, the later index overwrites the earlier value.
                                    newQuestion.objStateInfo[BankHeaderInfo.StateNames[j]] = newQuestion.QuestionInfo.StateStandard[j];
                                }
                            }

                            // Local standard follows the last state entry in the fixed order.
                            newQuestion.QuestionInfo.LocalStandard = string.Empty;
                            if (localStandardOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.LocalStandard += stringData[readIndex];
                                }
                            }

                            newQuestion.QuestionInfo.Topic = string.Empty;
                            if (topicOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Topic += stringData[readIndex];
                                }
                            }

                            newQuestion.QuestionInfo.Keywords = string.Empty;
                            if (keywordsOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Keywords += stringData[readIndex];
                                }
                            }

                            newQuestion.QuestionInfo.MiscString = string.Empty;
                            if (miscOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.MiscString += stringData[readIndex];
                                }
                            }

                            newQuestion.QuestionInfo.Notes = string.Empty;
                            if (notesOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Notes += stringData[readIndex];
                                }
                            }

                            newQuestion.QuestionInfo.Copyright = string.Empty;
                            if (copyrightOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.Copyright += stringData[readIndex];
                                }
                            }

                            // Link is the last field in the block; readIndex is not used after
                            // this.
                            newQuestion.QuestionInfo.LinkString = string.Empty;
                            if (linkOffset > 0)
                            {
                                strLength = Convert.ToUInt16(stringData[readIndex]);
                                readIndex += 2;
                                for (; strLength > 0 && readIndex < raw_size && stringData[readIndex] != 0; readIndex++, strLength--)
                                {
                                    newQuestion.QuestionInfo.LinkString += stringData[readIndex];
                                }
                            }
                        }
                    }

                    // The variable block's size field counts its own four bytes, so ParseVariables
                    // gets size minus 4; a size of 104 means 100 bytes of records. Questions also
                    // require a positive totalSize. When either test fails, AllVariables is left
                    // unset.
                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        int quesvararraySize = reader.ReadInt32();
                        if (totalSize > 0 && quesvararraySize > 4)
                        {
                            newQuestion.AllVariables = ParseVariables(reader, quesvararraySize - 4, newQuestion.NumVariables);
                        }
                        
                    }
                    // One list serves both the question and answer sections of this question; it
                    // is passed by ref to each ExtractingTablesInfo call and then stored in that
                    // section's TablesInfo.
                    List<Table> arrTables = new List<Table>();
                    // Question content is optional: an offset of 16 or less leaves QuestionWPData
                    // unset.
                    if (questionOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(questionOffset - 16, SeekOrigin.Begin);                           
                        // Variables must already be parsed, because ReadWPData passes them to the
                        // variable, equation and graph object handlers.
                        newQuestion.QuestionWPData = ReadWPData(reader, newQuestion.AllVariables, QuestionSectionType.Question);
                        // Horizontal alignment is adjusted only when the content has table cells.
                        if (newQuestion.QuestionWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(newQuestion.QuestionWPData);
                        }
                        // ExtractingTablesInfo returns a replacement text for WPTextString,
                        // working from the table, cell, object and style lists ReadWPData built.
                        newQuestion.QuestionWPData.WPTextString = _utilities.ExtractingTablesInfo(newQuestion.QuestionWPData.WPTextString, QuestionSectionType.Question.ToString(), (int)newQuestion.QuestionWPData.NumTables, (int)newQuestion.QuestionWPData.NumCells, newQuestion.Type, newQuestion.QuestionWPData.tableList, newQuestion.QuestionWPData.cellList, ref arrTables, newQuestion.QuestionWPData.objectList, newQuestion.QuestionWPData.styleList);
                        newQuestion.QuestionWPData.TablesInfo = arrTables;
                        // Style records are trimmed against the length of the extracted question
                        // text, and only when that text is non-empty.
                        if (newQuestion.QuestionWPData != null && !string.IsNullOrEmpty(newQuestion.ExtractedValues.QuestionText)) ExamViewUtilities.RemoveUnwantedStyleRecords(newQuestion.QuestionWPData, newQuestion.ExtractedValues.QuestionText.Length);
                     }

                    // The answer block follows the same steps as the question block, but the
                    // trimming uses the extracted rationale length.
                    if (answerOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(answerOffset - 16, SeekOrigin.Begin);
                        newQuestion.AnswerWPData = ReadWPData(reader, newQuestion.AllVariables, QuestionSectionType.Answer);
                        if (newQuestion.AnswerWPData.NumCells > 0)
                        {
                            ExamViewUtilities.UpdateHorizontalAlignment(newQuestion.AnswerWPData);
                        }
                        newQuestion.AnswerWPData.WPTextString = _utilities.ExtractingTablesInfo(newQuestion.AnswerWPData.WPTextString, QuestionSectionType.Answer.ToString(), (int)newQuestion.AnswerWPData.NumTables, (int)newQuestion.AnswerWPData.NumCells, newQuestion.Type, newQuestion.AnswerWPData.tableList, newQuestion.AnswerWPData.cellList, ref arrTables, newQuestion.AnswerWPData.objectList, newQuestion.AnswerWPData.styleList);
                        newQuestion.AnswerWPData.TablesInfo = arrTables;
                        if (newQuestion.AnswerWPData != null && !string.IsNullOrEmpty(newQuestion.ExtractedValues.Rationale)) ExamViewUtilities.RemoveUnwantedStyleRecords(newQuestion.AnswerWPData, newQuestion.ExtractedValues.Rationale.Length);
                    }

                }
                // Narrative records begin where the last question record ended, because position
                // carries over from the question loop.
                for (int h = 0; h < BankHeaderInfo.NumNarratives; h++)
                {
                    ExamViewNarrative _narratives = new ExamViewNarrative();
                    List<Table> arrTables = new List<Table>();
                    // The seek is needed on every pass because the previous narrative's variable
                    // and content reads moved the reader.
                    reader.BaseStream.Seek(position, SeekOrigin.Begin);
                    _narratives.NarrativeId = reader.ReadInt32();
                    _narratives.BankId = reader.ReadInt32();
                    // Name is 26 bytes and reference 251 bytes; together with the ints and pad
                    // bytes around them, the fixed fields before the variable group take 296
                    // bytes.
                    _narratives.Name = _utilities.GetDefaultString(reader.ReadBytes(26));
                    _narratives.Reference = _utilities.GetDefaultString(reader.ReadBytes(251));
                    reader.ReadBytes(2);
                    _narratives.ShowOnlyOnce = reader.ReadByte();
                    _narratives.fixedWidth = reader.ReadByte();
                    reader.ReadBytes(3);
                    // Content offset, used below with the same minus-16 convention but without a
                    // presence test.
                    wpNarrativeOffset = reader.ReadInt32();

                    _narratives.VarGroupRecord = new VariableFileGroupRecord();
                    // Signed ints cast to ulong sign-extend, as for questions.
                    _narratives.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    _narratives.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    _narratives.VarGroupRecord.NumVariables = reader.ReadInt32();

                    totalSize = reader.ReadInt32();
                    _narratives.VarGroupRecord.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                   
                    // 296 bytes of fixed fields plus six variable-group ints (24) make each
                    // narrative record 320 bytes.
                    position += 320;

                    // Unlike questions, narratives parse variables whenever the block size exceeds
                    // its own 4-byte field; totalSize is not consulted.
                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        int narvararraySize = reader.ReadInt32();
                        if (narvararraySize > 4)
                        {
                            _narratives.AllVariables = ParseVariables(reader, narvararraySize - 4, _narratives.VarGroupRecord.NumVariables);
                        }
                    }
                    // This seek is unconditional, so every narrative record must point at a
                    // content block.
                    reader.BaseStream.Seek(wpNarrativeOffset - 16, SeekOrigin.Begin);
                    _narratives.NarrativeWPData = ReadWPData(reader, _narratives.AllVariables, QuestionSectionType.Narrative);
                    if (_narratives.NarrativeWPData.NumCells > 0)
                    {
                        ExamViewUtilities.UpdateHorizontalAlignment(_narratives.NarrativeWPData);
                    }
                    _utilities = new ExamViewUtilities();
                    // Narratives have no question type of their own, so QuestionType.Other is
                    // passed.
                    _narratives.NarrativeWPData.WPTextString = _utilities.ExtractingTablesInfo(_narratives.NarrativeWPData.WPTextString, QuestionSectionType.Narrative.ToString(), (int)_narratives.NarrativeWPData.NumTables, (int)_narratives.NarrativeWPData.NumCells, QuestionType.Other, _narratives.NarrativeWPData.tableList, _narratives.NarrativeWPData.cellList, ref arrTables, _narratives.NarrativeWPData.objectList, _narratives.NarrativeWPData.styleList);
                    _narratives.NarrativeWPData.TablesInfo = arrTables;
                    // Trimming uses the length of the narrative text and is skipped when that text
                    // is empty.
                    if (_narratives.NarrativeWPData != null && !string.IsNullOrEmpty(_narratives.NarrativeText)) ExamViewUtilities.RemoveUnwantedStyleRecords(_narratives.NarrativeWPData, _narratives.NarrativeText.Length);
                    // Unlike questions, a narrative joins the list only after all of its parts
                    // have been parsed.
                    Narratives.Add(_narratives);
                }

                // Matching-group records continue from where the last narrative record ended.
                for (int mg = 0; mg < BankHeaderInfo.NumMatchingGroups; mg++)
                {
                     ExamViewMatchingGroups _matchingGroups = new ExamViewMatchingGroups();
                     List<Table> arrTables = new List<Table>();
                     reader.BaseStream.Seek(position, SeekOrigin.Begin);
                    // Group id, bank id, choice count, column count and the choices content offset
                    // are five ints, followed by one fixed-width byte.
                    _matchingGroups.GroupID = (ulong)reader.ReadInt32();
                    _matchingGroups.BankId = (uint)reader.ReadInt32();
                    _matchingGroups.NumChoices = reader.ReadInt32();
                    _matchingGroups.NumColumns = reader.ReadInt32();
                    choicesOffset = reader.ReadInt32();
                    _matchingGroups.fixedWidth = reader.ReadByte();

                    _matchingGroups.VarGroupRecord = new VariableFileGroupRecord();
                    _matchingGroups.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();
                    _matchingGroups.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();
                    // In this record the size field comes before the variable count, the reverse
                    // of the narrative record's order.
                    totalSize = reader.ReadInt32();
                    
                    _matchingGroups.VarGroupRecord.NumVariables = reader.ReadInt32();
                    _matchingGroups.VarGroupRecord.Flags = reader.ReadInt32();
                    varOffset = reader.ReadInt32();
                    // The next group record starts 44 bytes after this one.
                    position += 44;
                    // Variables for the group are parsed when the block size exceeds its own
                    // 4-byte field, as for narratives.
                    if (varOffset - 16 > 0)
                    {
                        reader.BaseStream.Seek(varOffset - 16, SeekOrigin.Begin);
                        int matvararraysize = reader.ReadInt32();
                        if (matvararraysize > 4)
                        {

                            _matchingGroups.AllVariables = ParseVariables(reader, matvararraysize - 4, _matchingGroups.VarGroupRecord.NumVariables);
                        }
                    }
                    // Like the narrative content seek, this one is unconditional: every group must
                    // point at its choices content.
                    reader.BaseStream.Seek(choicesOffset - 16, SeekOrigin.Begin);

                    _matchingGroups.MatchingWPData = ReadWPData(reader, _matchingGroups.AllVariables, QuestionSectionType.MatchingGroup);
                    if (_matchingGroups.MatchingWPData.NumCells > 0)
                    {
                        ExamViewUtilities.UpdateHorizontalAlignment(_matchingGroups.MatchingWPData);
                    }
                    _utilities = new ExamViewUtilities();
                    _matchingGroups.MatchingWPData.WPTextString = _utilities.ExtractingTablesInfo(_matchingGroups.MatchingWPData.WPTextString, QuestionSectionType.MatchingGroup.ToString(), (int)_matchingGroups.MatchingWPData.NumTables, (int)_matchingGroups.MatchingWPData.NumCells, QuestionType.Other, _matchingGroups.MatchingWPData.tableList, _matchingGroups.MatchingWPData.cellList, ref arrTables, _matchingGroups.MatchingWPData.objectList, _matchingGroups.MatchingWPData.styleList);
                    _matchingGroups.MatchingWPData.TablesInfo = arrTables;

                    // The helper is disposed when the block ends because it is created in a using
                    // statement.
                    using (ExamViewUtilities objExtractMatchingInfo = new ExamViewUtilities())
                    {
                        string strMatchingGpWorkingText = string.Empty;
                        // Null content gives an empty working text, so extraction still runs for
                        // the group.
                        if (_matchingGroups.MatchingWPData != null)
                        {
                            
                            strMatchingGpWorkingText = _matchingGroups.MatchingWPData.WPTextString;
                        }

                        // Extraction is given the complete Questions list along with the group id
                        // and choice count, which is why all questions must be loaded before any
                        // matching group.
                        Dictionary<string, object> extractedValues = objExtractMatchingInfo.ExtractQuestionTextandAnswers(strMatchingGpWorkingText, (long)_matchingGroups.GroupID, Questions, _matchingGroups.NumChoices);
                        // The extracted values are copied into the group before the trimming step
                        // below reads ExtractedValues.QuestionText.
                        objExtractMatchingInfo.AddingExtractedValuesToMatchingGroup(_matchingGroups, extractedValues);
                    }
                    
                    // Trimming has to follow extraction because it uses the extracted question
                    // text length.
                    if (_matchingGroups.MatchingWPData != null && !string.IsNullOrEmpty(_matchingGroups.ExtractedValues.QuestionText)) ExamViewUtilities.RemoveUnwantedStyleRecords(_matchingGroups.MatchingWPData, _matchingGroups.ExtractedValues.QuestionText.Length);

                    MatchingGroups.Add(_matchingGroups);
                }

                // Runs once after every question and narrative is loaded, so links between
                // variable names can be resolved across records. Matching groups are not passed.
                using (ExamViewUtilities objLinkOperations = new ExamViewUtilities())
                {
                   objLinkOperations.HandleLinkedVariableNames(Questions, Narratives);
                }             


            }
            catch (Exception generalException)
            {
                // The message goes to standard output, and the bare throw that follows rethrows
                // the same exception object with its stack trace intact.
                Console.Out.WriteLine("Error parsing bank " + generalException.ToString());
                throw;
            }

        }
        /// <summary>
        /// Reads the Word processor data from document
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="AllVariables"></param>
        /// <returns></returns>
        private WordProcessorData ReadWPData(BinaryReader reader, ExamViewVariables[] AllVariables, QuestionSectionType objtype)
        {            
            // Four-byte scratch buffer reused for most fixed-width reads; it is swapped for larger
            // arrays when fixed-width strings are read.
            byte[] buffer = new byte[4];
            byte[] buffer1;
            ExamViewUtilities _utilities = new ExamViewUtilities();

            // The size field counts its own four bytes, so raw_size - 4 bytes follow. CheckLength
            // rejects a size below 4, which would make the length negative, or one larger than the
            // remaining stream.
            long raw_size = reader.ReadInt32();
            CheckLength(reader.BaseStream, raw_size - 4);
            byte[] raw_buffer = reader.ReadBytes((int)(raw_size - 4));

            // The block goes through Encrypt, and everything below parses Encrypt's result, not
            // the bytes as read.
            raw_buffer = Encrypt(raw_buffer);
            // Offsets inside the block are counted from the size field, which is not in this
            // buffer. Every stream position is therefore 4 less than the format offset, which is
            // why each Seek below subtracts 4.
            MemoryStream stream = new MemoryStream(raw_buffer);
            long TextStartPos, TextStartOffset;

            WordProcessorData wpData = new WordProcessorData();
            // WPblockSize keeps the size including its own four bytes.
            wpData.WPblockSize = raw_size;

            // Fourteen header ints (56 bytes) fill format offsets 4 to 59 and describe how many
            // records each later section holds.
            stream.Read(buffer, 0, 4);
            wpData.DataVersion = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.TextLength = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumRulers = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);           
            wpData.NumRulerData = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumStyles = BitConverter.ToInt32(buffer, 0);

            stream.Read(buffer, 0, 4);
            wpData.NumStyleData = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumFontNames = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumStyleSheets = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumSections = BitConverter.ToInt32(buffer, 0);

            stream.Read(buffer, 0, 4);
            wpData.NumTables = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumCells = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            wpData.NumObjects = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            // Only a positive value sets WideChars.
            wpData.WideChars = (BitConverter.ToInt32(buffer, 0) > 0);
            stream.Read(buffer, 0, 4);
            wpData.ContentFlags = BitConverter.ToInt32(buffer, 0);

            // Sixty bytes are the size field plus the fourteen header ints, so the text starts at
            // buffer offset 56.
            TextStartOffset = sizeof(int) * 15;// 60;
            // Each variable here marks where one section ends and the next begins. The text
            // occupies TextLength + 1 bytes. Example: TextLength 10, two rulers and one ruler-data
            // record give TextStartPos 71, rulerPos 95 and rulerDataPos 263.
            TextStartPos = TextStartOffset + (wpData.TextLength + 1);
            long rulerPos = TextStartPos + (wpData.NumRulers * 12);
            // Fixed record sizes: ruler data 168, style 12, style data 24, font name 33, style
            // sheet 60, section 144, table 20, cell 52, object 72. A size changed here without
            // changing the matching read loop shifts every later section.
            long rulerDataPos = rulerPos + (wpData.NumRulerData * 168);
            long stylePos = rulerDataPos + (wpData.NumStyles * 12);
            long styleDataPos = stylePos + (wpData.NumStyleData * 24);

            long fontNamePos = styleDataPos + (wpData.NumFontNames * 33);
            long styleSheetPos = fontNamePos + (wpData.NumStyleSheets * 60);
            long sectionPos = styleSheetPos + (wpData.NumSections * 144);
            long tablePos = sectionPos + (wpData.NumTables * 20);
            long cellPos = tablePos + (wpData.NumCells * 52);
            long objectPos = cellPos + (wpData.NumObjects * 72);

            // Seeks to buffer offset 56, the first text byte.
            stream.Seek(TextStartOffset - 4, SeekOrigin.Begin);   
            // A negative or oversized TextLength throws InvalidDataException before the text
            // buffer is allocated.
            CheckLength(stream, wpData.TextLength);
            buffer1 = new byte[wpData.TextLength];
            stream.Read(buffer1, 0, (int)wpData.TextLength);

            // Encoding.Default is the system ANSI code page on .NET Framework but UTF-8 on .NET
            // Core, so non-ASCII text can decode differently between runtimes. The extra byte
            // counted in TextStartPos is not decoded.
            wpData.WPTextString = Encoding.Default.GetString(buffer1); 
                   
            // Each ruler record is 12 bytes: begin position, data index, style sheet id and two
            // pad bytes.
            stream.Seek(TextStartPos - 4, SeekOrigin.Begin);
            wpData.rulerList = new RulerRecord[wpData.NumRulers];
            for (int i = 0; i < wpData.NumRulers; i++)
            {
                wpData.rulerList[i] = new RulerRecord();

                stream.Read(buffer, 0, 4);
                wpData.rulerList[i].beginPos = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.rulerList[i].dataIndex = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 2);
                wpData.rulerList[i].styleSheetID = BitConverter.ToUInt16(buffer, 0);
                // Two pad bytes end each ruler record.
                stream.Read(buffer, 0, 2);

            }
            // Ruler data records are 168 bytes: 40 bytes of indents, flags, border, shading,
            // spacing and tab count, then 32 four-byte tab slots.
            stream.Seek(rulerPos - 4, SeekOrigin.Begin);
            wpData.rulerDataList = new RulerDataRecord[wpData.NumRulerData];
            for (int i = 0; i < wpData.NumRulerData; i++)
            {
                wpData.rulerDataList[i] = new RulerDataRecord();

                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].left = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].right = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].first = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].just = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.rulerDataList[i].rulerFlags = BitConverter.ToUInt32(buffer, 0);

                wpData.rulerDataList[i].border = new BorderRecord();
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.left = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.top = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.right = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.bottom = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.middle = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].border.gap = BitConverter.ToUInt16(buffer, 0);

                wpData.rulerDataList[i].shading = new ShadingRecord();
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].shading.patternType = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 1);
                wpData.rulerDataList[i].shading.foreColor = buffer[0];
                stream.Read(buffer, 0, 1);
                wpData.rulerDataList[i].shading.backColor = buffer[0];

                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].spaceBefore = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].spaceAfter = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].spaceType = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].spaceValue = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].defaultTab = BitConverter.ToInt16(buffer, 0);

                stream.Read(buffer, 0, 2);
                wpData.rulerDataList[i].numTabs = BitConverter.ToInt16(buffer, 0);

                // All 32 tab slots are read whatever numTabs says, which keeps every record at 168
                // bytes.
                wpData.rulerDataList[i].tab = new TabRecord[32];
                for (int j = 0; j < 32; j++)
                {
                    wpData.rulerDataList[i].tab[j] = new TabRecord();
                    stream.Read(buffer, 0, 2);
                    wpData.rulerDataList[i].tab[j].position = BitConverter.ToInt16(buffer, 0);
                    stream.Read(buffer, 0, 1);
                    wpData.rulerDataList[i].tab[j].verb = (char)buffer[0];
                    stream.Read(buffer, 0, 1);
                    wpData.rulerDataList[i].tab[j].leader = (char)buffer[0];
                }

                // The border description and shading brush are worked out once per record from the
                // values just read.
                wpData.rulerDataList[i].borderInfo = _utilities.GetBorderInfo(wpData.rulerDataList[i].border);
                wpData.rulerDataList[i].shadingBrush = _utilities.MakeShadingBrush(wpData.rulerDataList[i].shading);

            }
           // Style records are 12 bytes like rulers; CellIndex starts at -1 on every style.
           stream.Seek(rulerDataPos - 4, SeekOrigin.Begin);           
           wpData.styleList = new StyleRecord[wpData.NumStyles];
           for (int i = 0; i < wpData.NumStyles; i++)
           {
               wpData.styleList[i] = new StyleRecord();

               stream.Read(buffer, 0, 4);
               wpData.styleList[i].beginPos = BitConverter.ToInt32(buffer, 0);
               stream.Read(buffer, 0, 4);
               wpData.styleList[i].dataIndex = BitConverter.ToInt32(buffer, 0);

               stream.Read(buffer, 0, 2);
               wpData.styleList[i].styleSheetIndex = BitConverter.ToUInt16(buffer, 0);
               stream.Read(buffer, 0, 2);
               wpData.styleList[i].CellIndex = -1;
           } 
            
            // Style data records are 24 bytes; the two bytes after the point size are read and
            // dropped.
            stream.Seek(stylePos - 4, SeekOrigin.Begin); 
            wpData.styleDataList = new StyleDataRecord[wpData.NumStyleData];
            for (int i = 0; i < wpData.NumStyleData; i++)
            {
                wpData.styleDataList[i] = new StyleDataRecord();

                stream.Read(buffer, 0, 2);
                wpData.styleDataList[i].pointSize = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                stream.Read(buffer, 0, 4);
                wpData.styleDataList[i].face = (Textface)BitConverter.ToUInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.styleDataList[i].fontNameIndex = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.styleDataList[i].lfWeight = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 1);
                wpData.styleDataList[i].lfPitchAndFamily = (char)buffer[0];
                stream.Read(buffer, 0, 1);
                wpData.styleDataList[i].lfCharSet = (char)buffer[0];
                stream.Read(buffer, 0, 1);
                wpData.styleDataList[i].lfOutPrecision = (char)buffer[0];
                stream.Read(buffer, 0, 1);
                wpData.styleDataList[i].lfQuality = (char)buffer[0];
                stream.Read(buffer, 0, 4); 
                wpData.styleDataList[i].textColor = BitConverter.ToInt32(buffer, 0);
            }
            // Font names are fixed 33-byte fields converted with GetString after
            // ConvertByteArrayToString.
            stream.Seek(styleDataPos - 4, SeekOrigin.Begin);
          
            wpData.fontName = new string[wpData.NumFontNames];
            for (int i = 0; i < wpData.NumFontNames; i++)
            {
                // From here buffer is 33 bytes until it is reset before the tables; the section
                // reads below use only its first four bytes.
                buffer = new byte[33];
                stream.Read(buffer, 0, 33);
                wpData.fontName[i] = GetString(ConvertByteArrayToString(buffer));
                
            }
            // Seeking to styleSheetPos jumps over the style sheet records, which this method does
            // not parse.
            stream.Seek(styleSheetPos - 4, SeekOrigin.Begin);
            wpData.sectionList = new SectionRecord[wpData.NumSections];
            // Each section record is 144 bytes: begin position, a 16-byte paper rectangle, eleven
            // ints of layout values, and ten left and ten right column edges.
            for (int i = 0; i < wpData.NumSections; i++)
            {
                wpData.sectionList[i] = new SectionRecord();
                
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].beginPos = BitConverter.ToInt32(buffer, 0);
                //paperRect
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].paperRect.left = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].paperRect.top = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].paperRect.right = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].paperRect.bottom = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].flags = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].topMargin = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].bottomMargin = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].orientation = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].sectionTop = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].equalColumnWidth = (BitConverter.ToInt32(buffer, 0) > 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].lineBetween = (BitConverter.ToInt32(buffer, 0) > 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].columnGap = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].verticalGap = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].numColumns = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.sectionList[i].sectionType = BitConverter.ToInt32(buffer, 0);

                // Ten column-edge slots are read for both edges whatever numColumns holds.
                wpData.sectionList[i].columnLeft = new int[10];
                for (int j = 0; j < 10; j++)
                {
                    stream.Read(buffer, 0, 4);
                    wpData.sectionList[i].columnLeft[j] = BitConverter.ToInt32(buffer, 0);
                }
                wpData.sectionList[i].columnRight = new int[10];
                for (int j = 0; j < 10; j++)
                {
                    stream.Read(buffer, 0, 4);
                    wpData.sectionList[i].columnRight[j] = BitConverter.ToInt32(buffer, 0);
                }
            }
            // Back to a 4-byte buffer after the font and section reads.
            buffer = new byte[4];
            // Table records are 20 bytes; the last two bytes after the style id are pad.
            stream.Seek(sectionPos - 4, SeekOrigin.Begin);
            wpData.tableList = new TableRecord[wpData.NumTables];
            for (int i = 0; i < wpData.NumTables; i++)
            {
                wpData.tableList[i] = new TableRecord();
                
                stream.Read(buffer, 0, 4);
                wpData.tableList[i].beginPos = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.tableList[i].flags = (TableFlags)BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.tableList[i].startCell = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.tableList[i].endCell = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.tableList[i].styleID = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
            }

            // Cell records are 52 bytes, including a border, shading, position and size fields, a
            // selection flag and two pad bytes.
            buffer = new byte[4];
            stream.Seek(tablePos - 4, SeekOrigin.Begin);
            wpData.cellList = new CellRecord[wpData.NumCells];
            for (int i = 0; i < wpData.NumCells; i++)
            {
                wpData.cellList[i] = new CellRecord();

                stream.Read(buffer, 0, 4);
                wpData.cellList[i].beginPos = BitConverter.ToInt32(buffer, 0);

                wpData.cellList[i].border = new BorderRecord();
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.left = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.top = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.right = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.bottom = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.middle = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].border.gap = BitConverter.ToUInt16(buffer, 0);

                wpData.cellList[i].shading = new ShadingRecord();
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].shading.patternType = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 1);
                wpData.cellList[i].shading.foreColor = buffer[0];
                stream.Read(buffer, 0, 1);
                wpData.cellList[i].shading.backColor = buffer[0];

                stream.Read(buffer, 0, 4);
                wpData.cellList[i].flags = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.cellList[i].vPosition = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].xOffset = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].just = BitConverter.ToInt16(buffer, 0);
                // The same just value is kept both as an int and cast to VerticalAlignment, with
                // no range check on the cast.
                wpData.cellList[i].vAlignment = (VerticalAlignment)wpData.cellList[i].just;

                stream.Read(buffer, 0, 2);
                wpData.cellList[i].cellHeight = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].hPosition = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].cellWidth = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].topGap = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].horizGap = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].fixedHeight = BitConverter.ToInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                wpData.cellList[i].textHeight = BitConverter.ToInt16(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.cellList[i].isSelected = (BitConverter.ToInt32(buffer, 0) > 0);
                // Two pad bytes end the cell record.
                stream.Read(buffer, 0, 2);

               
                wpData.cellList[i].borderInfo = _utilities.GetBorderInfo(wpData.cellList[i].border);
                wpData.cellList[i].shadingBrush = _utilities.MakeShadingBrush(wpData.cellList[i].shading);

            }
            // Object records are 72 bytes; each may point at a payload block elsewhere in the same
            // buffer.
            wpData.objectList = new ObjectRecord[wpData.NumObjects];
            stream.Seek(cellPos - 4, SeekOrigin.Begin);
            // One WPOBJCONVERT instance is reused for every object, and its oldBlock is replaced
            // each time a payload is read.
            WPOBJCONVERT oConvert = new WPOBJCONVERT();

            for (int i = 0; i < wpData.NumObjects; i++)
            {
                wpData.objectList[i] = new ObjectRecord();
                // CellIndex starts at -1 for every object, as for styles.
                wpData.objectList[i].CellIndex = -1;
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].beginPos = BitConverter.ToInt32(buffer, 0);
                wpData.objectList[i].frameRect = new RECT();
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].frameRect.left = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].frameRect.top = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].frameRect.right = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].frameRect.bottom = BitConverter.ToInt32(buffer, 0);

                wpData.objectList[i].margins = new RECT();
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].margins.left = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].margins.top = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].margins.right = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].margins.bottom = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.objectList[i].flags = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].objType = (ObjectType)BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].baseLine = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.objectList[i].minWidth = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].minHeight = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].maxWidth = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                wpData.objectList[i].maxHeight = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                wpData.objectList[i].ObjectProc = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                // objectData is a format offset to the payload block, so the seek below subtracts
                // 4. A value of 4 or less means the object has no payload.
                wpData.objectList[i].objectData = BitConverter.ToUInt32(buffer, 0);

                // The start of the next object record is saved so the stream can return to it
                // after the payload jump.
                int pos = (int)stream.Position;
                if (wpData.objectList[i].objectData > 4)
                {
                    stream.Seek((long)(wpData.objectList[i].objectData - 4), SeekOrigin.Begin);
                    stream.Read(buffer, 0, 4);
                    // The payload starts with its own 4-byte length, which is checked against the
                    // remaining buffer before allocation.
                    long maxsize = BitConverter.ToInt32(buffer, 0);
                    CheckLength(stream, maxsize);
                    oConvert.oldBlock = new byte[maxsize];
                    stream.Read(oConvert.oldBlock, 0, (int)maxsize);
                    // Object types without a case keep only their fixed record; their payload
                    // bytes are read but not parsed.
                    switch (wpData.objectList[i].objType)
                    {
                        case ObjectType.PICTURE:
                            wpData.objectList[i].PictureObject = ParseEVPictureObject(oConvert.oldBlock);
                            break;
                        case ObjectType.FIELD:
                            wpData.objectList[i].FieldObject = ParseEVFieldObject(oConvert.oldBlock);
                            break;
                        case ObjectType.HYPERLINK:
                            wpData.objectList[i].HyperlinkObject = ParseEVHyperlinkObject(oConvert.oldBlock);
                            break;
                        case ObjectType.VARIABLE:
                            string objVariable = ConvertByteArrayToString(oConvert.oldBlock);
                            if ((AllVariables != null) || (!string.IsNullOrEmpty(objVariable)))
                            {
                                ExamViewUtilities.ExtractingVariableInfo(AllVariables, wpData, i, objVariable);
                            }
                            break;
                        case ObjectType.EQUATION:
                        case ObjectType.EQUATION5:
                            // The draw rectangle taken from the object record is set on the
                            // WPEquation before ParseEVEquationObject uses that same instance.
                            WPEquation objWpEquation = new WPEquation();
                            objWpEquation.objEQRect = objWpEquation.GetEquationDrawRect(wpData.objectList[i]);
                            wpData.objectList[i].EquationObject = ParseEVEquationObject(oConvert.oldBlock, objWpEquation, AllVariables);                            
                            break;
                        case ObjectType.GRAPH:
                        case ObjectType.GRAPH5:
                            // The graph must be parsed first because ConvertGraphObjectToBitmap
                            // draws from the parsed record, with the object's draw rectangle and
                            // the section's variables.
                            wpData.objectList[i].GraphObject = ParseEVGraphObject(oConvert.oldBlock);
                            WPGraph objWpGraph = new WPGraph();
                            objWpGraph.objGraphRect = objWpGraph.GetGraphDrawRect(wpData.objectList[i]);                            
                            wpData.objectList[i].GraphObject.graphBitmap = objWpGraph.ConvertGraphObjectToBitmap(wpData.objectList[i].GraphObject, AllVariables);

                            break;
                    }
                }
                // Returning to the saved position keeps the object table in step after reading a
                // payload elsewhere.
                stream.Seek(pos, SeekOrigin.Begin);
            }
            // Placeholders are added once all objects are parsed, with the section type telling
            // AddingObjectPlaceHolders what kind of content this is.
            ExamViewUtilities.AddingObjectPlaceHolders(objtype,wpData);
            return wpData;
        }
        /// <summary>
        /// Processed Picture Object  Information
        /// </summary>
        /// <param name="EVPictureBlock"></param>
        /// <returns></returns>
        private ExamViewPicture ParseEVPictureObject(byte[] EVPictureBlock)
        {
            MemoryStream stream = new MemoryStream(EVPictureBlock);
            byte[] buffer;
            string txtname;
            ExamViewPicture evPict = new ExamViewPicture();
            // Twelve bytes is the fixed picture header: format type (2), flags (2), ideal width
            // (4) and ideal height (4).
            int obj_pos = 12;
            long txtlen = 0;
            //EVPICTURE Record
            buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            evPict.formatType = BitConverter.ToInt16(buffer, 0);
            buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            evPict.formatFlags = BitConverter.ToInt16(buffer, 0);

            buffer = new byte[4];
            stream.Read(buffer, 0, 4);
            evPict.idealWidth = BitConverter.ToInt32(buffer, 0);
            buffer = new byte[4];
            stream.Read(buffer, 0, 4);
            evPict.idealHeight = BitConverter.ToInt32(buffer, 0);

            // Bit 0 of the flags means a name is stored after the header as a 4-byte length
            // followed by that many bytes, so obj_pos grows by the length plus 4.
            if ((evPict.formatFlags & 0x0001) > 0)
            {
                stream.Read(buffer, 0, 4);
                txtlen = BitConverter.ToInt32(buffer, 0);

                CheckLength(stream, txtlen);
                buffer = new byte[txtlen];
                stream.Read(buffer, 0, (int)txtlen);
                txtname = ConvertByteArrayToString(buffer);
                obj_pos += ((int)txtlen + 4);
            }
            // dataSize is what remains after the header and optional name. A 1000-byte block with
            // a 20-byte name gives obj_pos 36 and dataSize 964.
            evPict.dataSize = EVPictureBlock.Length - obj_pos;
            // Format 1 starts with forty bytes of bitmap header fields. Width, height, bit count
            // and colors used are passed with the raw bytes to ConvertRawDataToBitMap.
            if (evPict.formatType == 1)
            {                
                evPict.pDIB = new PDIB();
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biSize = BitConverter.ToUInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biWidth = BitConverter.ToInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biHeight = BitConverter.ToInt32(buffer, 0);

                buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                evPict.pDIB.biPlanes = BitConverter.ToUInt16(buffer, 0);
                buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                evPict.pDIB.biBitCount = BitConverter.ToUInt16(buffer, 0);

                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biCompression = BitConverter.ToUInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biSizeImage = BitConverter.ToUInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biXPelsPerMeter = BitConverter.ToInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biYPelsPerMeter = BitConverter.ToInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biClrUsed = BitConverter.ToUInt32(buffer, 0);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                evPict.pDIB.biClrImportant = BitConverter.ToUInt32(buffer, 0);

                //reading raw bitmap Image
                byte[] rawImage = new byte[evPict.dataSize];
                stream.Read(rawImage, 0, (int)evPict.dataSize);
               
                ExamViewUtilities _utilities = new ExamViewUtilities();
                evPict.pDIB.ImageBitmap = _utilities.ConvertRawDataToBitMap(rawImage, (int)evPict.pDIB.biWidth,
                                                                                        (int)evPict.pDIB.biHeight,
                                                                                        evPict.pDIB.biBitCount,
                                                                                        (int)evPict.pDIB.biClrUsed);
            }
            else if (evPict.formatType == 2)
            {
                //WMF or EMF Image

                byte[] rawImage = new byte[evPict.dataSize];
                stream.Read(rawImage, 0, (int)evPict.dataSize);
                
                Stream objmMetaFileStrm = new MemoryStream(rawImage);
                Metafile objmetaFile = new Metafile(objmMetaFileStrm);
                evPict.pMetaFile = objmetaFile;                 
            }
            else
            {
                //Unkown Image
                byte[] rawImage = new byte[evPict.dataSize];
                stream.Read(rawImage, 0, (int)evPict.dataSize);
                evPict.pUnknown = rawImage;
            }
            return evPict;
        }
        /// <summary>
        /// Processing Equation Information 
        /// </summary>
        /// <param name="EqBlock"></param>
        /// <returns></returns>
        private ExamViewEquation ParseEVEquationObject(byte[] EqBlock, WPEquation objWPEq, ExamViewVariables[] AllVariables)
        {
            // Payload layout as read here: a 4-byte data size, the equation data, a 21-byte
            // condition, a 4-byte alt-text length and the alt text, then a preferences record
            // whose first int is its size.
            MemoryStream stream = new MemoryStream(EqBlock);
            ExamViewEquation equationRecord = new ExamViewEquation();
            EquationRecord eqRecord = new EquationRecord();                      
            byte[] buffer;
           
            long sArray = stream.Position;
            try
            {
                // The helper is set to version 5 before any of its unpack calls run.
                objWPEq.fVersion = 5;               
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);

                int nDataSize = BitConverter.ToInt32(buffer, 0);

                eqRecord.DataSize = nDataSize;
                // Taking the value of GRAPH_EQ_VECTOR makes the condition field 21 bytes, and
                // because that is always positive the condition is always read.
                int nCondition = GRAPH_EQ_VECTOR;

                eqRecord.condition = "";
                            
                if (nCondition > 0)
                {
                    buffer = new byte[nCondition];
                    // The condition starts right after the data, at offset nDataSize + 4.
                    stream.Seek(nDataSize + sizeof(int), SeekOrigin.Begin);
                    stream.Read(buffer, 0, nCondition);
                    eqRecord.condition = ConvertByteArrayToString(buffer);
                   
                }

                // The alt-text length sits after the condition. With nDataSize 100, the condition
                // spans offsets 104 to 124 and the length is read at 125.
                stream.Seek((nDataSize + nCondition + sizeof(int)), SeekOrigin.Begin);
                stream.Read(buffer, 0, sizeof(int));

                int nAlt = BitConverter.ToInt32(buffer, 0);

                // Alt text is read only when its length is positive; otherwise altText stays
                // unset.
                if (nAlt > 0)
                {
                    CheckLength(stream, nAlt);
                    buffer = new byte[nAlt];
                    stream.Read(buffer, 0, nAlt);
                    equationRecord.altText = ConvertByteArrayToString(buffer);                    
                }

                // nPos is where the preferences size is read. With nDataSize 100 and nAlt 10, nPos
                // is 4 + 100 + 21 + 4 + 4 + 10 = 143.
                int nPos = sizeof(int) + nDataSize + nCondition + sizeof(int) + sizeof(int);

                if (nAlt > 0)
                    nPos += nAlt;
 
                stream.Seek(nPos, SeekOrigin.Begin);
                stream.Read(buffer, 0, sizeof(int));
                int nPrefSize = BitConverter.ToInt32(buffer, 0);
 
                const int WP_EQUATIONPREFS_PACKED_SIZE = 244;
                int nSize = nPrefSize - WP_EQUATIONPREFS_PACKED_SIZE;

                //seek over WP_DATAOBJECT4

                stream.Seek(sizeof(int), SeekOrigin.Begin);                  
                        
                // The header is unpacked from offset 4, right after the data size field, and the
                // position where it ends is kept in sArray.
                objWPEq.UnpackEquationHeader(eqRecord, stream);
 
                sArray = stream.Position;
 
                // For a non-negative nAlt this is the same offset as nPos, so the preferences are
                // unpacked from where nPrefSize was read.
                stream.Seek((nDataSize + nCondition + nAlt + sizeof(int) + sizeof(int) + sizeof(int)), SeekOrigin.Begin);

                // A zero or negative preferences size falls back to SetDefaultPreferences.
                if (nPrefSize > 0)
                {
                    objWPEq.UnpackPrefs(eqRecord, stream);
                }
                else
                {
                    objWPEq.SetDefaultPreferences(eqRecord);
                }

                // The drawing data is unpacked starting four bytes before where the header unpack
                // ended.
                sArray -= sizeof(int);
                stream.Seek(sArray, SeekOrigin.Begin);

                // The equation is drawn into a bitmap with the variables, and whether it is
                // displayed is decided from its condition text.
                equationRecord.equationBitmap = objWPEq.InitNUnpackDrawingEQ(eqRecord, stream, nPos, sArray, AllVariables);
                equationRecord.isDisplayed = objWPEq.IsEquationDisplayed(eqRecord.condition);
                equationRecord.eqRecord = eqRecord;
                
            }
            catch (Exception exp)
            {
                throw exp;
            }
           return equationRecord;
        }
        /// <summary>
        /// PArsing processed GRAPH Object Record
        /// </summary>
        /// <param name="GraphBlock"></param>
        /// <returns></returns>
        private ExamViewGraph ParseEVGraphObject(byte[] GraphBlock)
        {
            // 1512 is the fixed offset of the first equation record, and each record's fixed part
            // spans 1060 bytes.
            byte[] buffer = new byte[4];
            int i = 0, WP_GRAPH_EQUATIONRECORD_PACKED_SIZE = 1512;
            MemoryStream stream = new MemoryStream(GraphBlock);

            ExamViewGraph oGraph = new ExamViewGraph();
            //reading graph GraphObject record
            stream.Read(buffer, 0, 4);
            // A signed version value is sign-extended by the ulong cast.
            oGraph.dataVersion = (ulong)BitConverter.ToInt32(buffer, 0);
            // Four 81-byte strings for centre and minimum coordinates, kept as text, not parsed as
            // numbers.
            buffer = new byte[81];
            stream.Read(buffer, 0, 81);
            oGraph.centerX = GetString(ConvertByteArrayToString(buffer));
            stream.Read(buffer, 0, 81);
            oGraph.centerY = GetString(ConvertByteArrayToString(buffer));
            stream.Read(buffer, 0, 81);
            oGraph.minX = GetString(ConvertByteArrayToString(buffer));
            stream.Read(buffer, 0, 81);
            oGraph.minY = GetString(ConvertByteArrayToString(buffer));
            // The alt text is a fixed 1001-byte field.
            buffer = new byte[1001];
            stream.Read(buffer, 0, 1001);
            oGraph.altText = GetString(ConvertByteArrayToString(buffer));

            buffer = new byte[4];
            // Three pad bytes are read into the 4-byte buffer and dropped.
            stream.Read(buffer, 0, 3);

            stream.Read(buffer, 0, 4);
            oGraph.graphType = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            oGraph.numEquations = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            oGraph.flags = BitConverter.ToInt32(buffer, 0);
            //axis
            oGraph.axis = new WPGraphAxisRecordW[2];
            // Two axis records are read back to back.
            for (i = 0; i < 2; i++)
            {
                oGraph.axis[i] = new WPGraphAxisRecordW();
                // Each axis record begins with ten skipped bytes, then a 9-byte label.
                buffer = new byte[10];
                stream.Read(buffer, 0, 10);

                stream.Read(buffer, 0, 9);
                oGraph.axis[i].label = GetString(ConvertByteArrayToString(buffer));

                // One byte is skipped before the 8-byte double for units per tick.
                stream.Read(buffer, 0, 1);
                stream.Read(buffer, 0, 8);
                oGraph.axis[i].unitsPerTick = BitConverter.ToDouble(buffer, 0);

                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].ticksPerInch = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].ticksPerLabel = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].axisWidth = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].axisColor = BitConverter.ToInt32(buffer, 0);

                // Axis font info: data mask, 33-byte name, three single bytes, two skipped bytes,
                // face, mask, point size and color.
                stream.Read(buffer, 0, 2);
                oGraph.axis[i].fontInfo = new globalFontInfo();
                oGraph.axis[i].fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                buffer = new byte[33];
                stream.Read(buffer, 0, 33);
                oGraph.axis[i].fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                oGraph.axis[i].fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                oGraph.axis[i].fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                oGraph.axis[i].fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());


                stream.Read(buffer, 0, 2);
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                stream.Read(buffer, 0, 2);
                oGraph.axis[i].fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.axis[i].fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                // Two bytes are skipped, then two 16-bit flags that are true when positive.
                stream.Read(buffer, 0, 2); 
                stream.Read(buffer, 0, 2);
                oGraph.axis[i].showTickMarks = (BitConverter.ToUInt16(buffer, 0) > 0);
                stream.Read(buffer, 0, 2);
                oGraph.axis[i].labelTickMarks = (BitConverter.ToUInt16(buffer, 0) > 0);
                
            }
            //display
            stream.Read(buffer, 0, 4);
            oGraph.display = new WPGraphDisplayRecordW();
            oGraph.display.backgroundStyle = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            oGraph.display.backgroundPattern = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            oGraph.display.backgroundColor = BitConverter.ToInt32(buffer, 0);

            //file position for reading WPGraphEquationRecord_260
            stream.Seek(WP_GRAPH_EQUATIONRECORD_PACKED_SIZE, SeekOrigin.Begin);
            long Ipos = WP_GRAPH_EQUATIONRECORD_PACKED_SIZE;
            // A negative count, or one larger than the remaining bytes, throws before the array is
            // allocated.
            CheckLength(stream, oGraph.numEquations);
            oGraph.wpEq = new WPGraphEquationRecordW[oGraph.numEquations];
            for (int j = 0; j < oGraph.numEquations; j++)
            {
                oGraph.wpEq[j] = new WPGraphEquationRecordW();

                // Each record is entered from Ipos, and i keeps that start for the picture case.
                stream.Seek(Ipos, SeekOrigin.Begin);
                i = (int)stream.Position;

                buffer = new byte[81];
                stream.Read(buffer, 0, 81);
                oGraph.wpEq[j].minDomain = GetString(ConvertByteArrayToString(buffer));
                stream.Read(buffer, 0, 81);
                oGraph.wpEq[j].maxDomain = GetString(ConvertByteArrayToString(buffer));
                stream.Read(buffer, 0, 81);
                oGraph.wpEq[j].condition = GetString(ConvertByteArrayToString(buffer));
                buffer = new byte[4];
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].equationType = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].relation = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].pattern = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].color = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].shade = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].continuous = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                oGraph.wpEq[j].drawingSpeed = BitConverter.ToInt32(buffer, 0);

                buffer = new byte[2];
                stream.Read(buffer, 0, 2);
                oGraph.wpEq[j].drawEquation = (byte)BitConverter.ToUInt16(buffer, 0);
                stream.Read(buffer, 0, 2);
                oGraph.wpEq[j].drawArrows = (byte)BitConverter.ToUInt16(buffer, 0);
                // Ipos moves on by the fixed 1060 bytes before the type-specific reads, so the
                // next record's start does not depend on how much the switch reads. An unknown
                // type, or a type with no extra data, still leaves the next record correctly
                // placed.
                Ipos = Ipos + 1060;
                oGraph.wpEq[j].info = new WPGraphEqRecordW();

                //Reading Graph Info base on on type

                switch (oGraph.wpEq[j].equationType)
                {
                    // Picture: the first int is dropped and the second kept as the pixel data
                    // size; a 31-byte name and four 81-byte placement strings follow.
                    case GRAPH_EQ_PICTURE:
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture = new WPGraphEqPictureRecordW();
                        oGraph.wpEq[j].info.picture.pictureSize = BitConverter.ToUInt32(buffer, 0);
                        buffer = new byte[31];
                        stream.Read(buffer, 0, 31);
                        oGraph.wpEq[j].info.picture.pictureName = GetString(ConvertByteArrayToString(buffer));
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.picture.xOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.picture.yOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.picture.width = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.picture.height = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.picture.pDIB = new PDIB();
                        // The bitmap header and pixels lie after the record's fixed 1060 bytes, so
                        // the stream goes back to the record start and skips them.
                        stream.Seek(i, SeekOrigin.Begin);
                        stream.Seek(1060, SeekOrigin.Current);
                        i = (int)stream.Position;

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biSize = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biWidth = BitConverter.ToInt32(buffer, 0);

                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biHeight = BitConverter.ToInt32(buffer, 0);

                        buffer = new byte[2];
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(buffer, 0);

                        buffer = new byte[2];
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(buffer, 0);

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biCompression = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(buffer, 0);

                        //reading raw bitmap data
                        CheckLength(stream, oGraph.wpEq[j].info.picture.pictureSize);
                        byte[] rawImage = new byte[oGraph.wpEq[j].info.picture.pictureSize];
                        stream.Read(rawImage, 0, (int)oGraph.wpEq[j].info.picture.pictureSize);
                        //Converting raw bitmap data to Bitmap Image
                        ExamViewUtilities _utilities = new ExamViewUtilities();
                        oGraph.wpEq[j].info.picture.pDIB.ImageBitmap = _utilities.ConvertRawDataToBitMap(rawImage, (int)oGraph.wpEq[j].info.picture.pDIB.biWidth,
                                                                                                            (int)oGraph.wpEq[j].info.picture.pDIB.biHeight,
                                                                                                            oGraph.wpEq[j].info.picture.pDIB.biBitCount,
                                                                                                            (int)oGraph.wpEq[j].info.picture.pDIB.biClrUsed);
                        // The next record starts pictureSize bytes later than usual. A first
                        // record at 1512 with a 5000-byte picture puts the next one at 1512 + 1060
                        // + 5000 = 7572.
                        Ipos = Ipos + oGraph.wpEq[j].info.picture.pictureSize;
                        break;

                        #region Functions
                    // FuncX and FuncY share one layout: a single 51-byte function text.
                    case GRAPH_EQ_FUNCX:
                        // Funcx / FuncY
                    case GRAPH_EQ_FUNCY:

                        buffer = new byte[51];
                        stream.Read(buffer, 0, 51);
                        oGraph.wpEq[j].info.function = new WPGraphEqFunctionRecordW();
                        oGraph.wpEq[j].info.function.f = GetString(ConvertByteArrayToString(buffer));
                        break;
                    // The polar function uses the same 51-byte text layout as FuncX and FuncY.
                    case GRAPH_EQ_FUNCR:
                        buffer = new byte[51];
                        stream.Read(buffer, 0, 51);
                        oGraph.wpEq[j].info.function = new WPGraphEqFunctionRecordW();
                        oGraph.wpEq[j].info.function.f = GetString(ConvertByteArrayToString(buffer));
                        break;

                    #endregion
                    case GRAPH_EQ_COMPOUND:

                        #region Compound

                        // A compound equation stores 50 four-byte include flags, each true when
                        // positive.
                        oGraph.wpEq[j].info.compound = new WPGraphEqCompoundRecordW();
                        oGraph.wpEq[j].info.compound.includeEquation = new bool[50];
                        buffer = new byte[4];
                        for (int ii = 0; ii < 50; ii++)
                        {
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.compound.includeEquation[ii] = (BitConverter.ToInt32(buffer, 0) > 0);
                        }
                        #endregion

                        break;
                    // Parabola: a type int followed by three 81-byte coefficient strings.
                    case GRAPH_EQ_PARABOLA:
                        #region Parabola
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.parabola = new WPGraphEqParabolaRecordW();
                        oGraph.wpEq[j].info.parabola.type = BitConverter.ToInt32(buffer, 0);

                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.parabola.a = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.parabola.h = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.parabola.k = GetString(ConvertByteArrayToString(buffer));

                        #endregion
                        break;
                    // Circle: a type int, then radius and centre strings.
                    case GRAPH_EQ_CIRCLE:
                        #region Circle
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.circle = new WPGraphEqCircleRecordW();
                        oGraph.wpEq[j].info.circle.type = BitConverter.ToInt32(buffer, 0);
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.circle.r = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.circle.h = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.circle.k = GetString(ConvertByteArrayToString(buffer));
                        #endregion
                        break;
                    // Ellipse: a type int, then four 81-byte strings.
                    case GRAPH_EQ_ELLIPSE:
                        #region Ellipse
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ellipse = new WPGraphEqEllipseRecordW();
                        oGraph.wpEq[j].info.ellipse.type = BitConverter.ToInt32(buffer, 0);
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ellipse.a = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ellipse.b = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ellipse.h = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ellipse.k = GetString(ConvertByteArrayToString(buffer));
                        #endregion
                        break;
                    // Hyperbola reads its type as unsigned and casts it to int, so the stored bits
                    // are unchanged.
                    case GRAPH_EQ_HYPERBOLA:
                        #region Hyperbola
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.hyperbola = new WPGraphEqHyperbolaRecordW();
                        oGraph.wpEq[j].info.hyperbola.type = (int)BitConverter.ToUInt32(buffer, 0);
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.hyperbola.a = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.hyperbola.b = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.hyperbola.h = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.hyperbola.k = GetString(ConvertByteArrayToString(buffer));
                        #endregion
                        break;
                    // Point and line point share a layout: three 81-byte strings, three style
                    // ints, then font info.
                    case GRAPH_EQ_POINT:
                    case GRAPH_EQ_LINEPOINT:
                        #region Point
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.point = new WPGraphEqPointRecordW();
                        oGraph.wpEq[j].info.point.x = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.point.y = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.point.labelText = GetString(ConvertByteArrayToString(buffer));

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.pointStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.labelStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.labelPosition = BitConverter.ToInt32(buffer, 0);

                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.point.fontInfo = new globalFontInfo();
                        oGraph.wpEq[j].info.point.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.point.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.point.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.point.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.point.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.point.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.point.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        
                        #endregion
                        break;
                    // Segment and line segment each hold two point records laid out like the
                    // single point case.
                    case GRAPH_EQ_SEGMENT:
                    case GRAPH_EQ_LINESEGMENT:
                        #region Segment
                        oGraph.wpEq[j].info.segment = new WPGraphEqSegmentRecordW();
                        oGraph.wpEq[j].info.segment.point = new WPGraphEqPointRecordW[2];

                        for (int k = 0; k < 2; k++)
                        {
                            //WPGraphEqPointRecordW
                            buffer = new byte[81];
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.segment.point[k] = new WPGraphEqPointRecordW();
                            oGraph.wpEq[j].info.segment.point[k].x = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.segment.point[k].y = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.segment.point[k].labelText = GetString(ConvertByteArrayToString(buffer));

                            buffer = new byte[4];
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].pointStyle = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].labelStyle = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].labelPosition = BitConverter.ToInt32(buffer, 0);

                            //WPGraphFontInfo
                            stream.Read(buffer, 0, 2);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo = new globalFontInfo();
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                            buffer = new byte[33];
                            stream.Read(buffer, 0, 33);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                            buffer = new byte[4];
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                            stream.Read(buffer, 0, 2);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.segment.point[k].fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);

                        }
                        #endregion
                        break;
                    // A polar point stores radius and angle strings in place of x and y, followed
                    // by label styles and font info.
                    case GRAPH_EQ_POINTTHETA:
                        #region PointTheta
                        oGraph.wpEq[j].info.pointTheta = new WPGraphEqPointThetaRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.pointTheta.r = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.pointTheta.theta = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.pointTheta.labelText = GetString(ConvertByteArrayToString(buffer));

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.pointStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.labelStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.labelPosition = BitConverter.ToInt32(buffer, 0);

                        oGraph.wpEq[j].info.pointTheta.fontInfo = new globalFontInfo();
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.pointTheta.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.pointTheta.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.pointTheta.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.pointTheta.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);

                        stream.Read(buffer, 0, 2);

                        #endregion
                        break;
                    // Polynomial: a type, three 81-byte strings, then two point records.
                    case GRAPH_EQ_POLYNOMIAL:
                        #region polynomial
                        oGraph.wpEq[j].info.polynomial = new WPGraphEqPolynomialRecordW();

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.polynomial.type = BitConverter.ToInt32(buffer, 0);
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.polynomial.scaleFactor = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.polynomial.verticalShift = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.polynomial.slopeAtZero = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.polynomial.point = new WPGraphEqPointRecordW[2];
                        for (int k = 0; k < 2; k++)
                        {
                            //WPGraphEqPointRecordW
                            oGraph.wpEq[j].info.polynomial.point[k] = new WPGraphEqPointRecordW();
                            buffer = new byte[81];
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.polynomial.point[k].x = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.polynomial.point[k].y = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.polynomial.point[k].labelText = GetString(ConvertByteArrayToString(buffer));
                       
                            buffer = new byte[4];
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].pointStyle = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].labelStyle = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].labelPosition = BitConverter.ToInt32(buffer, 0);

                            //WPGraphFontInfo
                            oGraph.wpEq[j].info.text = new WPGraphEqTextRecordW();
                            oGraph.wpEq[j].info.text.fontInfo = new globalFontInfo();
                            buffer = new byte[2];
                            stream.Read(buffer, 0, 2);
                            oGraph.wpEq[j].info.text.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo = new globalFontInfo();
                            buffer = new byte[33];
                            stream.Read(buffer, 0, 33);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                            buffer = new byte[4];
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                            stream.Read(buffer, 0, 2);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.polynomial.point[k].fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                            stream.Read(buffer, 0, 2);

                        }
                        #endregion
                        break;
                    // Parametric: two 51-byte function strings.
                    case GRAPH_EQ_PARAMETRIC:
                        #region parametric
                        oGraph.wpEq[j].info.parametric = new WPGraphEqParametricRecordW();
                        buffer = new byte[51];
                        stream.Read(buffer, 0, 51);
                        oGraph.wpEq[j].info.parametric.f = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 51);
                        oGraph.wpEq[j].info.parametric.g = GetString(ConvertByteArrayToString(buffer));
                        #endregion
                        break;

                    // Normal curve: five 81-byte strings, then one shade flag that is true when
                    // positive.
                    case GRAPH_EQ_NORMALCURVE:
                        #region NormalCurve
                        oGraph.wpEq[j].info.normal = new WPGraphEqNormalRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.normal.mean = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.normal.standardDeviation = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.normal.shadeMin = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.normal.shadeMax = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.normal.scale = GetString(ConvertByteArrayToString(buffer));
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.normal.shade = BitConverter.ToInt32(buffer, 0) > 0;
                        #endregion
                        break;
                    // Shape: a 31-byte name, then four 81-byte placement strings.
                    case GRAPH_EQ_SHAPE:

                        #region Shape
                        oGraph.wpEq[j].info.shape = new WPGraphEqShapeRecordW();
                        buffer = new byte[31];
                        stream.Read(buffer, 0, 31);
                        oGraph.wpEq[j].info.shape.shapeName = GetString(ConvertByteArrayToString(buffer));
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.shape.xOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.shape.yOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.shape.width = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.shape.height = GetString(ConvertByteArrayToString(buffer));                    
                        #endregion
                        break;
                        #region Unknown?

                    // Text: a 31-byte string, one skipped byte, font info, then three 81-byte
                    // strings for centre and rotation.
                    case GRAPH_EQ_TEXT:
                        buffer = new byte[31];
                        stream.Read(buffer, 0, 31);
                        oGraph.wpEq[j].info.text = new WPGraphEqTextRecordW();
                        oGraph.wpEq[j].info.text.text = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 1);

                        buffer = new byte[2];
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.text.fontInfo = new globalFontInfo();
                        oGraph.wpEq[j].info.text.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.text.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.text.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.text.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.text.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                        buffer = new byte[4];

                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.text.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.text.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.text.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.text.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.text.centerX = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.text.centerY = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.text.rotation = GetString(ConvertByteArrayToString(buffer));

                        break;
                    // Pie chart: seven 81-byte strings, a direction int, font info, then twelve
                    // slice records.
                    case GRAPH_EQ_PIECHART:
                        #region PieChart

                        oGraph.wpEq[j].info.piechart = new WPGraphEqPieChartRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.xOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.yOffset = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.width = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.height = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.startAngle = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.pieHeight = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.piechart.gap = GetString(ConvertByteArrayToString(buffer));

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.piechart.direction = BitConverter.ToInt32(buffer, 0);

                        oGraph.wpEq[j].info.piechart.fontInfo = new globalFontInfo();
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.piechart.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.piechart.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.piechart.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.piechart.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.piechart.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.piechart.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.piechart.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.piechart.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.piechart.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);


                        // Exactly twelve slice slots are read, each holding three 81-byte strings
                        // and four ints.
                        oGraph.wpEq[j].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                        for (int k = 0; k < 12; k++)
                        {
                            //WPGraphEqPointRecordW
                            buffer = new byte[81];
                            oGraph.wpEq[j].info.piechart.slice[k] = new WPGraphEqPieSliceRecordW();
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.piechart.slice[k].degree = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.piechart.slice[k].label = GetString(ConvertByteArrayToString(buffer));
                            stream.Read(buffer, 0, 81);
                            oGraph.wpEq[j].info.piechart.slice[k].explodeDistance = GetString(ConvertByteArrayToString(buffer));

                            buffer = new byte[4];
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.piechart.slice[k].linePattern = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.piechart.slice[k].lineColor = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.piechart.slice[k].faceShade = BitConverter.ToInt32(buffer, 0);
                            stream.Read(buffer, 0, 4);
                            oGraph.wpEq[j].info.piechart.slice[k].faceColor = BitConverter.ToUInt32(buffer, 0);
                        }
                        #endregion
                        break;
                    // Box and whisker: five 81-byte value strings and a point style int.
                    case GRAPH_EQ_BOXWHISKER:
                        oGraph.wpEq[j].info.boxWhisker = new WPGraphEqBoxWhiskerRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.boxWhisker.lowerExtreme = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.boxWhisker.lowerQuartile = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.boxWhisker.median = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.boxWhisker.upperQuartile = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.boxWhisker.upperExtreme = GetString(ConvertByteArrayToString(buffer));
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.boxWhisker.pointStyle = BitConverter.ToInt32(buffer, 0);

                        break;
                    // A line reads no type-specific data; its info stays as freshly constructed.
                    case GRAPH_EQ_LINE:
                        break;
                    // Ray: a type int followed by one end point with font info.
                    case GRAPH_EQ_RAY:
                        oGraph.wpEq[j].info.ray = new WPGraphEqRayRecordW();
                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.type = BitConverter.ToInt32(buffer, 0);

                        oGraph.wpEq[j].info.ray.endPoint = new WPGraphEqPointRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ray.endPoint.x = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ray.endPoint.y = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.ray.endPoint.labelText = GetString(ConvertByteArrayToString(buffer));

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.pointStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.labelStyle = BitConverter.ToInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.labelPosition = BitConverter.ToInt32(buffer, 0);

                        //WPGraphFontInfo
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo = new globalFontInfo();
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.ray.endPoint.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        break;



                    // Vector: three 81-byte strings followed by font info.
                    case GRAPH_EQ_VECTOR:
                        oGraph.wpEq[j].info.vector = new WPGraphEqVectorRecordW();
                        buffer = new byte[81];
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.vector.startValue = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.vector.endValue = GetString(ConvertByteArrayToString(buffer));
                        stream.Read(buffer, 0, 81);
                        oGraph.wpEq[j].info.vector.labelText = GetString(ConvertByteArrayToString(buffer));

                        oGraph.wpEq[j].info.vector.fontInfo = new globalFontInfo();
                        stream.Read(buffer, 0, 2);
                        oGraph.wpEq[j].info.vector.fontInfo.DataMask = BitConverter.ToUInt16(buffer, 0);
                        buffer = new byte[33];
                        stream.Read(buffer, 0, 33);
                        oGraph.wpEq[j].info.vector.fontInfo.FontName = GetString(ConvertByteArrayToString(buffer));
                        oGraph.wpEq[j].info.vector.fontInfo.PitchAndFamily = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.vector.fontInfo.CharSet = Convert.ToByte(stream.ReadByte());
                        oGraph.wpEq[j].info.vector.fontInfo.OutPrecision = Convert.ToByte(stream.ReadByte());

                        buffer = new byte[4];
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.vector.fontInfo.TextFace = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.vector.fontInfo.TextMask = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.vector.fontInfo.PointSize = BitConverter.ToUInt16(buffer, 0);
                        stream.Read(buffer, 0, 4);
                        oGraph.wpEq[j].info.vector.fontInfo.TextColor = BitConverter.ToUInt32(buffer, 0);
                        stream.Read(buffer, 0, 2);
                        break;
                        #endregion
                }

            }
            return oGraph;
        }
        /// <summary>
        /// Processed Variable Record
        /// </summary>
        /// <param name="objVarReader"></param>
        /// <param name="dataSize"></param>
        /// <param name="NumVariables"></param>
        /// <returns></returns>
        private ExamViewVariables[] ParseVariables(BinaryReader objVarReader, int dataSize, int NumVariables)
        {
            // Exactly dataSize bytes are taken from the reader, which moves the reader past the
            // block, and the records are parsed from that copy.
            CheckLength(objVarReader.BaseStream, dataSize);
            byte[] buffervar = objVarReader.ReadBytes(dataSize);

            MemoryStream stream = new MemoryStream(buffervar);

            byte[] buffer;
            
            // Each record needs at least 40 bytes, so comparing the count with the byte length
            // only rejects negative or plainly impossible counts.
            CheckLength(stream, NumVariables);
            ExamViewVariables[] arrVariables = new ExamViewVariables[NumVariables];
           
            for (int z = 0; z < NumVariables; z++)
            {
                arrVariables[z] = new ExamViewVariables();
                // The three strings start empty, so a record whose lengths are zero still has
                // non-null text.
                arrVariables[z].stringValue = "";
                arrVariables[z].name = "";
                arrVariables[z].definition = "";
                //VAR_DATA

                buffer = new byte[4];                
                // The fixed part of each record is eight ints and one double, 40 bytes.
                stream.Read(buffer, 0, 4);
                arrVariables[z].nameLength = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].defLength = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].stringLength = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].varType = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].algType = BitConverter.ToInt32(buffer, 0);

                stream.Read(buffer, 0, 4);
                arrVariables[z].format = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].numDecimalPlaces = BitConverter.ToInt32(buffer, 0);
                stream.Read(buffer, 0, 4);
                arrVariables[z].flags = BitConverter.ToInt32(buffer, 0);
                buffer = new byte[8];
                stream.Read(buffer, 0, 8);
                arrVariables[z].value = BitConverter.ToDouble(buffer, 0);
                // A zero or negative name length consumes no name bytes and gives the name
                // "(condition)".
                if (arrVariables[z].nameLength > 0)
                {
                    CheckLength(stream, arrVariables[z].nameLength);
                    buffer = new byte[arrVariables[z].nameLength];
                    stream.Read(buffer, 0, arrVariables[z].nameLength);
                    arrVariables[z].name = ConvertByteArrayToString(buffer);
                }
                else
                {
                    arrVariables[z].name = "(condition)";
                }
                // One byte after the name is skipped.
                stream.Read(buffer, 0, 1);
                CheckLength(stream, arrVariables[z].defLength);
                buffer = new byte[arrVariables[z].defLength];
                stream.Read(buffer, 0, arrVariables[z].defLength);
                arrVariables[z].definition = ConvertByteArrayToString(buffer);
                // One more byte after the definition is skipped.
                stream.Read(buffer, 0, 1);
                CheckLength(stream, arrVariables[z].stringLength);
                buffer = new byte[arrVariables[z].stringLength];
                stream.Read(buffer, 0, arrVariables[z].stringLength);
                // Convert.ToChar maps each byte to the char with the same code, so byte 0xE9
                // becomes 'é'.
                for (int i = 0; i < buffer.Length; i++)
                {
                    arrVariables[z].stringValue += Convert.ToChar(buffer[i]);                    
                }

                // Eight trailing bytes end each record. A record with name length 1, definition
                // length 5 and string length 2 therefore takes 40 + 1 + 1 + 5 + 1 + 2 + 8 = 58
                // bytes.
                buffer = new byte[8];
                stream.Read(buffer, 0, 8);

            }
            return arrVariables;

        }
        /// <summary>
        /// Processed Hyperlink Information
        /// </summary>
        /// <param name="HyperlinkBlock"></param>
        /// <returns></returns>
        private ExamViewHypelink ParseEVHyperlinkObject(byte[] HyperlinkBlock)
        {
            MemoryStream stream = new MemoryStream(HyperlinkBlock);            
            byte[] buffer;
            ExamViewHypelink ehyperlink = new ExamViewHypelink();
            
            // Layout: 81-byte display text, 301-byte URL, two skipped bytes, then five four-byte
            // values, 404 bytes in all.
            buffer = new byte[81];
            stream.Read(buffer, 0, 81);
            ehyperlink.DisplayText = GetString(ConvertByteArrayToString(buffer));
            buffer = new byte[301];
            stream.Read(buffer, 0, 301);
            ehyperlink.UrlText = GetString(ConvertByteArrayToString(buffer));
            buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            buffer = new byte[4];
            stream.Read(buffer, 0, 4);
            ehyperlink.Displaycolor =  BitConverter.ToUInt32(buffer, 0);
            stream.Read(buffer, 0, 4);
            ehyperlink.AddStyles = BitConverter.ToUInt32(buffer, 0);
            stream.Read(buffer, 0, 4);

            ehyperlink.DeleteStyles = BitConverter.ToUInt32(buffer, 0);
            stream.Read(buffer, 0, 4);           
            ehyperlink.NewWindow = BitConverter.ToInt32(buffer, 0);
            stream.Read(buffer, 0, 4);         
            ehyperlink.Reserved = BitConverter.ToUInt32(buffer, 0);
            return ehyperlink;

        }
        /// <summary>
        /// Processed Field Information
        /// </summary>
        /// <param name="EVFieldBlock"></param>
        /// <returns></returns>
        private ExamViewField ParseEVFieldObject(byte[] EVFieldBlock)
        {
            MemoryStream stream = new MemoryStream(EVFieldBlock);
            byte[] buffer;
            ExamViewField _evField = new ExamViewField();

            // Layout: field id and justification as 16-bit values, a 41-byte name, then one
            // skipped byte, 46 bytes in all.
            buffer = new byte[2];
            stream.Read(buffer, 0, 2);
            _evField.FieldID = BitConverter.ToInt16(buffer, 0);
            stream.Read(buffer, 0, 2);
            _evField.Justification = BitConverter.ToInt16(buffer, 0);
            buffer = new byte[41];
            stream.Read(buffer, 0, 41);
            _evField.FieldName = GetString(ConvertByteArrayToString(buffer));
             stream.Read(buffer, 0, 1);
            return _evField;

        }
        /// <summary>
        /// Guards every size read from the data before it is used to allocate or read. A stream of
        /// length 100 at position 90 accepts a length up to 10 and throws InvalidDataException for
        /// 11 or for any negative length. Stream.Length is used, so the stream must be seekable.
        /// </summary>
        private static void CheckLength(Stream stream, long length)
        {
            if (length < 0 || length > stream.Length - stream.Position)
            {
                throw new InvalidDataException("Record length exceeds the available data.");
            }
        }
        public struct WPOBJCONVERT
        {
            public byte[] newBlock;
            public long newMaxSize;
            /// <summary>
            /// Holds the payload bytes of the object ReadWPData is parsing; the next object with a
            /// payload replaces it.
            /// </summary>
            public byte[] oldBlock;
            public long oldMaxSize;
        }

    }
}
