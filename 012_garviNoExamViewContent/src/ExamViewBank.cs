/*
 * Parses a question bank from a binary stream in one forward pass: a fixed-layout header, then the
 * counted question, narrative and matching-group records, which are appended to the inherited
 * Questions, Narratives and MatchingGroups lists; after that, variable names are linked across
 * questions and narratives. Each record may carry a variables block, decoded by ParseVariables,
 * and word-processor blocks. ReadWPData buffers each such block and slices it by its header counts
 * into rulers, styles, fonts, sections, tables, cells and objects, whose payloads go to the
 * picture, field, hyperlink, equation and graph parsers. EnsureAvailable and EnsureRecordCount vet
 * lengths and counts before arrays are sized from them.
 */
#region using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Drawing.Imaging;
using System.Text;

#endregion

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Keeps no parsed results of its own beyond scratch fields. Load writes everything into
    /// BankHeaderInfo and the Questions, Narratives and MatchingGroups collections, none of which
    /// are declared in this class, so they come from ExamViewContentContainer.
    /// </summary>
    public class ExamViewBank : ExamViewContentContainer
    {
        #region Constant Variables

        // Template Code constants

        private const int EQ_TEMPLATE_FENCE = 0;      // fence
        private const int EQ_TEMPLATE_RADICAL = 1;      // nth root
        private const int EQ_TEMPLATE_SUBSCRIPT = 2;      // subscript
        private const int EQ_TEMPLATE_SUMMATION = 3;      // summation
        private const int EQ_TEMPLATE_INTEGRAL = 4;      // integral
        private const int EQ_TEMPLATE_LINES = 5;      // overbar, underbar
        private const int EQ_TEMPLATE_ARROWS = 6;      // left arrow, right arrow, double arrow
        private const int EQ_TEMPLATE_SETS = 7;      // element of, not element of, subset
        private const int EQ_TEMPLATE_MATRIX = 8;      // matrix

        // Code constants

        private const int EQ_CODE_END_OF_SLOT = 0;      // end of slot
        private const int EQ_CODE_TEMPLATE = 1;      // template
        private const int EQ_CODE_ALIGNMENT = 2;      // alignment
        private const int EQ_CODE_EMBELLISHMENT = 3;      // embellishment
        private const int EQ_CODE_STYLECHANGE = 9;      // style change
        private const int EQ_CODE_VARIABLE = 10;     // variable
        private const int EQ_CODE_SHAPE = 11;     // shape

        //  Special code for the PC version

        private const int EQ_CODE_CARRIAGE_RETURN = 13;     // carriage return character

        #region Question Types Enum
        // Question Type Constants

        private const int TF_TYPE = 0;      // TF  Question Type
        private const int MTF_TYPE = 1;      // MTF Question Type
        private const int MC_TYPE = 2;      // MC  Question Type
        private const int MR_TYPE = 3;      // MR  Question Type
        private const int BI_TYPE = 4;      // BI  Question Type
        private const int YN_TYPE = 5;      // YN  Question Type
        private const int NR_TYPE = 6;      // NR  Question Type
        private const int CO_TYPE = 7;      // CO  Question Type
        private const int MA_TYPE = 8;      // MA  Question Type
        private const int SA_TYPE = 9;      // SA  Question Type
        private const int PR_TYPE = 10;     // PR  Question Type
        private const int ES_TYPE = 11;     // ES Group Type
        private const int CA_TYPE = 12;     // CA  Question Type
        /// <summary>
        /// Load switches on (int)objRecord.Type against these values. PR_TYPE, ES_TYPE, CA_TYPE,
        /// OT_TYPE and any integer outside 0..13 have no case of their own, so they reach the
        /// default branch and are parsed with the short-answer layout.
        /// </summary>
        private const int OT_TYPE = 13;     // OT  Question Type
        #endregion
        #region Graph Equation Constants
        // Graph Equation Constants ********

        private const int GRAPH_EQ_FUNCX = 0;
        /// <summary>
        /// Values of a graph equation record's equationType field. ParseEVGraphObject switches on
        /// them to choose how the type-specific part of each equation record is read after its
        /// common header.
        /// </summary>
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
        /// <summary>
        /// Besides naming a graph equation type, this value (14) sizes the header arrays
        /// AvailableQuestionTypeCounts, DefaultPoints and TypeOrder in Load. That gives one slot
        /// for each of the fourteen question-type constants 0..13.
        /// </summary>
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
        #endregion

        #region Member Variables

        /// <summary>
        /// The offset fields below are refilled for every question record and compared only with
        /// zero. A value above zero marks that its string is present in the question's string
        /// block, and the strings are taken in the order these fields are declared. The number
        /// itself is never used as a position.
        /// </summary>
        private int difficultyOffset = 0;
        private int referenceOffset = 0;
        private int learningObjectiveOffset = 0;
        private int nationalStandardOffset = 0;
        /// <summary>
        /// One flag per state slot, 51 in all, parallel to BankHeaderInfo.StateNames. A present
        /// entry yields a state standard string that is stored under that state's name.
        /// </summary>
        private int[] stateStandardOffset;
        private int localStandardOffset = 0;
        private int topicOffset = 0;
        private int keywordsOffset = 0;
        private int miscOffset = 0;
        private int notesOffset = 0;
        private int copyrightOffset = 0;
        private int linkOffset = 0;
        /// <summary>
        /// Set to the question string block's length field, which counts the 4 bytes of the field
        /// itself.
        /// </summary>
        private long blockSize = 0;
        /// <summary>
        /// Holds the current question's string block as text; Load walks it with a cursor, taking
        /// NUL-terminated strings one after another.
        /// </summary>
        private string stringData;
        /// <summary>
        /// Set from each question header and read after the variables block to decide whether
        /// question and answer word-processor blocks follow. A stale value from a previous record
        /// never matters because both flags are reassigned before use.
        /// </summary>
        private bool hasQuestionWP = false;
        private bool hasAnswerWP = false;
        private bool hasNarrativeWP = false; 
        private bool hasChoicesWP = false;
        #endregion

        /// <summary>
        /// This Boolean object is  used to determine if the code is running in mono platform.

        /// </summary>
        private Boolean MonoPlatform = Type.GetType("Mono.Runtime") != null;



        #region .ctor
        /// <summary>
        /// Passes the platform origin and version numbers to the base container. No parsing happens
        /// here; Load must be called with a reader to populate the bank.
        /// </summary>
        internal ExamViewBank(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion) 
            : base(platformOrigin, majorVersion, minorVersion)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// This method is used to Parse the Eim of type Bank 
        /// </summary>
        /// <param name="reader"></param>
        internal override void Load(BinaryReader reader)
        {
            // Reads the whole bank from the reader's current position. Nothing here seeks, so the
            // stream must sit on the bank id, and every read depends on the exact size of the
            // reads before it. Changing the width of any field shifts everything after it. On any
            // exception the message goes to the console and the exception is rethrown with
            // `throw;`, so the caller sees the original stack trace. The collections keep whatever
            // records were added before the failure.
            try
            {
                {
                    // Must run before any word-processor block is read, because the Symbol remap
                    // in ReadWPData looks characters up in WPEquation.SymbolCharTable.
                    if (MonoPlatform)
                    {
                        WPEquation.FillFSCSymbol();
                    }
                    #region Parsing Bank Header
                    // The header starts with a 4-byte bank id. The string fields that follow have
                    // fixed widths given as a character count times two bytes, so a field consumes
                    // its full width however short the stored text is.
                    BankHeaderInfo.BankId = reader.ReadUInt32();
                    BankHeaderInfo.Name = ReadWCharString(reader, 180 * 2); 
                    BankHeaderInfo.Subtitle = ReadWCharString(reader, 180 * 2);  
                    BankHeaderInfo.Author = ReadWCharString(reader, 80 * 2); 
                    BankHeaderInfo.Publisher = ReadWCharString(reader, 180 * 2); 
                    BankHeaderInfo.Copyright = ReadWCharString(reader, 180 * 2); 
                    BankHeaderInfo.BookName = ReadWCharString(reader, 80 * 2);
                    BankHeaderInfo.CoverPicturePath = ReadWCharString(reader, 33 * 2);  
                    // These 124 bytes are read and discarded so that the alternative bank path
                    // starts at its expected position.
                    reader.ReadBytes(124);
                    // 261 * 2 = 522 bytes. The 4-byte alternate bank id, the 42-byte password and
                    // the 26-byte objectives path follow directly.
                    BankHeaderInfo.AlternativeBankPath = ReadWCharString(reader, 261 * 2);  
                    BankHeaderInfo.AlternateBankId = reader.ReadUInt32();
                    BankHeaderInfo.Password = ReadWCharString(reader, 21 * 2);  
                    BankHeaderInfo.StateObjectivesFilePath = ReadWCharString(reader, 13 * 2);  
                    // GRAPH_EQ_FUNCR equals 14, so fourteen uint counts (56 bytes) are read, one
                    // slot for each question-type value 0..13.
                    BankHeaderInfo.AvailableQuestionTypeCounts = new uint[GRAPH_EQ_FUNCR];
                    for (int i = 0; i < GRAPH_EQ_FUNCR; i++)
                    {
                        BankHeaderInfo.AvailableQuestionTypeCounts[i] = reader.ReadUInt32();
                    }
                    // Thirty uint counts follow, 120 bytes in total.
                    BankHeaderInfo.AvailableMatchingGroupCounts = new uint[30];
                    for (int i = 0; i < 30; i++)
                    {
                        BankHeaderInfo.AvailableMatchingGroupCounts[i] = reader.ReadUInt32();
                    }
                    // Any nonzero value reads as true; the next three fields are the highest
                    // question, narrative and group ids.
                    BankHeaderInfo.OverrideTestPrefs = reader.ReadUInt32() != 0;       // 4
                    BankHeaderInfo.MaxQuestionId = reader.ReadUInt32();
                    BankHeaderInfo.MaxNarrativeId = reader.ReadUInt32();
                    BankHeaderInfo.MaxGroupId = reader.ReadUInt32();         // 4
                    // Fifty-one state names, each assembled from four 2-byte string reads appended
                    // together. That consumes 8 bytes per name and 408 bytes in all. These names
                    // later become the keys of a question's objStateInfo dictionary.
                    BankHeaderInfo.StateNames = new string[51];
                    for (int i = 0; i < 51; i++)
                    {
                        BankHeaderInfo.StateNames[i] = string.Empty;
                        BankHeaderInfo.StateNames[i] += ReadWCharString(reader, 2);
                        BankHeaderInfo.StateNames[i] += ReadWCharString(reader, 2);
                        BankHeaderInfo.StateNames[i] += ReadWCharString(reader, 2);
                        BankHeaderInfo.StateNames[i] += ReadWCharString(reader, 2);
                    }
                    // Four bytes with no stored field are skipped here.
                    reader.ReadBytes(4);
                    BankHeaderInfo.Show = new bool[13];
                    // Thirteen display flags; only strictly positive values count as true, so zero
                    // and negative integers both give false.
                    for (int i = 0; i < 13; i++)
                    {
                        BankHeaderInfo.Show[i] = reader.ReadInt32() > 0;
                    }
                    BankHeaderInfo.ShowRationale = reader.ReadInt32() > 0;
                    BankHeaderInfo.ShowFeedback = reader.ReadInt32() > 0;
                    BankHeaderInfo.BimodalDisplayType = reader.ReadInt32();
                    BankHeaderInfo.StartingPageNumber = reader.ReadInt32();
                    BankHeaderInfo.NumColumns = reader.ReadInt32();
                    // Three single-byte settings, followed by one discarded byte that brings the
                    // total for this group to 4 bytes before the font records.
                    BankHeaderInfo.SectionPageBreak = reader.ReadByte();
                    BankHeaderInfo.VerticalLine = reader.ReadByte();
                    BankHeaderInfo.HorizontalLine = reader.ReadByte();
                    reader.ReadBytes(1);
                    // Seven font records of 88 bytes each: 2 mask, 66 name, 4 single bytes, 4
                    // face, 4 face mask, 2 point size, 4 color and 2 padding. The loop consumes
                    // 616 bytes.
                    BankHeaderInfo.Font = new globalFontInfo[7];
                    for (int i = 0; i < 7; i++)
                    {
                        BankHeaderInfo.Font[i] = new globalFontInfo();
                        BankHeaderInfo.Font[i].DataMask = reader.ReadUInt16(); // dataMask
                        BankHeaderInfo.Font[i].FontName = ReadWCharString(reader, 33 * 2); // fontName
                        BankHeaderInfo.Font[i].PitchAndFamily = reader.ReadByte(); // lfPitchAndFamily
                        BankHeaderInfo.Font[i].CharSet = reader.ReadByte(); // lfCharSet
                        BankHeaderInfo.Font[i].OutPrecision = reader.ReadByte(); // lfOutPrecision
                        // The quality byte is consumed to keep the position right, but it is not
                        // stored.
                        reader.ReadByte(); // Quality
                        BankHeaderInfo.Font[i].TextFace = reader.ReadUInt32(); // face
                        BankHeaderInfo.Font[i].TextMask = reader.ReadUInt32(); // faceMask
                        BankHeaderInfo.Font[i].PointSize = reader.ReadUInt16(); // pointSize
                        BankHeaderInfo.Font[i].TextColor = reader.ReadUInt32(); // color
                        // Two trailing bytes per font record are skipped so that the next record
                        // begins 88 bytes after this one.
                        reader.ReadBytes(2);
                    }
                    BankHeaderInfo.NumberStyle = reader.ReadInt32();         //4
                    BankHeaderInfo.ChoiceStyle = reader.ReadInt32();         //4
                    BankHeaderInfo.ChoiceChar = reader.ReadByte();                //1
                    // Three padding bytes after the 1-byte ChoiceChar, so the following Int32
                    // fields start 4 bytes after the choice style.
                    reader.ReadBytes(3);
                    // Casting an int to an enum never throws in C#, so a value outside
                    // MultipleChoiceSequence's named members is kept as a raw number rather than
                    // rejected.
                    BankHeaderInfo.McChoiceSequence = (MultipleChoiceSequence)reader.ReadInt32();//4
                    BankHeaderInfo.StartingQuestionNumber = reader.ReadInt32();                  //104+4
                    BankHeaderInfo.TfShowChoices = reader.ReadByte();        //1
                    BankHeaderInfo.McConservePaper = reader.ReadByte();      //1
                    BankHeaderInfo.NumberContinuously = reader.ReadByte();   //1
                    BankHeaderInfo.AllowMixedTypes = reader.ReadByte();      //1
                    // Fourteen Int32 default point values, again sized by GRAPH_EQ_FUNCR.
                    BankHeaderInfo.DefaultPoints = new int[GRAPH_EQ_FUNCR];
                    for (uint i = 0; i < GRAPH_EQ_FUNCR; i++)
                    {
                        BankHeaderInfo.DefaultPoints[i] = reader.ReadInt32();
                    }
                    BankHeaderInfo.DisplayPlacement =  (DisplayPoints)reader.ReadInt32();    //4
                    // These three counts drive the record loops below, in the order questions,
                    // narratives, matching groups. A zero or negative count leaves its loop with
                    // no iterations.
                    BankHeaderInfo.NumQuestions = reader.ReadInt32();                        // 4
                    BankHeaderInfo.NumNarratives = reader.ReadInt32();                       //4
                    BankHeaderInfo.NumMatchingGroups = reader.ReadInt32();                   // 4
                    BankHeaderInfo.LockedForEditing = reader.ReadUInt32() > 0;               // 4
                    // Fourteen Int32 entries for the type order, read in the same way as
                    // DefaultPoints.
                    BankHeaderInfo.TypeOrder = new int[GRAPH_EQ_FUNCR];
                    for (uint i = 0; i < GRAPH_EQ_FUNCR; i++)
                    {
                        BankHeaderInfo.TypeOrder[i] = reader.ReadInt32();
                    }
                    // Four fixed strings of 8, 32, 8 and 42 bytes (90 bytes). The two padding
                    // bytes that follow make 92 bytes.
                    BankHeaderInfo.MiscLabel = ReadWCharString(reader, 4 * 2);      
                    BankHeaderInfo.MiscName = ReadWCharString(reader, 16 * 2);     
                    BankHeaderInfo.OtherLabel = ReadWCharString(reader, 4 * 2);
                    BankHeaderInfo.OtherName = ReadWCharString(reader, 21 * 2);
                    // Ends the header; the next byte is the first question record, or the first
                    // narrative when NumQuestions is zero.
                    reader.ReadBytes(2);   // Padding                 // 2
                    #endregion

                    #region parsing Questions
                    // Each question record has a 532-byte fixed part: 28 bytes of ids and flags, a
                    // 24-byte type union, 16 bytes of variable-group fields, 452 bytes of offsets,
                    // 8 bytes for AnswerSpace and Points, and 4 single bytes. Variable-length
                    // blocks follow it: the string block, the variables block, then the optional
                    // question and answer word-processor blocks.
                    for (int questioncounter = 0; questioncounter < BankHeaderInfo.NumQuestions; questioncounter++)
                    {

                        ExamViewQuestion objRecord = new ExamViewQuestion();
                        // The record goes into Questions before its fields are read. A read that
                        // throws part way leaves a partly filled question in the list, and the
                        // matching-group pass later sees every question added here.
                        Questions.Add(objRecord);
                        objRecord.QuestionId = reader.ReadInt32();
                        objRecord.BankId = reader.ReadInt32();
                        // The type is cast without a check; the switch below falls back to the
                        // short-answer layout for values it does not list.
                        objRecord.Type = (QuestionType)reader.ReadInt32();
                        objRecord.NarrativeId = reader.ReadInt32();
                        objRecord.narrativeBankID = reader.ReadInt32();
                        // Both flags are tested after the variables block, which fixes the stream
                        // order: string block, variables, question text, answer text.
                        hasQuestionWP = reader.ReadInt32() > 0;
                        hasAnswerWP = reader.ReadInt32() > 0;
                        objRecord.QuestionType = new QuestionTypes();
                        // Every branch consumes exactly 24 bytes, so the union is fixed-size
                        // whatever the type. For example, TF reads a 4-byte answer and skips 20;
                        // MC reads four Int32 values (16 bytes) and skips 8; BI reads six Int32
                        // values and skips nothing; MA reads three Int32 values and skips 12.
                        switch ((int)objRecord.Type)
                        {
                            case TF_TYPE:                                                               // True False Question Type
                                objRecord.QuestionType.tf = new TrueFalseTag();
                                objRecord.QuestionType.tf.Answer = reader.ReadInt32();
                                reader.ReadBytes(20);
                                break;
                            case MTF_TYPE:                                                              // Modified True False Question Type
                                objRecord.QuestionType.mtf = new ModifiedTrueFalseTag();
                                objRecord.QuestionType.mtf.AnswerHeight = reader.ReadInt32();
                                objRecord.QuestionType.mtf.Answer = reader.ReadInt32();
                                reader.ReadBytes(16);
                                break;
                            case MC_TYPE:                                                               // Multiple Choice Question Type
                                objRecord.QuestionType.mc = new MultipleChoiceTag();
                                objRecord.QuestionType.mc.Answer = reader.ReadInt32();
                                objRecord.QuestionType.mc.Scramble = reader.ReadInt32();
                                objRecord.QuestionType.mc.Choices = reader.ReadInt32();
                                objRecord.QuestionType.mc.Columns = reader.ReadInt32();
                                reader.ReadBytes(8);
                                break;
                            case MR_TYPE:                                                              // Multiple Response Question Type
                                objRecord.QuestionType.mr = new MultipleResponseTag();
                                objRecord.QuestionType.mr.Answers = reader.ReadInt32();
                                objRecord.QuestionType.mr.Scramble = reader.ReadInt32();
                                objRecord.QuestionType.mr.Choices = reader.ReadInt32();
                                objRecord.QuestionType.mr.Columns = reader.ReadInt32();
                                reader.ReadBytes(8);
                                break;
                            case BI_TYPE:                                                              // Bimodal Question Type
                                objRecord.QuestionType.bi = new BimodalTag();
                                objRecord.QuestionType.bi.Answer = reader.ReadInt32();
                                objRecord.QuestionType.bi.Scramble = reader.ReadInt32();
                                objRecord.QuestionType.bi.Choices = reader.ReadInt32();
                                objRecord.QuestionType.bi.Columns = reader.ReadInt32();
                                objRecord.QuestionType.bi.DisplayMode = reader.ReadInt32();
                                objRecord.QuestionType.bi.AnswerHeight = reader.ReadInt32();
                                break;
                            case YN_TYPE:
                                objRecord.QuestionType.yn = new YesNoTag();
                                objRecord.QuestionType.yn.Answer = reader.ReadInt32();
                                reader.ReadBytes(20);
                                break;
                            case NR_TYPE:
                                objRecord.QuestionType.nr = new NumericResponseTag();
                                objRecord.QuestionType.nr.AnswerHeight = reader.ReadInt32();
                                objRecord.QuestionType.nr.GridType = reader.ReadInt32();
                                objRecord.QuestionType.nr.NumAnswerBoxes = reader.ReadInt32();
                                objRecord.QuestionType.nr.NumDecimalPlaces = reader.ReadInt32();
                                reader.ReadBytes(8);
                                break;
                            case CO_TYPE:
                                objRecord.QuestionType.co = new CompletionTag();
                                objRecord.QuestionType.co.AnswerHeight = reader.ReadInt32();
                                reader.ReadBytes(20);
                                break;
                            case MA_TYPE:                                                              // Matching Question Type
                                objRecord.QuestionType.ma = new MatchingTag();
                                objRecord.QuestionType.ma.GroupId = reader.ReadInt32();
                                objRecord.QuestionType.ma.GroupBankId = reader.ReadInt32();
                                objRecord.QuestionType.ma.Answer = reader.ReadInt32();
                                reader.ReadBytes(12);
                                break;
                            // Short answer shares the default. PR, ES, CA, OT and unknown values
                            // therefore get a ShortAnswerTag whose AnswerHeight is taken from the
                            // first 4 bytes of the union.
                            case SA_TYPE:                                                              // Short Answer Question Type (Default)
                            default:
                                objRecord.QuestionType.sa = new ShortAnswerTag();
                                objRecord.QuestionType.sa.AnswerHeight = reader.ReadInt32();
                                reader.ReadBytes(20);
                                break;
                        }
                        // The Int32 is cast to ulong, so a negative stored value sign-extends. For
                        // example, -1 becomes 18446744073709551615.
                        objRecord.VarGroupId = (ulong)reader.ReadInt32();
                        objRecord.CreateTime = (ulong)reader.ReadInt32();
                        objRecord.NumVariables = reader.ReadInt32();
                        objRecord.Flags = reader.ReadInt32();
                        // Question Info

                        difficultyOffset = reader.ReadInt32();     // 4
                        referenceOffset = reader.ReadInt32();      // 4
                        learningObjectiveOffset = reader.ReadInt32();    // 4
                        nationalStandardOffset = reader.ReadInt32();     // 4
                        stateStandardOffset = new int[51];
                        for (int i = 0; i < 51; i++)
                        {
                            stateStandardOffset[i] = reader.ReadInt32();  // 51 * 4 
                        }
                        localStandardOffset = reader.ReadInt32();        // 4
                        topicOffset = reader.ReadInt32();          // 4
                        keywordsOffset = reader.ReadInt32();       // 4
                        miscOffset = reader.ReadInt32();           // 4
                        notesOffset = reader.ReadInt32();          // 4
                        // Unlike the other offsets, the guid flags are kept on the question record
                        // itself.
                        objRecord.guidOffset = new int[51];
                        for (int i = 0; i < 51; i++)
                        {
                            objRecord.guidOffset[i] = reader.ReadInt32();  // 51 * 4 
                        }
                        copyrightOffset = reader.ReadInt32();      // 4
                        linkOffset = reader.ReadInt32();           // 4


                        // AnswerSpace and Points come after the offsets; Points is stored in
                        // QuestionInfo, which is created just below.
                        objRecord.AnswerSpace = reader.ReadInt32();      // 4

                        objRecord.QuestionInfo = new QuestionInformation();
                        objRecord.QuestionInfo.Points = reader.ReadInt32();        // 4

                        // Four single-byte settings close the fixed part; no padding follows, so
                        // the string block length comes next.
                        objRecord.ExcludeFromTest = reader.ReadByte();   // 1
                        objRecord.UsedOnStateTest = reader.ReadByte();   // 1
                        objRecord.MrPartialCredit = reader.ReadByte();   // 1
                        objRecord.FixedWidth = reader.ReadByte();        // 1

                        // Variable string

                        int size = 0;
                        // The string block length counts its own 4 bytes. A value of 4 or less
                        // means no string text follows, and in that case none of the QuestionInfo
                        // strings below are assigned here.
                        int dataSize = reader.ReadInt32();
                        size = 0;
                        if(dataSize > 4)
                        {
                            // Throws InvalidDataException before reading if the stream has fewer
                            // than dataSize - 4 bytes left, so a corrupt length cannot trigger an
                            // oversized read.
                            EnsureAvailable(reader.BaseStream, dataSize - 4);
                            blockSize = dataSize;
                            // The block is read as text and then scanned with the cursor size.
                            // Strings appear in the order of the offset fields, with one NUL after
                            // each present string.
                            stringData = ReadWCharStringExtra(reader, dataSize - 4);//---padding{0,0} at the end

                            // Difficulty is the first possible string, so the cursor starts at 0
                            // with no terminator to skip. Each string field is first set to empty,
                            // so an absent string reads as empty rather than null.
                            objRecord.QuestionInfo.Difficulty = "";
                            if (difficultyOffset > 0)
                            {
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Difficulty += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.Reference = "";
                            if (referenceOffset > 0)
                            {
                                // When a string has already been read, size points at its NUL, and
                                // the increment steps past it. For example, with text "B\0R1\0",
                                // Difficulty reads "B" and leaves size at 1. Reference then moves
                                // to 2 and reads "R1", leaving size at 4.
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Reference += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.LearningObjective = "";
                            if (learningObjectiveOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.LearningObjective += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.NationalStandard = "";
                            if (nationalStandardOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.NationalStandard += stringData[size++];
                                }
                            }

                            // Fifty-one state slots are scanned in order. A present slot consumes
                            // the next string from the block, and an absent slot consumes nothing
                            // and keeps an empty string.
                            objRecord.QuestionInfo.StateStandard = new string[51];
                            for (int i = 0; i < 51; i++)
                            {
                                objRecord.QuestionInfo.StateStandard[i] = "";
                                if (stateStandardOffset[i] > 0)
                                {
                                    if (size > 0)
                                    {
                                        size++;
                                    }
                                    while (stringData[size] != 0)
                                    {
                                        objRecord.QuestionInfo.StateStandard[i] += stringData[size++];
                                    }
                                    // The dictionary is created on the first present state
                                    // standard, so it stays null for a question with none.
                                    objRecord.objStateInfo = objRecord.objStateInfo ?? new Dictionary<string, string>();
                                    // The key is the state name from the header. If two slots
                                    // carry the same name, the later slot's string replaces the
                                    // earlier one through the indexer.
                                    objRecord.objStateInfo[BankHeaderInfo.StateNames[i]] = objRecord.QuestionInfo.StateStandard[i];
                                }
                            }

                            objRecord.QuestionInfo.LocalStandard = "";
                            if (localStandardOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.LocalStandard += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.Topic = "";
                            if (topicOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Topic += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.Keywords = "";
                            if (keywordsOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Keywords += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.MiscString = "";
                            if (miscOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.MiscString += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.Notes = "";
                            if (notesOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Notes += stringData[size++];
                                }
                            }

                            string[] guidArr = new string[51];
                            for (int i = 0; i < 51; i++)
                            {
                                guidArr[i] = "";
                                if (objRecord.guidOffset[i] > 0)
                                {
                                    if (size > 0)
                                    {
                                        size++;
                                    }
                                    while (stringData[size] != 0)
                                    {
                                        guidArr[i] += stringData[size++];
                                    }
                                }
                            }

                            objRecord.QuestionInfo.Copyright = "";
                            if (copyrightOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.Copyright += stringData[size++];
                                }
                            }

                            objRecord.QuestionInfo.LinkString = "";
                            if (linkOffset > 0)
                            {
                                if (size > 0)
                                {
                                    size++;
                                }
                                while (stringData[size] != 0)
                                {
                                    objRecord.QuestionInfo.LinkString += stringData[size++];
                                }
                            }
                        }
                        // The variables block also counts its own 4 bytes. Only when more than 4
                        // remain is ParseVariables called, with the payload size and the
                        // NumVariables read earlier; otherwise AllVariables is left unassigned by
                        // this loop.
                        int varSize = reader.ReadInt32();

                        //  Variables
                        if (varSize - 4 > 0)
                        {
                            // For example, varSize 52 with one variable passes 48 payload bytes,
                            // which must hold at least one 40-byte variable header.
                            objRecord.AllVariables = ParseVariables(reader, varSize - 4, objRecord.NumVariables);
                        }
                        // Question WP data
                        ExamViewUtilities objutlity = new ExamViewUtilities();
                        // Question text, when flagged, comes first after the variables; reading
                        // the answer block before it would misalign both.
                        if (hasQuestionWP)
                        {
                            List<Table> htmlTableList = new List<Table>();
                            // The variables are passed so that variable, equation and graph
                            // objects inside the text can be resolved while the block is parsed.
                            objRecord.QuestionWPData = ReadWPData(reader, objRecord.AllVariables, QuestionSectionType.Question);
                            {
                                // The horizontal alignment pass runs only when the block has table
                                // cells.
                                if (objRecord.QuestionWPData.NumCells > 0)
                                {
                                    ExamViewUtilities.UpdateHorizontalAlignment(objRecord.QuestionWPData);
                                }
                                // ExtractingTablesInfo returns replacement text and fills
                                // htmlTableList through its ref parameter. The list is attached as
                                // TablesInfo on the next line, so the two must stay together.
                                objRecord.QuestionWPData.WPTextString = objutlity.ExtractingTablesInfo(objRecord.QuestionWPData.WPTextString, QuestionSectionType.Question.ToString(), (int)objRecord.QuestionWPData.NumTables, (int)objRecord.QuestionWPData.NumCells, objRecord.Type, objRecord.QuestionWPData.tableList, objRecord.QuestionWPData.cellList, ref htmlTableList, objRecord.QuestionWPData.objectList, objRecord.QuestionWPData.styleList);
                                objRecord.QuestionWPData.TablesInfo = htmlTableList;
                                // Style records are trimmed against the length of the question's
                                // extracted text, and only when that text is non-empty.
                                if (objRecord.QuestionWPData != null && !string.IsNullOrEmpty(objRecord.ExtractedValues.QuestionText))
                                {
                                    ExamViewUtilities.RemoveUnwantedStyleRecords(objRecord.QuestionWPData, objRecord.ExtractedValues.QuestionText.Length);
                                }
                            }
                        }
                        // The answer block follows the question block and gets the same alignment,
                        // table extraction and style trimming, keyed on the extracted rationale
                        // text.
                        if (hasAnswerWP)
                        {
                            List<Table> htmlTableList = new List<Table>();
                            // Answer/Rationale WP Data
                            objRecord.AnswerWPData = ReadWPData(reader, objRecord.AllVariables, QuestionSectionType.Answer);
                            {
                                if (objRecord.AnswerWPData.NumCells > 0)
                                {
                                    ExamViewUtilities.UpdateHorizontalAlignment(objRecord.AnswerWPData);
                                }
                                objRecord.AnswerWPData.WPTextString = objutlity.ExtractingTablesInfo(objRecord.AnswerWPData.WPTextString, QuestionSectionType.Answer.ToString(), (int)objRecord.AnswerWPData.NumTables, (int)objRecord.AnswerWPData.NumCells, objRecord.Type, objRecord.AnswerWPData.tableList, objRecord.AnswerWPData.cellList, ref htmlTableList, objRecord.AnswerWPData.objectList, objRecord.AnswerWPData.styleList);
                                objRecord.AnswerWPData.TablesInfo = htmlTableList;
                                if (objRecord.AnswerWPData != null && !string.IsNullOrEmpty(objRecord.ExtractedValues.Rationale))
                                {
                                    ExamViewUtilities.RemoveUnwantedStyleRecords(objRecord.AnswerWPData, objRecord.ExtractedValues.Rationale.Length);
                                }
                            }
                        }
                    }
                    #endregion

                    #region parsing Narratives
                    // A narrative record has a 588-byte fixed part: 8 bytes of ids, 52 name, 502
                    // reference, 3 single bytes, a 4-byte WP flag, 3 padding and 16 bytes of
                    // variable-group fields. Its variables block and optional text block follow.
                    for (int narCount = 0; narCount < BankHeaderInfo.NumNarratives; narCount++)
                    {
                        ExamViewNarrative objNarRecord = new ExamViewNarrative();
                        // A fresh table list per narrative, filled by ExtractingTablesInfo through
                        // ref.
                        List<Table> htmlTableList = new List<Table>();
                        objNarRecord.NarrativeId = reader.ReadInt32();  //4
                        objNarRecord.BankId = reader.ReadInt32();        // 4
                        // The name takes 26 * 2 = 52 bytes and the reference 251 * 2 = 502 bytes,
                        // whatever their text length.
                        objNarRecord.Name = ReadWCharString(reader, 26 * 2);
                        objNarRecord.Reference = ReadWCharString(reader, 251 * 2);
                        objNarRecord.ShowOnlyOnce = reader.ReadByte();       // 1
                        objNarRecord.fixedWidth = reader.ReadByte();        // 1
                        // The third single byte is consumed without being stored.
                        reader.ReadByte();                         // 1

                        // The WP flag is followed by three padding bytes before the variable-group
                        // fields.
                        hasNarrativeWP = reader.ReadInt32() > 0;         // 4

                        // Padding
                        reader.ReadBytes(3);

                        // Unlike questions, narratives keep these four values in a separate
                        // VariableFileGroupRecord.
                        objNarRecord.VarGroupRecord = new VariableFileGroupRecord();
                        objNarRecord.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();// 4
                        objNarRecord.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();// 4
                        objNarRecord.VarGroupRecord.NumVariables = reader.ReadInt32();// 4
                        objNarRecord.VarGroupRecord.Flags = reader.ReadInt32();// 4

                        // Variables
                        int varSize = reader.ReadInt32();
                        // Same rule as questions: the length counts itself, and more than 4 bytes
                        // means variables are present.
                        if (varSize > 4)
                        {
                            objNarRecord.AllVariables = ParseVariables(reader, varSize - 4, objNarRecord.VarGroupRecord.NumVariables);
                        }
                        // Ward Processor Data
                        if (hasNarrativeWP)
                        {
                            // Narrative text blocks use the same reader as question blocks, tagged
                            // with the Narrative section type.
                            objNarRecord.NarrativeWPData = ReadWPData(reader, objNarRecord.AllVariables, QuestionSectionType.Narrative);
                            if (objNarRecord.NarrativeWPData.NumCells > 0)
                            {
                                ExamViewUtilities.UpdateHorizontalAlignment(objNarRecord.NarrativeWPData);
                            }
                            ExamViewUtilities objutlity = new ExamViewUtilities();
                            // QuestionType.Other is passed because a narrative has no question
                            // type of its own.
                            objNarRecord.NarrativeWPData.WPTextString = objutlity.ExtractingTablesInfo(objNarRecord.NarrativeWPData.WPTextString, QuestionSectionType.Narrative.ToString(), (int)objNarRecord.NarrativeWPData.NumTables, (int)objNarRecord.NarrativeWPData.NumCells, QuestionType.Other, objNarRecord.NarrativeWPData.tableList, objNarRecord.NarrativeWPData.cellList, ref htmlTableList, objNarRecord.NarrativeWPData.objectList, objNarRecord.NarrativeWPData.styleList);
                            objNarRecord.NarrativeWPData.TablesInfo = htmlTableList;
                            // Trimming is keyed on NarrativeText, and only when that text is
                            // non-empty.
                            if (objNarRecord.NarrativeWPData != null && !string.IsNullOrEmpty(objNarRecord.NarrativeText))
                            {
                                ExamViewUtilities.RemoveUnwantedStyleRecords(objNarRecord.NarrativeWPData, objNarRecord.NarrativeText.Length);
                            }
                        }
                        // A narrative is added only after it has been fully read, so a failure
                        // inside this loop leaves no partial narrative behind.
                        Narratives.Add(objNarRecord);
                    }
                    #endregion

                    #region parsing MatchingGroups
                    // Matching Groups
                    for (int matchCount = 0; matchCount < BankHeaderInfo.NumMatchingGroups; matchCount++)
                    {
                        // A matching group's fixed part is 40 bytes: four Int32 fields, the WP
                        // flag, one byte, 3 padding, and 16 bytes of variable-group fields.
                        ExamViewMatchingGroups objMatchRecord = new ExamViewMatchingGroups();
                        List<Table> htmlTableList = new List<Table>();
                        objMatchRecord.GroupID = reader.ReadUInt32();          // 4
                        objMatchRecord.BankId = reader.ReadUInt32();           // 4
                        objMatchRecord.NumChoices = reader.ReadInt32();        // 4
                        objMatchRecord.NumColumns = reader.ReadInt32();        // 4

                        // Any strictly positive value means a choices text block follows the
                        // variables.
                        hasChoicesWP = reader.ReadInt32() > 0;       // 4

                        objMatchRecord.fixedWidth = reader.ReadByte();        // 1

                        // Padding
                        reader.ReadBytes(3);

                        // Variable File Group Record
                        objMatchRecord.VarGroupRecord = new VariableFileGroupRecord();
                        // These fields are read in the same order and with the same casts as the
                        // narrative's variable-group record.
                        objMatchRecord.VarGroupRecord.GroupID = (ulong)reader.ReadInt32();// 4
                        objMatchRecord.VarGroupRecord.CreateTime = (ulong)reader.ReadInt32();// 4
                        objMatchRecord.VarGroupRecord.NumVariables = reader.ReadInt32();// 4
                        objMatchRecord.VarGroupRecord.Flags = reader.ReadInt32();// 4

                        // Variables
                        int varSize = reader.ReadInt32();
                        // As elsewhere, only a length above 4 calls ParseVariables.
                        if (varSize > 4)
                        {
                            objMatchRecord.AllVariables = ParseVariables(reader, varSize - 4, objMatchRecord.VarGroupRecord.NumVariables);
                        }
                        // Ward Processor Data
                        if (hasChoicesWP)
                        {
                            // Tagged with the MatchingGroup section type; table extraction below
                            // uses QuestionType.Other.
                            objMatchRecord.MatchingWPData = ReadWPData(reader, objMatchRecord.AllVariables, QuestionSectionType.MatchingGroup);
                            if (objMatchRecord.MatchingWPData.NumCells > 0)
                            {
                                ExamViewUtilities.UpdateHorizontalAlignment(objMatchRecord.MatchingWPData);
                            }
                            ExamViewUtilities objexamutil = new ExamViewUtilities();
                            objMatchRecord.MatchingWPData.WPTextString = objexamutil.ExtractingTablesInfo(objMatchRecord.MatchingWPData.WPTextString, QuestionSectionType.MatchingGroup.ToString(), (int)objMatchRecord.MatchingWPData.NumTables, (int)objMatchRecord.MatchingWPData.NumCells, QuestionType.Other, objMatchRecord.MatchingWPData.tableList, objMatchRecord.MatchingWPData.cellList, ref htmlTableList, objMatchRecord.MatchingWPData.objectList, objMatchRecord.MatchingWPData.styleList);
                            objMatchRecord.MatchingWPData.TablesInfo = htmlTableList;
                        }
                        // This step runs whether or not text was read; without MatchingWPData an
                        // empty string is passed. ExtractQuestionTextandAnswers gets the complete
                        // Questions list, because all question records come before any matching
                        // group in the stream.
                        using (ExamViewUtilities objutlity = new ExamViewUtilities())
                        {
                            string sExtendWPTextValue = string.Empty;
                            if (objMatchRecord.MatchingWPData != null)
                            {
                                sExtendWPTextValue = objMatchRecord.MatchingWPData.WPTextString;
                            }
                            // The group id, widened to long, and the choice count are passed with
                            // the text. The resulting dictionary is then applied to the group.
                            Dictionary<string, object> sExtractObject = objutlity.ExtractQuestionTextandAnswers(sExtendWPTextValue, (long)objMatchRecord.GroupID, Questions, objMatchRecord.NumChoices);
                            objutlity.AddingExtractedValuesToMatchingGroup(objMatchRecord, sExtractObject);
                        }
                        // Trimming here depends on the extracted question text set by the call
                        // above, so it must stay after AddingExtractedValuesToMatchingGroup.
                        if (objMatchRecord.MatchingWPData != null && !string.IsNullOrEmpty(objMatchRecord.ExtractedValues.QuestionText))
                        {
                            ExamViewUtilities.RemoveUnwantedStyleRecords(objMatchRecord.MatchingWPData, objMatchRecord.ExtractedValues.QuestionText.Length);
                        }
                        // Like narratives, the group is added only after parsing completes.
                        MatchingGroups.Add(objMatchRecord);
                    }
                    #endregion
                }
                // Runs once, after every question and narrative has been read, so that names can
                // be resolved across the whole bank.
                using (ExamViewUtilities objutlity = new ExamViewUtilities())
                {
                    objutlity.HandleLinkedVariableNames(Questions, Narratives);
                }
            }
            catch (Exception ex)
            {
                // The full exception text goes to standard output; `throw;` then rethrows the same
                // exception with its original stack trace.
                System.Console.Out.WriteLine("Error parsing bank " + ex.ToString());
                throw;
            }
        }

        #endregion

        #region Private Member Functions
        /// <summary>
        /// This method is used to parse the WordProcessor Data 
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="AllVariables"></param>
        /// <param name="objtype"></param>
        /// <returns></returns>
        private WordProcessorData ReadWPData(BinaryReader reader, ExamViewVariables[] AllVariables, QuestionSectionType objtype)
        {
            // Reads one word-processor block: a 4-byte length that counts itself, a 56-byte header
            // of fourteen Int32 fields, then the text and record arrays laid end to end. Positions
            // are computed from the start of the block including the length field. ReadData starts
            // after that field, so every Seek below subtracts 4.
            byte[] bytes = new byte[4];
            byte[] data;
            ExamViewUtilities objutility = new ExamViewUtilities();

            // For example, a stored length of 1004 gives WPblockSize 1000, and exactly 1000 bytes
            // are copied into ReadData.
            long WPblockSize = reader.ReadInt32() - 4;
            EnsureAvailable(reader.BaseStream, WPblockSize);
            // The whole block is buffered, so the outer reader ends up after this block no matter
            // how the inner seeks move around.
            byte[] ReadData = reader.ReadBytes((int)WPblockSize);
            MemoryStream wpMemoryStream = new MemoryStream(ReadData);
            int blockpos = 0;
            WordProcessorData wppack = new WordProcessorData();

            // Restores the full length, including the 4-byte length field, on the result.
            wppack.WPblockSize = WPblockSize + 4;

            //store and assign values
            wpMemoryStream.Read(bytes, 0, 4);
            // Header fields are read in file order. The byte array is reused, so each value must
            // be converted before the next read.
            wppack.DataVersion = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.TextLength = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumRulers = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumRulerData = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumStyles = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumStyleData = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumFontNames = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumStyleSheets = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumSections = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumTables = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumCells = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.NumObjects = BitConverter.ToInt32(bytes, 0);
            wpMemoryStream.Read(bytes, 0, 4);
            // WideChars is true only for a strictly positive value.
            wppack.WideChars = BitConverter.ToInt32(bytes, 0) > 0;
            wpMemoryStream.Read(bytes, 0, 4);
            wppack.ContentFlags = BitConverter.ToInt32(bytes, 0);

            // Each count is checked alone against the whole buffer divided by its record size. For
            // example, a 1000-byte buffer allows at most 19 cells (1000 / 52) and at most 5
            // sections (1000 / 144). Negative counts throw here, before any array is allocated
            // from them.
            EnsureRecordCount(wppack.TextLength, 2, ReadData.Length);
            EnsureRecordCount(wppack.NumRulers, 12, ReadData.Length);
            EnsureRecordCount(wppack.NumRulerData, 168, ReadData.Length);
            EnsureRecordCount(wppack.NumStyles, 12, ReadData.Length);
            EnsureRecordCount(wppack.NumStyleData, 24, ReadData.Length);
            EnsureRecordCount(wppack.NumFontNames, 66, ReadData.Length);
            EnsureRecordCount(wppack.NumStyleSheets, 60, ReadData.Length);
            EnsureRecordCount(wppack.NumSections, 144, ReadData.Length);
            EnsureRecordCount(wppack.NumTables, 20, ReadData.Length);
            EnsureRecordCount(wppack.NumCells, 52, ReadData.Length);
            EnsureRecordCount(wppack.NumObjects, 72, ReadData.Length);

            // Sixty is the 4-byte length plus the 56-byte header, so the text starts at buffer
            // offset 56.
            long textoffset = 60;
            // The text is followed by one 2-byte terminator, so it takes (TextLength + 1) * 2
            // bytes. For example, TextLength 10 puts rulers at 82. With two rulers, ruler data
            // starts at 82 + 24 = 106, which is buffer offset 102.
            long rulerPos = textoffset + (wppack.TextLength + 1) * 2;
            long rulerDataPos = rulerPos + (wppack.NumRulers * 12);
            long stylePos = rulerDataPos + (wppack.NumRulerData * 168);
            long styleDataPos = stylePos + (wppack.NumStyles * 12);
            long fontPos = styleDataPos + (wppack.NumStyleData * 24);
            long stylesheetPos = fontPos + (wppack.NumFontNames * 66);
            long sectionPos = stylesheetPos + (wppack.NumStyleSheets * 60);
            long tablePos = sectionPos + (wppack.NumSections * 144);
            long cellPos = tablePos + (wppack.NumTables * 20);
            long objectPos = cellPos + (wppack.NumCells * 52);

            // Read the Text  

            wpMemoryStream.Seek(textoffset - 4, SeekOrigin.Begin);
            {
                // Only TextLength characters are decoded; the terminator is skipped by the next
                // seek.
                int wsize = (int)wppack.TextLength * 2;
                data = new byte[wsize];
                wpMemoryStream.Read(data, 0, wsize);
                // The Mono path passes the character count as well as the bytes; the Windows path
                // passes the bytes alone.
                if (!MonoPlatform)
                {
                    wppack.WPTextString = ReadWCharString(data);
                }
                else
                {
                    wppack.WPTextString = ReadWCharString(data, (int)wppack.TextLength);
                }
            }

            //RulerData
            wpMemoryStream.Seek(rulerPos - 4, SeekOrigin.Begin);
            // Each ruler record is 12 bytes: 4-byte begin position, 4-byte index into
            // rulerDataList, 2-byte style sheet id and 2 discarded bytes.
            wppack.rulerList = new RulerRecord[wppack.NumRulers];
            for (int i = 0; i < wppack.NumRulers; i++)
            {
                wppack.rulerList[i] = new RulerRecord();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.rulerList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.rulerList[i].dataIndex = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerList[i].styleSheetID = BitConverter.ToUInt16(bytes, 0);
                // The two trailing bytes of each ruler record are read into the buffer and
                // ignored.
                wpMemoryStream.Read(bytes, 0, 2);
            }

            // Each ruler data record is 168 bytes: 8 bytes of indents and justification, 4 flags,
            // 12 border, 4 shading, 12 spacing and tab fields, and 128 bytes of tab stops.
            wpMemoryStream.Seek(rulerDataPos - 4, SeekOrigin.Begin);
            wppack.rulerDataList = new RulerDataRecord[wppack.NumRulerData];
            for (int i = 0; i < wppack.NumRulerData; i++)
            {
                wppack.rulerDataList[i] = new RulerDataRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].left = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].right = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].first = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].just = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.rulerDataList[i].rulerFlags = BitConverter.ToUInt32(bytes, 0);
                wppack.rulerDataList[i].border = new BorderRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.left = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.top = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.right = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.bottom = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.middle = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].border.gap = BitConverter.ToUInt16(bytes, 0);
                wppack.rulerDataList[i].shading = new ShadingRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].shading.patternType = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.rulerDataList[i].shading.foreColor = bytes[0];
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.rulerDataList[i].shading.backColor = bytes[0];
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].spaceBefore = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].spaceAfter = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].spaceType = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].spaceValue = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].defaultTab = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.rulerDataList[i].numTabs = BitConverter.ToInt16(bytes, 0);
                // All 32 tab slots are read whatever numTabs says, because each record has room
                // for 32 stops of 4 bytes.
                wppack.rulerDataList[i].tab = new TabRecord[32];

                for (int j = 0; j < 32; j++)
                {
                    wppack.rulerDataList[i].tab[j] = new TabRecord();
                    wpMemoryStream.Read(bytes, 0, 2);
                    wppack.rulerDataList[i].tab[j].position = BitConverter.ToInt16(bytes, 0);
                    wpMemoryStream.Read(bytes, 0, 1);
                    wppack.rulerDataList[i].tab[j].verb = (char)bytes[0];
                    wpMemoryStream.Read(bytes, 0, 1);
                    wppack.rulerDataList[i].tab[j].leader = (char)bytes[0];
                }
                // Border info and a shading brush are derived once per record from the raw border
                // and shading values just read.
                wppack.rulerDataList[i].borderInfo = objutility.GetBorderInfo(wppack.rulerDataList[i].border);
                wppack.rulerDataList[i].shadingBrush = objutility.MakeShadingBrush(wppack.rulerDataList[i].shading);
            }

            //Style(StyleRecord)

            wpMemoryStream.Seek(stylePos - 4, SeekOrigin.Begin);
            // Each style run is 12 bytes: 4-byte begin position, 4-byte index into styleDataList,
            // 2-byte style sheet index and 2 discarded bytes. CellIndex starts at -1 for every
            // run.
            wppack.styleList = new StyleRecord[wppack.NumStyles];
            for (int i = 0; i < wppack.NumStyles; i++)
            {
                wppack.styleList[i] = new StyleRecord();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleList[i].dataIndex = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.styleList[i].styleSheetIndex = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                // These two bytes are read and ignored before CellIndex is initialised.
                wppack.styleList[i].CellIndex = -1;
            }

            // Style Data (StyleDataRecord)
            wpMemoryStream.Seek(styleDataPos - 4, SeekOrigin.Begin);
            // Each style data record is 24 bytes: 2 point size, 2 skipped, 4 face, 4 font-name
            // index, 4 weight, four single bytes and 4 color.
            wppack.styleDataList = new StyleDataRecord[wppack.NumStyleData];
            for (int i = 0; i < wppack.NumStyleData; i++)
            {
                wppack.styleDataList[i] = new StyleDataRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.styleDataList[i].pointSize = BitConverter.ToInt16(bytes, 0);
                // The 2 bytes after the point size are read and discarded.
                wpMemoryStream.Read(bytes, 0, 2);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleDataList[i].face = (Textface)BitConverter.ToUInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleDataList[i].fontNameIndex = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleDataList[i].lfWeight = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.styleDataList[i].lfPitchAndFamily = (char)bytes[0];
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.styleDataList[i].lfCharSet = (char)bytes[0];
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.styleDataList[i].lfOutPrecision = (char)bytes[0];
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.styleDataList[i].lfQuality = (char)bytes[0];
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.styleDataList[i].textColor = BitConverter.ToInt32(bytes, 0);
            }

            // Read Font  (Read for 33 characters and convert into a string ) **
            wpMemoryStream.Seek(fontPos - 4, SeekOrigin.Begin);
            // Font names are 33 wide characters (66 bytes) each. Each one is referenced from a
            // style data record through fontNameIndex.
            wppack.fontName = new string[wppack.NumFontNames];
            for (int i = 0; i < wppack.NumFontNames; i++)
            {
                // bytes becomes a 66-byte array here; the section reads below put 4 bytes at a
                // time into it until it is reset before the tables.
                bytes = new byte[66];
                wpMemoryStream.Read(bytes, 0, 66);
                wppack.fontName[i] = ReadWCharString(bytes);
            }
            // On Mono, text in runs whose font is Symbol is rewritten. This happens after the
            // text, styles, style data and font names are all loaded, since the lookup needs all
            // four.
            if (MonoPlatform)
            {
                // A run is chosen when styleDataList[run.dataIndex].fontNameIndex names a font
                // equal to "Symbol" ignoring case.
                var matchingStyle = wppack.styleList.Where(sl => String.Compare(wppack.fontName[wppack.styleDataList[sl.dataIndex].fontNameIndex], "Symbol", true) == 0).ToList();
                var beginPost = wppack.styleList.Select<StyleRecord, long>(p => p.beginPos);
                if (matchingStyle != null && matchingStyle.Count > 0)
                {
                    foreach (StyleRecord sr in matchingStyle)
                    {
                        long styleBeginPos = sr.beginPos;
                        // The end of a run is the smallest begin position strictly greater than
                        // its own. The result is null when the run is the last one, and that case
                        // takes the else branch.
                        long? nextPos = beginPost.Where<long>(p => p > styleBeginPos).OrderBy(p => p).Select(p => (long?)p).FirstOrDefault();
                        // Because nextPos is strictly greater, it can never equal styleBeginPos;
                        // the real split is between a following run and none.
                        if (nextPos != styleBeginPos && nextPos != null)
                        {
                            // The run's characters are cut out, encoded as UTF-32 and rebuilt byte
                            // by byte. For example, a character whose four bytes are 0x61, 0xF0,
                            // 0x00, 0x00 contributes only 0x61: zeros and 240 are dropped, and
                            // 0x61 is replaced by its SymbolCharTable entry if one exists.
                            string ForSymbol = wppack.WPTextString.Substring((int)styleBeginPos, (int)(nextPos.Value - styleBeginPos));
                            byte[] UTF32Byte = System.Text.Encoding.UTF32.GetBytes(ForSymbol);
                            wppack.WPTextString = wppack.WPTextString.Remove((int)styleBeginPos, ForSymbol.Length);
                            ForSymbol = "";
                            // Bytes are taken individually, so a code point with two kept bytes
                            // produces two characters in the result.
                            for (int index = 0; index < UTF32Byte.GetLength(0); index++)
                            {
                                if (UTF32Byte[index] != 0 && UTF32Byte[index] != 240)
                                {
                                    if (WPEquation.SymbolCharTable.ContainsKey(UTF32Byte[index]))
                                    {
                                        ForSymbol += Char.ConvertFromUtf32(WPEquation.SymbolCharTable[UTF32Byte[index]]);
                                    }
                                    else
                                    {
                                        ForSymbol += Char.ConvertFromUtf32(UTF32Byte[index]);
                                    }
                                }
                            }
                            // The rebuilt text is inserted at the run's start, so its length can
                            // differ from the span that was removed.
                            wppack.WPTextString = wppack.WPTextString.Insert((int)styleBeginPos, ForSymbol);
                        }
                        else
                        {
                            // The last run extends to the end of the text and goes through the
                            // same byte filter and table lookup.
                            string temp = wppack.WPTextString.Substring((int)styleBeginPos);
                            byte[] utfby = System.Text.Encoding.UTF32.GetBytes(temp);
                            wppack.WPTextString = wppack.WPTextString.Remove((int)styleBeginPos);
                            temp = "";
                            for (int i = 0; i < utfby.GetLength(0); i++)
                            {
                                if (utfby[i] != 0 && utfby[i] != 240)
                                {
                                    if (WPEquation.SymbolCharTable.ContainsKey(utfby[i]))
                                    {
                                        temp += Char.ConvertFromUtf32(WPEquation.SymbolCharTable[utfby[i]]);
                                    }
                                    else
                                    {
                                        temp += Char.ConvertFromUtf32(utfby[i]);
                                    }
                                }
                            }
                            wppack.WPTextString = wppack.WPTextString.Insert((int)styleBeginPos, temp);
                        }
                    }
                }
            }
            //  Section
            wpMemoryStream.Seek(sectionPos - 4, SeekOrigin.Begin);
            // Each section record is 144 bytes: 4 begin position, 16 paper rectangle, eleven
            // 4-byte fields, then 40 bytes of left and 40 bytes of right column positions.
            wppack.sectionList = new SectionRecord[wppack.NumSections];
            // Holds the current object's payload in oldBlock; it is reassigned for each object
            // that has one.
            WPOBJCONVERT woc;
            for (int i = 0; i < wppack.NumSections; i++)
            {
                wppack.sectionList[i] = new SectionRecord();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].paperRect.left = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].paperRect.top = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].paperRect.right = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].paperRect.bottom = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].flags = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].topMargin = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].bottomMargin = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].orientation = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].sectionTop = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].equalColumnWidth = BitConverter.ToInt32(bytes, 0) > 0;
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].lineBetween = BitConverter.ToInt32(bytes, 0) > 0;
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].columnGap = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].verticalGap = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].numColumns = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.sectionList[i].sectionType = BitConverter.ToInt32(bytes, 0);
                // Ten column slots are read on each side regardless of numColumns.
                wppack.sectionList[i].columnLeft = new int[10];
                for (int j = 0; j < 10; j++)
                {
                    wpMemoryStream.Read(bytes, 0, 4);
                    wppack.sectionList[i].columnLeft[j] = BitConverter.ToInt32(bytes, 0);
                }
                wppack.sectionList[i].columnRight = new int[10];
                for (int j = 0; j < 10; j++)
                {
                    wpMemoryStream.Read(bytes, 0, 4);
                    wppack.sectionList[i].columnRight[j] = BitConverter.ToInt32(bytes, 0);
                }
            }

            // Tables   (TableRecord)
            bytes = new byte[4];
            // Each table record is 20 bytes: begin position, flags, start cell and end cell at 4
            // bytes each, a 2-byte style id and 2 discarded bytes.
            wpMemoryStream.Seek(tablePos - 4, SeekOrigin.Begin);
            wppack.tableList = new TableRecord[wppack.NumTables];
            for (int i = 0; i < wppack.NumTables; i++)
            {
                wppack.tableList[i] = new TableRecord();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.tableList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.tableList[i].flags = (TableFlags)BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.tableList[i].startCell = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.tableList[i].endCell = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.tableList[i].styleID = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
            }

            // Cells  (CellRecord)
            bytes = new byte[4];
            // Each cell record is 52 bytes: 4 begin position, 12 border, 4 shading, 4 flags, 4
            // vertical position, nine 2-byte fields, 4 selection flag and 2 discarded bytes.
            wpMemoryStream.Seek(cellPos - 4, SeekOrigin.Begin);
            wppack.cellList = new CellRecord[wppack.NumCells];
            for (int i = 0; i < wppack.NumCells; i++)
            {
                wppack.cellList[i] = new CellRecord();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.cellList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wppack.cellList[i].border = new BorderRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.left = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.top = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.right = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.bottom = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.middle = BitConverter.ToUInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].border.gap = BitConverter.ToUInt16(bytes, 0);
                wppack.cellList[i].shading = new ShadingRecord();
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].shading.patternType = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.cellList[i].shading.foreColor = bytes[0];
                wpMemoryStream.Read(bytes, 0, 1);
                wppack.cellList[i].shading.backColor = bytes[0];
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.cellList[i].flags = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.cellList[i].vPosition = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].xOffset = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].just = BitConverter.ToInt16(bytes, 0);
                // The vertical alignment is the just value cast to the enum, so both fields hold
                // the same number.
                wppack.cellList[i].vAlignment = (VerticalAlignment)wppack.cellList[i].just;
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].cellHeight = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].hPosition = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].cellWidth = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].topGap = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].horizGap = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].fixedHeight = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].textHeight = BitConverter.ToInt16(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.cellList[i].isSelected = BitConverter.ToInt32(bytes, 0) > 0;
                // The final 2 bytes of each cell record are discarded.
                wpMemoryStream.Read(bytes, 0, 2);
                wppack.cellList[i].borderInfo = objutility.GetBorderInfo(wppack.cellList[i].border);
                wppack.cellList[i].shadingBrush = objutility.MakeShadingBrush(wppack.cellList[i].shading);
            }

            // Objects  (ObjectRecord)
            wppack.objectList = new ObjectRecord[wppack.NumObjects];
            wpMemoryStream.Seek(objectPos - 4, SeekOrigin.Begin);
            for (int i = 0; i < wppack.NumObjects; i++)
            {
                wppack.objectList[i] = new ObjectRecord();
                // CellIndex starts at -1 for every object, as it does for style runs.
                wppack.objectList[i].CellIndex = -1;
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].beginPos = BitConverter.ToInt32(bytes, 0);
                wppack.objectList[i].frameRect = new RECT();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].frameRect.left = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].frameRect.top = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].frameRect.right = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].frameRect.bottom = BitConverter.ToInt32(bytes, 0);
                wppack.objectList[i].margins = new RECT();
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].margins.left = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].margins.top = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].margins.right = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].margins.bottom = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].flags = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].objType = (ObjectType)BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].baseLine = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].minWidth = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].minHeight = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].maxWidth = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].maxHeight = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                wppack.objectList[i].ObjectProc = BitConverter.ToInt32(bytes, 0);
                wpMemoryStream.Read(bytes, 0, 4);
                // objectData is a position measured like the other offsets, from the block start
                // including the length field. Values of 4 or less mean no payload is read.
                wppack.objectList[i].objectData = BitConverter.ToUInt32(bytes, 0);

                // The position after this 72-byte record is saved; the payload jump below moves
                // the stream, and the next record must be read from here.
                blockpos = (int)wpMemoryStream.Position;

                // For example, objectData 500 seeks to buffer offset 496. There a 4-byte size is
                // read, and then that many payload bytes.
                if (wppack.objectList[i].objectData > 4)
                {
                    wpMemoryStream.Seek((long)wppack.objectList[i].objectData - 4, SeekOrigin.Begin);
                    wpMemoryStream.Read(bytes, 0, 4);

                    // The size is checked against what remains in the buffer before the payload
                    // array is allocated.
                    long objectSize = BitConverter.ToInt32(bytes, 0);
                    EnsureAvailable(wpMemoryStream, objectSize);
                    woc.oldBlock = new byte[objectSize];
                    wpMemoryStream.Read(woc.oldBlock, 0, (int)objectSize);
                    // Object types not listed here keep their payload unread, and the record keeps
                    // only its 72-byte fields.
                    switch (wppack.objectList[i].objType)
                    {
                        case ObjectType.PICTURE:
                            wppack.objectList[i].PictureObject = ParseEVPictureObject(woc.oldBlock);
                            break;
                        case ObjectType.FIELD:
                            wppack.objectList[i].FieldObject = ParseEVFieldObject(woc.oldBlock);
                            break;
                        case ObjectType.HYPERLINK:
                            wppack.objectList[i].HyperlinkObject = ParseEVHyperlinkObject(woc.oldBlock);
                            break;
                        case ObjectType.VARIABLE:
                            // The payload is read as one UTF-16 string. ExtractingVariableInfo
                            // gets the object index i so that it can update that entry of wppack.
                            string varValue = ReadWCharString(woc.oldBlock);
                            if (AllVariables != null || !string.IsNullOrEmpty(varValue))
                            {
                                ExamViewUtilities.ExtractingVariableInfo(AllVariables, wppack, i, varValue);
                            }
                            break;
                        case ObjectType.EQUATION5:
                            // The equation's drawing rectangle is computed from the object record
                            // before the payload is parsed, because the parser draws into it.
                            WPEquation wpeqobj = new WPEquation();
                            wpeqobj.objEQRect = wpeqobj.GetEquationDrawRect(wppack.objectList[i]);
                            wppack.objectList[i].EquationObject = ParseEVEquationObject(woc.oldBlock, wpeqobj, AllVariables);
                            break;
                        case ObjectType.GRAPH5:
                            // The graph is parsed first; its bitmap is then drawn into a rectangle
                            // taken from the object record, with the variables passed in.
                            wppack.objectList[i].GraphObject = ParseEVGraphObject(woc.oldBlock);
                            WPGraph wpgraphobj = new WPGraph();
                            wpgraphobj.objGraphRect = wpgraphobj.GetGraphDrawRect(wppack.objectList[i]);
                            wppack.objectList[i].GraphObject.graphBitmap = wpgraphobj.ConvertGraphObjectToBitmap(wppack.objectList[i].GraphObject, AllVariables);
                            break;
                    }
                }
                // Returns to the record table so that the next object record is read in sequence.
                wpMemoryStream.Seek(blockpos, SeekOrigin.Begin);
            }

            // Placeholders are added once every object has been parsed, tagged with the section
            // type supplied by the caller.
            ExamViewUtilities.AddingObjectPlaceHolders(objtype, wppack);
            return wppack;
        }

        /// <summary>
        /// Hyperlink payloads have a fixed layout: 81 UTF-16 characters of display text (162
        /// bytes), 301 characters of URL (602 bytes), then five 4-byte fields, 784 bytes in all.
        /// Bytes after these are not read.
        /// </summary>
        private ExamViewHypelink ParseEVHyperlinkObject(byte[] HyperlinkBlock)
        {
            MemoryStream blockStream = new MemoryStream(HyperlinkBlock);
            byte[] bytes;
            ExamViewHypelink HyperlinkObject = new ExamViewHypelink();

            bytes = new byte[81 * 2];
            blockStream.Read(bytes, 0, 81 * 2);
            HyperlinkObject.DisplayText = ReadWCharString(bytes);
            bytes = new byte[301 * 2];
            blockStream.Read(bytes, 0, 301 * 2);
            HyperlinkObject.UrlText = ReadWCharString(bytes);
            bytes = new byte[4];
            blockStream.Read(bytes, 0, 4);
            HyperlinkObject.Displaycolor = BitConverter.ToUInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            HyperlinkObject.AddStyles = BitConverter.ToUInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            HyperlinkObject.DeleteStyles = BitConverter.ToUInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            HyperlinkObject.NewWindow = BitConverter.ToInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            HyperlinkObject.Reserved = BitConverter.ToUInt32(bytes, 0);
            return HyperlinkObject;
        }

        /// <summary>
        /// Picture payloads start with a 12-byte header: 2 format type, 2 format flags, 4 ideal
        /// width and 4 ideal height. An optional name follows, then the image data, whose decoding
        /// depends on the format type.
        /// </summary>
        private ExamViewPicture ParseEVPictureObject(byte[] EVPictureBlock)
        {
            MemoryStream blockStream = new MemoryStream(EVPictureBlock);
            byte[] bytes;
            string displayName;
            ExamViewPicture PictureObject = new ExamViewPicture();
            // Counts the header bytes consumed so far; dataSize below is the block length minus
            // this count.
            int totalRead = 12;
            long stringLen = 0;
            bytes = new byte[2];
            blockStream.Read(bytes, 0, 2);
            PictureObject.formatType = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[2];
            blockStream.Read(bytes, 0, 2);
            PictureObject.formatFlags = BitConverter.ToInt16(bytes, 0);
            bytes = new byte[4];
            blockStream.Read(bytes, 0, 4);
            PictureObject.idealWidth = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[4];
            blockStream.Read(bytes, 0, 4);
            PictureObject.idealHeight = BitConverter.ToInt32(bytes, 0);
            // Bit 0 of the flags marks a name given as an Int32 character count followed by that
            // many UTF-16 characters. The name is read only to move past it and is not stored on
            // the picture.
            if ((PictureObject.formatFlags & 1) > 0)
            {
                blockStream.Read(bytes, 0, 4);
                stringLen = BitConverter.ToInt32(bytes, 0);
                EnsureAvailable(blockStream, stringLen * 2);
                bytes = new byte[stringLen * 2];
                blockStream.Read(bytes, 0, (int)stringLen * 2);
                displayName = ReadWCharString(bytes);
                // For example, a 5-character name adds 10 + 4 = 14, making totalRead 26.
                totalRead += (int)stringLen * 2 + 4;
            }

            // With a 1000-byte block and that name, dataSize is 974.
            PictureObject.dataSize = EVPictureBlock.Length - totalRead;
            // Format 1 reads the forty bytes of bitmap header fields (4+4+4+2+2+4+4+4+4+4+4). It
            // then passes a dataSize-byte array to ConvertRawDataToBitMap with the width, height,
            // bit count and colors-used values.
            if (PictureObject.formatType == 1)
            {
                PictureObject.pDIB = new PDIB();
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biSize = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biWidth = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biHeight = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[2];
                blockStream.Read(bytes, 0, 2);
                PictureObject.pDIB.biPlanes = BitConverter.ToUInt16(bytes, 0);
                bytes = new byte[2];
                blockStream.Read(bytes, 0, 2);
                PictureObject.pDIB.biBitCount = BitConverter.ToUInt16(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biCompression = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biSizeImage = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biXPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biYPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biClrUsed = BitConverter.ToUInt32(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                PictureObject.pDIB.biClrImportant = BitConverter.ToUInt32(bytes, 0);

                byte[] data = new byte[(int)PictureObject.dataSize];
                blockStream.Read(data, 0, (int)PictureObject.dataSize);
                ExamViewUtilities objutility = new ExamViewUtilities();

                PictureObject.pDIB.ImageBitmap = objutility.ConvertRawDataToBitMap(data, (int)PictureObject.pDIB.biWidth, (int)PictureObject.pDIB.biHeight, PictureObject.pDIB.biBitCount, (int)PictureObject.pDIB.biClrUsed);
            }
            else if (PictureObject.formatType == 2)
            {
                // Format 2 builds a System.Drawing.Imaging.Metafile from a copy of the remaining
                // bytes wrapped in a MemoryStream.
                byte[] data = new byte[(int)PictureObject.dataSize];
                blockStream.Read(data, 0, (int)PictureObject.dataSize);
                Stream wfile = new MemoryStream(data);
                Metafile mtf = new Metafile(wfile);
                PictureObject.pMetaFile = mtf;
            }
            else
            {
                // Any other format type keeps its bytes unparsed in pUnknown.
                byte[] data = new byte[(int)PictureObject.dataSize];
                blockStream.Read(data, 0, (int)PictureObject.dataSize);
                PictureObject.pUnknown = data;
            }
            return PictureObject;
        }

        /// <summary>
        /// Equation payload layout: Int32 DataSize, DataSize bytes of equation data, a 42-byte
        /// condition string, Int32 textSize, textSize bytes of alternative text, 4 more bytes, then
        /// an Int32 flags value where preferences begin. For example, DataSize 100 with no
        /// alternative text puts the condition at 104, textSize at 146, and the flags and
        /// preferences at 154.
        /// </summary>
        private ExamViewEquation ParseEVEquationObject(byte[] EqBlock, WPEquation objWPEq, ExamViewVariables[] AllVariables)
        {
            MemoryStream blockStream = new MemoryStream(EqBlock);
            ExamViewEquation EquationObject = new ExamViewEquation();
            EquationRecord EqNew = new EquationRecord();
            byte[] bytes;
            long eqDataPos;
            try
            {
                // fVersion is set on the WPEquation before any unpacking, so the header and
                // drawing code see it.
                objWPEq.fVersion = 6;
                //  DataSize contains the entire size of the Equation Object.
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                int DataSize = BitConverter.ToInt32(bytes, 0);
                EqNew.DataSize = DataSize;
                // condSize is the constant 42, so the condition block below is always read.
                int condSize = 21 * 2;
                EqNew.condition = "";
                if (condSize > 0)
                {
                    bytes = new byte[condSize];
                    // Jumps over the size field and the equation data to reach the condition
                    // string.
                    blockStream.Seek(DataSize + 4, SeekOrigin.Begin);
                    blockStream.Read(bytes, 0, condSize);
                    EqNew.condition = ReadWCharString(bytes);
                }
                // textSize sits right after the condition; when it is zero or negative, no
                // alternative text is read.
                blockStream.Seek(DataSize + condSize + 4, SeekOrigin.Begin);
                blockStream.Read(bytes, 0, 4);
                int textSize = BitConverter.ToInt32(bytes, 0);
                if (textSize > 0)
                {
                    EnsureAvailable(blockStream, textSize);
                    bytes = new byte[textSize];
                    blockStream.Read(bytes, 0, textSize);
                    EquationObject.altText = ReadWCharString(bytes);
                }
                // DataPos is 4 + DataSize + 42 + 4 + 4, plus textSize when it is positive. This is
                // where the flags are read.
                int DataPos = 4 + DataSize + condSize + 4 + 4;
                if (textSize > 0)
                {
                    DataPos += textSize;
                }
                blockStream.Seek(DataPos, SeekOrigin.Begin);
                blockStream.Read(bytes, 0, 4);
                int DataFlags = BitConverter.ToInt32(bytes, 0);
                // The stream goes back to offset 4, the start of the equation data, for the header
                // unpack. The position after it marks where the drawing data begins.
                blockStream.Seek(4, SeekOrigin.Begin);
                objWPEq.UnpackEquationHeader(EqNew, blockStream);
                eqDataPos = blockStream.Position;
                // This seek reaches the same offset as DataPos. Preferences are read from there
                // when the flags are positive; otherwise defaults are set.
                blockStream.Seek(DataSize + condSize + textSize + 4 + 4 + 4, SeekOrigin.Begin);
                // Flags of zero or below choose SetDefaultPreferences instead of reading
                // preferences from the stream.
                if (DataFlags > 0)
                {
                    objWPEq.UnpackPrefs(EqNew, blockStream);
                }
                else
                {
                    objWPEq.SetDefaultPreferences(EqNew);
                }
                // Moves 4 bytes back from the end of the unpacked header before the drawing data
                // is read.
                eqDataPos -= 4;
                blockStream.Seek(eqDataPos, SeekOrigin.Begin);
                // Draws the equation from the stream using both positions and the variables; the
                // returned image becomes equationBitmap.
                EquationObject.equationBitmap = objWPEq.InitNUnpackDrawingEQ(EqNew, blockStream, DataPos, eqDataPos, AllVariables);
                EquationObject.eqRecord = EqNew;
                // Whether the equation is shown is decided from the condition string read earlier.
                EquationObject.isDisplayed = objWPEq.IsEquationDisplayed(EqNew.condition);
            }
            catch (Exception exp)
            {
                throw exp;
            }
            return EquationObject;
        }

        /// <summary>
        /// Graph payloads have a 2456-byte fixed part (version, four 32-byte coordinate strings,
        /// 2002-byte alt text, type, count, flags, two axis records and display fields), followed
        /// by equation records. Each equation record is 1796 bytes, and a picture equation's data
        /// follows its record.
        /// </summary>
        private ExamViewGraph ParseEVGraphObject(byte[] GraphBlock)
        {
            byte[] bytes = new byte[4];
            int pos = 0;
            // 2456 = 4 + 128 + 2002 + 2 + 12 + 4 + 2 * 144 + 12, plus 4 unread bytes; this is
            // where the first equation record begins.
            int pos2 = 2456;
            MemoryStream blockStream = new MemoryStream(GraphBlock);
            ExamViewGraph GraphObject = new ExamViewGraph();
            blockStream.Read(bytes, 0, 4);
            // The Int32 is cast to ulong, so a negative version sign-extends.
            GraphObject.dataVersion = (ulong)BitConverter.ToInt32(bytes, 0);
            bytes = new byte[32];
            blockStream.Read(bytes, 0, 32);
            GraphObject.centerX = ReadWCharString(bytes);
            blockStream.Read(bytes, 0, 32);
            GraphObject.centerY = ReadWCharString(bytes);
            blockStream.Read(bytes, 0, 32);
            GraphObject.minX = ReadWCharString(bytes);
            blockStream.Read(bytes, 0, 32);
            GraphObject.minY = ReadWCharString(bytes);
            // The alternative text is 1001 UTF-16 characters (2002 bytes), then 2 padding bytes.
            bytes = new byte[1001 * 2];
            blockStream.Read(bytes, 0, 1001 * 2);
            GraphObject.altText = ReadWCharString(bytes);
            bytes = new byte[4];
            blockStream.Read(bytes, 0, 2); // Padding
            blockStream.Read(bytes, 0, 4);
            GraphObject.graphType = BitConverter.ToInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            GraphObject.numEquations = BitConverter.ToInt32(bytes, 0);
            // Record size 1 bounds the equation count by the block length in bytes and rejects
            // negative counts before the array is sized from it.
            EnsureRecordCount(GraphObject.numEquations, 1, GraphBlock.Length);
            blockStream.Read(bytes, 0, 4);
            GraphObject.flags = BitConverter.ToInt32(bytes, 0);
            bytes = new byte[5 * 2];
            blockStream.Read(bytes, 0, 4); // Padding
            // Each axis record is 144 bytes: 18 label, 6 padding, 8 double, 16 for four Int32
            // fields, 88 font bytes and 8 for the two tick flags.
            GraphObject.axis = new WPGraphAxisRecordW[2];
            for (int i = 0; i < 2; i++)
            {
                GraphObject.axis[i] = new WPGraphAxisRecordW();
                bytes = new byte[9 * 2];
                blockStream.Read(bytes, 0, 9 * 2);
                GraphObject.axis[i].label = ReadWCharString(bytes);
                // bytes is 18 long here, so the 6 padding bytes and the 8-byte double fit before
                // it is swapped for a 4-byte array.
                blockStream.Read(bytes, 0, 6); // Padding
                blockStream.Read(bytes, 0, 8);
                GraphObject.axis[i].unitsPerTick = BitConverter.ToDouble(bytes, 0);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].ticksPerInch = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].ticksPerLabel = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].axisWidth = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].axisColor = BitConverter.ToInt32(bytes, 0);
                GraphObject.axis[i].fontInfo = new globalFontInfo();
                blockStream.Read(bytes, 0, 2);
                GraphObject.axis[i].fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                bytes = new byte[66];
                blockStream.Read(bytes, 0, 66);
                GraphObject.axis[i].fontInfo.FontName = ReadWCharString(bytes);
                GraphObject.axis[i].fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                GraphObject.axis[i].fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                GraphObject.axis[i].fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                blockStream.Read(bytes, 0, 1);  // Quality
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                // The point size takes 4 bytes here, and ToUInt16 uses the first two of them.
                GraphObject.axis[i].fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].showTickMarks = BitConverter.ToUInt32(bytes, 0) != 0;
                blockStream.Read(bytes, 0, 4);
                GraphObject.axis[i].labelTickMarks = BitConverter.ToUInt32(bytes, 0) != 0;
            }
            // Three Int32 display fields end at offset 2452, four bytes short of the equation
            // area.
            GraphObject.display = new WPGraphDisplayRecordW();
            blockStream.Read(bytes, 0, 4);
            GraphObject.display.backgroundStyle = BitConverter.ToInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            GraphObject.display.backgroundPattern = BitConverter.ToInt32(bytes, 0);
            blockStream.Read(bytes, 0, 4);
            GraphObject.display.backgroundColor = BitConverter.ToInt32(bytes, 0);

            // Seeks to 2456, skipping the 4 bytes after the display fields.
            blockStream.Seek(pos2, SeekOrigin.Begin);//28+(2456-2084);
            long EQDataPos = pos2;

            // The number of records read equals numEquations, which was checked above.
            GraphObject.wpEq = new WPGraphEquationRecordW[GraphObject.numEquations];
            for (int i = 0; i < GraphObject.numEquations; i++)
            {
                GraphObject.wpEq[i] = new WPGraphEquationRecordW();
                // Each record is read from its computed start. Branches that read fewer bytes,
                // such as GRAPH_EQ_LINE and the default, therefore do not shift the next record.
                blockStream.Seek(EQDataPos, SeekOrigin.Begin);
                // pos keeps the record start so that a picture can find the end of its fixed
                // 1796-byte record.
                pos = (int)blockStream.Position;

                bytes = new byte[2 * 16];
                blockStream.Read(bytes, 0, 2 * 16);
                GraphObject.wpEq[i].minDomain = ReadWCharString(bytes);
                blockStream.Read(bytes, 0, 2 * 16);
                GraphObject.wpEq[i].maxDomain = ReadWCharString(bytes);
                blockStream.Read(bytes, 0, 2 * 16);
                GraphObject.wpEq[i].condition = ReadWCharString(bytes);
                bytes = new byte[4];
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].equationType = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].relation = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].pattern = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].color = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].shade = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].continuous = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 4);
                GraphObject.wpEq[i].drawingSpeed = BitConverter.ToInt32(bytes, 0);
                blockStream.Read(bytes, 0, 1);
                GraphObject.wpEq[i].drawEquation = bytes[0];
                blockStream.Read(bytes, 0, 1);
                GraphObject.wpEq[i].drawArrows = bytes[0];
                // The next record starts 1796 bytes later; a picture equation adds its data size
                // below.
                EQDataPos += 1796;

                GraphObject.wpEq[i].info = new WPGraphEqRecordW();
                bytes = new byte[4]; // Padding
                // The common header is 96 bytes of strings, 28 bytes of Int32 fields and 2 single
                // bytes; these 2 padding bytes bring it to 128.
                blockStream.Read(bytes, 0, 2);

                // Each case reads only its own fields into info; unknown types read nothing more.
                switch (GraphObject.wpEq[i].equationType)
                {
                    // The picture's name and size are read first, then the stream jumps to pos +
                    // 1796, where the bitmap header and pixel data start. For example, a record at
                    // 2456 with pictureSize 5000 puts the data at 4252 and the next record at
                    // 9252.
                    case GRAPH_EQ_PICTURE:          // Inserted Drawing
                        GraphObject.wpEq[i].info.picture = new WPGraphEqPictureRecordW();
                        bytes = new byte[4]; // Padding
                        blockStream.Read(bytes, 0, 4);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pictureSize = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[31 * 2];
                        blockStream.Read(bytes, 0, 31 * 2);
                        GraphObject.wpEq[i].info.picture.pictureName = ReadWCharString(bytes);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.picture.xOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.picture.yOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.picture.width = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.picture.height = ReadWCharString(bytes);
                        // Returns to the record start and then moves 1796 bytes forward, which is
                        // the end of this record.
                        blockStream.Seek(pos, SeekOrigin.Begin);
                        blockStream.Seek(1796, SeekOrigin.Current);
                        pos = (int)blockStream.Position;
                        GraphObject.wpEq[i].info.picture.pDIB = new PDIB();
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biSize = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biWidth = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biHeight = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2];
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[2];
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biCompression = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(bytes, 0);

                        // The stored picture size is checked against the bytes remaining in the
                        // graph block before the array is allocated.
                        EnsureAvailable(blockStream, GraphObject.wpEq[i].info.picture.pictureSize);
                        byte[] data = new byte[GraphObject.wpEq[i].info.picture.pictureSize];
                        blockStream.Read(data, 0, (int)GraphObject.wpEq[i].info.picture.pictureSize);
                        ExamViewUtilities objutility = new ExamViewUtilities();
                        GraphObject.wpEq[i].info.picture.pDIB.ImageBitmap = objutility.ConvertRawDataToBitMap(data, (int)GraphObject.wpEq[i].info.picture.pDIB.biWidth, (int)GraphObject.wpEq[i].info.picture.pDIB.biHeight, GraphObject.wpEq[i].info.picture.pDIB.biBitCount, (int)GraphObject.wpEq[i].info.picture.pDIB.biClrUsed);
                        // Moves the next record's start past the picture data.
                        EQDataPos += GraphObject.wpEq[i].info.picture.pictureSize;
                        break;
                    // Rectangular and polar function types share one layout: a single 50-character
                    // expression (100 bytes).
                    case GRAPH_EQ_FUNCX:            // Rectangular Function Graph
                    case GRAPH_EQ_FUNCY:
                    case GRAPH_EQ_FUNCR:            // Polar Function Graph
                        bytes = new byte[50 * 2];
                        blockStream.Read(bytes, 0, 50 * 2);
                        GraphObject.wpEq[i].info.function = new WPGraphEqFunctionRecordW();
                        GraphObject.wpEq[i].info.function.f = ReadWCharString(bytes);
                        break;
                    // Parabola, circle, ellipse and hyperbola share a pattern: a 4-byte subtype,
                    // then three or four 16-character parameter strings.
                    case GRAPH_EQ_PARABOLA:
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.parabola = new WPGraphEqParabolaRecordW();
                        GraphObject.wpEq[i].info.parabola.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.parabola.a = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.parabola.h = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.parabola.k = ReadWCharString(bytes);
                        break;
                    case GRAPH_EQ_CIRCLE:
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.circle = new WPGraphEqCircleRecordW();
                        GraphObject.wpEq[i].info.circle.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.circle.r = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.circle.h = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.circle.k = ReadWCharString(bytes);
                        break;
                    case GRAPH_EQ_ELLIPSE:
                        GraphObject.wpEq[i].info.ellipse = new WPGraphEqEllipseRecordW();
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ellipse.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ellipse.a = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ellipse.b = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ellipse.h = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ellipse.k = ReadWCharString(bytes);
                        break;
                    case GRAPH_EQ_HYPERBOLA:
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.hyperbola = new WPGraphEqHyperbolaRecordW();
                        GraphObject.wpEq[i].info.hyperbola.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.hyperbola.a = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.hyperbola.b = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.hyperbola.h = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.hyperbola.k = ReadWCharString(bytes);
                        break;
                    // A point record holds three 32-byte strings, three Int32 style fields, then a
                    // font block.
                    case GRAPH_EQ_POINT:            // Graphed point Type
                    case GRAPH_EQ_LINEPOINT:            // Line point Type
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.point = new WPGraphEqPointRecordW();
                        GraphObject.wpEq[i].info.point.x = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.point.y = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.point.labelText = ReadWCharString(bytes);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.pointStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.labelStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.labelPosition = BitConverter.ToInt32(bytes, 0);
                        GraphObject.wpEq[i].info.point.fontInfo = new globalFontInfo();
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.point.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.point.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.point.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.point.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.point.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        // In this branch the point size is 2 bytes and the next 2 are skipped
                        // separately, which adds up to the same 4 bytes the other font blocks read
                        // at once.
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.point.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 2);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.point.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        break;
                    // A segment is two point records of the same layout read back to back.
                    case GRAPH_EQ_SEGMENT:          // Segment Type
                    case GRAPH_EQ_LINESEGMENT:          // Line Segment Type
                        GraphObject.wpEq[i].info.segment = new WPGraphEqSegmentRecordW();
                        GraphObject.wpEq[i].info.segment.point = new WPGraphEqPointRecordW[2];
                        for (int j = 0; j < 2; j++)
                        {
                            GraphObject.wpEq[i].info.segment.point[j] = new WPGraphEqPointRecordW();
                            bytes = new byte[2 * 16];
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.segment.point[j].x = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.segment.point[j].y = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.segment.point[j].labelText = ReadWCharString(bytes);
                            bytes = new byte[4];
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].pointStyle = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].labelStyle = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].labelPosition = BitConverter.ToInt32(bytes, 0);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo = new globalFontInfo();
                            blockStream.Read(bytes, 0, 2);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                            bytes = new byte[66];
                            blockStream.Read(bytes, 0, 66);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.FontName = ReadWCharString(bytes);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                            blockStream.Read(bytes, 0, 1);  // Quality
                            bytes = new byte[4];
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.segment.point[j].fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        }
                        break;
                    // Subtype, three 16-character strings, then eight point records, whatever
                    // number of points is actually in use.
                    case GRAPH_EQ_POLYNOMIAL:
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.polynomial = new WPGraphEqPolynomialRecordW();
                        GraphObject.wpEq[i].info.polynomial.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.polynomial.scaleFactor = ReadWCharString(bytes);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.polynomial.verticalShift = ReadWCharString(bytes);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.polynomial.slopeAtZero = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.polynomial.point = new WPGraphEqPointRecordW[8];
                        // Each of the eight points is read with the same string, style and font
                        // layout as a plotted point.
                        for (int j = 0; j < 8; j++)
                        {
                            GraphObject.wpEq[i].info.polynomial.point[j] = new WPGraphEqPointRecordW();
                            bytes = new byte[2 * 16];
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.polynomial.point[j].x = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.polynomial.point[j].y = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.polynomial.point[j].labelText = ReadWCharString(bytes);
                            bytes = new byte[4];
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].pointStyle = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].labelStyle = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].labelPosition = BitConverter.ToInt32(bytes, 0);

                            GraphObject.wpEq[i].info.text = new WPGraphEqTextRecordW();
                            GraphObject.wpEq[i].info.text.fontInfo = new globalFontInfo();
                            bytes = new byte[2];
                            blockStream.Read(bytes, 0, 2);
                            GraphObject.wpEq[i].info.text.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo = new globalFontInfo();
                            bytes = new byte[66];
                            blockStream.Read(bytes, 0, 66);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.FontName = ReadWCharString(bytes);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                            blockStream.Read(bytes, 0, 1);  // Quality
                            bytes = new byte[4];
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.polynomial.point[j].fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        }
                        break;
                    // Two 50-character expressions, f then g.
                    case GRAPH_EQ_PARAMETRIC:
                        bytes = new byte[50 * 2];
                        blockStream.Read(bytes, 0, 50 * 2);
                        GraphObject.wpEq[i].info.parametric = new WPGraphEqParametricRecordW();
                        GraphObject.wpEq[i].info.parametric.f = ReadWCharString(bytes);
                        bytes = new byte[50 * 2];
                        blockStream.Read(bytes, 0, 50 * 2);
                        GraphObject.wpEq[i].info.parametric.g = ReadWCharString(bytes);
                        break;
                    // Five 16-character strings and one Int32, where any strictly positive value
                    // turns shading on.
                    case GRAPH_EQ_NORMALCURVE:
                        bytes = new byte[16 * 2];
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.normal = new WPGraphEqNormalRecordW();
                        GraphObject.wpEq[i].info.normal.mean = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.normal.standardDeviation = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.normal.shadeMin = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.normal.shadeMax = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.normal.scale = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.normal.shade = BitConverter.ToInt32(bytes, 0) > 0;
                        break;
                    // A 31-character shape name followed by four 16-character placement strings.
                    case GRAPH_EQ_SHAPE:
                        GraphObject.wpEq[i].info.shape = new WPGraphEqShapeRecordW();
                        bytes = new byte[31 * 2];
                        blockStream.Read(bytes, 0, 31 * 2);
                        GraphObject.wpEq[i].info.shape.shapeName = ReadWCharString(bytes);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.shape.xOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.shape.yOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.shape.width = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.shape.height = ReadWCharString(bytes);
                        break;
                    // 31-character text, 2 padding bytes, a font block, then center and rotation
                    // strings.
                    case GRAPH_EQ_TEXT:         // Text Type
                        GraphObject.wpEq[i].info.text = new WPGraphEqTextRecordW();
                        bytes = new byte[31 * 2];
                        blockStream.Read(bytes, 0, 31 * 2);
                        GraphObject.wpEq[i].info.text.text = ReadWCharString(bytes);
                        bytes = new byte[4]; //padding
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.text.fontInfo = new globalFontInfo();
                        bytes = new byte[2];
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.text.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.text.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.text.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.text.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.text.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.text.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.text.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.text.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.text.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        bytes = new byte[16 * 2];
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.text.centerX = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.text.centerY = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 16 * 2);
                        GraphObject.wpEq[i].info.text.rotation = ReadWCharString(bytes);
                        break;
                    // Seven placement strings, a direction, a font block, and then twelve fixed
                    // slice records.
                    case GRAPH_EQ_PIECHART:
                        GraphObject.wpEq[i].info.piechart = new WPGraphEqPieChartRecordW();
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.xOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.yOffset = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.width = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.height = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.startAngle = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.pieHeight = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.piechart.gap = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.piechart.direction = BitConverter.ToInt32(bytes, 0);
                        GraphObject.wpEq[i].info.piechart.fontInfo = new globalFontInfo();
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.piechart.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.piechart.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.piechart.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.piechart.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.piechart.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.piechart.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.piechart.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.piechart.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.piechart.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);

                        // Twelve slices are read regardless of how many the chart uses. Each is
                        // three 32-byte strings and four Int32 fields, 112 bytes.
                        GraphObject.wpEq[i].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                        for (int j = 0; j < 12; j++)
                        {
                            GraphObject.wpEq[i].info.piechart.slice[j] = new WPGraphEqPieSliceRecordW();
                            bytes = new byte[2 * 16];
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.piechart.slice[j].degree = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.piechart.slice[j].label = ReadWCharString(bytes);
                            blockStream.Read(bytes, 0, 2 * 16);
                            GraphObject.wpEq[i].info.piechart.slice[j].explodeDistance = ReadWCharString(bytes);
                            bytes = new byte[4];
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.piechart.slice[j].linePattern = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.piechart.slice[j].lineColor = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.piechart.slice[j].faceShade = BitConverter.ToInt32(bytes, 0);
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.piechart.slice[j].faceColor = BitConverter.ToUInt32(bytes, 0);
                        }
                        break;
                    // 6 * 34 = 204 Int32 inclusion flags (816 bytes); each strictly positive value
                    // counts as true.
                    case GRAPH_EQ_COMPOUND:
                        GraphObject.wpEq[i].info.compound = new WPGraphEqCompoundRecordW();
                        GraphObject.wpEq[i].info.compound.includeEquation = new bool[6 * 34];
                        bytes = new byte[4]; //padding
                        for (int k = 0; k < 6 * 34; k++)
                        {
                            blockStream.Read(bytes, 0, 4);
                            GraphObject.wpEq[i].info.compound.includeEquation[k] = BitConverter.ToInt32(bytes, 0) > 0;
                        }
                        break;
                    // A polar point uses r and theta strings in place of x and y, with the same
                    // style and font layout as a plotted point.
                    case GRAPH_EQ_POINTTHETA:           // Graphed point (polar)
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.pointTheta = new WPGraphEqPointThetaRecordW();
                        GraphObject.wpEq[i].info.pointTheta.r = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.pointTheta.theta = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.pointTheta.labelText = ReadWCharString(bytes);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.pointStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.labelStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.labelPosition = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo = new globalFontInfo();
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.pointTheta.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        break;
                    // A 4-byte subtype followed by one end point in the point layout.
                    case GRAPH_EQ_RAY:
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray = new WPGraphEqRayRecordW();
                        GraphObject.wpEq[i].info.ray.type = BitConverter.ToInt32(bytes, 0);
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ray.endPoint = new WPGraphEqPointRecordW();
                        GraphObject.wpEq[i].info.ray.endPoint.x = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ray.endPoint.y = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.ray.endPoint.labelText = ReadWCharString(bytes);
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.pointStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.labelStyle = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.labelPosition = BitConverter.ToInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo = new globalFontInfo();
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.ray.endPoint.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        break;
                    // A line record has no type-specific fields read here; the next record is
                    // still found by seeking.
                    case GRAPH_EQ_LINE:
                        break;
                    // Five 16-character statistic strings and an Int32 point style.
                    case GRAPH_EQ_BOXWHISKER:
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.boxWhisker = new WPGraphEqBoxWhiskerRecordW();
                        GraphObject.wpEq[i].info.boxWhisker.lowerExtreme = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.boxWhisker.lowerQuartile = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.boxWhisker.median = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.boxWhisker.upperQuartile = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.boxWhisker.upperExtreme = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.boxWhisker.pointStyle = BitConverter.ToInt32(bytes, 0);
                        break;
                    // Start, end and label strings, 2 bytes for the font mask, then the rest of
                    // the font block.
                    case GRAPH_EQ_VECTOR:
                        GraphObject.wpEq[i].info.vector = new WPGraphEqVectorRecordW();
                        bytes = new byte[2 * 16];
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.vector.startValue = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.vector.endValue = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2 * 16);
                        GraphObject.wpEq[i].info.vector.labelText = ReadWCharString(bytes);
                        blockStream.Read(bytes, 0, 2);
                        GraphObject.wpEq[i].info.vector.fontInfo = new globalFontInfo();
                        GraphObject.wpEq[i].info.vector.fontInfo.DataMask = BitConverter.ToUInt16(bytes, 0);
                        bytes = new byte[66];
                        blockStream.Read(bytes, 0, 66);
                        GraphObject.wpEq[i].info.vector.fontInfo.FontName = ReadWCharString(bytes);
                        GraphObject.wpEq[i].info.vector.fontInfo.PitchAndFamily = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.vector.fontInfo.CharSet = Convert.ToByte(blockStream.ReadByte());
                        GraphObject.wpEq[i].info.vector.fontInfo.OutPrecision = Convert.ToByte(blockStream.ReadByte());
                        blockStream.Read(bytes, 0, 1);  // Quality
                        bytes = new byte[4];
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.vector.fontInfo.TextFace = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.vector.fontInfo.TextMask = BitConverter.ToUInt32(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.vector.fontInfo.PointSize = BitConverter.ToUInt16(bytes, 0);
                        blockStream.Read(bytes, 0, 4);
                        GraphObject.wpEq[i].info.vector.fontInfo.TextColor = BitConverter.ToUInt32(bytes, 0);
                        break;
                    // Unknown equation types leave info with no type-specific record.
                    default:
                        break;
                }
            }
            return GraphObject;
        }

        /// <summary>
        /// Field payloads have a fixed 86-byte layout: a 2-byte field id, a 2-byte justification
        /// and a 41-character name.
        /// </summary>
        private ExamViewField ParseEVFieldObject(byte[] EVFieldBlock)
        {
            MemoryStream blockStream = new MemoryStream(EVFieldBlock);
            byte[] bytes;
            ExamViewField FieldObject = new ExamViewField();
            bytes = new byte[2];
            blockStream.Read(bytes, 0, 2);
            FieldObject.FieldID = BitConverter.ToInt16(bytes, 0);
            blockStream.Read(bytes, 0, 2);
            FieldObject.Justification = BitConverter.ToInt16(bytes, 0);

            bytes = new byte[41 * 2];
            blockStream.Read(bytes, 0, 41 * 2);
            FieldObject.FieldName = ReadWCharString(bytes);
            return FieldObject;
        }

        /// <summary>
        /// Reads the dataSize-byte variables block into a buffer and decodes NumVariables variable
        /// records from it in order. Each record is a 40-byte header of eight Int32 fields and a
        /// double, then the name, definition and string value as UTF-16, with padding. For example,
        /// a one-character name, no definition and a one-character value take 40 + 2 + 2 + 2 + 2 =
        /// 48 bytes.
        /// </summary>
        private ExamViewVariables[] ParseVariables(BinaryReader reader, int dataSize, int NumVariables)
        {
            // Reading all the Variables  (Start Point Of Variable)
            EnsureAvailable(reader.BaseStream, dataSize);
            byte[] data = reader.ReadBytes(dataSize);
            // Forty bytes is the smallest possible record, so the count cannot exceed the buffer
            // length divided by 40.
            EnsureRecordCount(NumVariables, 40, data.Length);
            MemoryStream variableStream = new MemoryStream(data);
            byte[] bytes;
            // Name, definition and string value start empty, so a missing part reads as an empty
            // string rather than null.
            ExamViewVariables[] AllVariables = new ExamViewVariables[NumVariables];
            for (int i = 0; i < NumVariables; i++)
            {
                AllVariables[i] = new ExamViewVariables();
                AllVariables[i].stringValue = "";
                AllVariables[i].name = "";
                AllVariables[i].definition = "";
                bytes = new byte[4];
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].nameLength = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].defLength = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].stringLength = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].varType = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].algType = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].format = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].numDecimalPlaces = BitConverter.ToInt32(bytes, 0);
                variableStream.Read(bytes, 0, 4);
                AllVariables[i].flags = BitConverter.ToInt32(bytes, 0);
                bytes = new byte[8];
                variableStream.Read(bytes, 0, 8);
                AllVariables[i].value = BitConverter.ToDouble(bytes, 0);
                // Lengths are in characters; each is doubled for bytes and checked against the
                // remaining buffer before allocation.
                if (AllVariables[i].nameLength > 0)
                {
                    EnsureAvailable(variableStream, (long)AllVariables[i].nameLength * 2);
                    bytes = new byte[AllVariables[i].nameLength * 2];
                    variableStream.Read(bytes, 0, AllVariables[i].nameLength * 2);
                    AllVariables[i].name = ReadWCharString(bytes, AllVariables[i].nameLength);
                }
                else
                {
                    // A variable without a name is given the fixed name "(condition)".
                    AllVariables[i].name = "(condition)";
                }
                // Two padding bytes follow the name position even when no name was read.
                variableStream.Read(bytes, 0, 2);   // Padding

                // The definition and its 2 padding bytes are present only when defLength is
                // positive.
                if (AllVariables[i].defLength > 0)
                {
                    EnsureAvailable(variableStream, (long)AllVariables[i].defLength * 2);
                    bytes = new byte[AllVariables[i].defLength * 2];
                    variableStream.Read(bytes, 0, AllVariables[i].defLength * 2);
                    AllVariables[i].definition = ReadWCharString(bytes, AllVariables[i].defLength);
                    variableStream.Read(bytes, 0, 2);   // Padding
                }
                // The string value is read only for a positive length; its 2 padding bytes below
                // are read in either case.
                if (AllVariables[i].stringLength > 0)
                {
                    EnsureAvailable(variableStream, (long)AllVariables[i].stringLength * 2);
                    bytes = new byte[AllVariables[i].stringLength * 2];
                    variableStream.Read(bytes, 0, AllVariables[i].stringLength * 2);
                    // Checks the second byte of each two-byte unit and clears it when it equals
                    // 240. For example, the pair 0x33, 0xF0 becomes 0x33, 0x00 before decoding.
                    for (int k = 1; k < bytes.Length; k = k + 2)
                    {
                        if (bytes[k] == 240)
                        {
                            bytes[k] = 0;
                        }
                    }
                    AllVariables[i].stringValue = ReadWCharString(bytes, AllVariables[i].stringLength);
                }
                // Trailing padding after the value closes the record; the next variable starts
                // right after it.
                variableStream.Read(bytes, 0, 2);   // Padding
            }
            return AllVariables;
        }

        /// <summary>
        /// Throws InvalidDataException for a negative count, or, on a seekable stream, for a count
        /// larger than the bytes left. For example, Length 100 at Position 90 accepts 10 but
        /// rejects 11. On a non-seekable stream only negative counts are rejected.
        /// </summary>
        private static void EnsureAvailable(Stream stream, long count)
        {
            // Both checks happen before any allocation sized by count, so a corrupt length fails
            // here instead of during the read.
            if (count < 0 || (stream.CanSeek && count > stream.Length - stream.Position))
            {
                throw new InvalidDataException("Bank data is truncated or corrupt.");
            }
        }

        /// <summary>
        /// Checks a record count from the data against the number of whole records of recordSize
        /// that fit in available bytes. recordSize must be nonzero, and every caller here passes a
        /// positive constant.
        /// </summary>
        private static void EnsureRecordCount(long count, long recordSize, long available)
        {
            // Integer division rounds down: 100 available bytes with 12-byte records allow 8
            // records, so a count of 9 throws.
            if (count < 0 || count > available / recordSize)
            {
                throw new InvalidDataException("Bank data is truncated or corrupt.");
            }
        }

        #endregion

        #region WPOBJCONVER structure

        /// <summary>
        /// Scratch holder used by ReadWPData; there it carries the payload bytes of the object
        /// being parsed.
        /// </summary>
        public struct WPOBJCONVERT
        {
            public byte[] newBlock;
            public long newMaxSize;

            /// <summary>
            /// Sized from the payload's size field and passed to the matching Parse method for the
            /// object type.
            /// </summary>
            public byte[] oldBlock;
            public long oldMaxSize;
        }

        #endregion

    }
}
