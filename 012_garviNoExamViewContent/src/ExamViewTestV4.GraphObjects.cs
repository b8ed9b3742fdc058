/*
 * Decodes a graph block held in a byte array into a header record, two axis records, display
 * settings and a list of equation records, reading fixed-width fields one after another from a
 * MemoryStream over the array. The header and axes are read back to back from byte 0. The
 * equations start at the fixed position 328, and each takes a 1060-byte slot: the first 80 bytes
 * hold shared fields and a switch on the equation type decodes the rest. Text fields pass through
 * ConvertByteArrayToString and then GetString, and most numbers come from BitConverter in the
 * host's byte order. A picture-type equation is followed by bitmap data, so it pushes the next
 * record's start past its own slot. The header's equation count is clamped to what the block
 * length can hold before the array is allocated.
 */
using System;
using System.Dynamic;
using System.IO;
using SteamPunk.HostSystemUtility;


namespace garviNo.ExamViewContent
{
    public partial class ExamViewTestV4 : ExamViewContentContainer
    {

        /// <summary>
        /// Get GraphObject
        /// </summary>
        /// <param name="GraphBlock"></param>
        private void ParseEVGraphObject(byte[] GraphBlock)
        {
            // fileOffset holds the start of the current equation record, and in the picture case
            // the start of its bitmap header. It is set again at the top of every pass through the
            // equation loop, so no value carries over between records.
            int fileOffset = 0;
            // This is the fixed position where equation records begin. The header fields read
            // below end at byte 264 (44 header bytes, 104 bytes per axis, 12 display bytes), so
            // the later seek to 328 passes over the 64 bytes between them without reading them.
            int equationsBlockPtr = 328;
            // Every field is taken from the stream's current position, so the order of the reads
            // below is the block's layout. Inserting, removing or resizing any read shifts every
            // field after it, up to the seek to the equation area.
            MemoryStream ms = new MemoryStream(GraphBlock);

            // The graph header is kept in a one-element array, and its fields are written in place
            // through wpgraph[0].
            WPGraphPtrW[] wpgraph = new WPGraphPtrW[1];
            // b is a scratch buffer that is replaced whenever a field of another width comes up. A
            // read narrower than the buffer fills only its first bytes, and BitConverter starts at
            // index 0, so a 2-byte value read into a 4-byte buffer still decodes correctly.
            byte[] b = new byte[8];

            // When the block ends early, MemoryStream.Read returns fewer bytes without throwing
            // and leaves the rest of the buffer as it was. A short block therefore gives values
            // built from zero or leftover bytes, not an exception, for these fields.
            ms.Read(b, 0, 8);
            // The four leading header fields are 8-byte text fields that fill bytes 0 to 31.
            wpgraph[0].centerX = GetString(ConvertByteArrayToString(b));
            ms.Read(b, 0, 8);
            wpgraph[0].centerY = GetString(ConvertByteArrayToString(b));
            ms.Read(b, 0, 8);
            wpgraph[0].minX = GetString(ConvertByteArrayToString(b));
            ms.Read(b, 0, 8);
            wpgraph[0].minY = GetString(ConvertByteArrayToString(b));
            // The three header integers sit at bytes 32, 36 and 40 and are decoded as Int32 in
            // host byte order, so the fixed header ends at byte 44.
            b = new byte[4];
            ms.Read(b, 0, 4);
            wpgraph[0].graphType = BitConverter.ToInt32(b, 0);
            ms.Read(b, 0, 4);
            wpgraph[0].numEquations = BitConverter.ToInt32(b, 0);
            ms.Read(b, 0, 4);
            wpgraph[0].flags = BitConverter.ToInt32(b, 0);

            // Two axis records follow the header at 104 bytes each, so axis 0 covers bytes 44 to
            // 147 and axis 1 covers 148 to 251. The loop body reads exactly those 104 bytes per
            // pass.
            WPGraphAxisRecordW[] axis = new WPGraphAxisRecordW[2];
            for (int i = 0; i < 2; i++)
            {
                // The first 4 bytes of each axis record are read and dropped before the 9-byte
                // label at axis offset 4.
                ms.Read(b, 0, 4);
                b = new byte[9];
                ms.Read(b, 0, 9);
                axis[i].label = GetString(ConvertByteArrayToString(b));

                // The 7 bytes after the label are skipped, which puts the 8-byte double at axis
                // offset 20 and the four Int32 values that follow at offsets 28, 32, 36 and 40.
                b = new byte[7];
                ms.Read(b, 0, 7);
                b = new byte[8];
                ms.Read(b, 0, 8);
                axis[i].unitsPerTick = BitConverter.ToDouble(b, 0);
                b = new byte[4];
                ms.Read(b, 0, 4);
                axis[i].ticksPerInch = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                axis[i].ticksPerLabel = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                axis[i].axisWidth = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                axis[i].axisColor = BitConverter.ToInt32(b, 0);
                // The axis font block starts at offset 44 with a 2-byte mask. It is read into the
                // 4-byte buffer, and ToUInt16 uses only the first two bytes.
                ms.Read(b, 0, 2);
                axis[i].fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                b = new byte[33];
                ms.Read(b, 0, 33);
                // The 33-byte font name fills axis offsets 46 to 78, and the three single-byte
                // fields after it fill 79 to 81.
                axis[i].fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                // ReadByte returns -1 at the end of the stream, and Convert.ToByte throws
                // OverflowException on -1. A block that is cut off inside any font block therefore
                // stops parsing with an exception.
                axis[i].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                axis[i].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                axis[i].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                b = new byte[4];
                ms.Read(b, 0, 4);
                axis[i].fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                // The 2 bytes after textFace are read and then overwritten by the textMask read,
                // so they act only as padding at axis offsets 86 and 87.
                ms.Read(b, 0, 2);
                ms.Read(b, 0, 4);
                axis[i].fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                ms.Read(b, 0, 2);
                axis[i].fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                ms.Read(b, 0, 4);
                axis[i].fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                // Two more bytes after textColor are skipped, so the two tick flags sit at axis
                // offsets 100 and 102 and end the 104-byte record.
                ms.Read(b, 0, 2);
                ms.Read(b, 0, 2);
                // Any nonzero UInt16 counts as true. For example, both 1 and 65535 turn the tick
                // marks on.
                axis[i].showTickMarks = BitConverter.ToUInt16(b, 0) > 0;
                ms.Read(b, 0, 2);
                axis[i].labelTickMarks = BitConverter.ToUInt16(b, 0) > 0;
            }
            // The three display integers follow the second axis at bytes 252, 256 and 260. The
            // header reading ends at byte 264.
            ms.Read(b, 0, 4);
            wpgraph[0].display.backgroundColor = BitConverter.ToInt32(b, 0);
            ms.Read(b, 0, 4);
            wpgraph[0].display.backgroundPattern = BitConverter.ToInt32(b, 0);
            ms.Read(b, 0, 4);
            wpgraph[0].display.backgroundStyle = BitConverter.ToInt32(b, 0);

            // Seeking, rather than going on from the current position, makes the equation area
            // start at 328 whatever number of header bytes were consumed above.
            ms.Seek(equationsBlockPtr, SeekOrigin.Begin);
            // offset is the start of the next equation record. It is a long because the picture
            // case sets it from ms.Position, which can land beyond the plain 1060-byte steps.
            long offset = equationsBlockPtr;
            // The count comes straight from the block's header, so it is clamped below before it
            // sizes the array.
            int equationCount = wpgraph[0].numEquations;
            // recordSpace comes from the array length, not the stream position, so it does not
            // depend on where the header reads stopped.
            int recordSpace = GraphBlock.Length - equationsBlockPtr;
            // Every item record takes 1060 bytes, and only whole records count. For
            // example, a 2448-byte block leaves 2120 bytes, which allows 2 records; a 2449-byte
            // block also allows 2. This limit caps the item count stored in the header, so a large or
            // corrupt count cannot allocate a huge array.
            int maxEquations = recordSpace > 0 ? recordSpace / 1060 : 0;
            // A negative header count is treated as zero equations. Without this, the array
            // allocation below would receive a negative size.
            if (equationCount < 0)
                equationCount = 0;
            // If the block is shorter than 328 bytes, recordSpace is negative, maxEquations is 0
            // and this clamp leaves an empty equations array, so the loop never runs.
            if (equationCount > maxEquations)
                equationCount = maxEquations;
            // Elements are filled in place through equations[k]. Fields that the chosen type's
            // case does not read are left as allocated.
            WPGraphEquationRecordW[] equations = new WPGraphEquationRecordW[equationCount];
            for (int k = 0; k < equationCount; k++)
            {
                // Each pass seeks to offset and does not continue from where the previous record's
                // reads stopped, because the type-specific reads end at different points inside
                // the 1060-byte slot. For example, the second record starts at 328 + 1060 = 1388
                // unless the first one was a picture.
                ms.Seek(offset, SeekOrigin.Begin);
                // The record start is kept so that the picture case can come back to it after
                // reading its own fields.
                fileOffset = (int)ms.Position;

                // Every record begins with the same 80 bytes: three 16-byte text fields, seven
                // Int32 values and two UInt16 values. Type-specific data therefore starts at slot
                // offset 80.
                b = new byte[16];
                ms.Read(b, 0, 16);
                equations[k].minDomain = GetString(ConvertByteArrayToString(b));
                ms.Read(b, 0, 16);
                equations[k].maxDomain = GetString(ConvertByteArrayToString(b));
                ms.Read(b, 0, 16);
                equations[k].condition = GetString(ConvertByteArrayToString(b));
                b = new byte[4];
                ms.Read(b, 0, 4);
                equations[k].equationType = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].relation = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].pattern = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].color = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].shade = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].continuous = BitConverter.ToInt32(b, 0);
                ms.Read(b, 0, 4);
                equations[k].drawingSpeed = BitConverter.ToInt32(b, 0);
                b = new byte[2];
                ms.Read(b, 0, 2);
                equations[k].drawEquation = BitConverter.ToUInt16(b, 0);
                ms.Read(b, 0, 2);
                equations[k].drawArrows = BitConverter.ToUInt16(b, 0);
                // The offset moves forward before the type-specific reads. The picture case moves
                // it further, past the bitmap data that follows its record.
                offset += 1060;

                // Several type numbers share a layout (0, 1 and 14; 6 and 16; 7 and 17). Type 19
                // and any unlisted type read nothing more, and the next record still begins 1060
                // bytes on because offset was already advanced.
                int equationType = equations[k].equationType;
                switch (equationType)
                {
                    // For a picture record, the slot holds a 4-byte skip, the 4-byte pictureSize,
                    // a name of EQ_EMBELL_FROWN bytes and four 16-byte placement strings. Its
                    // bitmap data lies outside the slot.
                    case 11:
                        b = new byte[4];
                        // These first 4 bytes are overwritten by the next read, so only the second
                        // 4-byte value is kept, as pictureSize.
                        ms.Read(b, 0, 4);
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pictureSize = BitConverter.ToUInt32(b, 0);
                        b = new byte[EQ_EMBELL_FROWN];
                        ms.Read(b, 0, EQ_EMBELL_FROWN);
                        equations[k].info.picture.pictureName = GetString(ConvertByteArrayToString(b));
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.picture.xOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.picture.yOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.picture.width = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.picture.height = GetString(ConvertByteArrayToString(b));
                        // The bitmap header lies right after the 1060-byte slot. The stream goes
                        // back to the record start and moves forward 1060, whatever number of
                        // bytes the picture fields used. For a record at 328 the bitmap header
                        // starts at 1388, and fileOffset now points there.
                        ms.Seek(fileOffset, SeekOrigin.Begin);
                        ms.Seek(1060, SeekOrigin.Current);
                        fileOffset = (int)ms.Position;
                        // The eleven fields read next take 40 bytes in all, in the order of the
                        // Windows BITMAPINFOHEADER fields they are stored under.
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biSize = BitConverter.ToUInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biWidth = BitConverter.ToInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biHeight = BitConverter.ToInt32(b, 0);
                        b = new byte[2];
                        ms.Read(b, 0, 2);
                        equations[k].info.picture.pDIB.biPlanes = BitConverter.ToUInt16(b, 0);
                        b = new byte[2];
                        ms.Read(b, 0, 2);
                        equations[k].info.picture.pDIB.biBitCount = BitConverter.ToUInt16(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biCompression = BitConverter.ToUInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biSizeImage = BitConverter.ToUInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biXPelsPerMeter = BitConverter.ToInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biYPelsPerMeter = BitConverter.ToInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biClrUsed = BitConverter.ToUInt32(b, 0);
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.picture.pDIB.biClrImportant = BitConverter.ToUInt32(b, 0);
                        // This skips pictureSize bytes past the bitmap header's start. The next
                        // record is read from there.
                        ms.Seek(fileOffset, SeekOrigin.Begin);
                        // Example: a picture record at 328 has its bitmap header at 1388, and a
                        // pictureSize of 5000 puts the next record at 6388. pictureSize is
                        // unsigned and widened to long, and MemoryStream lets Position move past
                        // the end. Later reads then return no bytes, and the next ReadByte-based
                        // field throws.
                        ms.Seek(equations[k].info.picture.pictureSize, SeekOrigin.Current);
                        // This replaces the earlier one-slot step for this record only. The seek
                        // at the top of the next pass starts reading from here.
                        offset = ms.Position;
                        break;
                    case 0:
                    case 1:
                    case 14:
                        // Types 0, 1 and 14 store a single text field of
                        // EQ_CODE_MIDDLEUPPERHORZBRACE bytes starting at slot offset 80.
                        b = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(b, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        equations[k].info.function.f = GetString(ConvertByteArrayToString(b));
                        break;
                    case 2:
                        // The parabola's Int32 type sits at slot offset 80, and its three 16-byte
                        // fields a, h and k follow at 84, 100 and 116.
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.parabola.type = BitConverter.ToInt32(b, 0);
                        b = new byte[32];
                        ms.Read(b, 0, 16);
                        equations[k].info.parabola.a = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.parabola.h = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.parabola.k = GetString(ConvertByteArrayToString(b));
                        break;
                    // The circle uses the same shape as the parabola: an Int32 type at 80, then r,
                    // h and k at 84, 100 and 116, ending at slot offset 132.
                    case 3:
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.circle.type = BitConverter.ToInt32(b, 0);
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.circle.r = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.circle.h = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.circle.k = GetString(ConvertByteArrayToString(b));
                        break;
                    // The ellipse has an Int32 type at 80 and four 16-byte fields a, b, h and k at
                    // 84 to 147.
                    case 4:
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.ellipse.type = BitConverter.ToInt32(b, 0);
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.ellipse.a = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.ellipse.b = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.ellipse.h = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.ellipse.k = GetString(ConvertByteArrayToString(b));
                        break;
                    // The hyperbola is laid out like the ellipse: an Int32 type at 80 and then a,
                    // b, h and k as 16-byte fields.
                    case 5:
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.hyperbola.type = BitConverter.ToInt32(b, 0);
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.hyperbola.a = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.hyperbola.b = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.hyperbola.h = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.hyperbola.k = GetString(ConvertByteArrayToString(b));
                        break;
                    case 6:
                    case 16:
                        // Types 6 and 16 hold one point: x, y and the label text at slot offsets
                        // 80, 96 and 112, three Int32 styles at 128 to 139, and a 56-byte font
                        // block from 140. The data ends at slot offset 196.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.point.x = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.point.y = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.point.labelText = GetString(ConvertByteArrayToString(b));
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.point.pointStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.point.labelStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.point.labelPosition = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 2);
                        equations[k].info.point.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.point.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.point.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.point.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.point.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.point.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.point.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        equations[k].info.point.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.point.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        break;
                    case 7:
                    case 17:
                        // A new two-element point array is allocated for each segment record. The
                        // two point layouts are read back to back with 118 bytes each, as read
                        // here, so the pair takes 236 bytes and ends at slot offset 316.
                        equations[k].info.segment.point = new WPGraphEqPointRecordW[2];
                        for (int j = 0; j < 2; j++)
                        {
                            b = new byte[16];
                            ms.Read(b, 0, 16);
                            equations[k].info.segment.point[j].x = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.segment.point[j].y = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.segment.point[j].labelText = GetString(ConvertByteArrayToString(b));
                            b = new byte[4];
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].pointStyle = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].labelStyle = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].labelPosition = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 2);
                            equations[k].info.segment.point[j].fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                            b = new byte[33];
                            ms.Read(b, 0, 33);
                            equations[k].info.segment.point[j].fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                            equations[k].info.segment.point[j].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                            equations[k].info.segment.point[j].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                            equations[k].info.segment.point[j].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                            b = new byte[4];
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 2);
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.segment.point[j].fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 2);
                        }
                        break;
                    case 8:
                        // The polynomial starts with an Int32 type at 80 and three 16-byte fields
                        // at 84 to 131. Its two points follow from 132 in the same 118-byte layout
                        // as the segment case, ending at slot offset 368.
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.polynomial.type = BitConverter.ToInt32(b, 0);
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.polynomial.scaleFactor = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.polynomial.verticalShift = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.polynomial.slopeAtZero = GetString(ConvertByteArrayToString(b));
                        equations[k].info.polynomial.point = new WPGraphEqPointRecordW[2];
                        for (int j = 0; j < 2; j++)
                        {
                            b = new byte[16];
                            ms.Read(b, 0, 16);
                            equations[k].info.polynomial.point[j].x = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.polynomial.point[j].y = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.polynomial.point[j].labelText = GetString(ConvertByteArrayToString(b));
                            b = new byte[4];
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].pointStyle = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].labelStyle = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].labelPosition = BitConverter.ToInt32(b, 0);
                            b = new byte[2];
                            ms.Read(b, 0, 2);
                            equations[k].info.polynomial.point[j].fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                            b = new byte[33];
                            ms.Read(b, 0, 33);
                            equations[k].info.polynomial.point[j].fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                            equations[k].info.polynomial.point[j].fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                            equations[k].info.polynomial.point[j].fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                            equations[k].info.polynomial.point[j].fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                            b = new byte[4];
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 2);
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.polynomial.point[j].fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                            ms.Read(b, 0, 2);
                        }
                        break;
                    case 9:
                        // The parametric record holds two text fields of
                        // EQ_CODE_MIDDLEUPPERHORZBRACE bytes each, the second directly after the
                        // first. Each one gets its own fresh buffer.
                        b = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(b, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        equations[k].info.parametric.f = GetString(ConvertByteArrayToString(b));
                        b = new byte[EQ_CODE_MIDDLEUPPERHORZBRACE];
                        ms.Read(b, 0, EQ_CODE_MIDDLEUPPERHORZBRACE);
                        equations[k].info.parametric.g = GetString(ConvertByteArrayToString(b));
                        break;
                    case 10:
                        // The normal-curve record holds five 16-byte text fields at slot offsets
                        // 80 to 159, then an Int32 at 160. That Int32 is read into the first 4
                        // bytes of the 16-byte buffer.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.normal.mean = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.normal.standardDeviation = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.normal.shadeMin = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.normal.shadeMax = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.normal.scale = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 4);
                        // Only a positive Int32 turns shading on. For example, 1 gives true, while
                        // 0 and -1 both give false.
                        equations[k].info.normal.shade = BitConverter.ToInt32(b, 0) > 0;
                        break;
                    case 22:
                        // The shape record holds a name of EQ_EMBELL_FROWN bytes from slot offset
                        // 80 and then four 16-byte placement fields. There is no bitmap data after
                        // it, so the next record starts one slot on.
                        b = new byte[EQ_EMBELL_FROWN];
                        ms.Read(b, 0, EQ_EMBELL_FROWN);
                        equations[k].info.shape.shapeName = GetString(ConvertByteArrayToString(b));
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.shape.xOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.shape.yOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.shape.width = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.shape.height = GetString(ConvertByteArrayToString(b));
                        break;
                    case 12:
                        // The text record skips 2 bytes at slot offset 80 before its text field of
                        // EQ_EMBELL_FROWN bytes.
                        b = new byte[2];
                        ms.Read(b, 0, 2);
                        b = new byte[EQ_EMBELL_FROWN];
                        ms.Read(b, 0, EQ_EMBELL_FROWN);
                        equations[k].info.text.text = GetString(ConvertByteArrayToString(b));
                        b = new byte[2];
                        ms.Read(b, 0, 2);
                        equations[k].info.text.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.text.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.text.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.text.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.text.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.text.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.text.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.text.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.text.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        // After the font block come three 16-byte fields holding the text's centre
                        // coordinates and rotation.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.text.centerX = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.text.centerY = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.text.rotation = GetString(ConvertByteArrayToString(b));
                        break;
                    case 23:
                        // The pie chart holds seven 16-byte text fields at slot offsets 80 to 191
                        // and an Int32 direction at 192. A 58-byte font block from 196 follows, as
                        // read here, and then twelve 64-byte slices from 254. Together they end at
                        // 1022, still inside the 1060-byte slot.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.xOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.yOffset = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.width = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.height = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.startAngle = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.pieHeight = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.piechart.gap = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 4);
                        equations[k].info.piechart.direction = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 2);
                        equations[k].info.piechart.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.piechart.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.piechart.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.piechart.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.piechart.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.piechart.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.piechart.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.piechart.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.piechart.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        // Twelve slices are always read, each made of three 16-byte text fields
                        // followed by four 4-byte values, 64 bytes per slice.
                        equations[k].info.piechart.slice = new WPGraphEqPieSliceRecordW[12];
                        for (int j = 0; j < 12; j++)
                        {
                            b = new byte[16];
                            ms.Read(b, 0, 16);
                            equations[k].info.piechart.slice[j].degree = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.piechart.slice[j].label = GetString(ConvertByteArrayToString(b));
                            ms.Read(b, 0, 16);
                            equations[k].info.piechart.slice[j].explodeDistance = GetString(ConvertByteArrayToString(b));
                            b = new byte[4];
                            ms.Read(b, 0, 4);
                            equations[k].info.piechart.slice[j].linePattern = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.piechart.slice[j].lineColor = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.piechart.slice[j].faceShade = BitConverter.ToInt32(b, 0);
                            ms.Read(b, 0, 4);
                            equations[k].info.piechart.slice[j].faceColor = BitConverter.ToUInt32(b, 0);
                        }
                        break;
                    case 13:
                        // The compound record holds EQ_CODE_LEFTUPPERHORZBRACE Int32 flags from
                        // slot offset 80, one for each entry of includeEquation. The 4-byte buffer
                        // is made once, outside the loop, because every read in it is 4 bytes.
                        equations[k].info.compound.includeEquation = new bool[EQ_CODE_LEFTUPPERHORZBRACE];
                        b = new byte[4];
                        for (int j = 0; j < EQ_CODE_LEFTUPPERHORZBRACE; j++)
                        {
                            ms.Read(b, 0, 4);
                            // Only positive values mark an entry as included. A stored -1 gives
                            // false, just like 0.
                            equations[k].info.compound.includeEquation[j] = BitConverter.ToInt32(b, 0) > 0;
                        }
                        break;
                    case 15:
                        // The polar point uses the layout of the type 6 point, with r and theta in
                        // place of x and y, followed by the same three styles and font block.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.pointTheta.r = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.pointTheta.theta = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.pointTheta.labelText = GetString(ConvertByteArrayToString(b));
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.pointStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.labelStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.labelPosition = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 2);
                        equations[k].info.pointTheta.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.pointTheta.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.pointTheta.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.pointTheta.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.pointTheta.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.pointTheta.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        break;
                    case 18:
                        // The ray has an Int32 type at slot offset 80, and its end point's layout
                        // starts at 84 with x, y, label, three styles and a font block.
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.type = BitConverter.ToInt32(b, 0);
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.ray.endPoint.x = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.ray.endPoint.y = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.ray.endPoint.labelText = GetString(ConvertByteArrayToString(b));
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.pointStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.labelStyle = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.labelPosition = BitConverter.ToInt32(b, 0);
                        ms.Read(b, 0, 2);
                        equations[k].info.ray.endPoint.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.ray.endPoint.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.ray.endPoint.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.ray.endPoint.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.ray.endPoint.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.ray.endPoint.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        break;
                    case 19:
                        // Type 19 has no type-specific fields, so its record is only the shared 80
                        // bytes, and the loop moves on by one slot.
                        break;
                    case 20:
                        // The box-and-whisker record holds five 16-byte text fields at slot
                        // offsets 80 to 159 and then an Int32 pointStyle. That value is taken from
                        // the first 4 bytes of the 16-byte buffer.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.boxWhisker.lowerExtreme = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.boxWhisker.lowerQuartile = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.boxWhisker.median = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.boxWhisker.upperQuartile = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.boxWhisker.upperExtreme = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 4);
                        equations[k].info.boxWhisker.pointStyle = BitConverter.ToInt32(b, 0);
                        break;
                    case 21:
                        // The vector holds three 16-byte text fields at slot offsets 80 to 127,
                        // and its font block follows directly from 128 with no style integers in
                        // between.
                        b = new byte[16];
                        ms.Read(b, 0, 16);
                        equations[k].info.vector.startValue = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.vector.endValue = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 16);
                        equations[k].info.vector.labelText = GetString(ConvertByteArrayToString(b));
                        ms.Read(b, 0, 2);
                        equations[k].info.vector.fontInfo.dataMask = BitConverter.ToUInt16(b, 0);
                        b = new byte[33];
                        ms.Read(b, 0, 33);
                        equations[k].info.vector.fontInfo.fontName = GetString(ConvertByteArrayToString(b));
                        equations[k].info.vector.fontInfo.pitchAndFamily = Convert.ToByte(ms.ReadByte());
                        equations[k].info.vector.fontInfo.charSet = Convert.ToByte(ms.ReadByte());
                        equations[k].info.vector.fontInfo.outPrecision = Convert.ToByte(ms.ReadByte());
                        b = new byte[4];
                        ms.Read(b, 0, 4);
                        equations[k].info.vector.fontInfo.textFace = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        ms.Read(b, 0, 4);
                        equations[k].info.vector.fontInfo.textMask = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.vector.fontInfo.pointSize = BitConverter.ToUInt16(b, 0);
                        ms.Read(b, 0, 4);
                        equations[k].info.vector.fontInfo.textColor = BitConverter.ToUInt32(b, 0);
                        ms.Read(b, 0, 2);
                        break;
                    // Unlisted type numbers leave the record's info fields as allocated, and
                    // parsing goes on with the next slot.
                    default:
                        break;
                }
            }
        }


    }
}
