/*
 * Parses a question bank from a BinaryReader. Load reads a fixed header, then walks fixed-size
 * question, narrative and matching-group records laid out back to back, and jumps by stored
 * offsets to each record's string block and formatted-content blocks. ReadWPData decodes each
 * formatted block's packed header, computes where each section starts, and passes every embedded
 * object's data to ParseEVPictureObject, ParseEVGraphObject or ParseEVEquationObject.
 * ParseEquationText and ParseEquationPile call each other to walk nested equation slots, and they
 * name templates through EqMapRecord tables that end in a sentinel entry. Parsed values go into
 * instance fields and locals that each later record overwrites, so after Load the per-record
 * fields hold the last record read.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace garviNo.ExamViewContent
{
    /// <summary>
    /// Holds the bank header values and the most recently read record values. The internal
    /// constructor passes the platform origin and major/minor numbers to ExamViewContentContainer
    /// and builds the equation name tables, and Load then fills everything else from a reader.
    /// </summary>
    internal class ExamViewBankV3 : ExamViewContentContainer
    {
#region External Members

        #region members and constructor
        /// <summary>
        /// First UInt32 of the header and the value BankId returns; it stays 0 until Load runs.
        /// </summary>
        private UInt32 bankId;
        /// <summary>
        /// Taken from 80 chars at header offset 84 and exposed through Subtitle. new string(char[])
        /// copies every char, so any NUL padding after the text stays in the string, and the same
        /// holds for the other fixed-width text fields.
        /// </summary>
        private string subtitle;
        private string author;
        private string publisher;
        private string copyright;
        private string bookName;
        /// <summary>
        /// Filled from 16 chars at header offset 404, the shortest of the header text fields.
        /// </summary>
        private string coverPicturePath;
        private string alternativeBankPath;
        private UInt32 alternateBankId;
        private string stateObjectivesFilePath;
        /// <summary>
        /// Twelve UInt32 values starting at header offset 444. Twelve is also the number of
        /// question type constants from TF_TYPE to OT_TYPE.
        /// </summary>
        private UInt32[] availableQuestionTypeCounts;
        /// <summary>
        /// Thirty UInt32 values that follow the type counts directly, at header offsets 492 to 611.
        /// </summary>
        private UInt32[] availableMatchingGroupCounts;
        private bool overrideTestPrefs;
        /// <summary>
        /// maxQuestionID, maxNarrativeID and maxGroupID are three UInt32 values read in that order
        /// at header offsets 612 to 623, right before the state name area.
        /// </summary>
        private UInt32 maxQuestionID;
        private UInt32 maxNarrativeID;
        private UInt32 maxGroupID;

        /// <summary>
        /// Fifteen entries, each the hyphenated hex text that BitConverter.ToString builds from 4
        /// raw bytes; the bytes 01 02 0A FF, for example, become "01-02-0A-FF". No other text
        /// decoding is applied.
        /// </summary>
        private String[] stateNames;

        private bool showTestTitle;
        private bool[] hasWPInstruction;
        private bool[] hasHeader;
        private bool[] hasFooter;
        private Char testVersion;
        private Int32 testVersion1;
        /// <summary>
        /// Seven flags read as Int32 values. A flag is true only when its value is positive, so
        /// zero and negative values both give false.
        /// </summary>
        private bool[] show;
        private bool showRationale;
        private bool showFeedback;
        private Int32 bimodalDisplayType;
        private Int32 startingPageNumber;
        private Int32 numColumns;
        /// <summary>
        /// Single byte at header offset 719. Load reaches it by skipping the 3 bytes that follow
        /// showRationale.
        /// </summary>
        private Byte sectionPageBreak;
        private Byte verticalLine;
        private Byte horizontalLine;
        private Byte mcConservePaper;
        /// <summary>
        /// Load reads answerStyle first and numberStyle second, in the opposite order to these two
        /// declarations.
        /// </summary>
        private Int32 numberStyle;
        private Int32 answerStyle;
        private Byte choiceChar;
        private Int32 mcChoiceSequence;
        private Int32 startingQuestionNumber;
        private Byte tfShowChoices;
        private Byte numberContinuously;
        private Byte allowMixedTypes;
        private Int32[] defaultPoints;
        private Int32 displayPlacement;

        /// <summary>
        /// numQuestions, numNarratives and numMatchingGroups are the loop counts for the three
        /// record tables that follow the header. A value of zero or less skips that table
        /// completely.
        /// </summary>
        private Int32 numQuestions;
        private Int32 numNarratives;
        private Int32 numMatchingGroups;
        private bool lockedForEditing;
        /// <summary>
        /// Twelve Int32 values at header offsets 1020 to 1067, the last fixed header field before
        /// the question records.
        /// </summary>
        private int[] typeOrder;
        private String miscLabel;
        private String miscName;
        private String otherLabel;
        private String otherName;
        /// <summary>
        /// questionID through answerOffset are written again by every question record, so once Load
        /// finishes they hold the values of the last question in the table.
        /// </summary>
        private Int64 questionID;
        private Int64 QuesbankID;
        private Int32 type;
        private Int64 narrative;
        private Int64 narrativeBankID;
        private Int64 questionOffset;
        private Int64 answerOffset;
        private UInt64 groupID;
        private UInt64 createTime;
        private Int32 numVariables;
        private Int32 totalSize;
        private Int32 flags;
        private Int64 varOffset;
        /// <summary>
        /// Only whether stringOffset minus 8 is above zero decides if a string block exists, and
        /// its position sets where the block's length word is read. The other *Offset fields act
        /// only as presence flags.
        /// </summary>
        private Int32 stringOffset;
        private Int32 difficultyOffset;
        private Int32 referenceOffset;
        private Int32 textObjectiveOffset;
        private Int32 nationalStandardOffset;
        private Int32[] stateObjectiveOffset;
        private Int32 localStandardOffset;
        private Int32 topicOffset;
        private Int32 keywordsOffset;
        private Int32 miscOffset;
        private Int32 notesOffset;
        private Int32[] guidOffset;
        private Int32 copyrightOffset;
        private Int32 linkOffset;
        private Int32 answerSpace;
        private Int32 points;
        private Byte excludeFromTest;
        private Byte usedOnStateTest;
        private Byte mrPartialCredit;
        private Byte fixedWidth;
        private Byte nrExactMatch;
        /// <summary>
        /// Char count of the most recently read question string block, copied from its length word.
        /// </summary>
        private Int64 blockSize;
        /// <summary>
        /// Whole string block of the current question. The difficulty, reference, topic, objective,
        /// notes and link strings are cut from it one after another.
        /// </summary>
        private String stringData;
        private String difficultyString;
        private String refString;
        private String textObjectiveString;
        private String nationalStandardString;
        private String localStandardString;
        private String topicString;
        private String keywordsString;
        private String miscString;
        private String notesString;
        private String copyrightString;
        private String linkString;
        /// <summary>
        /// Parallel to stateObjectiveOffset: entry m is filled only when stateObjectiveOffset[m] is
        /// positive, and it stays empty otherwise.
        /// </summary>
        private String[] stateObjectiveString;
        private String[] guidString;
        private String packedWP;
        private Int64 narrativeID;
        /// <summary>
        /// Written by both the narrative loop and the matching-group loop, so after Load it holds
        /// the bank id of the last matching group, or of the last narrative when there are no
        /// groups.
        /// </summary>
        private Int64 bankID;
        private String name;
        private String reference;
        private bool showOnlyOnce;
        /// <summary>
        /// Stored position of a narrative's formatted block. Load seeks to this value minus 8 to
        /// reach the block's length word.
        /// </summary>
        private Int64 wpNarrativeOffset;
        private Int64 matchingGroupID;
        private Int32 numChoices;
        /// <summary>
        /// Stored position of a matching group's formatted choice block. It is reached the same way
        /// as wpNarrativeOffset, by seeking to the value minus 8.
        /// </summary>
        private Int64 choicesOffset;
        #endregion
        //Equation Template Macros
        public struct EqMapRecord
        {
            /// <summary>
            /// Pairs a numeric code with its text name. Every table of these ends with an entry of
            /// id -1 and an empty name, and _LookupNameFromID stops its scan at that entry.
            /// </summary>
            public int id;
            public string name;
            public EqMapRecord(int id, String name)
            {
                this.name = name;
                this.id = id;
            }
        }

        public struct EqMapPointer
        {
            /// <summary>
            /// Has the same two fields and constructor as EqMapRecord.
            /// </summary>
            public int id;
            public string name;
            public EqMapPointer(int id, String name)
            {
                this.name = name;
                this.id = id;
            }
        }


        /// <summary>
        /// Looked up with the low 16 bits of an equation template's templateType, so it maps
        /// template ids 0 to 6 and 101 to 104 to names.
        /// </summary>
        private EqMapRecord[] _gTemplateName;
        private EqMapRecord[] _gStyleName;
        private EqMapRecord[] _gStyleSize;
        /// <summary>
        /// _gFenceSubType through _gArrowSubType are chosen in ParseEquationText by the template
        /// id. Each is then searched with the subtype taken from the high 16 bits of templateType.
        /// </summary>
        private EqMapRecord[] _gFenceSubType;
        private EqMapRecord[] _gRadicalSubType;
        private EqMapRecord[] _gSubscriptSubType;
        private EqMapRecord[] _gSummationSubType;
        private EqMapRecord[] _gIntegralSubType;
        private EqMapRecord[] _gLineSubType;
        private EqMapRecord[] _gArrowSubType;
        /// <summary>
        /// Keyed by the EQ_EMBELL_* values 14 to 34. EQ_EMBELL_NONE (13) has no entry, so a lookup
        /// of 13 returns null.
        /// </summary>
        private EqMapRecord[] _gAccentName;
        /// <summary>
        /// Keyed by the five space codes EQ_CODE_ZERO_SPACE to EQ_CODE_EM_SPACE, which are 4 to 8.
        /// </summary>
        private EqMapRecord[] _gSpaceName;
        private EqMapRecord[] _gAlignmentName;
        private EqMapRecord[] _gVAlignmentName;
        /// <summary>
        /// Has entries only for EQ_MATRIX_LINE_SINGLE through EQ_MATRIX_LINE_DOTTED, so a lookup of
        /// EQ_MATRIX_LINE_NONE (0) returns null.
        /// </summary>
        private EqMapRecord[] _gMatrixBorderName;
        /// <summary>
        /// Names ids 0 to 7, eight entries, while the equation preference block carries nine style
        /// records.
        /// </summary>
        private EqMapRecord[] _gPrefFontName;
        private EqMapRecord[] _gPrefSizeName;
        #region Equation Member variables and types, structuresess in Port

        /// <summary>
        /// ParseEquationText compares these template ids with the low 16 bits of
        /// EquationPackedTemplateRecord.templateType. Ids 0 to 6 and MATRIX have their own cases
        /// there; SETS (7) falls to the default case.
        /// </summary>
        private const Int32 EQ_TEMPLATE_FENCE = 0x0000;
        private const Int32 EQ_TEMPLATE_RADICAL = 0x0001;
        private const Int32 EQ_TEMPLATE_SUBSCRIPT = 0x0002;
        private const Int32 EQ_TEMPLATE_SUMMATION = 0x0003;
        private const Int32 EQ_TEMPLATE_INTEGRAL = 0x0004;
        private const Int32 EQ_TEMPLATE_LINES = 0x0005;
        private const Int32 EQ_TEMPLATE_ARROWS = 0x0006;
        private const Int32 EQ_TEMPLATE_SETS = 0x0007;
        private const Int32 EQ_TEMPLATE_MATRIX = 0x0008;
        /// <summary>
        /// The ids 101 to 104 appear only in _gTemplateName. A template whose low 16 bits are 101
        /// takes the default case, so its map is null; it is named "product" and its subtype name
        /// is null.
        /// </summary>
        private const Int32 EQ_TEMPLATE_SETS_PRODUCT = 101;
        private const Int32 EQ_TEMPLATE_SETS_COPRODUCT = 102;
        private const Int32 EQ_TEMPLATE_SETS_INTERSECTION = 103;
        private const Int32 EQ_TEMPLATE_SETS_UNION = 104;
        /// <summary>
        /// Fence subtypes. These values equal the ids in _gFenceSubType, which is searched with the
        /// high 16 bits of a fence template's type.
        /// </summary>
        private const Int32 EQ_FENCE_PARENTHESIS = 0x0000;
        private const Int32 EQ_FENCE_BRACKETS = 0x0001;
        private const Int32 EQ_FENCE_BRACES = 0x0002;
        private const Int32 EQ_FENCE_ANGLE = 0x0003;
        private const Int32 EQ_FENCE_SINGLE_VERTICAL = 0x0004;
        private const Int32 EQ_FENCE_DOUBLE_VERTICAL = 0x0005;
        private const Int32 EQ_FENCE_FLOOR_BRACKETS = 0x0006;
        private const Int32 EQ_FENCE_CEILING_BRACKETS = 0x0007;
        private const Int32 EQ_FENCE_LEFT_BRACKETS = 0x0008;
        private const Int32 EQ_FENCE_RIGHT_BRACKETS = 0x0009;
        private const Int32 EQ_FENCE_OUT_BRACKETS = 0x000A;
        private const Int32 EQ_FENCE_BRACKET_PAREN = 0x000B;
        private const Int32 EQ_FENCE_PAREN_BRACKET = 0x000C;
        private const Int32 EQ_FENCE_TOP_PAREN = 0x000D;
        private const Int32 EQ_FENCE_BOTTOM_PAREN = 0x000E;
        private const Int32 EQ_FENCE_LEFT_PAREN = 0x000F;
        private const Int32 EQ_FENCE_RIGHT_PAREN = 0x0010;
        private const Int32 EQ_FENCE_LEFT_BRACKET = 0x0011;
        private const Int32 EQ_FENCE_RIGHT_BRACKET = 0x0012;
        private const Int32 EQ_FENCE_LEFT_BRACE = 0x0013;
        private const Int32 EQ_FENCE_RIGHT_BRACE = 0x0014;
        private const Int32 EQ_FENCE_LEFT_ANGLE = 0x0015;
        private const Int32 EQ_FENCE_RIGHT_ANGLE = 0x0016;
        private const Int32 EQ_FENCE_LEFT_SINGLE = 0x0017;
        private const Int32 EQ_FENCE_RIGHT_SINGLE = 0x0018;
        private const Int32 EQ_FENCE_LEFT_DOUBLE = 0x0019;
        private const Int32 EQ_FENCE_RIGHT_DOUBLE = 0x001A;
        private const Int32 EQ_FENCE_SINGLE_ANGLE = 0x001B;
        private const Int32 EQ_FENCE_ANGLE_SINGLE = 0x001C;
        private const Int32 EQ_FENCE_ANGLE_SINGLE_ANGLE = 0x001D;
        private const Int32 EQ_FENCE_ARC_OVER = 0x001E;
        /// <summary>
        /// Fractions and radicals share the radical template, and their subtypes run as one
        /// sequence from 0 to 8, matching _gRadicalSubType.
        /// </summary>
        private const Int32 EQ_FRACTION_STACKED = 0x0000;
        private const Int32 EQ_FRACTION_SUB_STACKED = 0x0001;
        private const Int32 EQ_FRACTION_DIAGONAL = 0x0002;
        private const Int32 EQ_FRACTION_SUB_DIAGONAL = 0x0003;
        private const Int32 EQ_FRACTION_SLASHED = 0x0004;
        private const Int32 EQ_RADICAL_SQUARE_ROOT = 0x0005;
        private const Int32 EQ_RADICAL_NTH_ROOT = 0x0006;
        private const Int32 EQ_RADICAL_DIVISION = 0x0007;
        private const Int32 EQ_RADICAL_DIVISION_QUOTIENT = 0x0008;
        /// <summary>
        /// Summation subtypes 0 to 4, matching the ids in _gSummationSubType.
        /// </summary>
        private const Int32 EQ_SUMMATION_NO_LIMITS = 0x0000;
        private const Int32 EQ_SUMMATION_UNDER_LIMIT = 0x0001;
        private const Int32 EQ_SUMMATION_UNDER_OVER_LIMIT = 0x0002;
        private const Int32 EQ_SUMMATION_SUB_LIMIT = 0x0003;
        private const Int32 EQ_SUMMATION_SUB_SUPER_LIMIT = 0x0004;
        /// <summary>
        /// Integral subtypes 0 to 0x13, matching the ids in _gIntegralSubType.
        /// </summary>
        private const Int32 EQ_INTEGRAL_IND_NONE = 0x0000;
        private const Int32 EQ_INTEGRAL_DEF_OVER_UNDER = 0x0001;
        private const Int32 EQ_INTEGRAL_DEF_SUB_SUPER = 0x0002;
        private const Int32 EQ_INTEGRAL_UNDER = 0x0003;
        private const Int32 EQ_INTEGRAL_SUB = 0x0004;
        private const Int32 EQ_INTEGRAL_DOUBLE_NONE = 0x0005;
        private const Int32 EQ_INTEGRAL_DOUBLE_UNDER = 0x0006;
        private const Int32 EQ_INTEGRAL_DOUBLE_SUB = 0x0007;
        private const Int32 EQ_INTEGRAL_TRIPLE_NONE = 0x0008;
        private const Int32 EQ_INTEGRAL_TRIPLE_UNDER = 0x0009;
        private const Int32 EQ_INTEGRAL_TRIPLE_SUB = 0x000A;
        private const Int32 EQ_INTEGRAL_CONTOUR_NONE = 0x000B;
        private const Int32 EQ_INTEGRAL_CONTOUR_UNDER = 0x000C;
        private const Int32 EQ_INTEGRAL_CONTOUR_SUB = 0x000D;
        private const Int32 EQ_INTEGRAL_AREA_NONE = 0x000E;
        private const Int32 EQ_INTEGRAL_AREA_UNDER = 0x000F;
        private const Int32 EQ_INTEGRAL_AREA_SUB = 0x0010;
        private const Int32 EQ_INTEGRAL_VOLUME_NONE = 0x0011;
        private const Int32 EQ_INTEGRAL_VOLUME_UNDER = 0x0012;
        private const Int32 EQ_INTEGRAL_VOLUME_SUB = 0x0013;
        /// <summary>
        /// Bar subtypes of the lines template, matching the ids in _gLineSubType.
        /// </summary>
        private const Int32 EQ_OVERBAR_SINGLE = 0x0000;
        private const Int32 EQ_OVERBAR_DOUBLE = 0x0001;
        private const Int32 EQ_UNDERBAR_SINGLE = 0x0002;
        private const Int32 EQ_UNDERBAR_DOUBLE = 0x0003;
        /// <summary>
        /// Arrow subtypes 0 to 7, matching the ids in _gArrowSubType.
        /// </summary>
        private const Int32 EQ_ARROW_UNDER_RIGHT = 0x0000;
        private const Int32 EQ_ARROW_UNDER_LEFT = 0x0001;
        private const Int32 EQ_ARROW_UNDER_BOTH = 0x0002;
        private const Int32 EQ_ARROW_OVER_RIGHT = 0x0003;
        private const Int32 EQ_ARROW_OVER_LEFT = 0x0004;
        private const Int32 EQ_ARROW_OVER_BOTH = 0x0005;
        private const Int32 EQ_SMALL_ARROW_RIGHT = 0x0006;
        private const Int32 EQ_SMALL_ARROW_BOTH = 0x0007;
        /// <summary>
        /// Nineteen spacing indices, 0 to 0x12. This is the same count as the nineteen Int32 values
        /// read into pref.defaultSpacing.
        /// </summary>
        private const Int32 EQ_SPACING_LINE = 0x0000;
        private const Int32 EQ_SPACING_MATRIX_ROW = 0x0001;
        private const Int32 EQ_SPACING_MATRIX_COL = 0x0002;
        private const Int32 EQ_SPACING_SUPERSCRIPT_HEIGHT = 0x0003;
        private const Int32 EQ_SPACING_SUBSCRIPT_DEPTH = 0x0004;
        private const Int32 EQ_SPACING_LIMIT_HEIGHT = 0x0005;
        private const Int32 EQ_SPACING_LIMIT_DEPTH = 0x0006;
        private const Int32 EQ_SPACING_LIMIT_LINE_SPACING = 0x0007;
        private const Int32 EQ_SPACING_NUMERATOR_HEIGHT = 0x0008;
        private const Int32 EQ_SPACING_DENOMINATOR_DEPTH = 0x0009;
        private const Int32 EQ_SPACING_FRACTION_OVERHANG = 0x000A;
        private const Int32 EQ_SPACING_FRACTION_THICKNESS = 0x000B;
        private const Int32 EQ_SPACING_SUBFRACT_THICKNESS = 0x000C;
        private const Int32 EQ_SPACING_FENCE_OVERHANG = 0x000D;
        private const Int32 EQ_SPACING_SPACING_ADJUSTMENT = 0x000E;
        private const Int32 EQ_SPACING_MINIMum_GAP = 0x000F;
        private const Int32 EQ_SPACING_RADICAL_GAP = 0x0010;
        private const Int32 EQ_SPACING_EMBELLISHMENT_GAP = 0x0011;
        private const Int32 EQ_SPACING_PRIME_HEIGHT = 0x0012;
        private const Int32 EQ_CMD_NEW = 0x0001;
        private const Int32 EQ_CMD_DESTROY = 0x0002;
        private const Int32 EQ_CMD_RECALC = 0x0003;
        private const Int32 EQ_CMD_DRAW = 0x0004;
        private const Int32 EQ_CMD_INIT = 0x0005;
        private const Int32 EQ_CMD_LEFTARROW = 0x0006;
        private const Int32 EQ_CMD_RIGHTARROW = 0x0007;
        private const Int32 EQ_CMD_GETNUMPILES = 0x0008;
        private const Int32 EQ_CMD_GETPACKEDSIZE = 0x0009;
        private const Int32 EQ_CMD_PACK = 0x000A;
        private const Int32 EQ_CMD_UNPACK = 0x000B;
        private const Int32 EQ_CMD_GETBEHAVIOR = 0x000C;
        private const Int32 EQ_CMD_CANMOVELEFT = 0x000D;
        private const Int32 EQ_SPACE_LEFTFENCE = 0x0000;
        private const Int32 EQ_SPACE_RIGHTFENCE = 0x0001;
        private const Int32 EQ_SPACE_OPERATOR = 0x0002;
        private const Int32 EQ_SPACE_TEXT = 0x0003;
        private const Int32 EQ_SPACE_RELATIONAL = 0x0004;
        private const Int32 EQ_SPACE_FUNCTION = 0x0005;
        private const Int32 EQ_SPACE_PUNCTUATION = 0x0006;
        private const Int32 EQ_SPACE_FRACTION = 0x0007;
        private const Int32 EQ_SPACE_NUMBER = 0x0008;
        private const Int32 EQ_SPACE_SPACE = 0x0009;
        /// <summary>
        /// Script placements 0 to 0x0E. These values equal the ids in _gSubscriptSubType.
        /// </summary>
        private const Int32 EQ_SUPER_RIGHT = 0x0000;
        private const Int32 EQ_SUB_RIGHT = 0x0001;
        private const Int32 EQ_SUPER_SUB_RIGHT = 0x0002;
        private const Int32 EQ_SUPER_LEFT = 0x0003;
        private const Int32 EQ_SUB_LEFT = 0x0004;
        private const Int32 EQ_SUPER_SUB_LEFT = 0x0005;
        private const Int32 EQ_OVER = 0x0006;
        private const Int32 EQ_UNDER = 0x0007;
        private const Int32 EQ_OVER_UNDER = 0x0008;
        private const Int32 EQ_LARGE_SUPER = 0x0009;
        private const Int32 EQ_LARGE_SUB = 0x000A;
        private const Int32 EQ_LARGE_SUPER_SUB = 0x000B;
        private const Int32 EQ_LARGE_OVER = 0x000C;
        private const Int32 EQ_LARGE_UNDER = 0x000D;
        private const Int32 EQ_LARGE_OVER_UNDER = 0x000E;
        /// <summary>
        /// Byte codes that appear in packed equation text. ParseEquationText has cases for
        /// END_OF_SLOT, TEMPLATE, STYLECHANGE, VARIABLE, SHAPE and CARRIAGE_RETURN, and it counts
        /// every other byte as an ordinary character.
        /// </summary>
        private const Int32 EQ_CODE_END_OF_SLOT = '\0';
        private const Int32 EQ_CODE_TEMPLATE = 0x0001;
        private const Int32 EQ_CODE_ALIGNMENT = 0x0002;
        private const Int32 EQ_CODE_EMBELLISHMENT = 0x0003;
        private const Int32 EQ_CODE_ZERO_SPACE = 0x0004;
        private const Int32 EQ_CODE_POINT_SPACE = 0x0005;
        private const Int32 EQ_CODE_THIN_SPACE = 0x0006;
        private const Int32 EQ_CODE_THICK_SPACE = 0x0007;
        private const Int32 EQ_CODE_EM_SPACE = 0x0008;
        private const Int32 EQ_CODE_STYLECHANGE = 0x0009;
        private const Int32 EQ_CODE_VARIABLE = 0x000a;
        private const Int32 EQ_CODE_SHAPE = 0x000b;
        private const Int32 EQ_CODE_CARRIAGE_RETURN = 0x000d;
        /// <summary>
        /// Printable codes equal their character values. THEREEXISTS and DOLLAR are both '$', so
        /// only one of them could serve as a switch label.
        /// </summary>
        private const Int32 EQ_CODE_SPACE = ' ';
        private const Int32 EQ_CODE_EXCLAMATION = '!';
        private const Int32 EQ_CODE_FORALL = '\"';
        private const Int32 EQ_CODE_POUNDSIGN = '#';
        private const Int32 EQ_CODE_THEREEXISTS = '$';
        private const Int32 EQ_CODE_DOLLAR = '$';
        private const Int32 EQ_CODE_PERCENTAGE = '%';
        private const Int32 EQ_CODE_AMPERSAND = '&';
        private const Int32 EQ_CODE_SUCHTHAT = '\'';
        private const Int32 EQ_CODE_LEFTPAREN = '(';
        private const Int32 EQ_CODE_RIGHTPAREN = ')';
        private const Int32 EQ_CODE_ASTERISK = '*';
        private const Int32 EQ_CODE_PLUS = '+';
        private const Int32 EQ_CODE_MINUS = '-';
        private const Int32 EQ_CODE_DECIMAL = '.';
        private const Int32 EQ_CODE_SLASH = '/';
        /// <summary>
        /// The codes '0' to '7'. ParseEVGraphObject also uses LEFTUPPERHORZBRACE ('2' = 50) and
        /// MIDDLEUPPERHORZBRACE ('3' = 51) as byte counts, and ParseEVFieldObject uses RIGHTPAREN
        /// (')' = 41) the same way.
        /// </summary>
        private const Int32 EQ_CODE_TRIPLEPRIME = '0';
        private const Int32 EQ_CODE_HORZBRACECONNECTOR = '1';
        private const Int32 EQ_CODE_LEFTUPPERHORZBRACE = '2';
        private const Int32 EQ_CODE_MIDDLEUPPERHORZBRACE = '3';
        private const Int32 EQ_CODE_RIGHTUPPERHORZBRACE = '4';
        private const Int32 EQ_CODE_LEFTLOWERHORZBRACE = '5';
        private const Int32 EQ_CODE_MIDDLELOWERHORZBRACE = '6';
        private const Int32 EQ_CODE_RIGHTLOWERHORZBRACE = '7';
        /// <summary>
        /// Horizontal alignments 0 to 4 go in _gAlignmentName and vertical ones 5 to 7 in
        /// _gVAlignmentName, so each table covers only its own range.
        /// </summary>
        private const Int32 EQ_ALIGN_LEFT = 0x0000;
        private const Int32 EQ_ALIGN_CENTER = 0x0001;
        private const Int32 EQ_ALIGN_RIGHT = 0x0002;
        private const Int32 EQ_ALIGN_EQUALS = 0x0003;
        private const Int32 EQ_ALIGN_DECIMAL = 0x0004;
        private const Int32 EQ_ALIGN_TOP = 0x0005;
        private const Int32 EQ_ALIGN_BASELINE = 0x0006;
        private const Int32 EQ_ALIGN_BOTTOM = 0x0007;
        private const Int32 EQ_MATRIX_LINE_NONE = 0x0000;
        private const Int32 EQ_MATRIX_LINE_SINGLE = 0x0001;
        private const Int32 EQ_MATRIX_LINE_DOUBLE = 0x0002;
        private const Int32 EQ_MATRIX_LINE_DASHED = 0x0003;
        private const Int32 EQ_MATRIX_LINE_DOTTED = 0x0004;
        /// <summary>
        /// Style ids are negative. EQ_STYLE_TEXT is -1, the same id as the table sentinel, and
        /// lookups still find it because the scan ends on an empty name, not on an id.
        /// </summary>
        private const Int32 EQ_STYLE_TEXT = -1;//STYLE TEXT
        private const Int32 EQ_STYLE_FUNCTION = -2;//STYLE Function
        private const Int32 EQ_STYLE_VARIABLE = -3;//STYLE Variable
        private const Int32 EQ_STYLE_LCGREEK = -4;//STYLE Lowercase Greek
        private const Int32 EQ_STYLE_UCGREEK = -5;//STYLE Uppercase Greek
        private const Int32 EQ_STYLE_SYMBOL = -6;//STYLE Symbol
        private const Int32 EQ_STYLE_MATRIX_VECTOR = -7;//STYLE Matrix(Matrices and vectors)
        private const Int32 EQ_STYLE_NUMBER = -8;//STYLE Number
        private const Int32 EQ_STYLE_PRIVATE = -9;//STYLE Private
        private const Int32 EQ_STYLE_GREEK = -10;//STYLE OLD Greek
        private const Int32 EQ_STYLE_MATH = -11;//STYLE OLD Math
        /// <summary>
        /// Size ids are zero or negative. _gStyleSize lists all six, with 0 named "default".
        /// </summary>
        private const Int32 EQ_SIZE_DEFAULT = 0x0000;
        private const Int32 EQ_SIZE_FULL = -1;
        private const Int32 EQ_SIZE_SUBSCRIPT = -2;
        private const Int32 EQ_SIZE_SUBSUBSCRIPT = -3;
        private const Int32 EQ_SIZE_SYMBOL = -4;
        private const Int32 EQ_SIZE_SUBSYMBOL = -5;
        /// <summary>
        /// Embellishment ids 13 to 34. EQ_EMBELL_FROWN (31) also serves as a byte count for picture
        /// names, shape names and text strings in graph records.
        /// </summary>
        private const Int32 EQ_EMBELL_NONE = 13;
        private const Int32 EQ_EMBELL_STRIKE_THRU = 14;
        private const Int32 EQ_EMBELL_SLASH = 15;
        private const Int32 EQ_EMBELL_PRIME = 16;
        private const Int32 EQ_EMBELL_DOUBLE_PRIME = 17;
        private const Int32 EQ_EMBELL_TRIPLE_PRIME = 18;
        private const Int32 EQ_EMBELL_STAR = 19;
        private const Int32 EQ_EMBELL_DOT = 20;
        private const Int32 EQ_EMBELL_DOUBLE_DOT = 21;
        private const Int32 EQ_EMBELL_TRIPLE_DOT = 22;
        private const Int32 EQ_EMBELL_OVERBAR = 23;
        private const Int32 EQ_EMBELL_HAT = 24;
        private const Int32 EQ_EMBELL_TILDE = 25;
        private const Int32 EQ_EMBELL_RIGHT_ARROW = 26;
        private const Int32 EQ_EMBELL_LEFT_ARROW = 27;
        private const Int32 EQ_EMBELL_BOTH_ARROW = 28;
        private const Int32 EQ_EMBELL_RIGHT_HARPOON = 29;
        private const Int32 EQ_EMBELL_LEFT_HARPOON = 30;
        private const Int32 EQ_EMBELL_FROWN = 31;
        private const Int32 EQ_EMBELL_SMILE = 32;
        private const Int32 EQ_EMBELL_BACK_PRIME = 33;
        private const Int32 EQ_EMBELL_QUESTION_MARK = 34;

        #endregion
        #endregion

        #region Graph Equation Sub Definitions
        /// <summary>
        /// Matched against WPGraphEquationRecordW.equationType in ParseEVGraphObject. GRAPH_EQ_LINE
        /// is the only one without a case, so such a record reads nothing past its common header.
        /// </summary>
        private const Int32 GRAPH_EQ_FUNCX = 0x00;
        private const Int32 GRAPH_EQ_FUNCY = 0x01;
        private const Int32 GRAPH_EQ_PARABOLA = 0x02;
        private const Int32 GRAPH_EQ_CIRCLE = 0x03;
        private const Int32 GRAPH_EQ_ELLIPSE = 0x04;
        private const Int32 GRAPH_EQ_HYPERBOLA = 0x05;
        private const Int32 GRAPH_EQ_POINT = 0x06;
        private const Int32 GRAPH_EQ_SEGMENT = 0x07;
        private const Int32 GRAPH_EQ_POLYNOMIAL = 0x08;
        private const Int32 GRAPH_EQ_PARAMETRIC = 0x09;
        private const Int32 GRAPH_EQ_NORMALCURVE = 0x0a;
        private const Int32 GRAPH_EQ_PICTURE = 0x0b;
        private const Int32 GRAPH_EQ_TEXT = 0x0c;
        private const Int32 GRAPH_EQ_COMPOUND = 0x0d;
        private const Int32 GRAPH_EQ_FUNCR = 0x0e;
        private const Int32 GRAPH_EQ_POINTTHETA = 0x0f;
        private const Int32 GRAPH_EQ_LINEPOINT = 0x10;
        private const Int32 GRAPH_EQ_LINESEGMENT = 0x11;
        private const Int32 GRAPH_EQ_RAY = 0x12;
        private const Int32 GRAPH_EQ_LINE = 0x13;
        private const Int32 GRAPH_EQ_BOXWHISKER = 0x14;
        private const Int32 GRAPH_EQ_VECTOR = 0x15;
        private const Int32 GRAPH_EQ_SHAPE = 0x16;
        private const Int32 GRAPH_EQ_PIECHART = 0x17;
        #endregion

        #region Member types, Structure definitions for evData Blocks.
        /// <summary>
        /// Load's question switch uses the literals 0 to 6, which equal TF_TYPE to MA_TYPE. Every
        /// type from 7 up, and any value outside the list, takes the default branch.
        /// </summary>
        private const Int32 TF_TYPE = 0;
        private const Int32 MTF_TYPE = 1;
        private const Int32 MC_TYPE = 2;
        private const Int32 YN_TYPE = 3;
        private const Int32 NR_TYPE = 4;
        private const Int32 CO_TYPE = 5;
        private const Int32 MA_TYPE = 6;
        private const Int32 SA_TYPE = 7;
        private const Int32 PR_TYPE = 8;
        private const Int32 ES_TYPE = 9;
        private const Int32 CA_TYPE = 10;
        private const Int32 OT_TYPE = 11;
        /// <summary>
        /// ReadWPData switches on these for each object record. PICTURE, VARIABLE, GRAPH, GRAPH5,
        /// EQUATION and EQUATION5 do work, and the rest do nothing.
        /// </summary>
        private const Int32 OBJTYPE_USER = 0;
        private const Int32 OBJTYPE_PICTURE = 1;
        private const Int32 OBJTYPE_FIELD = 2;
        private const Int32 OBJTYPE_EQUATION = 3;
        private const Int32 OBJTYPE_HYPERLINK = 4;
        private const Int32 OBJTYPE_GRAPH = 5;
        private const Int32 OBJTYPE_VARIABLE = 6;
        private const Int32 OBJTYPE_LABEL = 7;
        private const Int32 OBJTYPE_EQUATION5 = 8;
        private const Int32 OBJTYPE_GRAPH5 = 9;
        private const Int32 OBJTYPE_MAX = 10;

        public struct TrueFalseTag
        {
            /// <summary>
            /// Each tag struct holds the 16-byte type-specific slice of a question record. Load
            /// fills a local of the matching tag for each record.
            /// </summary>
            public Int32 answer;
        }

        public struct ModifiedTrueFalseTag
        {
            /// <summary>
            /// Load reads answerHeight first, then answer, and then skips the remaining 8 bytes of
            /// the slice.
            /// </summary>
            public Int64 answerHeight;
            public Int32 answer;
        }

        public struct MultipleChoiceTag
        {
            public Int32 answer;     // The letter of the correct answer
            public Int32 scramble;   // Randomly order the answer choices?
            public Int32 choices;    // The letter of the final choice
            public Int32 columns;    // The number of columns to render question in
        }

        public struct MultipleResponseTag
        {
            public Int32 answers;    // Bitfield of correct answers up to 32 - 'a'
            public Int32 scramble;   // Randomly order the answer choices?
            public Int32 choices;    // The letter of the final choice
            public Int32 columns;    // The number of columns to render question in
        }

        public struct YesNoTag
        {
            /// <summary>
            /// Yes is stored as 0 and No as 1. Load reads this one Int32 and skips the 12 bytes
            /// after it.
            /// </summary>
            public Int32 answer;     // Yes (0) or No (1)
        }

        public struct NumericResponseTag
        {
            /// <summary>
            /// Numeric response, completion and short answer tags each take a single Int32, widened
            /// to Int64, followed by 12 skipped bytes in Load.
            /// </summary>
            public Int64 answerHeight;
        }

        public struct CompletionTag
        {
            public Int64 answerHeight;
        }

        public struct MatchingTag
        {
            /// <summary>
            /// Load fills groupID, groupBankID and answer from three Int32 values, widening the
            /// first two, and then skips 4 bytes to close the 16-byte slice.
            /// </summary>
            public Int64 groupID;      // DWORD groupID
            public Int64 groupBankID;  // DWORD groupBankID
            public Int32 answer;       // The letter of the correct answer
        }

        public struct ShortAnswerTag
        {
            public Int64 answerHeight;
        }

        public struct ProblemTag
        {
            public Int64 answerHeight;
        }

        public struct BimodalTag
        {
            public Int32 answer;         // The letter of the correct answer
            public Int32 scramble;       // Randomly order the answer choices?
            public Int32 choices;        // The letter of the final choice
            public Int32 columns;        // The number of columns to render question in
            public Int32 displayMode;    // Which bimodal question type
            public Int64 answerHeight;   // Height of answer section
        }

        public struct EssayTag
        {
            public Int64 answerHeight;
        }

        public struct CaseTag
        {
            public Int64 answerHeight;
        }

        public struct OtherTag
        {
            public Int64 answerHeight;
        }


        /// <summary>
        /// Mirrors the packed header of a formatted block. WPblockSize comes from the length word,
        /// and the other fields come from the 14 Int32 words, 56 bytes, that follow it, which
        /// ReadWPData reads in declaration order.
        /// </summary>
        public struct WPPackedRecord
        {
            //Header content
            public Int64 WPblockSize;           // number of bytes in this packed record
            public Int64 dataVersion;           // data format version (4 bytes)
            public Int64 textLength;            // text with CR at end of each paragraph (space for null in buffer, not here)
            public Int64 numRulers;             // number of ruler records in header section (each ruler is 12 bytes)
            public Int64 numRulerData;          // number of ruler data records in header section
            public Int64 numStyles;             // number of style records in header section (each style is 12 bytes)
            public Int64 numStyleData;          // number of style data records in header section
            public Int64 numFontNames;          // number of font name records in header section (each name is 66 bytes)
            public Int64 numStyleSheets;        // number of style sheet records in header section
            public Int64 numSections;           // number of section records in header section
            public Int64 numTables;             // number of table records in header section
            public Int64 numCells;              // number of cell records in header section
            public Int64 numObjects;            // number of object records in header section
            /// <summary>
            /// ReadWPData sets this from the thirteenth word whenever that word is positive. It
            /// chooses between the one-byte section layout and the two-byte layout with wider text
            /// and font names.
            /// </summary>
            public bool wideChars;              // true is using wide chars

            //Contents
            public Int32 contentFlags;          // information about the object's contents
        };

        public struct WPRulerRecord
        {
            /// <summary>
            /// ReadWPData allows 12 bytes per ruler record when it computes where the sections
            /// start.
            /// </summary>
            public Int64 beginPos;           // beginning walleWriter position of this ruler
            public Int64 dataIndex;          //index to ruler data record for this ruler
            public UInt16 styleSheetID;      //which style sheet defines this rule
        };

        public struct WPRulerDataRecord
        {
            /// <summary>
            /// ReadWPData allows 168 bytes per ruler data record.
            /// </summary>
            public Int16 left;
            public Int16 right;
            public Int16 first;
            public Int16 just;
            public UInt64 rulerFlags;
            public WPBorderRecord borderInfo;
            public WPShadingRecord shadingInfo;
            public Int16 spaceBefore;
            public Int16 spaceAfter;
            public Int16 spaceType;
            public Int16 spaceValue;
            public Int16 defaultTab;
            public Int16 numTabs;
            public WPTabRecord[] tab;
        };

        public struct WPBorderRecord
        {
            /// <summary>
            /// Six UInt16 values embedded in ruler data and cell records.
            /// </summary>
            public UInt16 left;
            public UInt16 top;
            public UInt16 right;
            public UInt16 bottom;
            public UInt16 middle;
            public UInt16 gap;
        };

        public struct WPShadingRecord
        {
            public Int16 patternType;
            public Byte foreColor;
            public Byte backColor;
        };

        public struct WPTabRecord
        {
            public Int16 position;   //position from left margin
            public Char verb;        //tab type
            public Char leader;      //leader character
        };

        public struct WPStyleRecord
        {
            /// <summary>
            /// ReadWPData allows 12 bytes per style record.
            /// </summary>
            public Int64 beginPos;               // beginning position of this style
            public Int64 dataIndex;              // index to style data record for this style
            public UInt16 styleSheetIndex;       // index to which style sheet this block references
        };

        public struct WPStyleDataRecord
        {
            /// <summary>
            /// ReadWPData allows 24 bytes per style data record.
            /// </summary>
            public Int16 pointSize;              // point size
            public UInt64 face;                  // font face
            public Int64 fontNameIndex;          // index to Font Name Record for this style
            public Int32 lfWeight;               // font weight 
            public Char lfPitchAndFamily;        // font pitch & family flags 
            public Char lfCharSet;               // font char set
            public Char lfOutPrecision;          // font out precision
            public Char lfQuality;               // font quality
            public UInt64 textColor;             // text color
        };

        public struct WPStyleSheetRecord
        {
            /// <summary>
            /// ReadWPData allows 60 bytes per style sheet record.
            /// </summary>
            public UInt16 dataMask;              // which style bits are set
            public Int16 parentIndex;           // this style sheet's parent in the ruler/style hierarchy
            public Char[] sheetName;             // style sheet's name (and a null)
            public Int16 pointSize;              // point size
            public Int64 face;                   // font face
            public Int64 fontNameIndex;          // index to Font Name Record for this style sheet
            public Int32 lfWeight;               // font weight 
            public Char lfPitchAndFamily;        // font pitch & family flags 
            public Char lfCharSet;               // font char set
            public Char lfOutPrecision;          // font out precision
            public Char lfQuality;               // font quality
            public UInt64 textColor;             // text color
        };

        public struct WPSectionRecord
        {
            /// <summary>
            /// ReadWPData allows 144 bytes per section record.
            /// </summary>
            private Int64 beginPos;              // beginning walleWriter position of this section
            private ExamViewBankV3.RECT paperRect;       // paper size
            private Int32 flags;                 // section's options
            private Int32 topMargin;             // top margin of section (in twips per inch)
            private Int32 bottomMargin;          // bottom margin of section
            private Int32 orientation;           // portrait or landscape
            private Int32 sectionTop;           // top of section on page
            private Int32 equalColumnWidth;
            private Int32 lineBetween;
            private Int32 columnGap;
            private Int32 verticalGap;
            private Int32 numColumns;           // number of columns in the section
            private Int32 sectionType;
            private Int32[] columnLeft;         // array of column left positions (from left edge of paper)
            private Int32[] columnRight;        // array of column right positions (from right edge of paper)
        };

        public struct WPTableRecord
        {
            /// <summary>
            /// ReadWPData allows 20 bytes per table record.
            /// </summary>
            private Int64 beginPos;              // beginning position of this table
            private Int64 flags;                 // options for this table
            private Int64 startCell;             // index to the first cell in this table
            private Int64 endCell;               // index to the last cell in this table
            private Int16 styleID;               // id of the style to be used in rendering this table
        };

        public struct WPCellRecord
        {
            /// <summary>
            /// ReadWPData allows 52 bytes per cell record.
            /// </summary>
            private Int64 beginPos;              // beginning position of this cell
            private WPBorderRecord border;       // cell's border info
            private WPShadingRecord shading;     // cell's shading info
            private Int64 flags;                 // cell's options
            private Int64 vPosition;             // cell's vertical position either top, left or right
            private Int16 xOffset;           // cell's x offset from left edge of table
            private Int16 just;              // cell's text justification
            private Int16 cellHeight;            // height of the cell (internal use only)
            private Int16 hPosition;         // cell's horizontal position either top, left or right
            private Int16 cellWidth;         // width of the cell (external use only)
            private Int16 topGap;            // space between the top of the cell and its contents (external use only)
            private Int16 horizGap;          // space between the cell and its contents on left and right
            private Int16 fixedHeight;       // cell has a set fixed height to open at.
            private Int16 textHeight;
            private Int32 isSelected;
        };

        public struct RECT
        {
            /// <summary>
            /// The fields are Int64, but ReadWPData fills each one from a 4-byte Int32.
            /// </summary>
            public Int64 left;
            public Int64 top;
            public Int64 right;
            public Int64 bottom;
        }

        public struct PDIB
        {
            /// <summary>
            /// Declared in the order ParseEVPictureObject reads the 40-byte bitmap header: three
            /// 4-byte values, two 2-byte values, then six 4-byte values. The wider C# types just
            /// hold the widened numbers.
            /// </summary>
            public UInt64 biSize;
            public Int64 biWidth;
            public Int64 biHeight;
            public UInt16 biPlanes;
            public UInt16 biBitCount;
            public UInt64 biCompression;
            public UInt64 biSizeImage;
            public Int64 biXPelsPerMeter;
            public Int64 biYPelsPerMeter;
            public UInt64 biClrUsed;
            public UInt64 biClrImportant;
        }

        public struct WPObjectRecord
        {
            // Generic object properties
            public Int64 beginPos;       // beginning walleWriter position of this object
            /// <summary>
            /// Each object record is 18 Int32 words, 72 bytes in all. ReadWPData uses that size to
            /// bound numObjects.
            /// </summary>
            public RECT frameRect;       // how the object is framed
            public RECT margins;         // how close the left right top and bottom can be to other objects
            public Int64 flags;          // information about the object (standard options, e.g., in line)
            public Int32 objType;        // type of object: big picture, little picture, list, other object types
            
            //Generic object callbacks
            public Int32 baseLine;       //  where the baseline is for this object
            public Int32 minWidth;       // the minimum width of the object (the least amount of space in the x direction that the object needs)
            public Int32 minHeight;      // the minimum height of the object (least amount of space in the y direction that the object needs)
            public Int32 maxWidth;       // the maximum width of the object (most amount of space in the x direction that the object needs)
            public Int32 maxHeight;      // the maximum height of the object (most amount of space in the y direction that the object needs)
            public Int64 ObjectProc;
            /// <summary>
            /// A value above 4 is a position in block coordinates where the object's own
            /// length-prefixed data starts. A value of 4 or less means the object has no data
            /// block.
            /// </summary>
            public UInt64 objectData;    // pointer to data record that is tailored for the specific object type
        };
        public struct WPFieldRecord
        {
            /// <summary>
            /// ParseEVFieldObject reads two Int16 values and then a 41-byte name.
            /// </summary>
            public Int16 fieldID;     // which field in the list to display 
            public Int16 justification;       // justification of this field record (must be same as paragraph containing it)
            public String fieldName;
        };

        public struct WPOBJCONVERT
        {
            /// <summary>
            /// Of these fields, ReadWPData fills only oldBlock, with the bytes of one object's data
            /// block.
            /// </summary>
            public Byte[] newBlock;
            public Int64 newMaxSize;
            public Byte[] oldBlock;
            public Int64 oldMaxSize;
        }

        public struct WPPictureRecord
        {
            /// <summary>
            /// The first 16 bytes of a picture block are formatType, formatFlags, idealWidth,
            /// idealHeight and dataSize, read in that order. Bit 0 of formatFlags marks alt text.
            /// </summary>
            public Int16 formatType;
            public Int16 formatFlags;
            public Int32 idealWidth;
            public Int32 idealHeight;
            public Int64 dataSize;
            public String altText;
            public PDIB pDIB;
            public Byte pMetaFile;
            public String pUnknown;
        }

        public struct gFont
        {
            /// <summary>
            /// Load reads 56-byte font records into this struct in field order, skipping 2 bytes
            /// after outPrecision and 2 more after textColor. The graph axis and point records
            /// reuse the same order.
            /// </summary>
            public UInt16 dataMask;
            public String fontName;
            public Byte pitchAndFamily;
            public Byte charSet;
            public Byte outPrecision;
            public UInt64 textFace;
            public UInt64 textMask;
            public UInt16 pointSize;
            public UInt64 textColor;
        }

        //equation structures

        public struct EquationPackedHeaderRecord
        {
            /// <summary>
            /// Read starting at byte 4 of an equation block as six Int32 values and two Int16
            /// values, 28 bytes in all. The header therefore ends at byte 32, where the equation
            /// text begins.
            /// </summary>
            public Int64 size;
            public Int32 textLength;
            public Int32 numPiles;
            public Int32 numSlots;
            public Int32 numTemplates;
            public Int32 numStyles;
            public Int16 alignment;
            public Int16 numVariables;
        }

        public struct EquationPackedStyleRecord
        {
            /// <summary>
            /// The 12 bytes that follow an EQ_CODE_STYLECHANGE byte in the equation text.
            /// </summary>
            public Int32 masterDataIndex;
            public Int32 overrideDataIndex;
            public Int32 size;
        }

        public struct EquationPackedTemplateRecord
        {
            /// <summary>
            /// The 16 bytes that follow an EQ_CODE_TEMPLATE byte. templateType carries the template
            /// id in its low 16 bits and the subtype in its high 16 bits, and extraInfoSize counts
            /// the bytes after the record that belong to the template.
            /// </summary>
            public Int32 defaultSize;
            public Int32 numPiles;
            public Int64 templateType;
            public Int32 extraInfoSize;
        }

        public struct EqPackedPrefRecord
        {
            /// <summary>
            /// The preference block after the equation size word holds 19 spacing words, 5 size
            /// words, 9 style records of 16 bytes each, and a zoom word, which is 244 bytes in
            /// total, followed by 288 bytes of font names.
            /// </summary>
            public Int32[] defaultSpacing;
            public Int32[] defaultSize;
            public EqPackedStyleDataRecord[] defaultStyleData;
            public Int32 defaultZoom;
            public String fontName;
        }

        public struct EqPackedStyleDataRecord
        {
            /// <summary>
            /// Char index into pref.fontName where this style's font name starts, passed to
            /// Substring.
            /// </summary>
            public Int32 nameOffset;
            public Int32 charSet;
            public bool isBold;
            public bool isItalic;
        }

        //graphics structures

        public struct WPGraphPtrW
        {
            /// <summary>
            /// Each of the four coordinate strings is converted from 8 raw bytes at the start of a
            /// graph block.
            /// </summary>
            public String centerX;                       // x coordinate of graph's center
            public String centerY;                       // y coordinate of graph's center
            public String minX;                       // minimum x value of graph
            public String minY;                       // minimum y value of graph

            public Int32 graphType;                      // type of graph (cartesian, polar, or pie chart)
            public Int32 numEquations;                   // how many WPGraphEquationRecords are there
            public Int32 flags;                      // flags
            public WPGraphAxisRecordW[] axis;    	// structure for horizonatal and vertical axis
            public WPGraphDisplayRecordW display;     // structure to define the display
        }

        public struct WPGraphAxisRecordW
        {
            /// <summary>
            /// Each axis takes 104 bytes in a graph block, read with skipped gaps between several
            /// of the fields.
            /// </summary>
            public String label;	// axis label
            public Double unitsPerTick; 		// how many units per tick mark
            public Int32 ticksPerInch; 		// how many tick marks per inch
            public Int32 ticksPerLabel; 	// how many tick marks per label
            public Int32 axisWidth; 		// how wide is the axis
            public Int32 axisColor; 		// what is the color of the axis
            public gFont fontInfo;		// font info for the axis
            public bool showTickMarks;		// show the tick marks?
            public bool labelTickMarks;		// label the tick marks on this axis?
        }

        public struct WPGraphDisplayRecordW
        {
            /// <summary>
            /// ParseEVGraphObject reads these three values as color, then pattern, then style, not
            /// in declaration order.
            /// </summary>
            public Int32 backgroundStyle;        // what background style to use---gradient, solid color or none
            public Int32 backgroundPattern;      // what background pattern to use (if solid color)
            public Int32 backgroundColor;        // background color (if solid color) 
        }

        public struct WPGraphEqCircleRecordW
        {
            public Int32 type;	// specifies center and radius eq or general eq
            public String r;			// radius of circle
            public String h;			// horizontal shift
            public String k;			// vertical shift
        }

        public struct WPGraphEqCompoundRecordW
        {
            /// <summary>
            /// ParseEVGraphObject fills 50 flags, one per Int32, for a compound equation.
            /// </summary>
            public bool[] includeEquation;       // which subequations of a compound equations are included
        }

        public struct WPGraphEqEllipseRecordW
        {
            public Int32 type;	// specifies center and radius eq or general eq
            public String a;			// horizontal length
            public String b;			// vertical length
            public String h;			// horizontal shift
            public String k;			// vertical shift
        }

        public struct WPGraphEqFunctionRecordW
        {
            public String f;		// local function
        }

        public struct WPGraphEqHyperbolaRecordW
        {
            public Int32 type;	// specifies center and radius eq or general eq
            public String a;			// horizontal length
            public String b;			// vertical length
            public String h;			// horizontal shift
            public String k;			// vertical shift
        }

        public struct WPGraphEqNormalRecordW
        {
            public String mean;		// mean of distribution
            public String standardDeviation;		// standard deviation
            public String shadeMin;			// left limit for shading
            public String shadeMax;			// right limit for shading
            public String scale;			// scale height of graph
            public bool shade;		// shade area in between limits?
        }

        public struct WPGraphEqParabolaRecordW
        {
            public Int32 type;	// file format type
            public String a;			// vertical stretch
            public String h;			// horizontal shift
            public String k;			// vertical shift
        }

        public struct WPGraphEqParametricRecordW
        {
            public String f;		// local function f
            public String g;		// local function g
        }

        public struct WPGraphEqPictureRecordW
        {
            public PDIB pDIB;			// the actual image in DIB format
            public Int64 pictureSize;
            public String pictureName;  // name of the picture file
            public String xOffset;		// how much to shift picture horizontally
            public String yOffset;		// how much to shift picture vertically
            public String width;		// how much to expand/shrink width
            public String height;		// how much to expand/shrink height
        }

        public struct WPGraphEqPieChartRecordW
        {
            public String xOffset;		// how much to shift pie horizontally
            public String yOffset;		// how much to shift pie vertically
            public String width;		// how much to expand/shrink width
            public String height;		// how much to expand/shrink height
            public String startAngle;		// starting angle for pie slices
            public String pieHeight;		// "height" of pie
            public String gap;		// proportion of pie hole
            public Int32 direction;	// clockwise or counterclockwise
            public gFont fontInfo;			// font for labels
            /// <summary>
            /// ParseEVGraphObject always reads 12 slices of 64 bytes each, whatever the chart
            /// holds.
            /// </summary>
            public WPGraphEqPieSliceRecordW[] slice;	// info on each pie slice
        }

        public struct WPGraphEqPieSliceRecordW
        {
            public String degree;		// curved length for slice
            public String label;		// slice label
            public String explodeDistance;		// distance away from middle of pie
            public Int32 linePattern;		// outline pattern for this slice
            public Int32 lineColor;		// outline color for this slice
            public Int32 faceShade;		// fill pattern for this slice
            public UInt64 faceColor;		// fill color for this slice
        }

        public struct WPGraphEqPointRecordW
        {
            public String x;		// x coord of point
            public String y;		// y coord of point
            public String labelText;		// label
            public Int32 pointStyle;		// type of bullet
            public Int32 labelStyle;		// label style (floating, fixed, or none)
            public Int32 labelPosition;	// if fixed, where to put label
            public gFont fontInfo;		// font for label
        }

        public struct WPGraphEqPointThetaRecordW
        {
            public String r;		// r coord of point in polar coordinates
            public String theta;		// theta coord of point in polar coordinates
            public String labelText;		// label
            public Int32 pointStyle;		// type of bullet
            public Int32 labelStyle;		// label style (floating, fixed, or none)
            public Int32 labelPosition;	// if fixed, where to put label
            public gFont fontInfo;		// font for label
        }

        public struct WPGraphEqPolynomialRecordW
        {
            public Int32 type;   	// type of polynomial be it cubic, square root, etc.
            public String scaleFactor;   	// x-stretch/shrink of eq.
            public String verticalShift; 	// vertical shift of eq
            public String slopeAtZero;   	// slope at x=0
            /// <summary>
            /// ParseEVGraphObject always reads exactly two points into this array.
            /// </summary>
            public WPGraphEqPointRecordW[] point;	// points to fit curve through
        }

        public struct WPGraphEqRayRecordW
        {
            public Int32 type;	// style of ray
            public WPGraphEqPointRecordW endPoint;	// end point for ray
        }

        //'grunge' structure which contains equation type
        // and one of the data structures above
        public struct WPGraphEqRecordW
        {
            /// <summary>
            /// Holds one field for each equation kind, and ParseEVGraphObject fills only the one
            /// that matches equationType. The others stay default.
            /// </summary>
            public WPGraphEqFunctionRecordW function;
            public WPGraphEqParabolaRecordW parabola;
            public WPGraphEqCircleRecordW circle;
            public WPGraphEqEllipseRecordW ellipse;
            public WPGraphEqHyperbolaRecordW hyperbola;
            public WPGraphEqPointRecordW point;
            public WPGraphEqSegmentRecordW segment;
            public WPGraphEqPolynomialRecordW polynomial;
            public WPGraphEqParametricRecordW parametric;
            public WPGraphEqNormalRecordW normal;
            public WPGraphEqPictureRecordW picture;
            public WPGraphEqShapeRecordW shape;
            public WPGraphEqTextRecordW text;
            public WPGraphEqPieChartRecordW piechart;
            public WPGraphEqCompoundRecordW compound;
            public WPGraphEqPointThetaRecordW pointTheta;
            public WPGraphEqRayRecordW ray;
            public WPGraphEqBoxWhiskerRecordW boxWhisker;
            public WPGraphEqVectorRecordW vector;
        }


        //describes relative position of child
        //from parent and stores info on how to draw child
        public struct WPGraphEquationRecordW
        {
            /// <summary>
            /// These fields form the 80-byte common start of each 1060-byte equation record: three
            /// 16-byte strings, seven Int32 values and two UInt16 values.
            /// </summary>
            public String minDomain;      // minimum domain of equation
            public String maxDomain;      // maximum domain of equation
            public String condition;      // local function condition that is satisfied, default = none
            public Int32 equationType;    // type of equation: funcx, funcy, polynomial, piechart, parabola, etc... See _WPGraphEqRecord structure for this list.
            public Int32 relation;        // graphing relationship---equal, not equal, less than, etc.
            public Int32 pattern;     // fill pattern for this equation if its on the "inside" of graph
            public Int32 color;       // what color to use if inside of graph
            public Int32 shade;       // shade (0 to 100) for fill on "inside" of equation
            public Int32 continuous;	    // is this curve suppost to be continuous or loose points? Affects
            // area fill
            public Int32 drawingSpeed;    // quick & dirty flag---controls how ticks are measured
            public UInt16 drawEquation;    // draw equation?
            public UInt16 drawArrows;      // draw arrows on left & right side of equation?
            public WPGraphEqRecordW info;     	    // includes data format and info for info type
        }

        public struct WPGraphEqSegmentRecordW
        {
            /// <summary>
            /// ParseEVGraphObject fills two endpoints for segments and line segments.
            /// </summary>
            public WPGraphEqPointRecordW[] point;	// stores '(x,y)' pairs of endpoints of segment
        }

        public struct WPGraphEqShapeRecordW
        {
            public String shapeName;      // name of shape
            public String xOffset;		// how much to shift shape horizontally
            public String yOffset;		// how much to shift shape vertically
            public String width;		// how much to expand/shrink width
            public String height;		// how much to expand/shrink height
        }

        public struct WPGraphEqTextRecordW
        {
            public String text;		// actual equation text
            public gFont fontInfo;			// font for text
            public String centerX;    // x coord of center of text
            public String centerY;    // y coord of center of text
            public String rotation;   // rotation in degrees
        }

        public struct WPGraphEqVectorRecordW
        {
            public String startValue;     // x coord of start of vector
            public String endValue;     // y coord of end of vector
            public String labelText;     // label for vector
            public gFont fontInfo;          // font for label
        }
        public struct WPGraphEqBoxWhiskerRecordW
        {
            public String lowerExtreme;   // Lower extreme
            public String lowerQuartile;    // 25th percentile
            public String median;     // 50th percentile
            public String upperQuartile;    // 75th percentile
            public String upperExtreme;   // Upper extreme
            public Int32 pointStyle;       // type of bullet
        }
        #endregion


        #region Methods
        /// <summary>
        /// Builds the seventeen name tables before any parsing starts. Load rebuilds the same id
        /// and name pairs through InitEquationTemplates, so the tables are fresh each time Load
        /// runs.
        /// </summary>
        internal ExamViewBankV3(ExamViewPlatformOrigin platformOrigin, int majorVersion, int minorVersion)
            : base(platformOrigin, majorVersion, minorVersion)
        {
            // Template ids 7 and 8 (sets and matrix) have no entry. A lookup with either id stops
            // at the sentinel and returns null.
            _gTemplateName = new EqMapRecord[] 
            {
                new EqMapRecord(0x0000, "fence"),
                new EqMapRecord(0x0001, "radical"),
                new EqMapRecord(0x0002, "subscript"),
                new EqMapRecord(0x0003, "summation"),
                new EqMapRecord(0x0004, "integral"),
                new EqMapRecord(0x0005, "lines"),
                new EqMapRecord(0x0006, "arrows"),
                new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT,       "product"),
                new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT,     "coproduct"),
                new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION,  "intersection"),
                new EqMapRecord(EQ_TEMPLATE_SETS_UNION,         "union"),
                new EqMapRecord(-1,                             "")
            };


            // The ids are the negative EQ_STYLE_* values. The first entry shares id -1 with the
            // sentinel, but the sentinel is told apart by its empty name.
            _gStyleName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_STYLE_TEXT,          "text"),
                new EqMapRecord(EQ_STYLE_FUNCTION,      "function"),
                new EqMapRecord(EQ_STYLE_VARIABLE,      "variable"),
                new EqMapRecord(EQ_STYLE_LCGREEK,       "lcgreek"),
                new EqMapRecord(EQ_STYLE_UCGREEK,       "ucgreek"),
                new EqMapRecord(EQ_STYLE_SYMBOL,        "symbols"),
                new EqMapRecord(EQ_STYLE_MATRIX_VECTOR, "matrix-vector"),
                new EqMapRecord(EQ_STYLE_NUMBER,        "number"),
                new EqMapRecord(EQ_STYLE_PRIVATE,       "private"),
                new EqMapRecord(EQ_STYLE_GREEK,         "greek"),
                new EqMapRecord(EQ_STYLE_MATH,          "math"),
                new EqMapRecord(-1,                     "")
            };

            // Names size ids from 0 down to -5; the sentinel entry after them has id -1 again.
            _gStyleSize = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "default"),
                new EqMapRecord(EQ_SIZE_FULL, "full"),
                new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
                new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
                new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
                new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
                new EqMapRecord(-1, "")
            };

            // Thirty-one fence names for ids 0 to 0x1E, the same range as the EQ_FENCE_*
            // constants.
            _gFenceSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "parentheses"),
                new EqMapRecord(0x0001, "brackets"),
                new EqMapRecord(0x0002, "braces"),
                new EqMapRecord(0x0003, "angle-brackets"),
                new EqMapRecord(0x0004, "vertical-bars"),
                new EqMapRecord(0x0005, "double-vertical-bars"),
                new EqMapRecord(0x0006, "floor-brackets"),
                new EqMapRecord(0x0007, "ceiling-brackets"),
                new EqMapRecord(0x0008, "left-brackets"),
                new EqMapRecord(0x0009, "right-brackets"),
                new EqMapRecord(0x000a, "right-left-brackets"),
                new EqMapRecord(0x000b, "bracket-parenthesis"),
                new EqMapRecord(0x000c, "parenthesis-bracket"),
                new EqMapRecord(0x000d, "over-brace"),
                new EqMapRecord(0x000e, "under-brace"),
                new EqMapRecord(0x000f, "left-parenthesis"),
                new EqMapRecord(0x0010, "right-parenthesis"),
                new EqMapRecord(0x0011, "left-bracket"),
                new EqMapRecord(0x0012, "right-bracket"),
                new EqMapRecord(0x0013, "left-brace"),
                new EqMapRecord(0x0014, "right-brace"),
                new EqMapRecord(0x0015, "left-angle-bracket"),
                new EqMapRecord(0x0016, "right-angle-bracket"),
                new EqMapRecord(0x0017, "left-vertical-bar"),
                new EqMapRecord(0x0018, "right-vertical-bar"),
                new EqMapRecord(0x0019, "left-double-vertical-bar"),
                new EqMapRecord(0x001a, "right-double-vertical-bar"),
                new EqMapRecord(0x001b, "vertical-angle-bracket"),
                new EqMapRecord(0x001c, "angle-vertical-bracket"),
                new EqMapRecord(0x001d, "angle-vertical-angle-bracket"),
                new EqMapRecord(0x001e, "arc-over"),
                new EqMapRecord(-1, "")
            };

            // One table covers both fraction and radical subtypes, because the radical template id
            // carries both.
            _gRadicalSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "fraction"),
                new EqMapRecord(0x0001, "small-fraction"),
                new EqMapRecord(0x0002, "diagonal-fraction"),
                new EqMapRecord(0x0003, "small-diagonal-fraction"),
                new EqMapRecord(0x0004, "slash-fraction"),
                new EqMapRecord(0x0005, "square-root"),
                new EqMapRecord(0x0006, "nth-root"),
                new EqMapRecord(0x0007, "division"),
                new EqMapRecord(0x0008, "division-quotient"),
                new EqMapRecord(-1, "")
            };

            // Fifteen placements for ids 0 to 0x0E, matching EQ_SUPER_RIGHT to
            // EQ_LARGE_OVER_UNDER.
            _gSubscriptSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "superscript"),
                new EqMapRecord(0x0001, "subscript"),
                new EqMapRecord(0x0002, "super-subscript"),
                new EqMapRecord(0x0003, "left-superscript"),
                new EqMapRecord(0x0004, "left-subscript"),
                new EqMapRecord(0x0005, "left-super-subscript"),
                new EqMapRecord(0x0006, "overscript"),
                new EqMapRecord(0x0007, "underscript"),
                new EqMapRecord(0x0008, "over-underscript"),
                new EqMapRecord(0x0009, "large-superscript"),
                new EqMapRecord(0x000a, "large-subscript"),
                new EqMapRecord(0x000b, "large-super-subscript"),
                new EqMapRecord(0x000c, "large-overscript"),
                new EqMapRecord(0x000d, "large-underscript"),
                new EqMapRecord(0x000e, "large-over-underscript"),
                new EqMapRecord(-1, "")
            };

            _gSummationSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "none"),
                new EqMapRecord(0x0001, "underscript"),
                new EqMapRecord(0x0002, "over-underscript"),
                new EqMapRecord(0x0003, "subscript"),
                new EqMapRecord(0x0004, "super-subscript"),
                new EqMapRecord(-1, ""),
            };

            _gIntegralSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "indefinite"),
                new EqMapRecord(0x0001, "over-underscript"),
                new EqMapRecord(0x0002, "super-subscript"),
                new EqMapRecord(0x0003, "underscript"),
                new EqMapRecord(0x0004, "subscript"),
                new EqMapRecord(0x0005, "double"),
                new EqMapRecord(0x0006, "double-underscript"),
                new EqMapRecord(0x0007, "double-subscript"),
                new EqMapRecord(0x0008, "triple"),
                new EqMapRecord(0x0009, "triple-underscript"),
                new EqMapRecord(0x000a, "triple-subscript"),
                new EqMapRecord(0x000b, "contour"),
                new EqMapRecord(0x000c, "contour-underscript"),
                new EqMapRecord(0x000d, "contour-subscript"),
                new EqMapRecord(0x000e, "area"),
                new EqMapRecord(0x000f, "area-underscript"),
                new EqMapRecord(0x0010, "area-subscript"),
                new EqMapRecord(0x0011, "volume"),
                new EqMapRecord(0x0012, "volume-underscript"),
                new EqMapRecord(0x0013, "volume-subscript"),
                new EqMapRecord(-1, ""),
            };

            _gLineSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "single"),
                new EqMapRecord(0x0001, "double"),
                new EqMapRecord(0x0002, "under-single"),
                new EqMapRecord(0x0003, "under-double"),
                new EqMapRecord(-1, "")
            };

            _gArrowSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "under-right"),
                new EqMapRecord(0x0001, "under-left"),
                new EqMapRecord(0x0002, "under-both"),
                new EqMapRecord(0x0003, "over-right"),
                new EqMapRecord(0x0004, "over-left"),
                new EqMapRecord(0x0005, "over-both"),
                new EqMapRecord(0x0006, "small-right"),
                new EqMapRecord(0x0007, "small-both"),
                new EqMapRecord(-1, "")
            };

            // Starts at EQ_EMBELL_STRIKE_THRU (14) because EQ_EMBELL_NONE has no name.
            _gAccentName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_EMBELL_STRIKE_THRU, "strike-thru"),
                new EqMapRecord(EQ_EMBELL_SLASH, "slash"),
                new EqMapRecord(EQ_EMBELL_PRIME, "prime"),
                new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME, "double-prime"),
                new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME, "triple-prime"),
                new EqMapRecord(EQ_EMBELL_STAR, "star"),
                new EqMapRecord(EQ_EMBELL_DOT, "dot"),
                new EqMapRecord(EQ_EMBELL_DOUBLE_DOT, "double-dot"),
                new EqMapRecord(EQ_EMBELL_TRIPLE_DOT, "triple-dot"),
                new EqMapRecord(EQ_EMBELL_OVERBAR, "overbar"),
                new EqMapRecord(EQ_EMBELL_HAT, "hat"),
                new EqMapRecord(EQ_EMBELL_TILDE, "tilde"),
                new EqMapRecord(EQ_EMBELL_RIGHT_ARROW, "right-arrow"),
                new EqMapRecord(EQ_EMBELL_LEFT_ARROW, "left-arrow"),
                new EqMapRecord(EQ_EMBELL_BOTH_ARROW, "both-arrow"),
                new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON, "right-harpoon"),
                new EqMapRecord(EQ_EMBELL_LEFT_HARPOON, "left-harpoon"),
                new EqMapRecord(EQ_EMBELL_FROWN, "frown"),
                new EqMapRecord(EQ_EMBELL_SMILE, "smile"),
                new EqMapRecord(EQ_EMBELL_BACK_PRIME, "back-prime"),
                new EqMapRecord(EQ_EMBELL_QUESTION_MARK, "question-mark"),
                new EqMapRecord(-1, "")
            };

            // Space names are keyed by their equation text byte codes 4 to 8, not by a 0-based
            // index.
            _gSpaceName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_CODE_ZERO_SPACE, "zero"),
                new EqMapRecord(EQ_CODE_POINT_SPACE, "point"),
                new EqMapRecord(EQ_CODE_THIN_SPACE, "thin"),
                new EqMapRecord(EQ_CODE_THICK_SPACE, "thick"),
                new EqMapRecord(EQ_CODE_EM_SPACE, "em"),
                new EqMapRecord(-1, "")
            };

            _gAlignmentName = new EqMapRecord[] 
            {
                new EqMapRecord(EQ_ALIGN_LEFT, "left"),
                new EqMapRecord(EQ_ALIGN_CENTER, "center"),
                new EqMapRecord(EQ_ALIGN_RIGHT, "right"),
                new EqMapRecord(EQ_ALIGN_EQUALS, "equals"),
                new EqMapRecord(EQ_ALIGN_DECIMAL, "decimal"),
                new EqMapRecord(-1, "")
            };


            _gVAlignmentName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_ALIGN_TOP, "top"),
                new EqMapRecord(EQ_ALIGN_BASELINE, "baseline"),
                new EqMapRecord(EQ_ALIGN_BOTTOM, "bottom"),
                new EqMapRecord(-1, "")
            };

            _gMatrixBorderName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
                new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
                new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
                new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
                new EqMapRecord(-1, "")
            };

            // Preference font names for style slots 0 to 7.
            _gPrefFontName = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "text"),
                new EqMapRecord(0x0001, "function"),
                new EqMapRecord(0x0002, "variable"),
                new EqMapRecord(0x0003, "greek-lc"),
                new EqMapRecord(0x0004, "greek-uc"),
                new EqMapRecord(0x0005, "symbol"),
                new EqMapRecord(0x0006, "matrix-vector"),
                new EqMapRecord(0x0007, "numeric"),
                new EqMapRecord(-1, "")
            };

            // Preference size names for size slots 0 to 4, the same count as the five words read
            // into pref.defaultSize.
            _gPrefSizeName = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "full"),
                new EqMapRecord(0x0001, "subscript"),
                new EqMapRecord(0x0002, "small-subscript"),
                new EqMapRecord(0x0003, "symbol"),
                new EqMapRecord(0x0004, "small-symbol"),
                new EqMapRecord(-1, "")
            };
        }


        /// <summary>
        /// Reads a whole bank from the reader's current position. The fixed header comes first,
        /// then 144-byte question records, 40-byte narrative records and 20-byte matching-group
        /// records in that order, each followed by seeks to the blocks it points to. Any exception
        /// is logged and rethrown.
        /// </summary>
        internal override void Load(BinaryReader reader)
        {
            try
            {
                // The trailing L tags give offsets from where Load starts. ReadChars counts chars
                // in the reader's encoding, so those offsets hold only when each char is one byte.
                // Later seeks use absolute stream positions.
                bankId = reader.ReadUInt32();                           //L0
                name = new string(reader.ReadChars(80));                //L4
                subtitle = new string(reader.ReadChars(80));            //L84
                author = new string(reader.ReadChars(80));              //L164
                publisher = new string(reader.ReadChars(80));           //L244
                bookName = new string(reader.ReadChars(80));            //L324
                coverPicturePath = new string(reader.ReadChars(16));    //L404
                // password takes 21 chars at 420 to 440. The 3 skipped bytes bring the reader to
                // 444, since 420 + 21 + 3 = 444.
                password = new string(reader.ReadChars(21));            //L420
                reader.ReadBytes(3);
                availableQuestionTypeCounts = new uint[12];             //L444
                for (int i = 0; i < 12; i++)
                {
                    availableQuestionTypeCounts[i] = reader.ReadUInt32();
                }
                availableMatchingGroupCounts = new uint[30];
                for (int i = 0; i < 30; i++)
                {
                    availableMatchingGroupCounts[i] = reader.ReadUInt32();
                }
                // Three UInt32 values at 612 to 623, which follow the 48 bytes of type counts and
                // the 120 bytes of group counts.
                maxQuestionID = reader.ReadUInt32();
                maxNarrativeID = reader.ReadUInt32();
                maxGroupID = reader.ReadUInt32();
                // Fifteen 4-byte entries, 60 bytes at 624 to 683. None is decoded as text; each
                // becomes a hex string.
                stateNames = new string[15];
                for (int i = 0; i < 15; i++)
                {
                    stateNames[i] = String.Empty;
                    stateNames[i] += BitConverter.ToString(reader.ReadBytes(4));
                }
                // Seven Int32 flags at 684 to 711, followed by showRationale at 712.
                show = new bool[7];
                for (int i = 0; i < 7; i++)
                {
                    show[i] = reader.ReadInt32() > 0;
                }
                showRationale = reader.ReadInt32() > 0;
                // Skips bytes 716 to 718 so that sectionPageBreak is the single byte at 719 and
                // the font records start at 720.
                reader.ReadBytes(3);
                sectionPageBreak = reader.ReadByte();
                // Five font records of 56 bytes each occupy 720 to 999. A record holds dataMask 2,
                // name 33, three single bytes, 2 skipped, textFace 4, textMask 4, pointSize 2,
                // textColor 4 and 2 skipped.
                gFont[] fnts = new gFont[5];
                for (Int32 i = 0; i < 5; i++)
                {
                    fnts[i].dataMask = reader.ReadUInt16();
                    fnts[i].fontName = new string(reader.ReadChars(33));
                    fnts[i].pitchAndFamily = reader.ReadByte();
                    fnts[i].charSet = reader.ReadByte();
                    fnts[i].outPrecision = reader.ReadByte();
                    reader.ReadBytes(2);
                    fnts[i].textFace = reader.ReadUInt32();
                    fnts[i].textMask = reader.ReadUInt32();
                    fnts[i].pointSize = reader.ReadUInt16();
                    fnts[i].textColor = reader.ReadUInt32();
                    reader.ReadBytes(2);
                }
                // answerStyle, numberStyle and the three record counts are five Int32 values at
                // 1000 to 1019.
                answerStyle = reader.ReadInt32();
                numberStyle = reader.ReadInt32();
                numQuestions = reader.ReadInt32();
                numNarratives = reader.ReadInt32();
                numMatchingGroups = reader.ReadInt32();
                // typeOrder fills 1020 to 1067, so with one-byte chars the question records start
                // 1068 bytes after where Load began.
                typeOrder = new int[12];
                for (Int32 i = 0; i < 12; i++)
                {
                    typeOrder[i] = reader.ReadInt32();
                }
                // Rebuilds the lookup tables before any ReadWPData call, because the equation
                // parsing inside those calls reads them.
                InitEquationTemplates();
                // Absolute stream position of the first question record. It moves forward by fixed
                // record sizes while the reader itself wanders off to other blocks.
                Int64 baseAddress = reader.BaseStream.Position;
                for (Int32 i = 0; i < numQuestions; i++)
                {
                    // Every iteration seeks back here, because the previous iteration left the
                    // reader inside a string or formatted block.
                    reader.BaseStream.Seek(baseAddress, SeekOrigin.Begin);
                    // Seven Int32 values, 28 bytes, are common to all question types. The ones
                    // stored in Int64 fields are widened.
                    questionID = reader.ReadInt32();
                    QuesbankID = reader.ReadInt32();
                    type = reader.ReadInt32();
                    narrative = reader.ReadInt32();
                    narrativeBankID = reader.ReadInt32();
                    questionOffset = reader.ReadInt32();
                    answerOffset = reader.ReadInt32();
                    baseAddress += 28;

                    // Every branch consumes 16 bytes and adds 16 to baseAddress. Multiple choice,
                    // for example, reads four Int32 values, while true/false reads one and skips
                    // 12. The next field is therefore always at record start plus 44.
                    switch (type)
                    {
                        case 0:
                            TrueFalseTag tf;
                            {
                                tf.answer = reader.ReadInt32();
                                baseAddress += sizeof(Int32);
                                baseAddress += 12;
                                reader.ReadBytes(12);
                                break;
                            }
                        // Reads 8 bytes, skips 8, and adds 8 twice to baseAddress, for 16 in all.
                        case 1:
                            ModifiedTrueFalseTag mtf;
                            {
                                mtf.answerHeight = reader.ReadInt32();
                                mtf.answer = reader.ReadInt32();
                                baseAddress += 8;
                                reader.ReadBytes(8);
                                baseAddress += 8;
                                break;
                            }
                        case 2:
                            MultipleChoiceTag mc;
                            {
                                mc.answer = reader.ReadInt32();
                                mc.scramble = reader.ReadInt32();
                                mc.choices = reader.ReadInt32();
                                mc.columns = reader.ReadInt32();
                                baseAddress += 16;
                                break;
                            }
                        case 3:
                            YesNoTag yn;
                            {
                                yn.answer = reader.ReadInt32();
                                baseAddress += sizeof(Int32);
                                reader.ReadBytes(12);
                                baseAddress += 12;
                                break;
                            }
                        case 4:
                            NumericResponseTag nr;
                            {
                                nr.answerHeight = reader.ReadInt32();
                                baseAddress += sizeof(Int32);
                                reader.ReadBytes(12);
                                baseAddress += 12;
                                break;
                            }
                        case 5:
                            CompletionTag completion;
                            {
                                completion.answerHeight = reader.ReadInt32();
                                baseAddress += sizeof(Int32);
                                reader.ReadBytes(12);
                                baseAddress += 12;
                                break;
                            }
                        // Matching reads 12 bytes and skips 4, for the same 16-byte total as the
                        // other branches.
                        case 6:
                            MatchingTag ma;
                            {
                                ma.groupID = reader.ReadInt32();
                                ma.groupBankID = reader.ReadInt32();
                                ma.answer = reader.ReadInt32();
                                baseAddress += 12;
                                reader.ReadBytes(4);
                                baseAddress += sizeof(Int32);
                                break;
                            }
                        // Short answer, problem, essay, bimodal, other and any unknown type all
                        // use this layout: one Int32 followed by 12 skipped bytes.
                        default:
                            ShortAnswerTag sa;
                            {
                                sa.answerHeight = reader.ReadInt32();
                                baseAddress += sizeof(Int32);
                                reader.ReadBytes(12);
                                baseAddress += 12;
                                break;
                            }
                    }
                    // The 100-byte tail holds 5 Int32 offsets, 15 state objective offsets, 4 more
                    // Int32 values, 1 exclude byte and 3 padding bytes: 20 + 60 + 16 + 4 = 100.
                    stringOffset = reader.ReadInt32();
                    difficultyOffset = reader.ReadInt32();
                    referenceOffset = reader.ReadInt32();
                    topicOffset = reader.ReadInt32();
                    textObjectiveOffset = reader.ReadInt32();
                    stateObjectiveOffset = new int[15];
                    for (int j = 0; j < 15; j++)
                    {
                        stateObjectiveOffset[j] = reader.ReadInt32();
                    }
                    notesOffset = reader.ReadInt32();
                    linkOffset = reader.ReadInt32();
                    answerSpace = reader.ReadInt32();
                    points = reader.ReadInt32();
                    excludeFromTest = reader.ReadByte();
                    reader.ReadBytes(3);
                    // A question record is 28 + 16 + 100 = 144 bytes. With the first record at
                    // 1068, the second starts at 1212 and the third at 1356.
                    baseAddress += 100;
                    // Char cursor into stringData that all the string fields share. Each present
                    // field starts reading at the point where the previous one stopped.
                    int co = 0;
                    // The block's length word sits 8 bytes before the stored offset, so any offset
                    // of 8 or less, including 0, means the question has no string block.
                    if ((stringOffset - sizeof(Int32) * 2) > 0)
                    {
                        reader.BaseStream.Seek((stringOffset - sizeof(Int32) * 2), SeekOrigin.Begin);
                        Int32 sData = reader.ReadInt32();
                        // Rejects a char count larger than the bytes left in the stream. The
                        // comparison of chars with bytes only works with one-byte chars.
                        if (sData > reader.BaseStream.Length - reader.BaseStream.Position)
                        {
                            throw new InvalidDataException("Question string block exceeds the bank file size.");
                        }
                        blockSize = sData;
                        UInt16 j;
                        if (sData > 0)
                        {
                            stringData = new string(reader.ReadChars(sData));
                            difficultyString = String.Empty;
                            // Only whether each offset is positive matters here. The strings are
                            // taken in a fixed order: difficulty, reference, topic, text
                            // objective, 15 state objectives, notes, link.
                            if (difficultyOffset > 0)
                            {
                                // The char at co gives the length. The length char and the char
                                // after it are skipped, then up to j chars are copied. With the
                                // chars 3, x, E, a, s, y at the cursor, for example, the result is
                                // "Eas" and co ends 5 further on.
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                // Copying ends after j chars, at a NUL char, or at the end of the
                                // block, whichever comes first, and co is left on the char where
                                // it stopped.
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    difficultyString += stringData[co];
                                }
                            }
                            // Same length-prefixed read as the difficulty string, continuing from
                            // wherever co was left.
                            refString = String.Empty;
                            if (referenceOffset > 0)
                            {
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    refString += stringData[co];
                                }
                            }
                            topicString = String.Empty;
                            if (topicOffset > 0)
                            {
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    topicString += stringData[co];
                                }
                            }
                            textObjectiveString = String.Empty;
                            if (textObjectiveOffset > 0)
                            {
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    textObjectiveString += stringData[co];
                                }
                            }
                            // Allocated fresh for each question. Entries whose offset is zero or
                            // less stay as String.Empty, and they do not move co.
                            stateObjectiveString = new string[15];
                            for (Int32 m = 0; m < 15; m++)
                            {
                                stateObjectiveString[m] = String.Empty;
                                if (stateObjectiveOffset[m] > 0)
                                {
                                    j = Convert.ToUInt16(stringData[co]);
                                    co += 2;
                                    for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                    {
                                        stateObjectiveString[m] += stringData[co];
                                    }
                                }
                            }
                            notesString = String.Empty;
                            if (notesOffset > 0)
                            {
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    notesString += stringData[co];
                                }
                            }
                            linkString = String.Empty;
                            if (linkOffset > 0)
                            {
                                j = Convert.ToUInt16(stringData[co]);
                                co += 2;
                                for (; j > 0 && (co < sData && stringData[co] != 0x00); co++, j--)
                                {
                                    linkString += stringData[co];
                                }
                            }
                        }

                    }
                    // The question body is a formatted block whose length word is 8 bytes before
                    // questionOffset. An offset of 8 or less means there is no body.
                    if ((questionOffset - sizeof(Int32) * 2) > 0)
                    {
                        reader.BaseStream.Seek((questionOffset - sizeof(Int32) * 2), SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                    // The answer block uses the same rule: its length word is at answerOffset
                    // minus 8, and an offset of 8 or less means there is no block.
                    if ((answerOffset - sizeof(Int32) * 2) > 0)
                    {
                        reader.BaseStream.Seek((answerOffset - sizeof(Int32) * 2), SeekOrigin.Begin);
                        ReadWPData(reader);
                    }
                }
                // Narrative records start right after the last question record, at baseAddress.
                // With no questions, that is the end of the header.
                for (Int32 i = 0; i < numNarratives; i++)
                {
                    reader.BaseStream.Seek(baseAddress, SeekOrigin.Begin);
                    narrativeID = reader.ReadInt32();
                    bankID = reader.ReadInt32();
                    // A 26-char name and 2 skipped bytes, between two Int32 values and the Int32
                    // offset: 4 + 4 + 26 + 2 + 4 = 40 bytes.
                    string narrativeName = new string(reader.ReadChars(26));
                    reader.ReadBytes(2);
                    wpNarrativeOffset = reader.ReadInt32();
                    baseAddress = baseAddress + 40;

                    // There is no presence test here, unlike question blocks. An offset below 8
                    // gives a negative absolute seek, which the stream rejects with an exception.
                    reader.BaseStream.Seek((wpNarrativeOffset - sizeof(Int32) * 2), SeekOrigin.Begin);
                    ReadWPData(reader);

                }
                // Matching-group records start after the last narrative. Each is five Int32
                // values, 20 bytes.
                for (Int32 i = 0; i < numMatchingGroups; i++)
                {
                    reader.BaseStream.Seek(baseAddress, SeekOrigin.Begin);
                    matchingGroupID = reader.ReadInt32();
                    bankID = reader.ReadInt32();
                    numChoices = reader.ReadInt32();
                    numColumns = reader.ReadInt32();
                    choicesOffset = reader.ReadInt32();
                    baseAddress = baseAddress + 20;

                    // Each group's choices block is found the same way, at choicesOffset minus 8.
                    reader.BaseStream.Seek((choicesOffset - sizeof(Int32) * 2), SeekOrigin.Begin);
                    ReadWPData(reader);

                }
            }
            catch (Exception x)
            {
                // The bare throw keeps the original stack trace after the message is written to
                // the console.
                Console.WriteLine("Error parsing bank " + x.ToString());
                throw;

            }
        }

        public UInt32 BankId
        {
            get { return bankId; }
        }
        /// <summary>
        /// Returns the 80-char header text, including any NUL padding.
        /// </summary>
        public string Subtitle
        {
            get { return subtitle; }
        }
        #endregion

        #region Private Methods and members

        /// <summary>
        /// Read by ParseEquationText right after a matrix template's 16-byte record. Seven Int32
        /// values, a 26-byte style string, 2 skipped bytes and 26 Int32 positions make 160 bytes.
        /// </summary>
        public struct EquationMatrixTemplateRecord
        {
            public Int32 columnAlign;
            public Int32 rowAlign;
            public Int32 numColumns;
            public Int32 numRows;
            public bool equalColumnWidths;
            public bool equalRowHeights;
            public Int64 lineColor;
            public String lineStyle;
            public Int32[] linePosition;

        }
        /// <summary>
        /// Rebuilds every name table with the same entries as the constructor. Load calls it before
        /// reading any record, so each table ends in its (-1, "") sentinel whenever a lookup runs.
        /// </summary>
        private void InitEquationTemplates()
        {
            _gTemplateName = new EqMapRecord[] 
            {
                new EqMapRecord(0x0000, "fence"),
                new EqMapRecord(0x0001, "radical"),
                new EqMapRecord(0x0002, "subscript"),
                new EqMapRecord(0x0003, "summation"),
                new EqMapRecord(0x0004, "integral"),
                new EqMapRecord(0x0005, "lines"),
                new EqMapRecord(0x0006, "arrows"),
                new EqMapRecord(EQ_TEMPLATE_SETS_PRODUCT,       "product"),
                new EqMapRecord(EQ_TEMPLATE_SETS_COPRODUCT,     "coproduct"),
                new EqMapRecord(EQ_TEMPLATE_SETS_INTERSECTION,  "intersection"),
                new EqMapRecord(EQ_TEMPLATE_SETS_UNION,         "union"),
                new EqMapRecord(-1,                             "")
            };


            _gStyleName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_STYLE_TEXT,          "text"),
                new EqMapRecord(EQ_STYLE_FUNCTION,      "function"),
                new EqMapRecord(EQ_STYLE_VARIABLE,      "variable"),
                new EqMapRecord(EQ_STYLE_LCGREEK,       "lcgreek"),
                new EqMapRecord(EQ_STYLE_UCGREEK,       "ucgreek"),
                new EqMapRecord(EQ_STYLE_SYMBOL,        "symbols"),
                new EqMapRecord(EQ_STYLE_MATRIX_VECTOR, "matrix-vector"),
                new EqMapRecord(EQ_STYLE_NUMBER,        "number"),
                new EqMapRecord(EQ_STYLE_PRIVATE,       "private"),
                new EqMapRecord(EQ_STYLE_GREEK,         "greek"),
                new EqMapRecord(EQ_STYLE_MATH,          "math"),
                new EqMapRecord(-1,                     "")
            };

            _gStyleSize = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "default"),
                new EqMapRecord(EQ_SIZE_FULL, "full"),
                new EqMapRecord(EQ_SIZE_SUBSCRIPT, "subscript"),
                new EqMapRecord(EQ_SIZE_SUBSUBSCRIPT, "small-subscript"),
                new EqMapRecord(EQ_SIZE_SYMBOL, "symbol"),
                new EqMapRecord(EQ_SIZE_SUBSYMBOL, "small-symbol"),
                new EqMapRecord(-1, "")
            };

            _gFenceSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "parentheses"),
                new EqMapRecord(0x0001, "brackets"),
                new EqMapRecord(0x0002, "braces"),
                new EqMapRecord(0x0003, "angle-brackets"),
                new EqMapRecord(0x0004, "vertical-bars"),
                new EqMapRecord(0x0005, "double-vertical-bars"),
                new EqMapRecord(0x0006, "floor-brackets"),
                new EqMapRecord(0x0007, "ceiling-brackets"),
                new EqMapRecord(0x0008, "left-brackets"),
                new EqMapRecord(0x0009, "right-brackets"),
                new EqMapRecord(0x000A, "right-left-brackets"),
                new EqMapRecord(0x000B, "bracket-parenthesis"),
                new EqMapRecord(0x000C, "parenthesis-bracket"),
                new EqMapRecord(0x000D, "over-brace"),
                new EqMapRecord(0x000E, "under-brace"),
                new EqMapRecord(0x000F, "left-parenthesis"),
                new EqMapRecord(0x0010, "right-parenthesis"),
                new EqMapRecord(0x0011, "left-bracket"),
                new EqMapRecord(0x0012, "right-bracket"),
                new EqMapRecord(0x0013, "left-brace"),
                new EqMapRecord(0x0014, "right-brace"),
                new EqMapRecord(0x0015, "left-angle-bracket"),
                new EqMapRecord(0x0016, "right-angle-bracket"),
                new EqMapRecord(0x0017, "left-vertical-bar"),
                new EqMapRecord(0x0018, "right-vertical-bar"),
                new EqMapRecord(0x0019, "left-double-vertical-bar"),
                new EqMapRecord(0x001A, "right-double-vertical-bar"),
                new EqMapRecord(0x001B, "vertical-angle-bracket"),
                new EqMapRecord(0x001C, "angle-vertical-bracket"),
                new EqMapRecord(0x001D, "angle-vertical-angle-bracket"),
                new EqMapRecord(0x001E, "arc-over"),
                new EqMapRecord(-1, "")
            };

            _gRadicalSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "fraction"),
                new EqMapRecord(0x0001, "small-fraction"),
                new EqMapRecord(0x0002, "diagonal-fraction"),
                new EqMapRecord(0x0003, "small-diagonal-fraction"),
                new EqMapRecord(0x0004, "slash-fraction"),
                new EqMapRecord(0x0005, "square-root"),
                new EqMapRecord(0x0006, "nth-root"),
                new EqMapRecord(0x0007, "division"),
                new EqMapRecord(0x0008, "division-quotient"),
                new EqMapRecord(-1, "")
            };

            _gSubscriptSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "superscript"),
                new EqMapRecord(0x0001, "subscript"),
                new EqMapRecord(0x0002, "super-subscript"),
                new EqMapRecord(0x0003, "left-superscript"),
                new EqMapRecord(0x0004, "left-subscript"),
                new EqMapRecord(0x0005, "left-super-subscript"),
                new EqMapRecord(0x0006, "overscript"),
                new EqMapRecord(0x0007, "underscript"),
                new EqMapRecord(0x0008, "over-underscript"),
                new EqMapRecord(0x0009, "large-superscript"),
                new EqMapRecord(0x000A, "large-subscript"),
                new EqMapRecord(0x000B, "large-super-subscript"),
                new EqMapRecord(0x000C, "large-overscript"),
                new EqMapRecord(0x000D, "large-underscript"),
                new EqMapRecord(0x000E, "large-over-underscript"),
                new EqMapRecord(-1, "")
            };

            _gSummationSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "none"),
                new EqMapRecord(0x0001, "underscript"),
                new EqMapRecord(0x0002, "over-underscript"),
                new EqMapRecord(0x0003, "subscript"),
                new EqMapRecord(0x0004, "super-subscript"),
                new EqMapRecord(-1, ""),
            };

            _gIntegralSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "indefinite"),
                new EqMapRecord(0x0001, "over-underscript"),
                new EqMapRecord(0x0002, "super-subscript"),
                new EqMapRecord(0x0003, "underscript"),
                new EqMapRecord(0x0004, "subscript"),
                new EqMapRecord(0x0005, "double"),
                new EqMapRecord(0x0006, "double-underscript"),
                new EqMapRecord(0x0007, "double-subscript"),
                new EqMapRecord(0x0008, "triple"),
                new EqMapRecord(0x0009, "triple-underscript"),
                new EqMapRecord(0x000A, "triple-subscript"),
                new EqMapRecord(0x000B, "contour"),
                new EqMapRecord(0x000C, "contour-underscript"),
                new EqMapRecord(0x000D, "contour-subscript"),
                new EqMapRecord(0x000E, "area"),
                new EqMapRecord(0x000F, "area-underscript"),
                new EqMapRecord(0x0010, "area-subscript"),
                new EqMapRecord(0x0011, "volume"),
                new EqMapRecord(0x0012, "volume-underscript"),
                new EqMapRecord(0x0013, "volume-subscript"),
                new EqMapRecord(-1, ""),
            };

            _gLineSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "single"),
                new EqMapRecord(0x0001, "double"),
                new EqMapRecord(0x0002, "under-single"),
                new EqMapRecord(0x0003, "under-double"),
                new EqMapRecord(-1, "")
            };

            _gArrowSubType = new EqMapRecord[]
            {
                new EqMapRecord(0x0000, "under-right"),
                new EqMapRecord(0x0001, "under-left"),
                new EqMapRecord(0x0002, "under-both"),
                new EqMapRecord(0x0003, "over-right"),
                new EqMapRecord(0x0004, "over-left"),
                new EqMapRecord(0x0005, "over-both"),
                new EqMapRecord(0x0006, "small-right"),
                new EqMapRecord(0x0007, "small-both"),
                new EqMapRecord(-1, "")
            };

            _gAccentName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_EMBELL_STRIKE_THRU,     "strike-thru"),
                new EqMapRecord(EQ_EMBELL_SLASH,           "slash"),
                new EqMapRecord(EQ_EMBELL_PRIME,           "prime"),
                new EqMapRecord(EQ_EMBELL_DOUBLE_PRIME,    "double-prime"),
                new EqMapRecord(EQ_EMBELL_TRIPLE_PRIME,    "triple-prime"),
                new EqMapRecord(EQ_EMBELL_STAR,            "star"),
                new EqMapRecord(EQ_EMBELL_DOT,             "dot"),
                new EqMapRecord(EQ_EMBELL_DOUBLE_DOT,      "double-dot"),
                new EqMapRecord(EQ_EMBELL_TRIPLE_DOT,      "triple-dot"),
                new EqMapRecord(EQ_EMBELL_OVERBAR,         "overbar"),
                new EqMapRecord(EQ_EMBELL_HAT,             "hat"),
                new EqMapRecord(EQ_EMBELL_TILDE,           "tilde"),
                new EqMapRecord(EQ_EMBELL_RIGHT_ARROW,     "right-arrow"),
                new EqMapRecord(EQ_EMBELL_LEFT_ARROW,      "left-arrow"),
                new EqMapRecord(EQ_EMBELL_BOTH_ARROW,      "both-arrow"),
                new EqMapRecord(EQ_EMBELL_RIGHT_HARPOON,   "right-harpoon"),
                new EqMapRecord(EQ_EMBELL_LEFT_HARPOON,    "left-harpoon"),
                new EqMapRecord(EQ_EMBELL_FROWN,           "frown"),
                new EqMapRecord(EQ_EMBELL_SMILE,           "smile"),
                new EqMapRecord(EQ_EMBELL_BACK_PRIME,      "back-prime"),
                new EqMapRecord(EQ_EMBELL_QUESTION_MARK,   "question-mark"),
                new EqMapRecord(-1, "")
            };

            _gSpaceName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_CODE_ZERO_SPACE,     "zero"),
                new EqMapRecord(EQ_CODE_POINT_SPACE,    "point"),
                new EqMapRecord(EQ_CODE_THIN_SPACE,     "thin"),
                new EqMapRecord(EQ_CODE_THICK_SPACE,    "thick"),
                new EqMapRecord(EQ_CODE_EM_SPACE,       "em"),
                new EqMapRecord(-1, "")
            };

            _gAlignmentName = new EqMapRecord[] 
            {
                new EqMapRecord(EQ_ALIGN_LEFT,      "left"),
                new EqMapRecord(EQ_ALIGN_CENTER,    "center"),
                new EqMapRecord(EQ_ALIGN_RIGHT,     "right"),
                new EqMapRecord(EQ_ALIGN_EQUALS,    "equals"),
                new EqMapRecord(EQ_ALIGN_DECIMAL,   "decimal"),
                new EqMapRecord(-1,                 "")
            };


            _gVAlignmentName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_ALIGN_TOP,       "top"),
                new EqMapRecord(EQ_ALIGN_BASELINE,  "baseline"),
                new EqMapRecord(EQ_ALIGN_BOTTOM,    "bottom"),
                new EqMapRecord(-1,                 "")
            };

            _gMatrixBorderName = new EqMapRecord[]
            {
                new EqMapRecord(EQ_MATRIX_LINE_SINGLE, "single"),
                new EqMapRecord(EQ_MATRIX_LINE_DOUBLE, "double"),
                new EqMapRecord(EQ_MATRIX_LINE_DASHED, "dashed"),
                new EqMapRecord(EQ_MATRIX_LINE_DOTTED, "dotted"),
                new EqMapRecord(-1, "")
            };

            _gPrefFontName = new EqMapRecord[]
            {
                new EqMapRecord(0x0000,     "text"),
                new EqMapRecord(0x0001,     "function"),
                new EqMapRecord(0x0002,     "variable"),
                new EqMapRecord(0x0003,     "greek-lc"),
                new EqMapRecord(0x0004,     "greek-uc"),
                new EqMapRecord(0x0005,     "symbol"),
                new EqMapRecord(0x0006,     "matrix-vector"),
                new EqMapRecord(0x0007,     "numeric"),
                new EqMapRecord(-1,         "")
            };

            _gPrefSizeName = new EqMapRecord[]
            {
                new EqMapRecord(0x0000,     "full"),
                new EqMapRecord(0x0001,     "subscript"),
                new EqMapRecord(0x0002,     "small-subscript"),
                new EqMapRecord(0x0003,     "symbol"),
                new EqMapRecord(0x0004,     "small-symbol"),
                new EqMapRecord(-1,         "")
            };
        }

        /// <summary>
        /// Reads one length-prefixed formatted block from the reader's current position. The block
        /// goes through Encrypt, its 56-byte packed header is decoded, section starts are computed
        /// for the narrow or wide layout, and each object record is walked, with each object's data
        /// block passed to a type-specific parser. The reader ends just past the block.
        /// </summary>
        private void ReadWPData(BinaryReader reader)
        {
            // One 4-byte buffer is reused for every header word and every object record word.
            Byte[] buf = new byte[4];
            Byte[] tempbuf = null;
            // The length counts its own 4-byte word, so a value of 104 means 100 more bytes
            // follow.
            Int64 blockSize = reader.ReadInt32();
            // Values below 4 are rejected, and so is any block that would run past the end of the
            // stream, before anything is allocated.
            if (blockSize < 4 || blockSize - 4 > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException("Formatted content block size exceeds the bank file size.");
            }
            Byte[] data = reader.ReadBytes((Int32)(blockSize - 4));
            // All later reads use the array that Encrypt returns, not the bytes taken from the
            // file.
            data = Encrypt(data);
            // Position 0 in ms is byte 4 of the packed record, because the length word is not part
            // of data. That is why every record offset below is reduced by 4 before a seek.
            MemoryStream ms = new MemoryStream(data);
            WPPackedRecord rec;
            {
                rec.WPblockSize = blockSize;
                ms.Read(buf, 0, 4);
                rec.dataVersion = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.textLength = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numRulers = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numRulerData = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numStyles = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numStyleData = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numFontNames = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numStyleSheets = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numSections = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numTables = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numCells = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                rec.numObjects = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                // A positive thirteenth word chooses the wide layout, with two-byte text and
                // 66-byte font names.
                rec.wideChars = BitConverter.ToInt32(buf, 0) > 0;
                ms.Read(buf, 0, 4);
                rec.contentFlags = BitConverter.ToInt32(buf, 0);
            }
            // Section starts are counted from the length word: 4 bytes of length plus 56 of header
            // put the text at 60.
            Int64 wpTextBufferStart = 60;
            // Text takes textLength + 1 bytes, the extra byte being its NUL. With textLength 9,
            // one record of each kind up to font names, and nothing after, the rulers start at 70,
            // ruler data at 82, styles at 250, style data at 262, font names at 286, and sections,
            // tables, cells and objects all at 319.
            Int64 rulerBufferStart = wpTextBufferStart + (rec.textLength + 1);
            Int64 rulerDataBufferStart = rulerBufferStart + (rec.numRulers * 12);
            Int64 styleBufferStart = rulerDataBufferStart + (rec.numRulerData * 168);
            Int64 styleDataBufferStart = styleBufferStart + (rec.numStyles * 12);
            Int64 fontNameBufferStart = styleDataBufferStart + (rec.numStyleData * 24);
            Int64 styleSheetBufferStart = fontNameBufferStart + (rec.numFontNames * 33);
            Int64 sectionBufferStart = styleSheetBufferStart + (rec.numStyleSheets * 60);
            Int64 tableBufferStart = sectionBufferStart + (rec.numSections * 144);
            Int64 cellBufferStart = tableBufferStart + (rec.numTables * 20);
            Int64 objectBufferStart = cellBufferStart + (rec.numCells * 52);
            // This local, 60, is the text start in both layouts, and it hides the stringData field
            // inside this method.
            Int64 stringData = 60;
            // In the wide chain each variable holds the start of the section after the one its
            // name says, so cellBufferStart16 is where the object records begin. With textLength 9
            // and all counts 0 it is 60 + 20 = 80.
            Int64 wpTextBufferStart16 = stringData + ((rec.textLength + 1) * 2);
            Int64 rulerBufferStart16 = wpTextBufferStart16 + (rec.numRulers * 12);
            Int64 rulerDataBufferStart16 = rulerBufferStart16 + (rec.numRulerData * 168);
            Int64 styleBufferStart16 = rulerDataBufferStart16 + (rec.numStyles * 12);
            Int64 styleDataBufferStart16 = styleBufferStart16 + (rec.numStyleData * 24);
            Int64 fontNameBufferStart16 = styleDataBufferStart16 + (rec.numFontNames * 66);
            Int64 styleSheetBufferStart16 = fontNameBufferStart16 + (rec.numStyleSheets * 60);
            Int64 sectionBufferStart16 = styleSheetBufferStart16 + (rec.numSections * 144);
            Int64 tableBufferStart16 = sectionBufferStart16 + (rec.numTables * 20);
            Int64 cellBufferStart16 = tableBufferStart16 + (rec.numCells * 52);
            // Seeks to position 56, the first text byte in ms.
            ms.Seek(stringData - 4, SeekOrigin.Begin);
            // Takes up to 1000 bytes from the text start. If the block is shorter, the rest of the
            // buffer stays zero.
            tempbuf = new byte[1000];
            ms.Read(tempbuf, 0, 1000);
            string temp = ConvertByteArrayToString(tempbuf);
            // Each object record is 72 bytes, so the count can be at most the block length divided
            // by 72. A 720-byte block allows at most 10 objects.
            if (rec.numObjects < 0 || rec.numObjects > ms.Length / 72)
            {
                throw new InvalidDataException("Object count exceeds the formatted content block size.");
            }
            WPObjectRecord[] objBuff = new WPObjectRecord[rec.numObjects];
            // The record start is moved back by 4 into ms coordinates, which puts it at 76 in the
            // wide example and 315 in the narrow one.
            ms.Seek((rec.wideChars ? cellBufferStart16 : objectBufferStart) - 4, SeekOrigin.Begin);
            string[] evFieldRecords = new String[rec.numObjects];
            // Records are read one after another. Each read takes 4 bytes and moves ms forward, so
            // the order of the assignments follows the record layout.
            for (Int32 i = 0; i < rec.numObjects; i++)
            {
                ms.Read(buf, 0, 4);
                objBuff[i].beginPos = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].frameRect.left = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].frameRect.top = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].frameRect.right = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].frameRect.bottom = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].margins.left = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].margins.top = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].margins.right = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].margins.bottom = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].flags = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].objType = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].baseLine = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].minWidth = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].minHeight = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].maxWidth = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].maxHeight = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                objBuff[i].ObjectProc = BitConverter.ToInt32(buf, 0);
                ms.Read(buf, 0, 4);
                // Read as unsigned, so the "> 4" test below also treats any value whose top bit is
                // set as a data position.
                objBuff[i].objectData = BitConverter.ToUInt32(buf, 0);
                // Saves the position just past this 72-byte record, so that the next record can be
                // read in sequence after the data block is parsed.
                Int32 position = (Int32)ms.Position;
                if (objBuff[i].objectData > 4)
                {
                    WPOBJCONVERT objConvert;
                    {
                        // The object's data block starts with its own Int32 length word at
                        // objectData minus 4 in ms coordinates.
                        ms.Seek((Int64)objBuff[i].objectData - 4, SeekOrigin.Begin);
                        ms.Read(buf, 0, 4);
                        Int64 objBlockSize = BitConverter.ToInt32(buf, 0);
                        // Rejects a negative size, and any size that would run past the end of ms,
                        // before the byte array is allocated.
                        if (objBlockSize < 0 || objBlockSize > ms.Length - ms.Position)
                        {
                            throw new InvalidDataException("Object block size exceeds the formatted content block size.");
                        }
                        objConvert.oldBlock = new byte[objBlockSize];
                        ms.Read(objConvert.oldBlock, 0, (Int32)objBlockSize);
                    }
                    // Objects of the user, field, hyperlink and label types, and unknown types,
                    // get no further parsing.
                    switch (objBuff[i].objType)
                    {
                        case OBJTYPE_USER:
                            break;
                        case OBJTYPE_PICTURE:
                            ParseEVPictureObject(objConvert.oldBlock);
                            break;
                        case OBJTYPE_FIELD:
                            break;
                        case OBJTYPE_HYPERLINK:
                            break;
                        case OBJTYPE_VARIABLE:
                            // A variable object's whole data block becomes its string, stored at
                            // the same index as the object.
                            evFieldRecords[i] = ConvertByteArrayToString(objConvert.oldBlock);
                            break;
                        case OBJTYPE_LABEL:
                            break;
                        case OBJTYPE_GRAPH:
                        case OBJTYPE_GRAPH5:
                            ParseEVGraphObject(objConvert.oldBlock);
                            break;
                        case OBJTYPE_EQUATION:
                        case OBJTYPE_EQUATION5:
                            ParseEVEquationObject(objConvert.oldBlock);
                            break;
                        default:
                            //just eating the errors
                            break;
                    }
                    // Goes back to the saved record end. Without this the next object record would
                    // be read from inside this object's data.
                    ms.Seek(position, SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Reads a picture object's data block: a 16-byte header, optional alt text, a 40-byte
        /// bitmap header, 3 skipped bytes, and then biSizeImage bytes of image data. The values are
        /// held in locals that are dropped when it returns.
        /// </summary>
        private void ParseEVPictureObject(Byte[] EVPictureBlock)
        {
            MemoryStream ms = new MemoryStream(EVPictureBlock);
            Byte[] data;
            String altText;
            WPPictureRecord pict;
            // Start of the bitmap header when there is no alt text. Alt text moves it further
            // along.
            Int32 offsetWPPictureRecord = 12;//12 bytes from begining to get to the start of the struct
            Int64 dataSizeBytes = 0;

            // The five header fields take bytes 0 to 15: 2 + 2 + 4 + 4 + 4.
            data = new byte[2];
            ms.Read(data, 0, 2);
            pict.formatType = BitConverter.ToInt16(data, 0);
            data = new byte[2];
            ms.Read(data, 0, 2);
            pict.formatFlags = BitConverter.ToInt16(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.idealWidth = BitConverter.ToInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.idealHeight = BitConverter.ToInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.dataSize = BitConverter.ToInt32(data, 0);
            // Only when bit 0 is set is dataSize used, as the byte length of alt text stored at
            // offset 16.
            if ((pict.formatFlags & 1) > 0)//has alt text 
            {
                dataSizeBytes = pict.dataSize;
                // A negative length, or alt text that would run past the block end, is rejected
                // before the array is allocated.
                if (dataSizeBytes < 0 || dataSizeBytes > ms.Length - 16)
                {
                    throw new InvalidDataException("Picture alternate text size exceeds the picture block size.");
                }
                ms.Seek(16, SeekOrigin.Begin);
                data = new byte[dataSizeBytes];
                ms.Read(data, 0, (int)dataSizeBytes);
                altText = ConvertByteArrayToString(data);
                // With dataSize 10 the alt text covers bytes 16 to 25 and the bitmap header starts
                // at 12 + 10 + 4 = 26.
                offsetWPPictureRecord += (Int32)(dataSizeBytes + 4);//len in bytes + dword for number of bytes
            }
            // Moves to 12, or to the position just after the alt text, before reading the 40 bytes
            // of bitmap header fields.
            ms.Seek(offsetWPPictureRecord, SeekOrigin.Begin);//jump to PDIB
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biSize = BitConverter.ToUInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biWidth = BitConverter.ToInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biHeight = BitConverter.ToInt32(data, 0);
            data = new byte[2];
            ms.Read(data, 0, 2);
            pict.pDIB.biPlanes = BitConverter.ToUInt16(data, 0);
            data = new byte[2];
            ms.Read(data, 0, 2);
            pict.pDIB.biBitCount = BitConverter.ToUInt16(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biCompression = BitConverter.ToUInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biSizeImage = BitConverter.ToUInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biXPelsPerMeter = BitConverter.ToInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biYPelsPerMeter = BitConverter.ToInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biClrUsed = BitConverter.ToUInt32(data, 0);
            data = new byte[4];
            ms.Read(data, 0, 4);
            pict.pDIB.biClrImportant = BitConverter.ToUInt32(data, 0);
            // Skips 3 bytes after the 40-byte header. They are read into the 4-byte array and not
            // used.
            ms.Read(data, 0, 3);
            // Math.Max keeps the limit at 0 when the position is past the end. A negative long
            // cast to UInt64 would become huge and let any size through.
            if (pict.pDIB.biSizeImage > (UInt64)Math.Max(0, ms.Length - ms.Position))
            {
                throw new InvalidDataException("Picture image size exceeds the picture block size.");
            }
            // Reads exactly biSizeImage bytes of image data, a count already limited to the bytes
            // left in the block.
            data = new byte[(pict.pDIB.biSizeImage)];
            ms.Read(data, 0, (Int32)pict.pDIB.biSizeImage);
        }

        /// <summary>
        /// Reads an equation object's data block. An Int32 text length is followed by a 28-byte
        /// header at 4, the text at 32, an equation size word after the text, then the preference
        /// block. ParseEquationText walks the text, and the nine preference font names are resolved
        /// by offset.
        /// </summary>
        private void ParseEVEquationObject(Byte[] EqBlock)
        {
            MemoryStream ms = new MemoryStream(EqBlock);
            Byte[] data, tempBuf;

            data = new byte[4];
            ms.Read(data, 0, 4);
            // Length of the equation text area. It also decides where the equation size word sits
            // and where the preference block starts.
            Int32 dataSizeStringBytes = BitConverter.ToInt32(data, 0);
            if (dataSizeStringBytes < 0 || dataSizeStringBytes > ms.Length)
            {
                throw new InvalidDataException("Equation text size exceeds the equation block size.");
            }
            // With a text length of 40, the equation size word sits at bytes 44 to 47.
            Int32 offsetEquationBytes = sizeof(Int32) + dataSizeStringBytes;
            ms.Seek(offsetEquationBytes, SeekOrigin.Begin);
            ms.Read(data, 0, 4);
            Int32 dataSizeEquationBytes = BitConverter.ToInt32(data, 0);
            // The 28-byte header starts at 4 and ends at 32, where the text starts.
            Int32 textOffset = 32;
            ms.Seek(textOffset, SeekOrigin.Begin);
            // A copy of the text bytes. ParseEquationText reads codes from this copy and numeric
            // records from ms.
            tempBuf = new byte[dataSizeStringBytes];
            ms.Read(tempBuf, 0, dataSizeStringBytes);
            String result = ConvertByteArrayToString(tempBuf);

            // 244 equals the bytes of the fixed numeric preference fields read below: 19×4 + 5×4 +
            // 9×16 + 4.
            Int32 eqTotalSize = dataSizeEquationBytes - 244;
            // Goes back to byte 4 to read the header that the two earlier reads jumped past.
            ms.Seek(4, SeekOrigin.Begin);
            data = new byte[4];
            ms.Read(data, 0, 4);
            EquationPackedHeaderRecord hdr;
            {
                hdr.size = BitConverter.ToInt32(data, 0);
                ms.Read(data, 0, 4);
                hdr.textLength = BitConverter.ToInt32(data, 0);
                ms.Read(data, 0, 4);
                hdr.numPiles = BitConverter.ToInt32(data, 0);
                ms.Read(data, 0, 4);
                hdr.numSlots = BitConverter.ToInt32(data, 0);
                ms.Read(data, 0, 4);
                hdr.numTemplates = BitConverter.ToInt32(data, 0);
                ms.Read(data, 0, 4);
                hdr.numStyles = BitConverter.ToInt32(data, 0);
                // Only 2 bytes go into the 4-byte array. ToInt16 uses just those two, so the bytes
                // left over from the previous read do not matter.
                ms.Read(data, 0, 2);
                hdr.alignment = BitConverter.ToInt16(data, 0);
                ms.Read(data, 0, 2);
                hdr.numVariables = BitConverter.ToInt16(data, 0);
            }
            Int32 i = 0;
            // Starts with index 0 in tempBuf paired with position 32 in ms, so that code bytes and
            // their records stay aligned.
            ParseEquationText(ms, tempBuf, i, textOffset);
            // The preference block starts after the 4-byte text length, the text, and the 4-byte
            // equation size word: position n + 8 for a text length of n.
            ms.Seek(dataSizeStringBytes + sizeof(Int32) * 2, SeekOrigin.Begin);
            EqPackedPrefRecord pref;
            {
                pref.defaultSpacing = new Int32[19];
                for (Int32 j = 0; j < 19; j++)
                {
                    data = new byte[sizeof(Int32)];
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultSpacing[j] = BitConverter.ToInt32(data, 0);
                }
                pref.defaultSize = new Int32[5];
                for (Int32 j = 0; j < 5; j++)
                {
                    data = new byte[sizeof(Int32)];
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultSize[j] = BitConverter.ToInt32(data, 0);
                }
                // Nine style records of four Int32 values each. isBold and isItalic are true only
                // for positive words.
                pref.defaultStyleData = new EqPackedStyleDataRecord[9];
                for (Int32 j = 0; j < 9; j++)
                {
                    data = new byte[sizeof(Int32)];
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultStyleData[j].nameOffset = BitConverter.ToInt32(data, 0);
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultStyleData[j].charSet = BitConverter.ToInt32(data, 0);
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultStyleData[j].isBold = BitConverter.ToInt32(data, 0) > 0;
                    ms.Read(data, 0, sizeof(Int32));
                    pref.defaultStyleData[j].isItalic = BitConverter.ToInt32(data, 0) > 0;
                }
                data = new byte[4];
                ms.Read(data, 0, 4);
                pref.defaultZoom = BitConverter.ToInt32(data, 0);
                // 288 bytes of font names, converted to one string that the nameOffset values
                // index into.
                data = new byte[288];
                ms.Read(data, 0, 288);
                pref.fontName = ConvertByteArrayToString(data);
            }
            String[] fontStyles = new String[9];
            for (Int32 a = 0; a < 9; a++)
            {
                // Substring throws ArgumentOutOfRangeException when a nameOffset is negative or
                // larger than the converted string's length.
                fontStyles[a] = GetString(pref.fontName.Substring(pref.defaultStyleData[a].nameOffset));
            }
        }

        /// <summary>
        /// Walks one slot of equation text until its zero terminator. index in EquationText and
        /// textOffset in msEq move forward together, and the method returns the number of bytes
        /// consumed, terminator included. Templates call ParseEquationPile, which calls back into
        /// this method for each nested slot.
        /// </summary>
        private Int32 ParseEquationText(MemoryStream msEq, Byte[] EquationText, Int32 index, Int32 textOffset)
        {
            // Start position, used to turn the final textOffset into a byte count.
            Int32 lastOffset = textOffset;
            EqMapRecord[] map;
            Boolean ln = false;
            Byte[] data;
            Int32 unknownCharCtr = 0;
            while (!ln)
            {
                // A control code ends any run of ordinary characters, so the run counter goes back
                // to zero before the code is handled.
                if (EquationText[index] == EQ_CODE_END_OF_SLOT || EquationText[index] == EQ_CODE_TEMPLATE ||
                       EquationText[index] == EQ_CODE_VARIABLE || EquationText[index] == EQ_CODE_SHAPE ||
                       EquationText[index] == EQ_CODE_STYLECHANGE || EquationText[index] == EQ_CODE_CARRIAGE_RETURN)
                {
                    if (unknownCharCtr > 0)
                    {
                        unknownCharCtr = 0;
                    }
                }
                EquationPackedStyleRecord style;
                Int32 tID, sID;
                switch (EquationText[index])
                {
                    // A style change consumes 13 bytes: the code byte and a 12-byte style record
                    // read from msEq.
                    case EQ_CODE_STYLECHANGE:
                        index++;
                        textOffset++;
                        Int32 offsetFromWordSize = sizeof(Int32) * 3;
                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        data = new byte[4];
                        msEq.Read(data, 0, 4);
                        style.masterDataIndex = BitConverter.ToInt32(data, 0);
                        msEq.Read(data, 0, 4);
                        style.overrideDataIndex = BitConverter.ToInt32(data, 0);
                        msEq.Read(data, 0, 4);
                        style.size = BitConverter.ToInt32(data, 0);
                        // Adds the 12 record bytes to both cursors, after the code byte was added
                        // to both above.
                        index += offsetFromWordSize;
                        textOffset += offsetFromWordSize;
                        break;
                    // The code byte is followed by a 16-byte template record and extraInfoSize
                    // extra bytes, then numPiles nested piles.
                    case EQ_CODE_TEMPLATE:
                        index++;
                        textOffset++;
                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        data = new byte[4];
                        msEq.Read(data, 0, 4);
                        EquationPackedTemplateRecord tpl;
                        {
                            tpl.defaultSize = BitConverter.ToInt32(data, 0);
                            msEq.Read(data, 0, 4);
                            tpl.numPiles = BitConverter.ToInt32(data, 0);
                            msEq.Read(data, 0, 4);
                            tpl.templateType = BitConverter.ToInt32(data, 0);
                            msEq.Read(data, 0, 4);
                            tpl.extraInfoSize = BitConverter.ToInt32(data, 0);
                        }
                        // Rejects a negative extra size, or one larger than the whole block,
                        // before the cursors are moved by it.
                        if (tpl.extraInfoSize < 0 || tpl.extraInfoSize > msEq.Length)
                        {
                            throw new InvalidDataException("Equation template size exceeds the equation block size.");
                        }
                        // Splits the type word in two. 0x00030001 gives template 1, "radical", and
                        // subtype 3, which _gRadicalSubType names "small-diagonal-fraction".
                        tID = (Int32)(tpl.templateType & 0xFFFF);
                        sID = (Int32)(tpl.templateType >> 16 & 0xFFFF);
                        switch (tID)
                        {
                            case EQ_TEMPLATE_FENCE:
                                map = _gFenceSubType;
                                break;
                            case EQ_TEMPLATE_RADICAL:
                                map = _gRadicalSubType;
                                break;
                            case EQ_TEMPLATE_SUBSCRIPT:
                                map = _gSubscriptSubType;
                                break;
                            case EQ_TEMPLATE_SUMMATION:
                                map = _gSummationSubType;
                                break;
                            case EQ_TEMPLATE_INTEGRAL:
                                map = _gIntegralSubType;
                                break;
                            case EQ_TEMPLATE_LINES:
                                map = _gLineSubType;
                                break;
                            case EQ_TEMPLATE_ARROWS:
                                map = _gArrowSubType;
                                break;
                            // The matrix fields are read from right after the 16-byte template
                            // record. These 160 bytes do not move textOffset, so extraInfoSize has
                            // to cover them.
                            case EQ_TEMPLATE_MATRIX:
                                map = null;
                                EquationMatrixTemplateRecord matTpl;
                                {
                                    data = new byte[4];
                                    msEq.Read(data, 0, 4);
                                    matTpl.columnAlign = BitConverter.ToInt32(data, 0);
                                    msEq.Read(data, 0, 4);
                                    matTpl.rowAlign = BitConverter.ToInt32(data, 0);
                                    msEq.Read(data, 0, 4);
                                    matTpl.numColumns = BitConverter.ToInt32(data, 0);
                                    msEq.Read(data, 0, 4);
                                    matTpl.numRows = BitConverter.ToInt32(data, 0);
                                    msEq.Read(data, 0, 4);
                                    matTpl.equalColumnWidths = BitConverter.ToInt32(data, 0) > 0;
                                    msEq.Read(data, 0, 4);
                                    matTpl.equalRowHeights = BitConverter.ToInt32(data, 0) > 0;
                                    msEq.Read(data, 0, 4);
                                    matTpl.lineColor = BitConverter.ToInt32(data, 0);
                                    // A 26-byte line style string, then 2 skipped bytes, then 26
                                    // Int32 line positions.
                                    data = new byte[26];
                                    msEq.Read(data, 0, 26);
                                    matTpl.lineStyle = ConvertByteArrayToString(data);
                                    data = new byte[2];
                                    msEq.Read(data, 0, 2);
                                    matTpl.linePosition = new Int32[26];
                                    for (Int32 a = 0; a < 26; a++)
                                    {
                                        data = new byte[sizeof(Int32)];
                                        msEq.Read(data, 0, sizeof(Int32));
                                        matTpl.linePosition[a] = BitConverter.ToInt32(data, 0);
                                    }
                                }
                                break;
                            default:
                                map = null;
                                break;
                        }
                        // Moves both cursors past the template record and its extra bytes to where
                        // the first pile begins.
                        textOffset += tpl.extraInfoSize + (sizeof(Int32) * 4);
                        index += tpl.extraInfoSize + (sizeof(Int32) * 4);
                        String templateName, specificName;
                        // Matrix templates are not named. For the other ids a null map gives a
                        // null subtype name, because _LookupNameFromID checks for null.
                        if (tID != EQ_TEMPLATE_MATRIX)
                        {
                            templateName = _LookupNameFromID(_gTemplateName, tID);
                            specificName = _LookupNameFromID(map, sID);
                        }
                        Int32 pileSize = 0;
                        // Piles are numbered from 1, and each returns its own size, which moves
                        // both cursors to the next pile.
                        for (Int32 p = 1; p <= tpl.numPiles; p++)
                        {
                            pileSize = ParseEquationPile(msEq, EquationText, index, textOffset, p);
                            textOffset += pileSize;
                            index += pileSize;
                        }
                        continue;
                    // The terminator counts as one consumed byte and ends the loop. index is not
                    // advanced because nothing more is read.
                    case EQ_CODE_END_OF_SLOT:
                        textOffset++;
                        ln = true;//ln=terminating null
                        continue;
                    // A variable is the code byte followed by a NUL-terminated name of at most 256
                    // bytes. The name "x", for example, moves both cursors by 3.
                    case EQ_CODE_VARIABLE:
                        textOffset++;
                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        data = new byte[256];//[EQ_PREF_STRLEN]
                        msEq.Read(data, 0, 256);//EQ_PREF_STRLEN
                        String accentName = GetString(ConvertByteArrayToString(data));
                        // The name length plus 1 for its NUL. Together with the index++ below and
                        // the earlier textOffset++, both cursors move by length + 2.
                        Int32 offset = accentName.Length + 1;
                        textOffset += offset;
                        index += offset;
                        index++;
                        continue;
                    // A shape is the code byte plus an Int32 shape type, so both cursors move by
                    // 5. index gets 1 + (5 - 1).
                    case EQ_CODE_SHAPE:
                        Int32 shapeStart = textOffset;
                        textOffset++;
                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        data = new byte[4];
                        msEq.Read(data, 0, sizeof(Int32));
                        Int32 shapeType = BitConverter.ToInt32(data, 0);
                        textOffset += sizeof(Int32);
                        index++;
                        index += textOffset - shapeStart - 1;
                        continue;
                    case EQ_CODE_CARRIAGE_RETURN:
                        index++;
                        textOffset++;
                        continue;
                    // Any other byte is an ordinary character: it is counted and both cursors move
                    // by one.
                    default:
                        unknownCharCtr++;
                        textOffset++;
                        index++;
                        continue;
                }
            }
            // For a template with one pile holding "a" and no extra bytes, followed by a
            // terminator, the result is 1 + 16 + 6 + 1 = 24.
            return (textOffset - lastOffset);
        }
        /// <summary>
        /// Skips a pile's 4-byte header and parses the single slot that follows it. The return
        /// value is 4 plus the slot's bytes, so a pile holding "a" and its terminator returns 6.
        /// </summary>
        private Int32 ParseEquationPile(MemoryStream msEq, Byte[] EquationText, Int32 index, Int32 textOffset, Int32 i)
        {
            Int32 lastLoc = textOffset;
            textOffset += sizeof(Int32);
            index += sizeof(Int32);
            textOffset += ParseEquationText(msEq, EquationText, index, textOffset);
            return (textOffset - lastLoc);
        }

        /// <summary>
        /// Scans map in order and returns the name of the first entry whose id matches. The scan
        /// stops at the first empty name, so entries placed after a sentinel are never found. A
        /// null map, or an id with no entry, gives null; _gLineSubType with id 2 gives
        /// "under-single", with id 7 null.
        /// </summary>
        private String _LookupNameFromID(EqMapRecord[] map, Int32 id)
        {
            for (int i = 0; map != null && i < map.Length && !String.IsNullOrEmpty(map[i].name); i++)
            {
                if (map[i].id == id)
                {
                    return map[i].name;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads a graph object's data block: a header with coordinates, two axes and display
        /// values, then numEquations equation records starting at 328. Each record has an 80-byte
        /// common part and type-specific data, and reads that run off the block end return fewer
        /// bytes without throwing.
        /// </summary>
        private void ParseEVGraphObject(Byte[] GraphBlock)
        {
            // eqSize remembers where the current record, or its bitmap header, starts, so the
            // picture case can seek back to it.
            Int64 eqSize = 0, eqGraphSize = 328;//328 size of WWEvGraph struct, Byte-aligned to 332 in the databank
            MemoryStream ms = new MemoryStream(GraphBlock);
            WPGraphPtrW[] src = new WPGraphPtrW[1];
            // Four 8-byte coordinate strings and three Int32 values take the first 44 bytes.
            Byte[] buff = new byte[8];
            ms.Read(buff, 0, 8);
            src[0].centerX = ConvertByteArrayToString(buff);
            ms.Read(buff, 0, 8);
            src[0].centerY = ConvertByteArrayToString(buff);
            ms.Read(buff, 0, 8);
            src[0].minX = ConvertByteArrayToString(buff);
            ms.Read(buff, 0, 8);
            src[0].minY = ConvertByteArrayToString(buff);
            buff = new byte[sizeof(Int32)];
            ms.Read(buff, 0, sizeof(Int32));
            src[0].graphType = BitConverter.ToInt32(buff, 0);
            ms.Read(buff, 0, sizeof(Int32));
            src[0].numEquations = BitConverter.ToInt32(buff, 0);
            ms.Read(buff, 0, sizeof(Int32));
            src[0].flags = BitConverter.ToInt32(buff, 0);
            // Each axis is 104 bytes: 4 skipped, label 9, 7 skipped, unitsPerTick as an 8-byte
            // double, four Int32 values, then the font and tick fields with their gaps.
            WPGraphAxisRecordW[] axis = new WPGraphAxisRecordW[2];
            for (Int32 i = 0; i < 2; i++)
            {
                ms.Read(buff, 0, sizeof(Int32));
                buff = new byte[9];
                ms.Read(buff, 0, 9);
                axis[i].label = ConvertByteArrayToString(buff);
                buff = new byte[7];
                ms.Read(buff, 0, 7);
                buff = new byte[8];
                ms.Read(buff, 0, 8);
                axis[i].unitsPerTick = BitConverter.ToDouble(buff, 0);
                buff = new byte[sizeof(Int32)];
                ms.Read(buff, 0, sizeof(Int32));
                axis[i].ticksPerInch = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                axis[i].ticksPerLabel = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                axis[i].axisWidth = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                axis[i].axisColor = BitConverter.ToInt32(buff, 0);
                // Reads 2 bytes into the 4-byte buffer. ToUInt16 uses only those two bytes.
                ms.Read(buff, 0, sizeof(UInt16));
                axis[i].fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                buff = new byte[33];
                ms.Read(buff, 0, 33);
                axis[i].fontInfo.fontName = ConvertByteArrayToString(buff);
                axis[i].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                axis[i].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                axis[i].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                buff = new byte[sizeof(UInt32)];
                ms.Read(buff, 0, sizeof(UInt32));
                axis[i].fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                // 2 bytes skipped between textFace and textMask.
                ms.Read(buff, 0, sizeof(UInt16));
                buff = new byte[sizeof(Int32)];
                ms.Read(buff, 0, sizeof(UInt32));
                axis[i].fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                ms.Read(buff, 0, sizeof(UInt16));
                axis[i].fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                ms.Read(buff, 0, sizeof(UInt32));
                axis[i].fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                // Skips 2 bytes, then reads the two tick flags as UInt16 values; each flag is true
                // when its value is nonzero.
                ms.Read(buff, 0, sizeof(UInt16));
                ms.Read(buff, 0, sizeof(UInt16));
                axis[i].showTickMarks = BitConverter.ToUInt16(buff, 0) > 0;
                ms.Read(buff, 0, sizeof(UInt16));
                axis[i].labelTickMarks = BitConverter.ToUInt16(buff, 0) > 0;
            }
            // After the axis loop the buffer is 4 bytes again, so each display value is a full
            // Int32.
            ms.Read(buff, 0, sizeof(Int32));
            src[0].display.backgroundColor = BitConverter.ToInt32(buff, 0);
            ms.Read(buff, 0, sizeof(Int32));
            src[0].display.backgroundPattern = BitConverter.ToInt32(buff, 0);
            ms.Read(buff, 0, sizeof(Int32));
            src[0].display.backgroundStyle = BitConverter.ToInt32(buff, 0);
            // The header takes 264 bytes as read, but records are found from 328 no matter where
            // reading stopped.
            ms.Seek(eqGraphSize, SeekOrigin.Begin);//Skip the graph size - we dont need it right now.
            Int64 offsetEqGraph = eqGraphSize;
            // Rejects a negative count, and any count whose last record would start at or past the
            // block end. Two equations, for example, need a block longer than 328 + 1060 = 1388
            // bytes.
            if (src[0].numEquations < 0 ||
                (src[0].numEquations > 0 && eqGraphSize + (Int64)(src[0].numEquations - 1) * 1060 >= ms.Length))
            {
                throw new InvalidDataException("Graph equation count exceeds the graph block size.");
            }
            WPGraphEquationRecordW[] dest = new WPGraphEquationRecordW[src[0].numEquations];
            for (Int32 i = 0; i < src[0].numEquations; i++)//Now get the equations.
            {
                ms.Seek(offsetEqGraph, SeekOrigin.Begin);
                eqSize = ms.Position;
                // The common part of each record is three 16-byte strings, seven Int32 values and
                // two UInt16 values: 80 bytes.
                buff = new byte[16];
                ms.Read(buff, 0, 16);
                dest[i].minDomain = ConvertByteArrayToString(buff);
                ms.Read(buff, 0, 16);
                dest[i].maxDomain = ConvertByteArrayToString(buff);
                ms.Read(buff, 0, 16);
                dest[i].condition = ConvertByteArrayToString(buff);
                buff = new byte[sizeof(Int32)];
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].equationType = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].relation = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].pattern = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].color = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].shade = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].continuous = BitConverter.ToInt32(buff, 0);
                ms.Read(buff, 0, sizeof(Int32));
                dest[i].drawingSpeed = BitConverter.ToInt32(buff, 0);
                buff = new byte[sizeof(UInt16)];
                ms.Read(buff, 0, sizeof(UInt16));
                dest[i].drawEquation = BitConverter.ToUInt16(buff, 0);
                ms.Read(buff, 0, sizeof(UInt16));
                dest[i].drawArrows = BitConverter.ToUInt16(buff, 0);
                // Records are 1060 bytes apart. Every type except picture keeps this step, and the
                // picture case resets offsetEqGraph after reading its bitmap.
                offsetEqGraph += 1060;
                switch (dest[i].equationType)
                {
                    // After the 80-byte common part come 4 skipped bytes, an Int32 pictureSize, a
                    // 31-byte name and four 16-byte strings.
                    case GRAPH_EQ_PICTURE:
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pictureSize = BitConverter.ToUInt32(buff, 0);
                        buff = new byte[EQ_EMBELL_FROWN];
                        ms.Read(buff, 0, EQ_EMBELL_FROWN);
                        dest[i].info.picture.pictureName = ConvertByteArrayToString(buff);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.picture.xOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.picture.yOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.picture.width = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.picture.height = ConvertByteArrayToString(buff);
                        ms.Seek(eqSize, SeekOrigin.Begin);//We need to jump back, otherwise the second string will be wrong
                        ms.Seek(1060, SeekOrigin.Current);//Now Seek inside the equation block by 1060
                        // The bitmap header starts right after the 1060-byte record, and eqSize
                        // now marks it.
                        eqSize = ms.Position;
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biSize = BitConverter.ToUInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biWidth = BitConverter.ToInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biHeight = BitConverter.ToInt32(buff, 0);
                        buff = new byte[sizeof(UInt16)];
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[sizeof(UInt16)];
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biCompression = BitConverter.ToUInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(buff, 0);
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(buff, 0);
                        //We need to jump back, otherwise the structure will be wrong
                        ms.Seek(eqSize, SeekOrigin.Begin);
                        ms.Seek(dest[i].info.picture.pictureSize, SeekOrigin.Current);//Jump to the structure size
                        // The next record starts pictureSize bytes after the bitmap header. A
                        // record at 328 with pictureSize 5000 puts its header at 1388 and the next
                        // record at 6388.
                        offsetEqGraph = ms.Position;
                        break;
                    // A single function string, 51 bytes long.
                    case GRAPH_EQ_FUNCX:
                    case GRAPH_EQ_FUNCY:
                    case GRAPH_EQ_FUNCR:
                        buff = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(buff, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        dest[i].info.function.f = ConvertByteArrayToString(buff);
                        break;
                    case GRAPH_EQ_PARABOLA:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.parabola.type = BitConverter.ToInt32(buff, 0);
                        // The buffer is 32 bytes but each read fills only the first 16. The last
                        // 16 stay zero in every conversion.
                        buff = new byte[32];
                        ms.Read(buff, 0, 16);
                        dest[i].info.parabola.a = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.parabola.h = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.parabola.k = ConvertByteArrayToString(buff);
                        break;
                    // One Int32 type followed by three 16-byte strings.
                    case GRAPH_EQ_CIRCLE:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.circle.type = BitConverter.ToInt32(buff, 0);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.circle.r = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.circle.h = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.circle.k = ConvertByteArrayToString(buff);
                        break;
                    // One Int32 type followed by four 16-byte strings; the hyperbola case below
                    // uses the same layout.
                    case GRAPH_EQ_ELLIPSE:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.ellipse.type = BitConverter.ToInt32(buff, 0);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.ellipse.a = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.ellipse.b = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.ellipse.h = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.ellipse.k = ConvertByteArrayToString(buff);
                        break;
                    case GRAPH_EQ_HYPERBOLA:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.hyperbola.type = BitConverter.ToInt32(buff, 0);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.hyperbola.a = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.hyperbola.b = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.hyperbola.h = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.hyperbola.k = ConvertByteArrayToString(buff);
                        break;
                    // Three 16-byte strings and three Int32 values, then a 56-byte font block:
                    // dataMask 2, name 33, three single bytes, textFace 4, 2 skipped, textMask 4,
                    // pointSize 2, textColor 4, 2 skipped.
                    case GRAPH_EQ_POINT:
                    case GRAPH_EQ_LINEPOINT:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.point.x = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.point.y = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.point.labelText = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.point.pointStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.point.labelStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.point.labelPosition = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.point.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.point.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.point.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.point.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.point.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.point.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.point.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.point.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.point.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        break;
                    // Two points in the point layout, except that pointSize comes from the low two
                    // bytes of a 4-byte read, so each point's font block is 58 bytes.
                    case GRAPH_EQ_SEGMENT:
                    case GRAPH_EQ_LINESEGMENT:
                        dest[i].info.segment.point = new WPGraphEqPointRecordW[2];
                        for (Int32 j = 0; j < 2; j++)
                        {
                            buff = new byte[16];
                            ms.Read(buff, 0, 16);
                            dest[i].info.segment.point[j].x = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.segment.point[j].y = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.segment.point[j].labelText = ConvertByteArrayToString(buff);
                            buff = new byte[sizeof(Int32)];
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.segment.point[j].pointStyle = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.segment.point[j].labelStyle = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.segment.point[j].labelPosition = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                            dest[i].info.segment.point[j].fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                            buff = new byte[33];
                            ms.Read(buff, 0, 33);
                            dest[i].info.segment.point[j].fontInfo.fontName = ConvertByteArrayToString(buff);
                            dest[i].info.segment.point[j].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                            dest[i].info.segment.point[j].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                            dest[i].info.segment.point[j].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                            buff = new byte[sizeof(UInt32)];
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.segment.point[j].fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.segment.point[j].fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.segment.point[j].fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.segment.point[j].fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                        }
                        break;
                    // An Int32 type and three 16-byte strings, then two points read the same way
                    // as in the segment case.
                    case GRAPH_EQ_POLYNOMIAL:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.polynomial.type = BitConverter.ToInt32(buff, 0);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.polynomial.scaleFactor = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.polynomial.verticalShift = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.polynomial.slopeAtZero = ConvertByteArrayToString(buff);
                        dest[i].info.polynomial.point = new WPGraphEqPointRecordW[2];
                        for (Int32 j = 0; j < 2; j++)
                        {
                            buff = new byte[16];
                            ms.Read(buff, 0, 16);
                            dest[i].info.polynomial.point[j].x = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.polynomial.point[j].y = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.polynomial.point[j].labelText = ConvertByteArrayToString(buff);
                            buff = new byte[sizeof(Int32)];
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.polynomial.point[j].pointStyle = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.polynomial.point[j].labelStyle = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.polynomial.point[j].labelPosition = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                            dest[i].info.polynomial.point[j].fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                            buff = new byte[33];
                            ms.Read(buff, 0, 33);
                            dest[i].info.polynomial.point[j].fontInfo.fontName = ConvertByteArrayToString(buff);
                            dest[i].info.polynomial.point[j].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                            dest[i].info.polynomial.point[j].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                            dest[i].info.polynomial.point[j].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                            buff = new byte[sizeof(UInt32)];
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.polynomial.point[j].fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.polynomial.point[j].fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.polynomial.point[j].fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.polynomial.point[j].fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt16));
                        }
                        break;
                    // Two function strings of 51 bytes each.
                    case GRAPH_EQ_PARAMETRIC:
                        buff = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(buff, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        dest[i].info.parametric.f = ConvertByteArrayToString(buff);
                        buff = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(buff, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        dest[i].info.parametric.g = ConvertByteArrayToString(buff);
                        break;
                    // Five 16-byte strings, then an Int32 that is true only when positive.
                    case GRAPH_EQ_NORMALCURVE:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.normal.mean = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.normal.standardDeviation = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.normal.shadeMin = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.normal.shadeMax = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.normal.scale = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.normal.shade = BitConverter.ToInt32(buff, 0) > 0;
                        break;
                    // A 31-byte name and four 16-byte strings.
                    case GRAPH_EQ_SHAPE:
                        buff = new byte[EQ_EMBELL_FROWN];
                        ms.Read(buff, 0, EQ_EMBELL_FROWN);
                        dest[i].info.shape.shapeName = ConvertByteArrayToString(buff);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.shape.xOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.shape.yOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.shape.width = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.shape.height = ConvertByteArrayToString(buff);
                        break;
                    // 2 skipped bytes, 31 bytes of text, a font block with a 4-byte pointSize
                    // read, then three 16-byte strings.
                    case GRAPH_EQ_TEXT:
                        buff = new byte[sizeof(UInt16)];
                        ms.Read(buff, 0, sizeof(UInt16));
                        buff = new byte[EQ_EMBELL_FROWN];
                        ms.Read(buff, 0, EQ_EMBELL_FROWN);
                        dest[i].info.text.text = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(UInt16)];
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.text.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.text.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.text.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.text.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.text.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.text.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.text.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.text.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.text.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.text.centerX = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.text.centerY = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.text.rotation = ConvertByteArrayToString(buff);
                        break;
                    // Seven 16-byte strings, an Int32 direction and a font block, then the slices.
                    case GRAPH_EQ_PIECHART:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.xOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.yOffset = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.width = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.height = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.startAngle = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.pieHeight = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.piechart.gap = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.piechart.direction = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.piechart.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.piechart.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.piechart.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.piechart.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.piechart.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.piechart.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.piechart.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.piechart.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.piechart.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        // Each slice is three 16-byte strings and four 4-byte values, 64 bytes,
                        // and all 12 are always read.
                        dest[i].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                        for (Int32 j = 0; j < 12; j++)
                        {
                            buff = new byte[16];
                            ms.Read(buff, 0, 16);
                            dest[i].info.piechart.slice[j].degree = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.piechart.slice[j].label = ConvertByteArrayToString(buff);
                            ms.Read(buff, 0, 16);
                            dest[i].info.piechart.slice[j].explodeDistance = ConvertByteArrayToString(buff);
                            buff = new byte[sizeof(Int32)];
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.piechart.slice[j].linePattern = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.piechart.slice[j].lineColor = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.piechart.slice[j].faceShade = BitConverter.ToInt32(buff, 0);
                            ms.Read(buff, 0, sizeof(UInt32));
                            dest[i].info.piechart.slice[j].faceColor = BitConverter.ToUInt32(buff, 0);
                        }
                        break;
                    // Fifty Int32 flags, 200 bytes, each true only when positive.
                    case GRAPH_EQ_COMPOUND:
                        dest[i].info.compound.includeEquation = new bool[EQ_CODE_LEFTUPPERHORZBRACE];
                        buff = new byte[sizeof(Int32)];
                        for (Int32 j = 0; j < EQ_CODE_LEFTUPPERHORZBRACE; j++)
                        {
                            ms.Read(buff, 0, sizeof(Int32));
                            dest[i].info.compound.includeEquation[j] = BitConverter.ToInt32(buff, 0) > 0;
                        }
                        break;
                    // Polar point: the same layout as the segment points, with r and theta in
                    // place of x and y.
                    case GRAPH_EQ_POINTTHETA:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.pointTheta.r = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.pointTheta.theta = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.pointTheta.labelText = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.pointTheta.pointStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.pointTheta.labelStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.pointTheta.labelPosition = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.pointTheta.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.pointTheta.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.pointTheta.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.pointTheta.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.pointTheta.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.pointTheta.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.pointTheta.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.pointTheta.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.pointTheta.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        break;
                    // An Int32 ray type followed by one end point in the segment point layout.
                    case GRAPH_EQ_RAY:
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.ray.type = BitConverter.ToInt32(buff, 0);
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.ray.endPoint.x = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.ray.endPoint.y = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.ray.endPoint.labelText = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.ray.endPoint.pointStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.ray.endPoint.labelStyle = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.ray.endPoint.labelPosition = BitConverter.ToInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.ray.endPoint.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.ray.endPoint.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.ray.endPoint.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.ray.endPoint.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.ray.endPoint.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.ray.endPoint.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.ray.endPoint.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.ray.endPoint.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.ray.endPoint.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        break;
                    // Five 16-byte strings followed by an Int32 point style.
                    case GRAPH_EQ_BOXWHISKER:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.boxWhisker.lowerExtreme = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.boxWhisker.lowerQuartile = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.boxWhisker.median = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.boxWhisker.upperQuartile = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.boxWhisker.upperExtreme = ConvertByteArrayToString(buff);
                        buff = new byte[sizeof(Int32)];
                        ms.Read(buff, 0, sizeof(Int32));
                        dest[i].info.boxWhisker.pointStyle = BitConverter.ToInt32(buff, 0);
                        break;
                    case GRAPH_EQ_VECTOR:
                        buff = new byte[16];
                        ms.Read(buff, 0, 16);
                        dest[i].info.vector.startValue = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.vector.endValue = ConvertByteArrayToString(buff);
                        ms.Read(buff, 0, 16);
                        dest[i].info.vector.labelText = ConvertByteArrayToString(buff);
                        // The buffer is still 16 bytes here, and only 2 are read. ToUInt16 uses
                        // just those two.
                        ms.Read(buff, 0, sizeof(UInt16));
                        dest[i].info.vector.fontInfo.dataMask = BitConverter.ToUInt16(buff, 0);
                        buff = new byte[33];
                        ms.Read(buff, 0, 33);
                        dest[i].info.vector.fontInfo.fontName = ConvertByteArrayToString(buff);
                        dest[i].info.vector.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        dest[i].info.vector.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        dest[i].info.vector.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        buff = new byte[sizeof(UInt32)];
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.vector.fontInfo.textFace = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.vector.fontInfo.textMask = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.vector.fontInfo.pointSize = BitConverter.ToUInt16(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt32));
                        dest[i].info.vector.fontInfo.textColor = BitConverter.ToUInt32(buff, 0);
                        ms.Read(buff, 0, sizeof(UInt16));

                        break;
                }
            }
        }

        /// <summary>
        /// Reads a field object's data: two Int16 values and a 41-byte name, 45 bytes, then one
        /// more byte.
        /// </summary>
        private void ParseEVFieldObject(Byte[] EVFieldBlock)
        {
            MemoryStream ms = new MemoryStream(EVFieldBlock);
            Byte[] buff = new byte[sizeof(UInt16)];
            ms.Read(buff, 0, sizeof(UInt16));
            WPFieldRecord rec;
            {
                rec.fieldID = BitConverter.ToInt16(buff, 0);
                ms.Read(buff, 0, 2);
                rec.justification = BitConverter.ToInt16(buff, 0);
                // ')' is 41, so this reads a 41-byte name.
                buff = new byte[EQ_CODE_RIGHTPAREN];
                ms.Read(buff, 0, EQ_CODE_RIGHTPAREN);
                rec.fieldName = GetString(ConvertByteArrayToString(buff));
                // Reads the byte that follows the name into the buffer, without using it.
                ms.Read(buff, 0, 1);
            }
        }
        #endregion
    }
}
