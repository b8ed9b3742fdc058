using System;
using System.Linq;
using System.IO;

namespace garviNo.ExamViewContent
{
    public partial class ExamViewTestV4 : ExamViewContentContainer
    {
        private void ReadWPData(BinaryReader reader)
        {
            byte[] value = new byte[4];
            long blockSize = reader.ReadInt32();
            if (blockSize < 4 || (reader.BaseStream.CanSeek &&
                blockSize - 4 > reader.BaseStream.Length - reader.BaseStream.Position))
            {
                throw new InvalidDataException("Invalid word-processor block size.");
            }
            byte[] block = reader.ReadBytes((int)(blockSize - 4));
            block = Encrypt(block);
            MemoryStream ms = new MemoryStream(block);
            int position = 0;

            // інформація про вміст
            WPPackedRecord packedRecord;

            // literally the block size
            packedRecord.WPblockSize = blockSize;

            ms.Read(value, 0, 4);
            packedRecord.dataVersion = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.textLength = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numRulers = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numRulerData = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numStyles = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numStyleData = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numFontNames = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numStyleSheets = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numSections = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numTables = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numCells = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.numObjects = BitConverter.ToInt32(value, 0);

            ms.Read(value, 0, 4);
            packedRecord.wideChars = BitConverter.ToInt32(value, 0) > 0;

            ms.Read(value, 0, 4);
            packedRecord.contentFlags = BitConverter.ToInt32(value, 0);

            // offsets of each area in the block
            long off1 = 60;
            // text
            long off2 = off1 + (packedRecord.textLength + 1);
            // rulers
            long off3 = off2 + (packedRecord.numRulers * 12);
            // ruler data
            long off4 = off3 + (packedRecord.numRulerData * 168);
            // styles
            long off5 = off4 + (packedRecord.numStyles * 12);
            // style data
            long off6 = off5 + (packedRecord.numStyleData * 24);
            // font names
            long off7 = off6 + (packedRecord.numFontNames * 33);
            // style sheets
            long off8 = off7 + (packedRecord.numStyleSheets * 60);
            // sections
            long off9 = off8 + (packedRecord.numSections * 144);
            // table infos
            long off10 = off9 + (packedRecord.numTables * 20);
            // cells
            long off11 = off10 + (packedRecord.numCells * 52);
            // objects
            long off12 = off11 + (packedRecord.numObjects * 72);

            // parse the text...
            ms.Seek(off1 - 4, SeekOrigin.Begin);
            byte[] chars = new byte[1000];
            ms.Read(chars, 0, 1000);

            // this returns a string rather than a char
            string str = ConvertByteArrayToString(chars);

            // object records
            if (packedRecord.numObjects < 0 || packedRecord.numObjects > block.Length / 72)
            {
                throw new InvalidDataException("Invalid object record count.");
            }
            WPObjectRecord[] objectRecords = new WPObjectRecord[packedRecord.numObjects];
            ms.Seek(off11 - 4, SeekOrigin.Begin);

            // parse each object record
            string[] objectNoConvert = new string[packedRecord.numObjects];

            for (int i = 0; i < packedRecord.numObjects; i++)
            {
                ms.Read(value, 0, 4);
                objectRecords[i].beginPos = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].frameRect.left = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].frameRect.top = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].frameRect.right = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].frameRect.bottom = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].margins.left = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].margins.top = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].margins.right = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].margins.bottom = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].flags = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].objType = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].baseLine = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].minWidth = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].minHeight = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].maxWidth = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].maxHeight = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].ObjectProc = BitConverter.ToInt32(value, 0);

                ms.Read(value, 0, 4);
                objectRecords[i].objectData = BitConverter.ToUInt32(value, 0);

                position = (int)ms.Position;

                // parse object data
                if (objectRecords[i].objectData > 4)
                {
                    ms.Seek((long)objectRecords[i].objectData - 4, SeekOrigin.Begin);
                    ms.Read(value, 0, 4);
                    long size = BitConverter.ToInt32(value, 0);

                    WPOBJCONVERT morphBlock;
                    morphBlock.oldBlock = new byte[CheckedLength(size, ms)];
                    ms.Read(morphBlock.oldBlock, 0, (int)size);

                    switch (objectRecords[i].objType)
                    {
                        // picture
                        case 1:
                            ParseEVPictureObject(morphBlock.oldBlock);
                            break;

                        // field
                        case 2:
                            ParseEVFieldObject(morphBlock.oldBlock);
                            break;

                        // hyperlink
                        case 4:
                            ParseEVHyperlinkObject(morphBlock.oldBlock);
                            break;

                        // no conversion
                        case 6:
                            objectNoConvert[i] = ConvertByteArrayToString(morphBlock.oldBlock);
                            break;

                        // equation editor
                        case 3:
                        case 8:
                            ParseEVEquationObject(morphBlock.oldBlock);
                            break;

                        // graph
                        case 5:
                        case 9:
                            ParseEVGraphObject(morphBlock.oldBlock);
                            break;

                        default:
                            break;
                    }
                }

                // restore global pointer
                ms.Seek(position, SeekOrigin.Begin);
            }
        }

        /*
         * The picture object type ('PICT', 73 80 67 84 in ISO 8859-1) is stored 
         * as a PICTO at the specified location in the Corel Presentations document, 
         * where PICTO is defined as: 
         * 
         * struct PICTO { 
         * 
         *    short formatType; 
         *    short formatFlags; 
         *    long idealWidth; 
         *    long idealHeight; 
         *    long dataSize; 
         *    char* pFormatName; 
         *    BITMAPINFOHEADER* pDIB; 
         * }; 
         * 
         * The members of this structure have the following meanings: 
         * formatType Defines whether a picture was read directly from a file in a native 
         *            format (valid values are MSFORMAT and KODAKFORMAT) or whether the 
         *            picture was indirectly read through intermediate format conversion 
         *            (valid value is OTHER). 
         * formatFlags Defines whether the picture uses the specified format name (pFormatName); 
         *            read format names from the pFormatName field if, and only if, 
         *            (formatFlags & FORMAT_NAME_PRESENT) is nonzero. 
         * idealWidth Specifies the required width of the picture when WYSIWYG is enabled. 
         * idealHeight Specifies the required width of the picture when WYSIWYG is enabled. 
         * dataSize Specifies the size in bytes of the format-specific picture data copied from a file.
         *          You can only use dataSize when pFormatName refers to a format supported by Corel Presentations; 
         *          otherwise, the field has no meaning. 
         * pFormatName Specifies a pointer to an array of characters that identify the format 
         *          of the graphic on disk. pFormatName refers to fields within the PICTO structure, 
         *          which contains the name of the graphic on disk, the path where it resides, and 
         *          width and height. 
         * pDIB Specifies a pointer to a BITMAPINFOHEADER structure. 
         * 
         * struct BITMAPINFOHEADER {
         *     unsigned long biSize;             // number of bytes in the structure
         *     long  biWidth;                    // width of the picture in pixels
         *     long  biHeight;                   // height of the picture in pixels
         *     unsigned short  biPlanes;         
         *     unsigned short  biBitCount;       // bits per pixel
         *     unsigned long  biCompression;     // compression scheme used (usually 0)
         *     unsigned long  biSizeImage;       // length of picture data in bytes
         *     long  biXPelsPerMeter;            // width in pixels per meter (usually 0)
         *     long  biYPelsPerMeter;            // height in pixels per meter (usually 0)
         *     unsigned long  biClrUsed;         // number of colors used
         *     unsigned long  biClrImportant;    // number of important colors
         * };
         */
        private void ParseEVPictureObject(byte[] EVPictureBlock)
        {
            MemoryStream msPicture = new MemoryStream(EVPictureBlock);
            byte[] value;

            // move past this record
            int recoffset = 12;
            long dataLen = 0;

            // parse PICTO structure
            WPPictureRecord picto;
            value = new byte[2];
            msPicture.Read(value, 0, 2);
            picto.formatType = BitConverter.ToInt16(value, 0);

            value = new byte[2];
            msPicture.Read(value, 0, 2);
            picto.formatFlags = BitConverter.ToInt16(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.idealWidth = BitConverter.ToInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.idealHeight = BitConverter.ToInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.dataSize = BitConverter.ToInt32(value, 0);

            // format name present
            if ((picto.formatFlags & 0x0001) > 0)
            {
                dataLen = picto.dataSize;
                // move past the picto structure (down to where pFormatName should be)
                msPicture.Seek(16, SeekOrigin.Begin);

                value = new byte[CheckedLength(dataLen, msPicture)];
                msPicture.Read(value, 0, (int)dataLen);
                string str = ConvertByteArrayToString(value);

                // advance the record pointer
                recoffset += ((int)dataLen + 4);
            }
            // We don't need to do anything specifically with FORMAT_PATH_PRESENT

            // move past the pFormatName and dataSize to pDIB
            msPicture.Seek(recoffset, SeekOrigin.Begin);

            // parse pDIB (BITMAPINFOHEADER structure)
            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biSize = BitConverter.ToUInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biWidth = BitConverter.ToInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biHeight = BitConverter.ToInt32(value, 0);

            value = new byte[2];
            msPicture.Read(value, 0, 2);
            picto.pDIB.biPlanes = BitConverter.ToUInt16(value, 0);

            value = new byte[2];
            msPicture.Read(value, 0, 2);
            picto.pDIB.biBitCount = BitConverter.ToUInt16(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biCompression = BitConverter.ToUInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biSizeImage = BitConverter.ToUInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biXPelsPerMeter = BitConverter.ToInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biYPelsPerMeter = BitConverter.ToInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biClrUsed = BitConverter.ToUInt32(value, 0);

            value = new byte[4];
            msPicture.Read(value, 0, 4);
            picto.pDIB.biClrImportant = BitConverter.ToUInt32(value, 0);


            msPicture.Read(value, 0, 3);
            // read picture data
            value = new byte[CheckedLength((long)picto.pDIB.biSizeImage, msPicture)];
            msPicture.Read(value, 0, (int)picto.pDIB.biSizeImage);
        }

        private static int CheckedLength(long length, Stream stream)
        {
            if (length < 0 || length > stream.Length - stream.Position)
            {
                throw new InvalidDataException("Record length exceeds the available data.");
            }
            return (int)length;
        }

        private void ParseEVEquationObject(byte[] EqBlock)
        {
            MemoryStream msEq = new MemoryStream(EqBlock);
            byte[] value, holding;
            int chrt, nterms = 0;

            // length of the equation text
            value = new byte[4];
            msEq.Read(value, 0, 4);
            chrt = BitConverter.ToInt32(value, 0);
            if (chrt < 0 || chrt > EqBlock.Length)
            {
                throw new InvalidDataException("Invalid equation text length.");
            }

            // move to actual size of record
            int fileoffset = 4 + chrt;
            msEq.Seek(fileoffset, SeekOrigin.Begin);

            // size of equation record
            msEq.Read(value, 0, 4);
            int size = BitConverter.ToInt32(value, 0);

            // move past eq record to get to equation text
            int recoffset = 32;
            msEq.Seek(recoffset, SeekOrigin.Begin);

            // descriptive text/instructions readable by the user
            holding = new byte[chrt];
            msEq.Read(holding, 0, chrt);
            string txt = ConvertByteArrayToString(holding);

            // template records should follow the text
            int templateOffset = 244;

            // get the whole preference block
            int prefSize = size - templateOffset;
            int prefOffset = templateOffset + nterms / 2;

            // equation header
            msEq.Seek(4, SeekOrigin.Begin);
            value = new byte[4];
            msEq.Read(value, 0, 4);

            // eq pref struct
            EquationPackedHeaderRecord packedEqHeader;
            packedEqHeader.size = BitConverter.ToInt32(value, 0);

            msEq.Read(value, 0, 4);
            packedEqHeader.textLength = BitConverter.ToInt32(value, 0);

            msEq.Read(value, 0, 4);
            packedEqHeader.numPiles = BitConverter.ToInt32(value, 0);

            msEq.Read(value, 0, 4);
            packedEqHeader.numSlots = BitConverter.ToInt32(value, 0);

            msEq.Read(value, 0, 4);
            packedEqHeader.numTemplates = BitConverter.ToInt32(value, 0);

            // number of var styles
            msEq.Read(value, 0, 4);
            packedEqHeader.numStyles = BitConverter.ToInt32(value, 0);

            msEq.Read(value, 0, 2);
            packedEqHeader.alignment = BitConverter.ToInt16(value, 0);

            msEq.Read(value, 0, 2);
            packedEqHeader.numVariables = BitConverter.ToInt16(value, 0);

            // Parse raw text from equation
            int recStrTextOffset = 0;
            ParseEquationText(msEq, holding, recStrTextOffset, recoffset);

            msEq.Seek(chrt + 4 + 4, SeekOrigin.Begin);

            EqPackedPrefRecord packedEqPref;

            packedEqPref.defaultSpacing = new int[19];
            for (int i = 0; i < 19; i++)
            {
                value = new byte[4];
                msEq.Read(value, 0, 4);
                packedEqPref.defaultSpacing[i] = BitConverter.ToInt32(value, 0);
            }
            packedEqPref.defaultSize = new int[5];
            for (int i = 0; i < 5; i++)
            {
                value = new byte[4];
                msEq.Read(value, 0, 4);
                packedEqPref.defaultSize[i] = BitConverter.ToInt32(value, 0);
            }
            packedEqPref.defaultStyleData = new EqPackedStyleDataRecord[9];
            for (int i = 0; i < 9; i++)
            {
                value = new byte[4];
                msEq.Read(value, 0, 4);
                packedEqPref.defaultStyleData[i].nameOffset = BitConverter.ToInt32(value, 0);
                msEq.Read(value, 0, 4);
                packedEqPref.defaultStyleData[i].charSet = BitConverter.ToInt32(value, 0);
                msEq.Read(value, 0, 4);
                packedEqPref.defaultStyleData[i].isBold = BitConverter.ToInt32(value, 0) > 0;
                msEq.Read(value, 0, 4);
                packedEqPref.defaultStyleData[i].isItalic = BitConverter.ToInt32(value, 0) > 0;
            }

            value = new byte[4];
            msEq.Read(value, 0, 4);
            packedEqPref.defaultZoom = BitConverter.ToInt32(value, 0);

            value = new byte[288];
            msEq.Read(value, 0, 288);
            packedEqPref.fontName = ConvertByteArrayToString(value);

            string[] fn = new string[9];
            for (int i = 0; i < 9; i++)
            {
                fn[i] = GetString(packedEqPref.fontName.Substring(packedEqPref.defaultStyleData[i].nameOffset));
            }

        }
        /// <summary>
        /// Parses the equation text and returns the number of bytes consumed.
        /// </summary>
        private int ParseEquationText(MemoryStream msEq, byte[] EquationText,
        int index, int textOffset)
        {
            int startOffset = textOffset;
            EqMapRecord[] tmpEqMapRec;

            bool keepGoing = false;
            byte[] holding;
            int strCtr = 0;

            while (!keepGoing)
            {
                if (EquationText[index] == 0 || EquationText[index] == 1 ||
                    EquationText[index] == 10 || EquationText[index] == 11 ||
                    EquationText[index] == 9 || EquationText[index] == 13)
                {
                    if (strCtr > 0)
                    {
                        strCtr = 0;
                    }
                }
                switch (EquationText[index])
                {
                    // Styles
                    case 11:
                        int styleStart = textOffset;
                        textOffset += 1;
                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        holding = new byte[4];
                        msEq.Read(holding, 0, 4);
                        int size = BitConverter.ToInt32(holding, 0);

                        textOffset += 4;
                        index += 1;
                        index += (textOffset - styleStart - 1);
                        break;

                    // Text
                    case 10:
                        textOffset += 1;
                        msEq.Seek(textOffset, SeekOrigin.Begin);

                        holding = new byte[256];
                        msEq.Read(holding, 0, 256);
                        // seek ahead by string size + 1
                        string str = GetString(ConvertByteArrayToString(holding));

                        int seekLoc = str.Length + 1;

                        textOffset += seekLoc;
                        index += seekLoc;
                        // 1 + str.Length + 1
                        index += 1;

                        break;

                    // End of text
                    case 0:
                        textOffset++;
                        keepGoing = true;
                        break;

                    // Line break
                    case 13:
                        index++;
                        textOffset++;
                        break;

                    case 9:
                        // Template equation
                        index++;
                        textOffset++;

                        int offSet = 12;

                        // get the template header
                        EquationPackedStyleRecord templateHeader;

                        msEq.Seek(textOffset, SeekOrigin.Begin);
                        holding = new byte[4];
                        msEq.Read(holding, 0, 4);
                        templateHeader.masterDataIndex = BitConverter.ToInt32(holding, 0);

                        msEq.Read(holding, 0, 4);
                        templateHeader.overrideDataIndex = BitConverter.ToInt32(holding, 0);

                        msEq.Read(holding, 0, 4);
                        templateHeader.size = BitConverter.ToInt32(holding, 0);

                        index += offSet;
                        textOffset += offSet;
                        break;

                    // Template
                    case 1:
                        int tmpPileOff1 = textOffset;
                        textOffset += 1;
                        index += 1;

                        // Parse template
                        msEq.Seek(textOffset, SeekOrigin.Begin);

                        holding = new byte[4];
                        msEq.Read(holding, 0, 4);
                        EquationPackedTemplateRecord packRecordTemp;
                        packRecordTemp.defaultSize = BitConverter.ToInt32(holding, 0);

                        msEq.Read(holding, 0, 4);
                        packRecordTemp.numPiles = BitConverter.ToInt32(holding, 0);

                        msEq.Read(holding, 0, 4);
                        packRecordTemp.templateType = BitConverter.ToInt32(holding, 0);

                        msEq.Read(holding, 0, 4);
                        packRecordTemp.extraInfoSize = BitConverter.ToInt32(holding, 0);
                        if (packRecordTemp.extraInfoSize < 0 || packRecordTemp.extraInfoSize > EquationText.Length)
                        {
                            throw new InvalidDataException("Invalid template extra info size.");
                        }

                        // 2 bytes for template type
                        int ty = (int)packRecordTemp.templateType & 0xffff;
                        // 2 bytes for subtype
                        int subty = (int)(packRecordTemp.templateType >> 16) & 0xffff;

                        switch (ty)
                        {
                            // fence
                            case 0:
                                tmpEqMapRec = _gFenceSubType;
                                break;
                            // radical
                            case 1:
                                tmpEqMapRec = _gRadicalSubType;
                                break;
                            // subscript
                            case 2:
                                tmpEqMapRec = _gSubscriptSubType;
                                break;
                            // summation
                            case 3:
                                tmpEqMapRec = _gSummationSubType;
                                break;
                            // integral
                            case 4:
                                tmpEqMapRec = _gIntegralSubType;
                                break;
                            // line
                            case 5:
                                tmpEqMapRec = _gLineSubType;
                                break;
                            // arrow
                            case 6:
                                tmpEqMapRec = _gArrowSubType;
                                break;
                            // matrix
                            case 8:
                                // no subtypes for this template type
                                tmpEqMapRec = null;

                                EquationMatrixTemplateRecord packRecordMatrix;

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.columnAlign = BitConverter.ToInt32(holding, 0);

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.rowAlign = BitConverter.ToInt32(holding, 0);

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.numColumns = BitConverter.ToInt32(holding, 0);

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.numRows = BitConverter.ToInt32(holding, 0);

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.equalColumnWidths = BitConverter.ToInt32(holding, 0) > 0;

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.equalRowHeights = BitConverter.ToInt32(holding, 0) > 0;

                                msEq.Read(holding, 0, 4);
                                packRecordMatrix.lineColor = BitConverter.ToInt32(holding, 0);

                                holding = new byte[26];
                                msEq.Read(holding, 0, 26);
                                packRecordMatrix.lineStyle = ConvertByteArrayToString(holding);

                                holding = new byte[2];
                                msEq.Read(holding, 0, 2);
                                packRecordMatrix.linePosition = new int[26];
                                for (int j = 0; j < 26; j++)
                                {
                                    holding = new byte[4];
                                    msEq.Read(holding, 0, 4);
                                    packRecordMatrix.linePosition[j] = BitConverter.ToInt32(holding, 0);
                                }
                                break;
                            default:
                                tmpEqMapRec = null;
                                break;
                        }

                        textOffset += packRecordTemp.extraInfoSize + 16;
                        index += packRecordTemp.extraInfoSize + 16;

                        // look up the template names, except for the matrix type
                        if (ty != 8)
                        {
                            string name = _LookupNameFromID(_gTemplateName, ty);
                            string sub_name = _LookupNameFromID(tmpEqMapRec, subty);
                        }

                        int retParseTemp = 0;
                        // parse each pile
                        for (int i = 1; i <= packRecordTemp.numPiles; i++)
                        {
                            retParseTemp = ParseEquationPile(msEq, EquationText, index, textOffset, i);
                            textOffset += retParseTemp;
                            index += retParseTemp;
                        }
                        break;

                    default:
                        strCtr++;
                        textOffset++;
                        index++;
                        break;
                }
            }

            return textOffset - startOffset;
        }

        private int ParseEquationPile(MemoryStream msEq, byte[] EquationText, int index, int textOffset, int i)
        {
            int startOffset = textOffset;

            // Advance through pile header
            textOffset += 4;
            index += 4;

            textOffset += ParseEquationText(msEq, EquationText, index, textOffset);

            return textOffset - startOffset;
        }

        // Returns the name mapped to the given id, or null
        private string _LookupNameFromID(EqMapRecord[] map, int id)
        {
            if (map == null)
            {
                return null;
            }

            for (int i = 0; !string.IsNullOrEmpty(map[i].name); i++)
            {
                if (map[i].id == id)
                {
                    return map[i].name;
                }
            }

            return null;
        }
    }
}
