/*
 * Declares value-type records whose fields lay out packed binary data for rich text, pictures,
 * graphs, equations and question tags, and two routines that read hyperlink and field blocks from
 * raw byte arrays. Each parser wraps its block in a MemoryStream and reads fixed-size slices in a
 * set order, so every read depends on the earlier reads having moved the stream forward by exactly
 * their byte count. Integers are decoded with BitConverter in the machine's byte order. Text
 * slices go through ConvertByteArrayToString and then GetString, both members of this class. The
 * records are structs, so assigning one copies its fields, but any array members still point to
 * the same arrays.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Text;
using System.Drawing.Imaging;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewTestV4 : ExamViewContentContainer
    {
        #region ex4-structures
        /// <summary>
        /// Rectangle given by four 64-bit edges; WPObjectRecord uses it for both the frame and the
        /// margins.
        /// </summary>
        public struct RECT
        {
            public long left;
            public long top;
            public long right;
            public long bottom;
        }

        /// <summary>
        /// Pairs an integer id with a name; the constructor must assign both fields because a
        /// struct constructor has to set every field before it returns.
        /// </summary>
        public struct EqMapRecord
        {
            public int id;
            public string name;
            /// <summary>
            /// Fields are assigned in the opposite order to the parameters; since each one is set
            /// independently, the order makes no difference.
            /// </summary>
            public EqMapRecord(int id, string name)
            {
                this.name = name;
                this.id = id;
            }
        }

        /// <summary>
        /// Has exactly the same fields and constructor as EqMapRecord, but it is a separate type,
        /// so values cannot be assigned from one to the other without a conversion.
        /// </summary>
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
        /// Field names follow the Windows BITMAPINFOHEADER members, but the integer widths are
        /// those declared here; this record is embedded in both WPPictureRecord and
        /// WPGraphEqPictureRecordW.
        /// </summary>
        public struct PDIB
        {
            public ulong biSize;
            public long biWidth;
            public long biHeight;
            public ushort biPlanes;
            public ushort biBitCount;
            public ulong biCompression;
            public ulong biSizeImage;
            public long biXPelsPerMeter;
            public long biYPelsPerMeter;
            public ulong biClrUsed;
            public ulong biClrImportant;

        }

        /// <summary>
        /// Describes one embedded object at a text position, with its frame, margins, size limits
        /// and two numeric slots named ObjectProc and objectData.
        /// </summary>
        public struct WPObjectRecord
        {
            public long beginPos;
            public RECT frameRect;
            public RECT margins;
            public long flags;
            public int objType;
            public int baseLine;
            public int minWidth;
            public int minHeight;
            public int maxWidth;
            public int maxHeight;
            public long ObjectProc;
            public ulong objectData;
        }

        /// <summary>
        /// Common settings for one graphed equation. Domain bounds and condition are stored as
        /// strings and are not parsed here; the shape-specific data sits in info.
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
            public ushort drawEquation;
            public ushort drawArrows;
            /// <summary>
            /// WPGraphEqRecordW is a struct, so this one field carries every shape record side by
            /// side rather than only the one that applies.
            /// </summary>
            public WPGraphEqRecordW info;
        }

        /// <summary>
        /// Holds 19 shape records at once, from function to vector; nothing in these types picks
        /// which member is meaningful, and array members inside them stay null until assigned.
        /// </summary>
        public struct WPGraphEqRecordW
        {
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

        public struct WPGraphEqFunctionRecordW
        {
            public string f;
        }

        public struct WPGraphEqParabolaRecordW
        {
            public int type;
            public string a;
            public string h;
            public string k;
        }

        public struct WPGraphEqCircleRecordW
        {
            public int type;
            public string r;
            public string h;
            public string k;
        }

        public struct WPGraphEqEllipseRecordW
        {
            public int type;
            public string a;
            public string b;
            public string h;
            public string k;
        }

        public struct WPGraphEqHyperbolaRecordW
        {
            public int type;
            public string a;
            public string b;
            public string h;
            public string k;
        }

        public struct WPGraphEqPointRecordW
        {
            public string x;
            public string y;
            public string labelText;
            public int pointStyle;
            public int labelStyle;
            public int labelPosition;
            public ExamViewTestV4.gFont fontInfo;
        }

        /// <summary>
        /// The array length is not fixed by the type; a default instance has a null array.
        /// </summary>
        public struct WPGraphEqSegmentRecordW
        {
            public WPGraphEqPointRecordW[] point;
        }

        /// <summary>
        /// Combines scalar parameters stored as strings with a variable-length array of point
        /// records that starts out null.
        /// </summary>
        public struct WPGraphEqPolynomialRecordW
        {
            public int type;
            public string scaleFactor;
            public string verticalShift;
            public string slopeAtZero;
            public WPGraphEqPointRecordW[] point;
        }

        public struct WPGraphEqParametricRecordW
        {
            public string f;
            public string g;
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

        /// <summary>
        /// Keeps a full PDIB header inline next to a size and string-valued placement fields.
        /// </summary>
        public struct WPGraphEqPictureRecordW
        {
            public PDIB pDIB;
            public long pictureSize;
            public string pictureName;
            public string xOffset;
            public string yOffset;
            public string width;
            public string height;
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
            public ExamViewTestV4.gFont fontInfo;
            public string centerX;
            public string centerY;
            public string rotation;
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
            public ExamViewTestV4.gFont fontInfo;
            /// <summary>
            /// The slice count is only the array length; this struct has no separate count field.
            /// </summary>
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
            public ulong faceColor;
        }

        /// <summary>
        /// One flag per equation; the array starts out null and its length is not tied to any count
        /// field here.
        /// </summary>
        public struct WPGraphEqCompoundRecordW
        {
            public bool[] includeEquation;
        }

        public struct WPGraphEqPointThetaRecordW
        {
            public string r;
            public string theta;
            public string labelText;
            public int pointStyle;
            public int labelStyle;
            public int labelPosition;
            public ExamViewTestV4.gFont fontInfo;
        }

        public struct WPGraphEqRayRecordW
        {
            public int type;
            public WPGraphEqPointRecordW endPoint;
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

        public struct WPGraphEqVectorRecordW
        {
            public string startValue;
            public string endValue;
            public string labelText;
            public ExamViewTestV4.gFont fontInfo;
        }

        /// <summary>
        /// numEquations and axis are set independently, so the code that fills this record has to
        /// keep the count and the related arrays consistent.
        /// </summary>
        public struct WPGraphPtrW
        {
            public string centerX;
            public string centerY;
            public string minX;
            public string minY;
            public string altText;
            public int graphType;
            public int numEquations;
            public int flags;
            /// <summary>
            /// An array of axis records, null by default; the number of axes is not fixed by the
            /// type.
            /// </summary>
            public ExamViewTestV4.WPGraphAxisRecordW[] axis;
            public ExamViewTestV4.WPGraphDisplayRecordW display;
        }

        public struct WPGraphAxisRecordW
        {
            public string label;
            public double unitsPerTick;
            public int ticksPerInch;
            public int ticksPerLabel;
            public int axisWidth;
            public int axisColor;
            public ExamViewTestV4.gFont fontInfo;
            public bool showTickMarks;
            public bool labelTickMarks;
        }

        public struct WPGraphDisplayRecordW
        {
            public int backgroundStyle;
            public int backgroundPattern;
            public int backgroundColor;
        }

        /// <summary>
        /// Pairs a new and an old byte block, each with its own maximum size, and keeps the sizes
        /// apart from the array lengths.
        /// </summary>
        public struct WPOBJCONVERT
        {
            public byte[] newBlock;
            public long newMaxSize;
            public byte[] oldBlock;
            public long oldMaxSize;
        }

        /// <summary>
        /// Header counts for a packed text block, one per kind of section, plus a wide-character
        /// flag and content flags.
        /// </summary>
        public struct WPPackedRecord
        {
            public long WPblockSize;
            public long dataVersion;
            public long textLength;
            public long numRulers;
            public long numRulerData;
            public long numStyles;
            public long numStyleData;
            public long numFontNames;
            public long numStyleSheets;
            public long numSections;
            public long numTables;
            public long numCells;
            public long numObjects;
            public bool wideChars;
            public int contentFlags;
        };

        public struct WPHyperLinkRecord
        {
            public string displayText;
            public string urlText;
            public ulong displaycolor;
            public ulong addStyles;
            public ulong deleteStyles;
            public int newWindow;
            public ulong reserved;
        }

        public struct WPRulerRecord
        {
            public long beginPos;
            public long dataIndex;
            public ushort styleSheetID;
        }

        /// <summary>
        /// numTabs and the tab array are separate fields, so a reader has to size tab from numTabs
        /// itself; the array is null until assigned.
        /// </summary>
        public struct WPRulerDataRecord
        {
            public short left;
            public short right;
            public short first;
            public short just;
            public ulong rulerFlags;
            public WPBorderRecord borderInfo;
            public WPShadingRecord shadingInfo;
            public short spaceBefore;
            public short spaceAfter;
            public short spaceType;
            public short spaceValue;
            public short defaultTab;
            public short numTabs;
            /// <summary>
            /// Tab stops, each with a position plus verb and leader characters as defined in
            /// WPTabRecord.
            /// </summary>
            public WPTabRecord[] tab;
        }

        public struct WPBorderRecord
        {
            public ushort left;
            public ushort top;
            public ushort right;
            public ushort bottom;
            public ushort middle;
            public ushort gap;
        }

        public struct WPShadingRecord
        {
            public short patternType;
            public byte foreColor;
            public byte backColor;
        }

        public struct WPStyleRecord
        {
            public long beginPos;
            public long dataIndex;
            public ushort styleSheetIndex;
        }

        public struct WPStyleDataRecord
        {
            public short pointSize;
            public ulong face;
            public long fontNameIndex;
            public int lfWeight;
            public char lfPitchAndFamily;
            public char lfCharSet;
            public char lfOutPrecision;
            public char lfQuality;
            public ulong textColor;
        }

        /// <summary>
        /// sheetName is a char array rather than a string, so its length and any terminator depend
        /// on whatever fills it.
        /// </summary>
        public struct WPStyleSheetRecord
        {
            public ushort dataMask;
            public short parentIndex;
            public char[] sheetName;
            public short pointSize;
            public long face;
            public long fontNameIndex;
            public int lfWeight;
            public char lfPitchAndFamily;
            public char lfCharSet;
            public char lfOutPrecision;
            public char lfQuality;
            public ulong textColor;
        }

        /// <summary>
        /// Font description shared by the point, text, pie chart, vector and axis records; dataMask
        /// and textMask sit next to the values they accompany.
        /// </summary>
        public struct gFont
        {
            public ushort dataMask;
            public string fontName;
            public byte pitchAndFamily;
            public byte charSet;
            public byte outPrecision;
            public ulong textFace;
            public ulong textMask;
            public ushort pointSize;
            public ulong textColor;
        }

        public struct WPTabRecord
        {
            public short position;
            public char verb;
            public char leader;
        }

        public struct WPFieldRecord
        {
            public short fieldID;
            public short justification;
            public string fieldName;
        }

        /// <summary>
        /// Picture header with format, ideal size, data size and alternate text, plus a PDIB held
        /// inline and a single byte named pMetaFile.
        /// </summary>
        public struct WPPictureRecord
        {
            public short formatType;
            public short formatFlags;
            public int idealWidth;
            public int idealHeight;
            public long dataSize;
            public string altText;
            public PDIB pDIB;
            public byte pMetaFile;
            public string pUnknown;
        }

        /// <summary>
        /// Counts for a packed equation: text length, piles, slots, templates and styles, along
        /// with alignment and a variable count.
        /// </summary>
        public struct EquationPackedHeaderRecord
        {
            public long size;
            public int textLength;
            public int numPiles;
            public int numSlots;
            public int numTemplates;
            public int numStyles;
            public short alignment;
            public short numVariables;
        }

        /// <summary>
        /// Every member except defaultZoom is a reference type and is null in a default instance.
        /// </summary>
        public struct EqPackedPrefRecord
        {
            public int[] defaultSpacing;
            public int[] defaultSize;
            public EqPackedStyleDataRecord[] defaultStyleData;
            public int defaultZoom;
            public string fontName;
        }

        public struct EquationPackedTemplateRecord
        {
            public int defaultSize;
            public int numPiles;
            public long templateType;
            public int extraInfoSize;
        }

        /// <summary>
        /// linePosition is an array with no length field here, separate from numColumns and
        /// numRows.
        /// </summary>
        public struct EquationMatrixTemplateRecord
        {
            public int columnAlign;
            public int rowAlign;
            public int numColumns;
            public int numRows;
            public bool equalColumnWidths;
            public bool equalRowHeights;
            public long lineColor;
            public string lineStyle;
            public int[] linePosition;
        }

        public struct EquationPackedStyleRecord
        {
            public int masterDataIndex;
            public int overrideDataIndex;
            public int size;
        }

        public struct EqPackedStyleDataRecord
        {
            public int nameOffset;
            public int charSet;
            public bool isBold;
            public bool isItalic;
        }
        #endregion

        #region ex4-MultipleChoiceTag strucures
        /// <summary>
        /// Settings for a multiple-choice item; MultipleResponseTag has the same four fields but
        /// calls the first one answers.
        /// </summary>
        public struct MultipleChoiceTag
        {
            public int answer;
            public int scramble;
            public int choices;
            public int columns;
        }

        public struct MultipleResponseTag
        {
            public int answers;
            public int scramble;
            public int choices;
            public int columns;
        }

        public struct TrueFalseTag
        {
            public int answer;
        }

        public struct YesNoTag
        {
            public int answer;
        }

        /// <summary>
        /// Carries the multiple-choice fields plus a display mode and an answer height.
        /// </summary>
        public struct BimodalTag
        {
            public int answer;
            public int scramble;
            public int choices;
            public int columns;
            public int displayMode;
            public long answerHeight;
        }

        public struct CompletionTag
        {
            public long answerHeight;
        }

        public struct ModifiedTrueFalseTag 
        {
            public long answerHeight;
            public int answer;
        }

        /// <summary>
        /// Links an answer to a group and a group bank through two 64-bit ids.
        /// </summary>
        public struct MatchingTag
        {
            public long groupID;
            public long groupBankID;
            public int answer;
        }

        public struct NumericResponseTag
        {
            public long answerHeight;
            public int gridType;
            public int numAnswerBoxes;
            public int numDecimalPlaces;
        }

        public struct ShortAnswerTag
        {
            public long answerHeight;
        }
        #endregion

        #region ex4-Hyperlink section 
        /********************************************************** WPHyperLinkRecord ***/

        private void ParseEVHyperlinkObject(byte[] HyperlinkBlock)
        {
            // Reads a hyperlink block laid out as 81 bytes of display text, 301 bytes of URL, 2
            // unused bytes and then five 4-byte integers, 404 bytes in all, and fills a local
            // WPHyperLinkRecord field by field.
            MemoryStream minStream;
            byte[] readBuffer;
            WPHyperLinkRecord hyperLinkRecord;
            // The stream starts at offset 0 of the block passed in, and every Read below moves it
            // forward.
            minStream = new MemoryStream(HyperlinkBlock);
            // A new buffer is allocated for each text slice, so bytes the stream does not fill
            // stay zero.
            readBuffer = new byte[81];
            minStream.Read(readBuffer, 0, 81);
            // The display text comes from the whole 81-byte buffer through
            // ConvertByteArrayToString and then GetString; after this the stream is at offset 81.
            hyperLinkRecord.displayText = this.GetString(this.ConvertByteArrayToString(readBuffer));
            // The URL slice takes bytes 81 through 381, leaving the stream at 382.
            readBuffer = new byte[301];
            minStream.Read(readBuffer, 0, 301);
            hyperLinkRecord.urlText = this.GetString(this.ConvertByteArrayToString(readBuffer));
            // These two bytes are read only to move the stream from 382 to 384, where the first
            // integer starts; their value is never used.
            readBuffer = new byte[2];
            minStream.Read(readBuffer, 0, 2);
            // One 4-byte buffer serves all five integers. Each value is converted before the next
            // Read overwrites the buffer, so reusing it is fine.
            readBuffer = new byte[4];
            minStream.Read(readBuffer, 0, 4);
            // The unsigned 32-bit value is widened into the ulong field; for example bytes FF 00
            // 00 00 give 255 on a little-endian machine.
            hyperLinkRecord.displaycolor = BitConverter.ToUInt32(readBuffer, 0);
            // Reads offset 388; deleteStyles comes from 392, newWindow from 396 and reserved from
            // 400.
            minStream.Read(readBuffer, 0, 4);
            hyperLinkRecord.addStyles = BitConverter.ToUInt32(readBuffer, 0);
            minStream.Read(readBuffer, 0, 4);
            hyperLinkRecord.deleteStyles = BitConverter.ToUInt32(readBuffer, 0);
            minStream.Read(readBuffer, 0, 4);
            hyperLinkRecord.newWindow = BitConverter.ToInt32(readBuffer, 0);
            minStream.Read(readBuffer, 0, 4);
            // The last read ends at offset 404.
            hyperLinkRecord.reserved = BitConverter.ToUInt32(readBuffer, 0);
        }
        #endregion

        #region ex4-WPField

        /// <summary>
        /// Reads a field block as a 2-byte id, a 2-byte justification, a name of EQ_CODE_RIGHTPAREN
        /// bytes and then one more byte, and fills a local WPFieldRecord.
        /// </summary>
        private void ParseEVFieldObject(byte[] EVFieldBlock) {
            MemoryStream minStream = new MemoryStream(EVFieldBlock);
            // The same 2-byte buffer holds both shorts, and each is converted before the next read
            // replaces it.
            byte[] readBuffer = new byte[2];
            minStream.Read(readBuffer, 0, 2);
            WPFieldRecord fieldRecord;
            fieldRecord.fieldID = BitConverter.ToInt16(readBuffer, 0);
            minStream.Read(readBuffer, 0, 2);
            fieldRecord.justification = BitConverter.ToInt16(readBuffer, 0);
            // The name length comes from the constant EQ_CODE_RIGHTPAREN, so the name starts at
            // offset 4 and its slice ends at 4 + EQ_CODE_RIGHTPAREN.
            readBuffer = new byte[EQ_CODE_RIGHTPAREN];
            minStream.Read(readBuffer, 0, EQ_CODE_RIGHTPAREN);
            // The name is built from the full name buffer before the next read overwrites that
            // buffer's first byte.
            fieldRecord.fieldName = this.GetString(this.ConvertByteArrayToString(readBuffer));
            // Reads one more byte into the start of the name buffer only to advance the stream;
            // fieldName was already built, so it does not change.
            minStream.Read(readBuffer, 0, 1);
        }

        #endregion

    }
}
