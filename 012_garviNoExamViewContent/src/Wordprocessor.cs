/*
 * Holds a parsed word-processor block. WordProcessorData keeps header counts, the plain text, an
 * optional styled version of it, and arrays of ruler, style, section, table, cell, font-name and
 * object records. The record classes are plain holders; some expose properties and others public
 * fields, and their numeric fields named as positions and indexes are not resolved or
 * bounds-checked anywhere here. StyledText falls back to the plain text until a styled version is
 * set, and ResetStyles drops that version again. StyleRecord can copy itself, and RECT and
 * ObjectRecord format themselves as text.
 */
using System;
using System.Collections.Generic;

namespace garviNo.ExamViewContent
{
    public class WordProcessorData
    {
        /// <summary>
        /// The setter is internal, so only code in this assembly can replace the plain text.
        /// </summary>
        private string wpTextString; 
        /// <summary>
        /// Null means no styled version exists; StyledText then returns the plain text instead.
        /// </summary>
        private string styledText;

        public WordProcessorData() { }

        /// <summary>
        /// The count properties are independent longs; nothing here keeps them equal to the lengths
        /// of the matching arrays, so each array's own Length is what bounds indexing.
        /// </summary>
        public long WPblockSize { get; set; }
        public long DataVersion { get; set; }
        public long TextLength { get; set; }
        public long NumRulers { get; set; }
        public long NumRulerData { get; set; }
        public long NumStyles { get; set; }
        public long NumStyleData { get; set; }
        public long NumFontNames { get; set; }
        public long NumStyleSheets { get; set; }
        public long NumSections { get; set; }
        public long NumTables { get; set; }
        public long NumCells { get; set; }
        public long NumObjects { get; set; }
        public Boolean WideChars { get; set; }
        public int ContentFlags { get; set; }
        
        public string WPTextString
        {
            get { return wpTextString; }
            internal set { wpTextString=value; }
        }

        public string StyledText
        {
            // With styledText null, the getter returns WPTextString, so before any assignment
            // StyledText and WPTextString read the same; if both are null the result is null.
            get
            {
                if (styledText == null)
                {
                    return WPTextString;
                }

                return styledText;
            }
            set
            {
                // No check is made, so assigning null has the same effect as ResetStyles and
                // restores the fallback to the plain text.
                styledText = value; 
            }
        }

        /// <summary>
        /// Clears only the styled copy and leaves WPTextString untouched, so StyledText reads the
        /// plain text again afterwards.
        /// </summary>
        public void ResetStyles()
        {
            styledText = null;
        }

        public RulerRecord[] rulerList { get; set; }
        public RulerDataRecord[] rulerDataList { get; set; }
        public StyleRecord[] styleList { get; set; }
        public StyleDataRecord[] styleDataList { get; set; }
        public SectionRecord[] sectionList { get; set; }
        public TableRecord[] tableList { get; set; }
        public CellRecord[] cellList { get; set; }
        public string[] fontName { get; set; }
        public ObjectRecord[] objectList { get; set; }
        /// <summary>
        /// TablesInfo is a List that starts null, so a caller must create it before adding items.
        /// </summary>
        public List<Table> TablesInfo { get; set; }
    }

    /// <summary>
    /// Coordinates are 64-bit longs, and nothing checks that left is at most right or that top is
    /// at most bottom.
    /// </summary>
    public class RECT
    {
        public RECT() { }

        public long left { get; set; }
        public long top { get; set; }
        public long right { get; set; }
        public long bottom { get; set; }
      
        /// <summary>
        /// Example: left 1, top 2, right 30 and bottom 40 give "[RECT: left=1, top=2, right=30,
        /// bottom=40]".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[RECT: left={0}, top={1}, right={2}, bottom={3}]", left, top,right,bottom);
        }
    }

    public class StyleRecord
    {
        public StyleRecord() { }

        public long beginPos { get; set; }
        public long dataIndex { get; set; }
        public ushort styleSheetIndex { get; set; }
        public int CellIndex { get; set; }
        /// <summary>
        /// IsDelete is internal, so code outside this assembly can neither read nor set it, yet
        /// clone still carries it over.
        /// </summary>
        internal Boolean IsDelete { get; set; }

        public override string ToString()
        {
            return "StyleRecord (beginPos = " + beginPos + 
                   " dataIndex = " + dataIndex + 
                   " styleSheetIndex = " + styleSheetIndex +
                   " CellIndex = " + CellIndex;
        }

        /// <summary>
        /// Builds a new record and copies all five properties. Each one is a value type, so the
        /// copy shares no state with the source, and changing one leaves the other as it was.
        /// </summary>
        public StyleRecord clone()
        {
            StyleRecord record = new StyleRecord();
	        record.beginPos=beginPos;
            record.CellIndex=CellIndex;
	        record.dataIndex=dataIndex;
	        record.IsDelete=IsDelete;
	        record.styleSheetIndex=styleSheetIndex;
	        return record;
        }
    };

    public class StyleDataRecord
    {
        public StyleDataRecord() { }

        /// <summary>
        /// pointSize is a short, and the four lf-prefixed settings are typed as C# char, a 16-bit
        /// unit, so numeric values must be cast when stored or read.
        /// </summary>
        public short pointSize { get; set; }
        public Textface face { get; set; }
        public long fontNameIndex { get; set; }
        public int lfWeight { get; set; }
        public char lfPitchAndFamily { get; set; }
        public char lfCharSet { get; set; }
        public char lfOutPrecision { get; set; }
        public char lfQuality { get; set; }
        public long textColor { get; set; }
    };

    /// <summary>
    /// Uses public fields rather than properties. paperRect is a RECT reference, and the column
    /// arrays start null; nothing ties their lengths to numColumns.
    /// </summary>
    public class SectionRecord
    {
        public long beginPos;
	    public RECT paperRect;
	    public int flags;
	    public int topMargin;
	    public int bottomMargin;
        public int orientation;
	    public int sectionTop;
	    public Boolean equalColumnWidth;
	    public Boolean lineBetween;
	    public int columnGap;
        public int verticalGap;
	    public int numColumns;
	    public int sectionType;
	    public int[] columnLeft;
	    public int[] columnRight;
    };

    /// <summary>
    /// startCell and endCell are longs with no check that they fall inside
    /// WordProcessorData.cellList. TableLength and PlaceholderLength are internal, so only this
    /// assembly sees them.
    /// </summary>
    public class TableRecord
    {
        public long beginPos;
	    public TableFlags flags;
        public long startCell;
        public long endCell;
        public short styleID;
        internal int TableLength { get; set; }
        internal int PlaceholderLength { get; set; }
    };

    public class Border
    {
        public int bWidth;
        /// <summary>
        /// Color is a struct, so a new Border holds Color.Empty until bColor is assigned.
        /// </summary>
        public System.Drawing.Color bColor;
        public int bType;
    };

    /// <summary>
    /// Holds five Border references that are all null until assigned, so a reader must check each
    /// side before reading its width or colour.
    /// </summary>
    public class BorderRecordInfo
    {
        public Border leftInfo;
	    public Border topInfo;
	    public Border rightInfo;
	    public Border bottomInfo;
	    public Border middleInfo;
	    public ushort gap;
    }

    /// <summary>
    /// Holds the same five sides plus gap as unsigned 16-bit values, each from 0 to 65535.
    /// </summary>
    public class BorderRecord
    {
        public ushort left;
	    public ushort top;
        public ushort right;
        public ushort bottom;
        public ushort middle;
        public ushort gap;
    }

    public class ShadingRecord
    {
        public short patternType;
        /// <summary>
        /// foreColor and backColor are single bytes, from 0 to 255.
        /// </summary>
        public byte foreColor;
        public byte backColor;
    }

    public class CellRecord
    {
        public long beginPos;
	    public BorderRecord border;
	    public BorderRecordInfo borderInfo;
	    public ShadingRecord shading;
        /// <summary>
        /// Brush is IDisposable, and this class does not release it, so whichever code assigns the
        /// brush owns disposing it.
        /// </summary>
        public System.Drawing.Brush shadingBrush;
	    public long flags;
        public long vPosition;
        public short xOffset;
        public short just;
        public short cellHeight;
        public short hPosition;
        public short cellWidth;
        public short topGap;
        public short horizGap;
        public short fixedHeight;
        public short textHeight;
        public Boolean isSelected;
        public VerticalAlignment vAlignment;
        public HorizontalAlignment hAlignment;
    }

    public class RulerRecord
    {
        /// <summary>
        /// Uses the same position, data and style-sheet trio of fields as StyleRecord, but as
        /// public fields with no clone or ToString.
        /// </summary>
        public long beginPos;
	    public long dataIndex;
	    public ushort styleSheetID;
    }

    public class TabRecord
    {
        public short position;
        public char verb;
        public char leader;
    };

    public class RulerDataRecord
    {
        public short left;
        public short right;
        public short first;
        public short just;
        public ulong rulerFlags;
        public BorderRecord border;
        public BorderRecordInfo borderInfo;
        public ShadingRecord shading;
        /// <summary>
        /// As in CellRecord, the brush is IDisposable and is not released by this class.
        /// </summary>
        public System.Drawing.Brush shadingBrush;
        public short spaceBefore;
        public short spaceAfter;
        public short spaceType;
        public short spaceValue;
        public short defaultTab;
        /// <summary>
        /// numTabs is a short kept apart from the tab array, so the array's Length, not numTabs,
        /// bounds safe indexing; tab starts null.
        /// </summary>
        public short numTabs;
        public TabRecord[] tab;
    }

    /// <summary>
    /// Has one slot per object kind (field, hyperlink, graph, equation, picture) plus variable
    /// data. All references start null, and nothing here enforces that the filled slot matches
    /// objType.
    /// </summary>
    public class ObjectRecord
    {
        public ObjectRecord() { }

        public long beginPos { get; set; }
        public RECT frameRect { get; set; }
        public RECT margins { get; set; }
        public long flags { get; set; }
        public ObjectType objType { get; set; }
        public int baseLine { get; set; }
        public int minWidth { get; set; }
        public int minHeight { get; set; }
        public int maxWidth { get; set; }
        public int maxHeight { get; set; }
        public long ObjectProc { get; set; }
        public ulong objectData { get; set; }
        public ExamViewField FieldObject { get; set; }
        public ExamViewHypelink HyperlinkObject { get; set; }
        public ExamViewGraph GraphObject { get; set; }
        public ExamViewEquation EquationObject { get; set; }
        public ExamViewPicture PictureObject { get; set; }
        public ExamViewVariables VariableInfo { get; set; }
        public string VariableName { get; set; }
        public int CellIndex { get; set; }


        /// <summary>
        /// Formats seventeen members into one bracketed line. Nested references use their own
        /// ToString, so a RECT shows its bracket form and a null slot shows as empty text.
        /// VariableInfo, VariableName and CellIndex are left out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ObjectRecord: " +
                                 "beginPos={0}" +
                                 ", frameRect={1}" +
                                 ", margins={2}" +
                                 ", flags={3}" +
                                 ", objType={4}" +
                                 ", baseLine={5}" +
                                 ", minWidth={6}" +
                                 ", minHeight={7}" +
                                 ", maxWidth={8}" +
                                 ", maxHeight={9}" +
                                 ", ObjectProc={10}" +
                                 ", objectData={11}" +
                                 ", FieldObject={12}" +
                                 ", HyperlinkObject={13}" +
                                 ", GraphObject={14}" +
                                 ", EquationObject={15}" +
                                 ", PictureObject={16}" +
                                 "]",
                                 beginPos, frameRect, margins, flags, objType.ToString(),
                                 baseLine, minWidth, minHeight, maxWidth, maxHeight,
                                 ObjectProc, objectData, FieldObject, HyperlinkObject,
                                 GraphObject, EquationObject, PictureObject);
        }
    };

    /// <summary>
    /// Holds header numbers, raw bytes in biData and an optional Bitmap. Nothing here checks that
    /// biData's length agrees with biSizeImage or with the width, height and bit count. The Bitmap
    /// is IDisposable and is not released by this class.
    /// </summary>
    public class PDIB
    {
        public PDIB() { }

        public ulong biSize { get; set; }
        public long biWidth { get; set; }
        public long biHeight { get; set; }
        public ushort biPlanes { get; set; }
        public ushort biBitCount { get; set; }
        public ulong biCompression { get; set; }
        public ulong biSizeImage { get; set; }
        public long biXPelsPerMeter { get; set; }
        public long biYPelsPerMeter { get; set; }
        public ulong biClrUsed { get; set; }
        public ulong biClrImportant { get; set; }
        public byte[] biData { get; set; }
        public System.Drawing.Bitmap ImageBitmap { get; set; }
    }
}
