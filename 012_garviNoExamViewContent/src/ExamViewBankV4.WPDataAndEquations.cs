/*
 * Decodes a length-prefixed document block read from a binary stream: the block is passed through
 * Encrypt, then its sections are located from a header of counts and fixed record sizes.
 * ReadWPData walks the object table. For each object that has a data block, it hands the block to
 * the picture, equation or graph parser chosen by the object's type, then returns to the next
 * record. ParseEVEquationObject reads an equation's header, text and preference record, and passes
 * the text to ParseEquationText. That method steps through control codes and recurses through
 * ParseEquationPile for each pile of a template. Each object parser gets a byte array and wraps it
 * in its own MemoryStream, so no stream position carries over between objects.
 */
using System;
using System.Linq;
using System.IO;
namespace garviNo.ExamViewContent
{
    public partial class ExamViewBankV4 : ExamViewContentContainer
    {
        /// <summary>
        /// Reads one block from reader, so reader must sit on the block's 4-byte size field. The
        /// size counts that field itself, which is why every offset below is measured from the size
        /// field and reduced by 4 before seeking in the buffered copy. Afterwards reader is just
        /// past the block.
        /// </summary>
        private void ReadWPData(BinaryReader reader)
        {
            // Shared 4-byte scratch buffer reused for every Int32 in the header and object
            // records; each read overwrites it before it is converted.
            Byte[] intBytes = new Byte[4];

            //get binary data from EVF for easier manipulation
            Int64 wpBlockSize = reader.ReadInt32();
            // The bound check applies only to seekable streams; on other streams a short block is
            // read as far as the stream goes. A size below 4 gives ReadBytes a negative count,
            // which it rejects with an exception.
            if (reader.BaseStream.CanSeek &&
                wpBlockSize - 4 > reader.BaseStream.Length - reader.BaseStream.Position)
            {
                throw new InvalidDataException("Document block size exceeds the file length.");
            }
            // The array excludes the size field, so byte 0 of blob is offset 4 of the block.
            Byte[] blob = reader.ReadBytes((int)(wpBlockSize - 4));

            //EVF data comes in encrypted, so convert it
            blob = Encrypt(blob);

            // All following reads use this in-memory copy, so seeking backwards and forwards is
            // always possible whatever kind of stream reader wraps.
            MemoryStream convertedBytes = new MemoryStream(blob);

            int bytePos = 0;
            /* Unpack the contents of the "packed" data record */
            WPPackedRecord packed;
            // The packed record is filled in file order from 14 consecutive Int32 values at blob
            // positions 0 to 55.
            packed.WPblockSize = wpBlockSize;

            convertedBytes.Read(intBytes, 0, 4);
            packed.dataVersion = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.textLength = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numRulers = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numRulerData = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numStyles = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numStyleData = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numFontNames = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numStyleSheets = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numSections = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numTables = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numCells = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            packed.numObjects = BitConverter.ToInt32(intBytes, 0);

            convertedBytes.Read(intBytes, 0, 4);
            // Any positive value selects the wide layout below; zero and negative values select
            // the single-byte layout.
            packed.wideChars = BitConverter.ToInt32(intBytes, 0) > 0;

            convertedBytes.Read(intBytes, 0, 4);
            packed.contentFlags = BitConverter.ToInt32(intBytes, 0);

            // 60 is the 4-byte size field plus the 14 header Int32 values (4 + 56), the first byte
            // after the header when counting from the size field.
            Int64 textOffset = 60;
            // Each section starts where the previous one ends: its count times a fixed record size
            // is added, and the +1 leaves room for a terminator after the text. Example:
            // textLength 99 and numRulers 2 give rulerOffset 160 and rulerDataOffset 184.
            Int64 rulerOffset = textOffset + (packed.textLength + 1);
            Int64 rulerDataOffset = rulerOffset + (packed.numRulers * 12);
            Int64 styleOffset = rulerDataOffset + (packed.numRulerData * 168);
            Int64 styleDataOffset = styleOffset + (packed.numStyles * 12);
            Int64 fontNameOffset = styleDataOffset + (packed.numStyleData * 24);
            // Font names take 33 bytes each in this single-byte layout, against 66 in the wide
            // layout.
            Int64 sheetOffset = fontNameOffset + (packed.numFontNames * 33);
            Int64 sectiontOffset = sheetOffset + (packed.numStyleSheets * 60);
            Int64 tableOffset = sectiontOffset + (packed.numSections * 144);
            Int64 cellOffset = tableOffset + (packed.numTables * 20);
            Int64 objectOffset = cellOffset + (packed.numCells * 52);
            Int64 wpObjectOffset = objectOffset + (packed.numObjects * 72);

            // The wide layout differs only where characters are stored: the text takes two bytes
            // per character including the terminator, and font names take 66 bytes. All other
            // record sizes match the single-byte chain. With textLength 99, utf16RulerOffset is 60
            // + 200 = 260.
            Int64 utf16TextOffset = 60;
            Int64 utf16RulerOffset = utf16TextOffset + (packed.textLength + 1) * 2;
            Int64 utf16RulerDataOffset = utf16RulerOffset + (packed.numRulers * 12);
            Int64 utf16StyleOffset = utf16RulerDataOffset + (packed.numRulerData * 168);
            Int64 utf16StyleDataOffset = utf16StyleOffset + (packed.numStyles * 12);
            Int64 utf16FontNameOffset = utf16StyleDataOffset + (packed.numStyleData * 24);
            Int64 utf16SheetOffset = utf16FontNameOffset + (packed.numFontNames * 66);
            Int64 utf16SectionOffset = utf16SheetOffset + (packed.numStyleSheets * 60);
            Int64 utf16TableOffset = utf16SectionOffset + (packed.numSections * 144);
            Int64 utf16CellOffset = utf16TableOffset + (packed.numTables * 20);
            Int64 utf16ObjectOffset = utf16CellOffset + (packed.numCells * 52);
            
            
            /* Get the actual document text. */

            convertedBytes.Seek(textOffset - 4, System.IO.SeekOrigin.Begin);
            // The read starts at blob position 56 (textOffset minus the size field) and takes a
            // fixed 1000-byte window, whatever textLength says. If fewer bytes remain, Read stops
            // early and the rest of the array stays zero.
            Byte[] text = new Byte[1000];
            convertedBytes.Read(text, 0, 1000);
            String wpData = ConvertByteArrayToString(text);

            /* Get the objects */
            if (packed.numObjects < 0 || packed.numObjects * 72 > blob.Length)
            {
                // Rejects counts that could not fit in the block at 72 bytes per object record,
                // before the arrays below are allocated from the count.
                throw new InvalidDataException("Object count exceeds the document block.");
            }
            WPObjectRecord[] wpObjects = new WPObjectRecord[packed.numObjects];
            // The object table position depends on which layout wideChars selected; like every
            // offset here it counts the size field, hence the -4.
            convertedBytes.Seek((packed.wideChars ? utf16ObjectOffset : objectOffset) - 4, System.IO.SeekOrigin.Begin);
            // Only textbox objects fill an entry here; the entries for all other objects stay
            // null.
            String[] AsciiTextBlockData = new String[packed.numObjects];


            // Each pass reads 18 consecutive Int32 values, exactly the 72-byte record size used in
            // the offset chain, leaving the stream at the next record.
            for (int i = 0; i < packed.numObjects; i++)
            {
                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].beginPos = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].frameRect.left = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].frameRect.top = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].frameRect.right = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].frameRect.bottom = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].margins.left = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].margins.top = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].margins.right = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].margins.bottom = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].flags = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].objType = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].baseLine = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].minWidth = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].minHeight = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].maxWidth = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].maxHeight = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                wpObjects[i].ObjectProc = BitConverter.ToInt32(intBytes, 0);

                convertedBytes.Read(intBytes, 0, 4);
                // objectData is read unsigned; it is this object's data offset from the start of
                // the block, counted including the size field.
                wpObjects[i].objectData = BitConverter.ToUInt32(intBytes, 0);


                // The position of the next record is saved here because decoding objectData moves
                // the stream elsewhere.
                bytePos = (int)convertedBytes.Position;

                /* Decode any "objectData" fields */
                if (wpObjects[i].objectData > 4)
                {
                    // Only offsets above 4 are followed; 0 through 4 mean no data block, and
                    // offset 5 would map to blob position 1. Each data block starts with its own
                    // Int32 length, and that many bytes are read right after it.
                    convertedBytes.Seek((Int64)wpObjects[i].objectData - 4, System.IO.SeekOrigin.Begin);
                    convertedBytes.Read(intBytes, 0, 4);
                    Int64 blockSize = BitConverter.ToInt32(intBytes, 0);
                    // Negative lengths and lengths beyond the whole buffer are rejected before a
                    // byte array of that length is allocated.
                    if (blockSize < 0 || blockSize > convertedBytes.Length)
                    {
                        throw new InvalidDataException("Object block size exceeds the document block.");
                    }
                    WPOBJCONVERT objBlock;

                    objBlock.oldBlock = new Byte[blockSize];
                    convertedBytes.Read(objBlock.oldBlock, 0, (int)blockSize);

                    /* Make sure the data really is an equation before parsing the data block */
                    switch (wpObjects[i].objType)
                    {
                        // Object types choose the handling. 1 goes to the picture parser, 6 is
                        // kept as text, 3 and 8 go to the equation parser, and 5 and 9 go to the
                        // graph parser. For 2, 4 and any other value the block is read but not
                        // decoded.
                        case 1:
                            {
                                /* OLE CGM object */
                                ParseEVPictureObject(objBlock.oldBlock);
                                break;
                            }
                        case 2:
                            {
                                /* Static graphic object */
                                /* There will usually be a corresponding CGM object that contains
                                 * the actually picture data.  No data will be saved for this object. */
                                break;
                            }
                        case 4:
                            {
                                /* Line drawing object */
                                break;
                            }
                        case 6:
                            {
                                /* Textbox object */
                                AsciiTextBlockData[i] = ConvertByteArrayToString(objBlock.oldBlock);
                                // The textbox block is converted as a whole and stored under
                                // object index i, so entries line up with wpObjects.
                                break;
                            }
                        case 3:
                        case 8:
                            {
                                /* Equation object */
                                ParseEVEquationObject(objBlock.oldBlock);
                                break;
                            }
                        case 5:
                        case 9:
                            ParseEVGraphObject(objBlock.oldBlock);
                            break;
                    }
                    // Restores the saved position so the next iteration reads the following object
                    // record. Objects without a data block never leave that position, so they need
                    // no seek.
                    convertedBytes.Seek(bytePos, System.IO.SeekOrigin.Begin);
                }
            }
        }

        /// <summary>
        /// Parses a picture block: a 16-byte header, an optional name, a bitmap header in the
        /// 40-byte Windows BITMAPINFOHEADER layout, and the pixel bytes. Everything read is kept in
        /// local variables.
        /// </summary>
        private void ParseEVPictureObject(Byte[] EVPictureBlock)
        {
            MemoryStream msCGM = new MemoryStream(EVPictureBlock);
            Byte[] intBytes;

            WPPictureRecord WPPictureRecord;
            // Starts at 12, the position of dataSize, and moves past the name only when a name is
            // present.
            int totalBytesRead = 12;
            long dataSize = 0;
            String graphicFileName;

            intBytes = new Byte[2];
            msCGM.Read(intBytes, 0, 2);
            WPPictureRecord.formatType = BitConverter.ToInt16(intBytes, 0);

            intBytes = new Byte[2];
            msCGM.Read(intBytes, 0, 2);
            WPPictureRecord.formatFlags = BitConverter.ToInt16(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.idealWidth = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.idealHeight = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.dataSize = BitConverter.ToInt32(intBytes, 0);

            // Bit 0 of formatFlags marks a name stored after the 16-byte header, with dataSize as
            // its byte length. Example: dataSize 20 puts the name at 16 to 35, and totalBytesRead
            // becomes 12 + 24 = 36, the first byte after it.
            if ((WPPictureRecord.formatFlags & 0x0001) > 0)
            {
                dataSize = WPPictureRecord.dataSize;
                if (dataSize < 0 || dataSize > msCGM.Length)
                {
                    throw new InvalidDataException("Picture name size exceeds the picture block.");
                }
                msCGM.Seek(16, System.IO.SeekOrigin.Begin);
                intBytes = new Byte[dataSize];
                msCGM.Read(intBytes, 0, (int)dataSize);
                graphicFileName = ConvertByteArrayToString(intBytes);
                totalBytesRead += (int)(dataSize + 4);
            }

            // With bit 0 clear this seeks back to 12, so the bitmap header starts at the same four
            // bytes that were read as dataSize.
            msCGM.Seek(totalBytesRead, System.IO.SeekOrigin.Begin);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            // The following fields match BITMAPINFOHEADER in order and width: 4, 4, 4, 2 and 2
            // bytes, then six 4-byte values, 40 bytes in all.
            WPPictureRecord.pDIB.biSize = BitConverter.ToUInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biWidth = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biHeight = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[2];
            msCGM.Read(intBytes, 0, 2);
            WPPictureRecord.pDIB.biPlanes = BitConverter.ToUInt16(intBytes, 0);

            intBytes = new Byte[2];
            msCGM.Read(intBytes, 0, 2);
            WPPictureRecord.pDIB.biBitCount = BitConverter.ToUInt16(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biCompression = BitConverter.ToUInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biSizeImage = BitConverter.ToUInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biXPelsPerMeter = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biYPelsPerMeter = BitConverter.ToInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biClrUsed = BitConverter.ToUInt32(intBytes, 0);

            intBytes = new Byte[4];
            msCGM.Read(intBytes, 0, 4);
            WPPictureRecord.pDIB.biClrImportant = BitConverter.ToUInt32(intBytes, 0);

            // Three more bytes are skipped between the bitmap header and the pixel data.
            msCGM.Read(intBytes, 0, 3);

            // biSizeImage is unsigned, and the cast to long keeps large values from turning
            // negative in the comparison. The pixel bytes are read from the current position.
            if ((long)WPPictureRecord.pDIB.biSizeImage > msCGM.Length)
            {
                throw new InvalidDataException("Image size exceeds the picture block.");
            }
            intBytes = new Byte[WPPictureRecord.pDIB.biSizeImage];
            msCGM.Read(intBytes, 0, (int)WPPictureRecord.pDIB.biSizeImage);
        }

        /// <summary>
        /// Parses an equation block made of a leading text length, a packed header at offset 4, the
        /// equation text at 32, and a preference record after the text. The text itself is walked
        /// by ParseEquationText.
        /// </summary>
        private void ParseEVEquationObject(Byte[] EqBlock)
        {
            MemoryStream msEq = new MemoryStream(EqBlock);
            Byte[] intBytes;
            int dataSize = 0;

            /* Get the actual equation text */
            intBytes = new Byte[4];
            msEq.Read(intBytes, 0, 4);
            Int32 textLength = BitConverter.ToInt32(intBytes, 0);
            // This length bounds both the text copy and the seek below; anything negative or
            // longer than the block is rejected.
            if (textLength < 0 || textLength > EqBlock.Length)
            {
                throw new InvalidDataException("Equation text length exceeds the equation block.");
            }

            // The Int32 right after the first 4 + textLength bytes is read as textOffset; with
            // textLength 100 it sits at offset 104.
            int headerSize = 4 + textLength;

            msEq.Seek(headerSize, System.IO.SeekOrigin.Begin);
            msEq.Read(intBytes, 0, 4);
            Int32 textOffset = BitConverter.ToInt32(intBytes, 0);

            /* Save a copy of the original text */
            int textStart = 32;
            // 32 is where the packed header ends: 4 bytes of text length, six Int32 fields and two
            // Int16 fields (4 + 24 + 4).
            msEq.Seek(textStart, System.IO.SeekOrigin.Begin);

            Byte[] eqText = new Byte[textLength];
            msEq.Read(eqText, 0, textLength);

            String eqData = ConvertByteArrayToString(eqText);

            /* Parse the preferences record */
            int offset = 0x00F4;
            // dataSize stays 0, so dataStart always equals 0xF4. dataLength is textOffset minus
            // 0xF4; for example, textOffset 500 gives 256.
            int dataLength = textOffset - offset;
            int dataStart = offset + dataSize / 2;

            /* Unpack the packed header structure */
            msEq.Seek(0x0004, System.IO.SeekOrigin.Begin);
            // The header is reread from offset 4 in stored order, and the stream ends at 32, where
            // the text starts.
            EquationPackedHeaderRecord packedHeader;
            intBytes = new Byte[4];
            msEq.Read(intBytes, 0, 4);
            packedHeader.size = BitConverter.ToInt32(intBytes, 0);//ui32size

            msEq.Read(intBytes, 0, 4);
            packedHeader.textLength = BitConverter.ToInt32(intBytes, 0);//ui32textlength
            
            msEq.Read(intBytes, 0, 4);
            packedHeader.numPiles = BitConverter.ToInt32(intBytes, 0);//ui32numpiles
            
            msEq.Read(intBytes, 0, 4);
            packedHeader.numSlots = BitConverter.ToInt32(intBytes, 0);//ui32numslots
            
            msEq.Read(intBytes, 0, 4);
            packedHeader.numTemplates = BitConverter.ToInt32(intBytes, 0);//ui32numtemplates
            
            msEq.Read(intBytes, 0, 4);
            packedHeader.numStyles = BitConverter.ToInt32(intBytes, 0);//ui32numstyles
            
            // alignment and numVariables are 16-bit fields at offsets 28 to 31, so a 2-byte buffer
            // is used for them.
            intBytes = new Byte[2];
            msEq.Read(intBytes, 0, 2);
            packedHeader.alignment  = BitConverter.ToInt16(intBytes, 0);//ui16align
            
            msEq.Read(intBytes, 0, 2);
            packedHeader.numVariables  = BitConverter.ToInt16(intBytes, 0);//ui16numvars

            Int32 oldTextOffset = 0;
            // Index 0 into eqText corresponds to stream offset 32, and ParseEquationText moves the
            // two positions together from there.
            ParseEquationText(msEq, eqText, oldTextOffset, textStart);


            /* Skip past the text and the two 32-bit values that follow it */
            msEq.Seek(textLength + 4 + 4, System.IO.SeekOrigin.Begin);

            // The preference record starts at textLength + 8 and is read in order. It holds 19
            // spacing values (76 bytes), 5 sizes (20 bytes), 9 style entries of four Int32 each
            // (144 bytes), the zoom (4 bytes) and 288 bytes of font names, 532 bytes in all.
            EqPackedPrefRecord prefRecord;
            prefRecord.defaultSpacing =
                    new Int32[19];
            prefRecord.defaultSize =
                    new Int32[5];
            for (Int32 i = 0; i < 19; i++)
            {
                intBytes = new Byte[4];
                msEq.Read(intBytes, 0, 4);
                prefRecord.defaultSpacing[i] = BitConverter.ToInt32(intBytes, 0);
            }

            for (Int32 i = 0; i < 5; i++)
            {
                intBytes = new Byte[4];
                msEq.Read(intBytes, 0, 4);
                prefRecord.defaultSize[i] = BitConverter.ToInt32(intBytes, 0);
            }

            prefRecord.defaultStyleData = new EqPackedStyleDataRecord[9];
            for (Int32 i = 0; i < 9; i++)
            {
                intBytes = new Byte[4];
                msEq.Read(intBytes, 0, 4);
                prefRecord.defaultStyleData[i].nameOffset = BitConverter.ToInt32(intBytes, 0);

                msEq.Read(intBytes, 0, 4);
                prefRecord.defaultStyleData[i].charSet = BitConverter.ToInt32(intBytes, 0);

                msEq.Read(intBytes, 0, 4);
                // Flags are stored as Int32: any positive value counts as true, zero or negative
                // as false.
                prefRecord.defaultStyleData[i].isBold = BitConverter.ToInt32(intBytes, 0) > 0;

                msEq.Read(intBytes, 0, 4);
                prefRecord.defaultStyleData[i].isItalic = BitConverter.ToInt32(intBytes, 0) > 0;
            }

            intBytes = new Byte[4];
            msEq.Read(intBytes, 0, 4);
            prefRecord.defaultZoom = BitConverter.ToInt32(intBytes, 0);

            // Nine font-name slots of 32 bytes each are converted as one string.
            intBytes = new Byte[9 * 32];
            msEq.Read(intBytes, 0, 288);
            prefRecord.fontName = ConvertByteArrayToString(intBytes);
            String[] fontNames = new String[9];

            for (Int32 i = 0; i < 9; i++)
            {
                // Each style's nameOffset is a character index into that string. Substring throws
                // if it is negative or past the end, and GetString is applied to the remainder.
                fontNames[i] = GetString(prefRecord.fontName.Substring(prefRecord.defaultStyleData[i].nameOffset));
            }
        }

        /// <summary>
        /// Walks one run of equation text, where index is a position in EquationText and textOffset
        /// the matching position in msEq. Every case advances both by the same amount, so they stay
        /// a fixed distance apart. The walk ends at a 0 byte and returns the stream bytes consumed,
        /// including that marker, so callers can skip the run.
        /// </summary>
        private int ParseEquationText(MemoryStream msEq, Byte[] EquationText, int index, int textOffset)
        {
            int oldTextOffset = textOffset;
            bool finished = false;
            Byte[] intBytes;
            EqMapRecord[] map;
            // charCount counts plain characters since the last control code (0, 1, 9, 10, 11 or
            // 13).
            int charCount = 0;

            while (!finished)
            {
                // Running past the array without meeting a 0 marker raises InvalidDataException
                // instead of IndexOutOfRangeException.
                if (index < 0 || index >= EquationText.Length)
                {
                    throw new InvalidDataException("Equation text position is outside the equation text.");
                }

                /*Reset char couint if we are at a new line or a new item */
                if (EquationText[index] == 0 ||
                    EquationText[index] == 1 ||
                    EquationText[index] == 10 ||
                    EquationText[index] == 11 ||
                    EquationText[index] == 9 ||
                    EquationText[index] == 13)

                    if (charCount > 0)
                    {
                        charCount = 0;
                    }


                switch (EquationText[index])
                {
                    // Code 1 opens a template. A 16-byte record follows the code byte, then
                    // extraInfoSize more bytes, then numPiles piles, each parsed recursively.
                    case 1:
                        {
                            /* Skip the packed text information */
                            EquationPackedTemplateRecord templateRecord;
                            Int32 tType, tStyle;
                            String templateTypeName, templateStyleName;
                            Int32 frameOffset;

                            textOffset++;
                            index++;
                            // Seeking to textOffset, one past the code byte, reads the template
                            // record straight from the stream rather than from the copied text.
                            msEq.Seek(textOffset, System.IO.SeekOrigin.Begin);

                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            templateRecord.defaultSize = BitConverter.ToInt32(intBytes, 0);

                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            templateRecord.numPiles = BitConverter.ToInt32(intBytes, 0);

                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            templateRecord.templateType = BitConverter.ToInt32(intBytes, 0);

                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            templateRecord.extraInfoSize = BitConverter.ToInt32(intBytes, 0);
                            // extraInfoSize is bounded by the text length because it is added to
                            // index below.
                            if (templateRecord.extraInfoSize < 0 ||
                                templateRecord.extraInfoSize > EquationText.Length)
                            {
                                throw new InvalidDataException("Template information size is outside the equation text.");
                            }

                            // templateType packs two 16-bit values: the low half picks the
                            // template kind and the high half its style. Example: 0x00020003 gives
                            // tType 3 (summation) and tStyle 2.
                            tType = (Int32)templateRecord.templateType & 0xFFFF;
                            tStyle = (Int32)((templateRecord.templateType >> 16) & 0xFFFF);
                            switch (tType)
                            {
                                case 0: //EQ_TEMPLATE_FENCE
                                    {
                                        map = _gFenceSubType;
                                        break;
                                    }
                                case 1: //EQ_TEMPLATE_RADICAL
                                    {
                                        map = _gRadicalSubType;
                                        break;
                                    }
                                case 2: //EQ_TEMPLATE_SUBSCRIPT
                                    {
                                        map = _gSubscriptSubType;
                                        break;
                                    }
                                case 3: //EQ_TEMPLATE_SUMMATION
                                    {
                                        map = _gSummationSubType;
                                        break;
                                    }
                                case 4: //EQ_TEMPLATE_INTEGRAL
                                    {
                                        map = _gIntegralSubType;
                                        break;
                                    }
                                case 5: //EQ_TEMPLATE_LINE
                                    {
                                        map = _gLineSubType;
                                        break;
                                    }
                                case 6: //EQ_TEMPLATE_ARROW
                                    {
                                        map = _gArrowSubType;
                                        break;
                                    }
                                // Matrix templates have no name map. Their extra information is
                                // read field by field: seven Int32 values, 26 line-style bytes, 2
                                // skipped bytes and 26 line positions, 160 bytes in all.
                                case 8: //EQ_TEMPLATE_MATRIX
                                    {
                                        map = null;
                                        EquationMatrixTemplateRecord matrixTemplate;
                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.columnAlign = BitConverter.ToInt32(intBytes, 0);

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.rowAlign = BitConverter.ToInt32(intBytes, 0);

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.numColumns = BitConverter.ToInt32(intBytes, 0);

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.numRows = BitConverter.ToInt32(intBytes, 0);

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.equalColumnWidths = BitConverter.ToInt32(intBytes, 0) > 0;

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.equalRowHeights = BitConverter.ToInt32(intBytes, 0) > 0;

                                        intBytes = new Byte[4];
                                        msEq.Read(intBytes, 0, 4);
                                        matrixTemplate.lineColor = BitConverter.ToInt32(intBytes, 0);

                                        intBytes = new Byte[26];
                                        msEq.Read(intBytes, 0, 26);
                                        matrixTemplate.lineStyle = ConvertByteArrayToString(intBytes);

                                        intBytes = new Byte[2];
                                        msEq.Read(intBytes, 0, 2);

                                        matrixTemplate.linePosition = new Int32[26];
                                        for (int i = 0; i < 26; i++)
                                        {
                                            intBytes = new Byte[4];
                                            msEq.Read(intBytes, 0, 4);
                                            matrixTemplate.linePosition[i] =
                                                    BitConverter.ToInt32(intBytes, 0);
                                        }

                                        break;
                                    }
                                default:
                                    {
                                        map = null;
                                        break;
                                    }
                            }

                            // The skip is computed from the record sizes, not from how far the
                            // matrix branch read. Whatever the template type, both positions land
                            // after the 16-byte record and its extra information.
                            textOffset += templateRecord.extraInfoSize + 16;
                            index += templateRecord.extraInfoSize + 16;

                            // The lookups return null for an unknown style or when map is null;
                            // the names stay in locals.
                            if (tType != 8) //ie if we are not dealing with a matrix, get the template name and subtype
                            {
                                templateTypeName = _LookupNameFromID(_gTemplateName, tType);
                                templateStyleName = _LookupNameFromID(map, tStyle);
                            }
                            frameOffset = 0;
                            // Piles are numbered from 1, and zero or negative numPiles skips the
                            // loop. Each call returns how many stream bytes the pile used, and
                            // both positions advance by that amount so the next pile starts right
                            // after it.
                            for (int i = 1; i <= templateRecord.numPiles; i++)
                            {
                                frameOffset = ParseEquationPile(msEq, EquationText, index,
                                        textOffset, i);
                                textOffset += frameOffset;
                                index += frameOffset;
                            }
                            break;
                        }
                    // Code 10 is followed by a string in the stream. Up to 256 bytes after the
                    // code are read, and the string's length plus its terminator is skipped.
                    case 10:
                        {
                            /* Unknown command? Skip the string length for the command and
                             * position us after the string. */

                            /* Skip character identifier */
                            textOffset++;

                            msEq.Seek(textOffset, System.IO.SeekOrigin.Begin);
                            intBytes = new Byte[256];
                            msEq.Read(intBytes, 0, 256);
                            String command = GetString(ConvertByteArrayToString(intBytes));
                            int commandLength = command.Length + 1;
                            textOffset += commandLength;
                            // index advances by commandLength plus the code byte (the separate
                            // increment below), matching the textOffset increments above. Example:
                            // a 5-character command moves both by 7.
                            index += commandLength;
                            index++;
                            break;
                        }
                    case 0:
                        {
                            /* End marker */
                            textOffset++;
                            // The end marker is counted in textOffset so the returned length
                            // includes it; index need not move because the loop stops.
                            finished = true;
                            break;
                        }
                    // Code 11 carries a 4-byte value, and both positions move by 5 in total.
                    case 11:
                        {
                            /* Read the 32-bit value that follows the code */
                            int itemStart = textOffset;
                            textOffset++;
                            msEq.Seek(textOffset, System.IO.SeekOrigin.Begin);
                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            int itemValue = BitConverter.ToInt32(intBytes, 0);
                            textOffset += 4;
                            index++;
                            // textOffset - itemStart is 5 here, so index gains 1 + 4, the same 5
                            // as textOffset.
                            index += textOffset - itemStart - 1;
                            break;
                        }
                    // Code 9 is followed by a 12-byte style record of three Int32 values; with the
                    // code byte, both positions advance by 13.
                    case 9:
                        {
                            /* Get the proper style */
                            EquationPackedStyleRecord packedStyle;

                            index++;
                            textOffset++;

                            int skipByteCount = 12;
                            msEq.Seek(textOffset, System.IO.SeekOrigin.Begin);
                            intBytes = new Byte[4];
                            msEq.Read(intBytes, 0, 4);
                            packedStyle.masterDataIndex = BitConverter.ToInt32(intBytes, 0);

                            msEq.Read(intBytes, 0, 4);
                            packedStyle.overrideDataIndex = BitConverter.ToInt32(intBytes, 0);

                            msEq.Read(intBytes, 0, 4);
                            packedStyle.size = BitConverter.ToInt32(intBytes, 0);

                            /* Skip the style information */
                            index += skipByteCount;
                            textOffset += skipByteCount;

                            break;
                        }
                    case 13:
                        {

                            /* Tab character */
                            index++;
                            textOffset++;
                            break;
                        }
                    // Any other byte is a plain character and takes one byte in both positions.
                    default:
                        {
                            /* Unknown */
                            charCount++;
                            textOffset++;
                            index++;
                            break;
                        }
                }
            }
            // The count includes everything consumed by nested piles as well as the 0 marker.
            return textOffset - oldTextOffset;
        }

        /// <summary>
        /// Parses one pile: a 4-byte header is skipped, then its text is walked to its own 0
        /// marker. The result is 4 plus the bytes that walk consumed, e.g. 14 for a pile whose text
        /// takes ten bytes.
        /// </summary>
        private int ParseEquationPile(MemoryStream msEq, Byte[] EquationText, int index,
                                int textOffset, int i)
        {
            int oldTextOffset = textOffset;
            /* Skip packed 32-bit header ID value */
            textOffset += 4;
            index += 4;
            // The recursion reads from the same stream and text array, so its depth follows how
            // deeply templates are nested in the data.
            textOffset += ParseEquationText(msEq, EquationText, index, textOffset);
            return textOffset - oldTextOffset;
        }

        /// <summary>
        /// Linear search of a name table that ends in an entry with a null or empty name. It
        /// returns the name of the first entry whose id matches, or null when map is null or
        /// nothing matches.
        /// </summary>
        private String _LookupNameFromID(EqMapRecord[] map, int id)
        {
            if (map == null)
            {
                return null;
            }
            int i = 0;
            // The empty-name entry is the only stop condition; a table without one makes the loop
            // index past its end and throw IndexOutOfRangeException.
            while (!String.IsNullOrEmpty(map[i].name))
            {
                if (map[i].id == id)
                {
                    return map[i].name;
                }
                i++;
            }
            return null;
        }

    }
}
