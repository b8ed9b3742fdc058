using System;
using System.IO;
using System.Web;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewBankV4 : ExamViewContentContainer
    {
        /// <summary>
        /// Pairs a numeric equation ID with a name. EqMapPointer has the same two fields in the
        /// same order, so values can be moved between the two types field by field.
        /// </summary>
        public struct EqMapRecord
        {
            public int id;
            public string name;
            public EqMapRecord(int id, string name)
            {
                this.name = name;
                this.id = id;
            }
            public EqMapRecord(string name, int id)
            {
                this.name = name;
                this.id = id;
            }
        }
        public struct EqMapPointer
        {
            public int id;
            public string name;
            public EqMapPointer(int id, string name)
            {
                this.name = name;
                this.id = id;
            }
        }

        /// <summary>
        /// Answer tag for bimodal questions. It carries the same answer, scramble, choices and
        /// columns fields as MultipleChoiceTag, plus a display mode and an answer height.
        /// </summary>
        public struct BimodalTag
        {
            public int answer;
            public int scramble;
            public int choices;
            public int columns;
            public int displayMode;
            public Int64 answerHeight;
        }

        public struct CaseTag
        {
            public Int64 answerHeight;
        }
        public struct CompletionTag
        {
            public Int64 answerHeight;
        }
        public struct EqPackedPrefRecord
        {
            public int[] defaultSpacing;
            public int[] defaultSize;
            public EqPackedStyleDataRecord[] defaultStyleData;
            public int defaultZoom;
            public string fontName;
        }
        public struct EqPackedStyleDataRecord
        {
            public int nameOffset;
            public int charSet;
            public bool isBold;
            public bool isItalic;
        }

        public struct EquationMatrixTemplateRecord
        {
            public int columnAlign;
            public int rowAlign;
            public int numColumns;
            public int numRows;
            public bool equalColumnWidths;
            public bool equalRowHeights;
            public Int64 lineColor;
            public string lineStyle;
            public int[] linePosition;
        }
        public struct EquationPackedHeaderRecord
	    {
            public Int64 size; /* block size */
            public int textLength; /* approx. length of raw-text equation */
            public int numPiles;
            public int numSlots;
            public int numTemplates;
            public int numStyles;
            public Int16 alignment;
            public Int16 numVariables;            
        }
        public struct EquationPackedStyleRecord
        {
            public int masterDataIndex;  /* These indices point to the appropriate    */
            public int overrideDataIndex; /* records in the current database constant */
            public int size;
        }
        public struct EquationPackedTemplateRecord
        {
            public int defaultSize;
            public int numPiles;
            public Int64 templateType;
            public int extraInfoSize;
        }
        public struct MatchingTag
        {
            public Int64 groupID;
            public Int64 groupBankID;
            public int answer;
        }
        public struct ModifiedTrueFalseTag
        {
            public Int64 answerHeight;
            public int answer;
        }
        public struct MultipleChoiceTag
        {
            public int answer;
            public int scramble;
            public int choices;
            public int columns;
        }
        /// <summary>
        /// Unlike MultipleChoiceTag, this holds "answers" in the plural, because several choices
        /// may be correct at once.
        /// </summary>
        public struct MultipleResponseTag
        {
            public int answers;
            public int scramble;
            public int choices;
            public int columns;
        }
        public struct NumericResponseTag
        {
            public Int64 answerHeight;
        }
        public struct OtherTag
        {
            public Int64 answerHeight;
        }
        /// <summary>
        /// The field names follow the Windows BITMAPINFOHEADER. biSize is what locates the color
        /// table that follows the header.
        /// </summary>
        public struct PDIB
        {
            public UInt64 biSize;	   /* used to get to color table */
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
        public struct ProblemTag
        {
            public Int64 answerHeight;
        }
        public struct RECT
        {
            public Int64 left;
            public Int64 top;
            public Int64 right;
            public Int64 bottom;
        }
        public struct ShortAnswerTag
        {
            public Int64 answerHeight;
        }
        public struct TrueFalseTag
        {
            public int answer;
        }
        /// <summary>
        /// Each side holds the index of a pen rather than a width or a color. Gap is the spacing
        /// between the border and the text.
        /// </summary>
        public struct WPBorderRecord
        {
            /* These each contain index of pen used in respective part of border */
            public UInt16 left;
            public UInt16 top;
            public UInt16 right;
            public UInt16 bottom;
            public UInt16 middle;
            /* This is space to leave between border and text */
            public UInt16 gap;
        }
        public struct WPCellRecord
        {
            Int64 beginPos;
            WPBorderRecord border;
            WPShadingRecord shading;
            Int64 flags;
            Int64 vPosition;/* vertical position relative to top of row */
            Int16 xOffset;	/* offset from normal horizontal position */
            Int16 just;
            Int16 cellHeight;
            Int16 hPosition;/* horizontal position relative to start of table */
            Int16 cellWidth;
            Int16 topGap;
            Int16 horizGap;
            Int16 fixedHeight;
            Int16 textHeight;
            private int isSelected;
        }
        public struct WPFieldRecord
        {
            public Int16 fieldID;
            public Int16 justification;
            public string fieldName;
        }
        /// <summary>
        /// One axis of a graph. WPGraphPtrW keeps two of these in its axis array.
        /// </summary>
        public struct WPGraphAxisRecordW
        {
            public string label;
            public double unitsPerTick;
            public int ticksPerInch;
            public int ticksPerLabel;
            public int axisWidth;
            public int axisColor;
            public gFont fontInfo;
            public bool showTickMarks;
            public bool labelTickMarks;
        }
        public struct WPGraphDisplayRecordW
        {
            public int backgroundStyle;
            public int backgroundPattern;
            public int backgroundColor;
        }
        public struct WPGraphEqBoxWhiskerRecordW
        {
            public string lowerExtreme;
            public string lowerQuartile;
            public string median;
            public string upperQuartile;
            public string upperExtreme;
            public int pointStyle;
        }
        public struct WPGraphEqCircleRecordW
        {
            public int type;
            public string r;
            public string h;
            public string k;
        }
        public struct WPGraphEqCompoundRecordW
        {
            /// <summary>
            /// Declared as a plain array, so a default-constructed record holds null here. Code
            /// that fills it must allocate the two entries itself.
            /// </summary>
            public bool[] includeEquation;  //[2];
        }
        public struct WPGraphEqEllipseRecordW
        {
            public int type;
            public string a;
            public string b;
            public string h;
            public string k;
        }
        public struct WPGraphEqFunctionRecordW
        {
            public string f;
        }
        public struct WPGraphEqHyperbolaRecordW
        {
            public int type;
            public string a;
            public string b;
            public string h;
            public string k;
        }
        public struct WPGraphEqNormalRecordW
        {
            public string mean;
            public string standardDeviation;
            public string shadeMin;
            public string shadeMax;
            public string scale;
            public bool shade;
        }
        public struct WPGraphEqParabolaRecordW
        {
            public int type;
            public string a;
            public string h;
            public string k;
        }
        public struct WPGraphEqParametricRecordW
        {
            public string f;
            public string g;
        }
        public struct WPGraphEqPictureRecordW
        {
            public PDIB pDIB;
            public Int64 pictureSize;
            public string pictureName;
            public string xOffset;
            public string yOffset;
            public string width;
            public string height;
        }
        public struct WPGraphEqPieChartRecordW
        {
            public string xOffset;
            public string yOffset;
            public string width;
            public string height;
            public string startAngle;
            public string pieHeight;
            public string gap;
            public int direction;
            public gFont fontInfo;
            public WPGraphEqPieSliceRecordW[] slice;
        }
        public struct WPGraphEqPieSliceRecordW
        {
            public string degree;
            public string label;
            public string explodeDistance;
            public int linePattern;
            public int lineColor;
            public int faceShade;
            public UInt64 faceColor;
        }
        public struct WPGraphEqPointRecordW
        {
            public string x;
            public string y;
            public string labelText;
            public int pointStyle;
            public int labelStyle;
            public int labelPosition;
            public gFont fontInfo;
        }
        public struct WPGraphEqPointThetaRecordW
        {
            public string r;
            public string theta;
            public string labelText;
            public int pointStyle;
            public int labelStyle;
            public int labelPosition;
            public gFont fontInfo;
        }
        public struct WPGraphEqPolynomialRecordW
        {
            public int type;
            public string scaleFactor;
            public string verticalShift;
            public string slopeAtZero;
            public WPGraphEqPointRecordW[] point;
        }
        public struct WPGraphEqRayRecordW
        {
            public int type;
            public WPGraphEqPointRecordW endPoint;
        }
        /// <summary>
        /// Every equation kind has its own member, and all of them are present in each record at
        /// once. Copying this struct copies every member by value, but array members such as pie
        /// slices and polynomial points are shared by reference with the copy.
        /// </summary>
        public struct WPGraphEqRecordW
        {
            public WPGraphEqFunctionRecordW	function;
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
        public struct WPGraphEqSegmentRecordW
        {
            /// <summary>
            /// Like the other arrays meant to hold two entries, this stays null until it is
            /// allocated. A segment is described by its two end points.
            /// </summary>
            public WPGraphEqPointRecordW[] point;  // [2];
        }
        public struct WPGraphEqShapeRecordW
        {
            public string shapeName;
            public string xOffset;
            public string yOffset;
            public string width;
            public string height;
        }
        public struct WPGraphEqTextRecordW
        {
            public string text;
            public gFont fontInfo;
            public string centerX;
            public string centerY;
            public string rotation;
        }
        public struct WPGraphEqVectorRecordW
        {
            public string startValue;
            public string endValue;
            public string labelText;
            public gFont fontInfo;
        }
        /// <summary>
        /// The bounds and condition are kept as strings, like the coordinates in the other graph
        /// records. They are carried through as text rather than parsed into numbers here.
        /// </summary>
        public struct WPGraphEquationRecordW
        {
            public string minDomain;
            public string maxDomain;
            public string condition;
            public int equationType;
            public int relation;
            public int pattern;
            public int color;
            public int shade;
            public int continuous;
            public int drawingSpeed;
            /// <summary>
            /// Two flags declared on one line. Both are UInt16 and are not bools.
            /// </summary>
            public UInt16 drawEquation, drawArrows;
            public WPGraphEqRecordW info;
        }
        /// <summary>
        /// Top-level graph description. numEquations is a count kept alongside the graph, and the
        /// equation records themselves are stored apart from this struct.
        /// </summary>
        public struct WPGraphPtrW
        {
            public string centerX;
            public string centerY;
            public string minX;
            public string minY;
            public int graphType;
            public int numEquations;
            public int flags;
            /// <summary>
            /// Meant to hold two axes. It is null in a default instance.
            /// </summary>
            public WPGraphAxisRecordW[] axis;  //[2];
            public WPGraphDisplayRecordW display;
        }
        /// <summary>
        /// Holds a source block and a destination block, each with its own maximum size, for
        /// converting an object from one block to the other.
        /// </summary>
        public struct WPOBJCONVERT
        {
            public byte[] newBlock;
            public Int64 newMaxSize;
            public byte[] oldBlock;
            public Int64 oldMaxSize;
        }
        public struct WPObjectRecord
        {
            public Int64 beginPos;
            public RECT frameRect;
            public RECT margins;
            public Int64 flags;
            /// <summary>
            /// objType identifies the converter class that read the object. It is not the object's
            /// content type.
            /// </summary>
            public int objType; /* Class id of the converter that read the object.*/
            public int baseLine; /* distance from bottom to text baseline.  */
            public int minWidth;
            public int minHeight;
            public int maxWidth;
            public int maxHeight;
            /// <summary>
            /// Kept as a 64-bit number because a function pointer has no meaning outside the
            /// process that stored it.
            /// </summary>
            public Int64 ObjectProc; /* function pointer */
            public UInt64 objectData;
        }
        /// <summary>
        /// Header of a packed word-processor block. The num* counts give how many rulers, styles,
        /// fonts, sheets, sections, tables, cells and objects the block holds. wideChars records
        /// the character width of the text.
        /// </summary>
        public struct WPPackedRecord
        {
            public Int64 WPblockSize;
            public Int64 dataVersion;
            public Int64 textLength;
            public Int64 numRulers;
            public Int64 numRulerData;
            public Int64 numStyles;
            public Int64 numStyleData;
            public Int64 numFontNames;
            public Int64 numStyleSheets;
            public Int64 numSections;
            public Int64 numTables;
            public Int64 numCells;
            public Int64 numObjects;
            public bool wideChars;
            public int contentFlags;
        }
        public struct WPPictureRecord
        {
            public Int16 formatType;
            public Int16 formatFlags;
            public int idealWidth;
            public int idealHeight;
            public Int64 dataSize;
            public string altText;
            public PDIB pDIB;
            public byte pMetaFile; //Not defined for this version, always NULL
            public string pUnknown; //Not defined for this version, always NULL
        }
        public struct WPRulerDataRecord
        {
            public Int16 left;
            public Int16 right;
            public Int16 first;
            public Int16 just;
            public UInt64 rulerFlags;
            public WPBorderRecord borderInfo;

            public WPShadingRecord  shadingInfo;
            
            public Int16 spaceBefore;
            public Int16 spaceAfter;
            /// <summary>
            /// spaceType and spaceValue are declared together and together describe line spacing.
            /// </summary>
            public Int16 spaceType, spaceValue;						/* (spaceValue*6 not exactly 0) > .5 */

            public Int16 defaultTab;	/* Normal 0.5 inch tabulation			*/
            public Int16 numTabs;

            /// <summary>
            /// Holds one entry per tab stop. numTabs above gives the count, and the array is null
            /// until allocated.
            /// </summary>
            public WPTabRecord[] tab;
        }
        public struct WPRulerRecord
        {
            /// <summary>
            /// beginPos is only meaningful while a packed block is being read or written.
            /// </summary>
            public Int64 beginPos;//			/* Pos in main text where this ruler starts *//* Only meaningful during WPPacked read/write */

            /// <summary>
            /// dataIndex selects the entry in the ruler data array, so many rulers can share one
            /// data record.
            /// </summary>
            public Int64 dataIndex;//			/* Index into rulerData array				*/

            /// <summary>
            /// A value of zero means the ruler was not based on a style sheet held in memory. Any
            /// other value names the sheet it can be rebuilt from.
            /// </summary>
            public UInt16 styleSheetID;//		/* ID of styleSheet from which rule is based*/
            /* Can be used to reconstruct all rules based on style sheets			*/
            /* ID==0 implies that this record was not based on a style sheet in memory	*/
        }
        public struct WPSectionRecord
        {
            Int64 beginPos;	/* Location in text where new section starts */

            /* The sum of adding twice the margin to the paperRect is the unconstrained
            ** width of the section
            */
            RECT       paperRect;		/* Bounding rectangle of section relative to the section top (in HIMETRIC)	*/

            int     flags;			/* See list below							*/

            int     topMargin;		/* These should obviously be
            ** obvious from the picture.  These must obviously
            ** be relative to the section rather than the document.
            */
            int     bottomMargin;

            int     orientation;  /* 0 == portrait, 1== landscape */

            /* Minor display issue: to avoid drawing an external border exactly the top margin */
            int		sectionTop;		/* The top of the section relative to the document  */

            /* Column info for the section */
            int		equalColumnWidth;	/*If this flag is zero, the following array should be examined */
            int		lineBetween;
            int		columnGap;
            int		verticalGap;	/* Not implemented, spaces vertically if not equal column width */

            int		numColumns;
            int		sectionType;  //Not implemented

            int[]		columnLeft;
            int[]		columnRight;
        }
        public struct WPShadingRecord
        {
            public Int16 patternType;	/* No shading*/
            /* style 1=uniform gray shading */
            /* 2=dashed ... oh heck who want's another SetupPage Dialog? */

            public byte foreColor; /* palette index of foreground shading color (eg. what's to be drawn)*/
            public byte backColor; /* palette index of background color (What's left over) */

        }
        public struct WPStyleDataRecord
        {

            public Int16 pointSize;
            public UInt64 face;
            public Int64 fontNameIndex;
            /*These should be fed straight into CreateFont*/
            public int lfWeight;
            public char lfPitchAndFamily;
            public char lfCharSet;
            public char lfOutPrecision;
            public char lfQuality;

            public UInt64 textColor;
        }
        /// <summary>
        /// Links a text position to a style data record through dataIndex, the same way
        /// WPRulerRecord links to ruler data.
        /// </summary>
        public struct WPStyleRecord
        {
            public Int64 beginPos;	/* Pos in main text where this ruler is valid*/
            public Int64 dataIndex;	/* Index into styleData array				*/
            public UInt16 styleSheetIndex; /* Index of styleSheet from which rule is based*/
            /* Can be used to reconstruct all rules based on style sheets			*/
            /* If negative, this record was not based on a styleSheet in memory		*/
            /* Ignored for Word for Window's files but must be kept in case the		*/
            /* program is later used to create documents based on style sheets		*/
        }
        public struct WPStyleSheetRecord
        {
            public UInt16 dataMask;/* Mask which says what to override from parent sheet	*/
            public Int16 parentIndex;
            /// <summary>
            /// Meant to hold a 32-character name, but the array is not sized here.
            /// </summary>
            public char[] sheetName;//[32];

            public Int16 pointSize;
            public Int64 face;
            public Int64 fontNameIndex;
            /* These should be fed straight into CreateFont */
            public int lfWeight;
            public char lfPitchAndFamily;
            public char lfCharSet;
            public char lfOutPrecision;
            public char lfQuality;

            public UInt64 textColor;
        }
        /// <summary>
        /// The verb and leader codes are single characters, as listed beside each field.
        /// </summary>
        public struct WPTabRecord
        {
            public Int16 position;/* position in half inch increments */
            public char verb;/* q=left, r= right, d=decimal, c=Center */
            public char leader;/* 0= none, 1 = dot, 2=dashed, 3=underlined */
        }
        public struct WPTableRecord
        {
            Int64 beginPos;
            Int64 flags;
            Int64 startCell;
            Int64 endCell;
            Int16 styleID;
        }
        public struct YesNoTag
        {
            public int answer;
        }
        /// <summary>
        /// Font description shared by text handles and display equations. dataMask is a bit mask
        /// over the other fields.
        /// </summary>
        public struct gFont
        {
            /* ExamViewPro fonts used for texthandles and display equations */
            public UInt16 dataMask;
            public string fontName;
            public byte pitchAndFamily;
            public byte charSet;
            public byte outPrecision;
            public UInt64 textFace;
            public UInt64 textMask;
            public UInt16 pointSize;
            /// <summary>
            /// Red is held in bits 0-7, green in bits 8-15 and blue in bits 16-23. For example,
            /// 0x0000FF is pure red and 0xFF0000 is pure blue.
            /// </summary>
            public UInt64 textColor;//bits 0-7 - Red, bits 8-15 - Green, bits 16-23 - Blue, bits 24-32 Palette index, bit 24 - Palette flag
        }
        // Parse the binary packed EVFields record
        private void ParseEVFieldObject(byte[] EVFieldBlock)
        {
            // The stream wraps the caller's array without copying it. Reads start at offset zero
            // and advance in the order fieldID, justification, name, then one extra byte, so the
            // steps below must stay in this sequence.
            MemoryStream reader = new MemoryStream(EVFieldBlock);
            byte[] buffer = new byte[2];
            // The first two bytes are the field ID. BitConverter decodes them in the byte order of
            // the running machine, which is little-endian on the .NET Framework platforms this
            // targets.
            reader.Read(buffer, 0, 2);
            WPFieldRecord field = new WPFieldRecord();
            field.fieldID = BitConverter.ToInt16(buffer, 0);

            // The buffer is reused here because it is still exactly two bytes long. Justification
            // follows the ID with no padding between them.
            reader.Read(buffer, 0, 2);
            field.justification = BitConverter.ToInt16(buffer, 0);
            // A fresh buffer is needed because the name is longer than the two-byte scratch array.
            // Reading the name into the old buffer would overflow it. Its length is fixed by
            // EQ_CODE_RIGHTPAREN rather than stored in the block.
            buffer = new byte[EQ_CODE_RIGHTPAREN];
            reader.Read(buffer, 0, EQ_CODE_RIGHTPAREN);

            // The name is decoded from the whole fixed-width buffer. Any trailing padding in that
            // span is handled by the two string helpers, not here.
            field.fieldName = GetString(ConvertByteArrayToString(buffer));
           
            //// Correct for missing NULL terminator
            reader.Read(buffer, 0, 1);
        }
    }
}
