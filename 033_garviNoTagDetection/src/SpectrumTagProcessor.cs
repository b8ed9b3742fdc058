/*
 * Encodes a byte array as a strip of coloured blocks in a bitmap, and finds and decodes such
 * strips in images. CreateTag draws three start blocks, then a version byte, a width byte, a
 * two-byte length, a sum checksum, an MD5-derived checksum and the data. Each byte becomes two
 * blocks whose red and green levels carry two bits each, while the blue level marks the high or
 * low nibble; long tags wrap onto further lines that open with a parity-coloured marker. FindTags
 * locks the bitmap, tries every pixel as a start, and runs DetectTagStart, the version-0 reader
 * and a blacklist of found tag rectangles in turn. The scan helpers share step sizes and a buffer
 * bound that FindTags stores in instance fields, while block size and padding are static and apply
 * to every instance.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;
using System.Security.Cryptography;
using garviNo.TagBase;

namespace garviNo.TagDetection
{
    /// <summary>
    /// Both directions use one layout. For vertical tags the drawing swaps x and y, and the scan
    /// swaps the pixel and line step sizes. Every helper therefore works in terms of a span
    /// direction (along a line of blocks) and a scanline direction (from one line of blocks to the
    /// next).
    /// </summary>
    public class SpectrumTagProcessor : ITagProcessor
    {
        /// <summary>
        /// Rectangles of tags already found in the current scan. FindTags clears the list first,
        /// and IsBlacklisted consults it, so a tag decoded from one pixel is not listed again from
        /// other pixels inside its estimated area.
        /// </summary>
        private List<Rectangle> blacklistRects = new List<Rectangle>();
        /// <summary>
        /// Used only when drawing and sizing tags. Reading does not depend on this value, because
        /// GetEmbeddedHalfByte measures each block's length from the pixels.
        /// </summary>
        private static int blockWidth = 3;
        private static int blockHeight = 3;
        /// <summary>
        /// When set, CreateTag fills the rest of the last line with random bytes after the end
        /// marker.
        /// </summary>
        private static bool padLastLine = false;

        /// <summary>
        /// Pointer step from one pixel to the next along a line of blocks: 4 bytes for horizontal
        /// tags, a whole row of bytes for vertical ones. FindTags(BitmapData) sets this field and
        /// the next two before any helper reads them, so one instance runs one scan at a time.
        /// </summary>
        private int spanOffsetIncrement;
        /// <summary>
        /// Pointer step from one line of blocks to the next: a whole row for horizontal tags, 4
        /// bytes for vertical ones.
        /// </summary>
        private int scanlineOffsetIncrement;
        /// <summary>
        /// Last byte index of the pixel buffer, counting rows as width × 4 bytes; the transition
        /// skips and the line-wrap search stop there.
        /// </summary>
        private int maxImageOffset;

        /// <summary>
        /// One shared hash instance is used by CreateTag and by every scan, so concurrent calls on
        /// any instances share it; each use takes a lock on it.
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        /// <summary>
        /// Longest run, in pixels, that any search walks before giving up: a sentinel, a block or
        /// the gap to the next line's marker must turn up within 32 steps. It also caps BlockWidth
        /// and BlockHeight.
        /// </summary>
        private const int maxBlockWidthScannedForInPixels = 32;

        /// <summary>
        /// The four levels 80, 112, 144 and 176 carry the two-bit values 0 to 3. The three
        /// boundaries lie midway between neighbouring levels, and a sample is classified by the
        /// interval it falls in, so a level survives a shift of less than 16 either way.
        /// </summary>
        private const byte level0 = 80;
        private const byte boundary01 = 96;
        private const byte level1 = 112;
        private const byte boundary12 = 128;
        private const byte level2 = 144;
        private const byte boundary23 = 160;
        private const byte level3 = 176;

        /// <summary>
        /// Defaults to horizontal tags with no pixel limit, which CreateTag turns into the widest
        /// allowed line of 254 blocks.
        /// </summary>
        public SpectrumTagProcessor()
        {
            this.TagOrientation = TagOrientation.Horizontal;
            this.MaximumTagWidthInPixels = int.MaxValue;
        }

        public SpectrumTagProcessor(TagOrientation tagOrientation)
        {
            this.TagOrientation = tagOrientation;
            this.MaximumTagWidthInPixels = int.MaxValue;
        }

        /// <summary>
        /// Area the scan skips. It only counts when its Width is positive, so the default empty
        /// rectangle turns it off.
        /// </summary>
        public Rectangle IgnoreRect { get; set; }

        /// <summary>
        /// Only CreateTag reads this. The block count it allows ends up even and within 8..254.
        /// </summary>
        public int MaximumTagWidthInPixels { get; set; }

        /// <summary>
        /// Builds the tag bitmap: header, both checksums, then the data bytes, drawn left to right
        /// and wrapped onto new lines at the chosen width. The bitmap size comes from a block count
        /// and a line count worked out before drawing. dataValues must not be null, and its length
        /// must fit the two length bytes, that is 65535 at most.
        /// </summary>
        public Bitmap CreateTag(byte[] dataValues, Color backgroundColor)
        {
            // These byte values are all valid, but...
            byte maxWidthInBlocks = byte.MaxValue;

            // Calculate the maximum tag width in blocks and see if we can reduce the width from maxWidthInBlocks.
            // This really only impacts how the tags look and are NOT binary compatible!
            int maxWidthInBlocksUnconstrained = this.MaximumTagWidthInPixels / SpectrumTagProcessor.blockWidth;
            // Example: MaximumTagWidthInPixels 100 with 3-pixel blocks gives 33 here, later
            // lowered to 32. A result of 0, or of 256 and more, leaves the 255 default, so a limit
            // narrower than one block also yields the widest tag.
            if (maxWidthInBlocksUnconstrained < 256 && maxWidthInBlocksUnconstrained > 0)
            {
                maxWidthInBlocks = (byte) maxWidthInBlocksUnconstrained;
            }

            int numberDataBytes = dataValues.Length;
            // Counts blocks, not bytes: three start blocks and one end marker, plus two blocks for
            // each data byte and for each of the six header and checksum bytes. Ten data bytes
            // give 4 + 2 × 16 = 36 blocks.
            int numberTagBytes = 4 + 1 * 2 * (numberDataBytes + 2 + 2 + 1 + 1);	// version + width + 2-byte length + payload + check + md5 check

            // The minimum of 8 holds the first line's fixed prefix of seven blocks (three start
            // blocks, version and width) plus its end marker.
            if (maxWidthInBlocks < SpectrumTagProcessor.MinimumTagWidthInBlocks)
            {
                maxWidthInBlocks = (byte)SpectrumTagProcessor.MinimumTagWidthInBlocks;
            }
            else if ((maxWidthInBlocks % 2) == 1)
            {
                // Block counts on a line are always odd: 7 plus two per byte, or 1 plus two per
                // byte after a wrap. An even width makes the count land exactly on width − 1, so
                // every line holds exactly width blocks including its end marker. For example, 33
                // becomes 32 and the 255 default becomes 254.
                maxWidthInBlocks--;
            }

            byte version = 0; // Tag versions start at 0
            // Length split into a high and a low byte; 300 data bytes give 1 and 44.
            byte lengthHigh = (byte)(numberDataBytes / 256);
            byte lengthLow = (byte)(numberDataBytes % 256);

            // Compute the payload checksum.
            int payloadCheckSum = 0;

            // Plain sum of the version, width, both length bytes and every data byte. Only its low
            // byte is drawn, and the reader rebuilds the same sum without adding the two checksum
            // bytes.
            payloadCheckSum += version;
            payloadCheckSum += maxWidthInBlocks;
            payloadCheckSum += lengthHigh;
            payloadCheckSum += lengthLow;

            foreach (byte dataValue in dataValues)
            {
                payloadCheckSum += dataValue;
            }

            // MD5 input is the four header bytes followed by the data. GetEmbeddedDataVersion0
            // builds the identical array from what it reads, so this order has to match there.
            byte[] dataArrayWithPreambleBytes = new byte[dataValues.Length + 4];
            dataArrayWithPreambleBytes[0] = version;
            dataArrayWithPreambleBytes[1] = maxWidthInBlocks;
            dataArrayWithPreambleBytes[2] = lengthHigh;
            dataArrayWithPreambleBytes[3] = lengthLow;

            for (int i = 0; i < dataValues.Length; i++)
            {
                dataArrayWithPreambleBytes[i + 4] += dataValues[i];
            }

            byte[] md5Bytes; lock (md5) { md5Bytes = md5.ComputeHash(dataArrayWithPreambleBytes); }
            // Only the low byte of the sum of the 16 digest bytes goes into the tag.
            int md5CheckSum = 0;

            foreach (byte md5Byte in md5Bytes)
            {
                md5CheckSum += md5Byte;
            }

            // A tag that fits within maxWidthInBlocks is one line exactly as wide as its block
            // count. Otherwise each further line carries width − 2 blocks, leaving room for its
            // line-start marker and end marker, and one last line is added.
            int numberScanlines = 1;

            int realMaxWidthInBlocks;
            // Ten data bytes need 36 blocks, so with the default width of 254 the tag is one line
            // of 108 × 3 pixels. The width byte still stores 254, and the reader compares against
            // that same value, so neither side wraps.
            if (numberTagBytes <= maxWidthInBlocks)
            {
                realMaxWidthInBlocks = numberTagBytes;
            }
            else
            {
                realMaxWidthInBlocks = maxWidthInBlocks;
                int remainingBytesInTag = numberTagBytes - realMaxWidthInBlocks;
                while (remainingBytesInTag > 0)
                {
                    remainingBytesInTag -= ((realMaxWidthInBlocks - 2));
                    numberScanlines++; // one scanline for ~maxWidthInBlocks blocks
                }

                numberScanlines++; // one scanline is added at the end for detection
            }

            int maxWidthInPixels = realMaxWidthInBlocks * SpectrumTagProcessor.blockWidth;
            int maxHeightInPixels = numberScanlines * SpectrumTagProcessor.blockHeight;

            Bitmap tagImage;
            // Vertical tags get a transposed bitmap. Every drawing helper swaps x and y to match,
            // so the layout code below works in horizontal terms only.
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                tagImage = new Bitmap(maxWidthInPixels, maxHeightInPixels, PixelFormat.Format32bppArgb);
            }
            else
            {
                tagImage = new Bitmap(maxHeightInPixels, maxWidthInPixels, PixelFormat.Format32bppArgb);
            }            

            using (var g = Graphics.FromImage(tagImage))
            {
                g.Clear(backgroundColor);

                // Seven blocks are in use once the start marker, version and width are drawn.
                // Those two bytes go through the non-wrapping AddDataByte because a line of at
                // least 8 blocks always holds them.
                int blockCount = 7;
                int scanlineIndex = 0;

                Point location = this.AddStartMarker(g);
                location = this.AddDataByte(g, location, version);
                location = this.AddDataByte(g, location, maxWidthInBlocks);
                location = this.AddDataByte(g, location, lengthHigh, realMaxWidthInBlocks, ref blockCount, ref scanlineIndex);
                location = this.AddDataByte(g, location, lengthLow, realMaxWidthInBlocks, ref blockCount, ref scanlineIndex);
                location = this.AddDataByte(g, location, (byte)(payloadCheckSum % 256), realMaxWidthInBlocks, ref blockCount, ref scanlineIndex);
                location = this.AddDataByte(g, location, (byte)(md5CheckSum % 256), realMaxWidthInBlocks, ref blockCount, ref scanlineIndex);
                foreach (byte dataValue in dataValues)
                {
                    location = this.AddDataByte(g, location, dataValue, realMaxWidthInBlocks, ref blockCount, ref scanlineIndex);
                }
                // The end marker is drawn right after the last byte. Its returned position is not
                // kept, so location stays on the end marker and the padding step below moves one
                // block past it.
                this.AddEndMarker(g, location);
                blockCount += 1;

                // Padding needs blocks left on the line after the end marker; the count already
                // includes that marker.
                if (SpectrumTagProcessor.padLastLine && blockCount < realMaxWidthInBlocks)
                {
                    location.X += SpectrumTagProcessor.blockWidth;
                    this.PadWithRandomBytes(g, location, realMaxWidthInBlocks - blockCount);
                }

                // A multi-line tag gets one more parity-coloured marker below its last data line.
                // When the reader measures the last data line's marker, the next pixel down
                // therefore has the other colour.
                if (numberScanlines > 1) // add a final scanline
                {
                    this.AddFinalScanline(g, numberScanlines);
                }
            }

            return tagImage;
        }

        /// <summary>
        /// Scans for the first tag only and returns its payload, or null when none is found.
        /// </summary>
        public byte[] FindFirstTagPayload(Bitmap bitmap)
        {
            TagInfo[] tagInfos = this.FindTags(bitmap, true);
            if (tagInfos == null)
            {
                return null;
            }

            return tagInfos[0].Payload;
        }

        /// <summary>
        /// Returns every tag found, or null rather than an empty array when there are none.
        /// </summary>
        public TagInfo[] FindTags(Bitmap bitmap)
        {
            return this.FindTags(bitmap, false);
        }

        /// <summary>
        /// Applies a power curve to one colour byte: it scales the byte to 0..1, raises it to
        /// invGamma, clamps, and scales back with truncation. Example: 128 with invGamma 0.5 gives
        /// 0.502^0.5 ≈ 0.708, stored as 180. With a negative exponent, values above 1, and the
        /// infinity that 0 produces, are clamped to 255.
        /// </summary>
        private byte TransformComponent(byte c, double invGamma)
        {
            double cLinear = (double)c / 255;
            cLinear = Math.Pow(cLinear, invGamma);
            
            if (cLinear < 0) {
              cLinear = 0;
            }
            if (cLinear > 1) {
              cLinear = 1;
            }
            
            return (byte)(cLinear * 255);
        }

        public TagInfo[] FindTags(Bitmap bitmap, bool findFirstOnly)
        {
            // LockBits returns the pixels as 32-bit ARGB whatever the bitmap's own format. Every
            // offset calculation below relies on that: four bytes per pixel, stored blue, green,
            // red, alpha.
            BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            if (bitmapData != null)
            {
                try
                {
                    List<TagInfo> tagInfos = this.FindTags(bitmapData, findFirstOnly);
                    if (tagInfos.Count > 0)
                    {
                        return tagInfos.ToArray();
                    }
                }
                finally
                {
                    // Unlocking in finally releases the buffer even when the scan throws.
                    bitmap.UnlockBits(bitmapData);
                }
            }

            return null;
        }

        /// <summary>
        /// Static, so a change applies to every instance and to all tags drawn afterwards. Values
        /// outside 1..32 throw ArgumentOutOfRangeException.
        /// </summary>
        public static int BlockWidth
        {
            get { return blockWidth; }
            set
            {
                if (value < 1 || value > maxBlockWidthScannedForInPixels)
                {
                    throw new ArgumentOutOfRangeException("BlockWidth", value, "Block width must be >= 1 and <= " + maxBlockWidthScannedForInPixels + ".");
                }

                blockWidth = value;
            }
        }

        public static int BlockHeight
        {
            get { return blockHeight; }
            set
            {
                if (value < 1 || value > maxBlockWidthScannedForInPixels)
                {
                    throw new ArgumentOutOfRangeException("BlockHeight", value, "Block height must be >= 1 and <= " + maxBlockWidthScannedForInPixels + ".");
                }

                blockHeight = value;
            }
        }

        public static bool PadLastLine
        {
            get { return padLastLine; }
            set { padLastLine = value; }
        }

        /// <summary>
        /// Picks a pixel width that gives a roughly square tag for a data length: the square root
        /// of 2.9 × bytes + 28, truncated, raised to at least 8 blocks, times the current block
        /// width. Example: 100 bytes give √318 ≈ 17.8, so 17 blocks or 51 pixels with 3-pixel
        /// blocks, which CreateTag later turns into 16 blocks. Zero bytes give √28 ≈ 5.3, raised to
        /// 8.
        /// </summary>
        public static int GetMaxWidthInPixelsForSquarishTag(int numberDataBytes)
        {
            int s;
            s = (int)Math.Sqrt(2.9f * numberDataBytes + 28);

            if (s < MinimumTagWidthInBlocks) {
              s = MinimumTagWidthInBlocks;
            }

            return s * BlockWidth;
        }

        /// <summary>
        /// Eight blocks: the first line's seven-block prefix plus its end marker.
        /// </summary>
        public static int MinimumTagWidthInBlocks
        {
            get { return 8; }
        }

        /// <summary>
        /// Both drawing and scanning branch on this, so a tag must be read with the orientation it
        /// was drawn with.
        /// </summary>
        public TagOrientation TagOrientation { get; set; }

        /// <summary>
        /// Records the area of a tag just found, so later candidates inside it are skipped. It
        /// starts from the tag's middle column (horizontal) or middle row (vertical) and walks
        /// across the lines. While each pixel stays within 3 of the first pixel in all three colour
        /// bytes, it adds one to the estimated height or width per pixel. Example: a 100-pixel-wide
        /// tag starts with height 5; ten matching rows beginning at the tag's own row make it 15.
        /// </summary>
        private unsafe void BlacklistTagRect(BitmapData bitmapData, byte* pPixels, Point location, ref int estimatedWidth, ref int estimatedHeight)
        {
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                // tags are horizontally-oriented (think 1D bar code)
                int midTagOffset = location.X + (int)(estimatedWidth * 0.5f);
                // The middle is clamped to the last column, so a tag estimated wider than the
                // image still reads inside the row.
                if (midTagOffset >= bitmapData.Width)
                {
                    midTagOffset = bitmapData.Width - 1;
                }
                int scanLineStartOffset = location.Y * bitmapData.Stride + midTagOffset * 4;
                // The horizontal walk goes down the column as far as the buffer's end. The
                // vertical walk below stays on the middle row and ends at that row's end.
                int scanLineEndOffset = bitmapData.Height * bitmapData.Stride;

                byte redStart = pPixels[scanLineStartOffset];
                byte greenStart = pPixels[scanLineStartOffset + 1];
                byte blueStart = pPixels[scanLineStartOffset + 2];

                for (; scanLineStartOffset < scanLineEndOffset; scanLineStartOffset += bitmapData.Stride)
                {
                    byte redCurrent = pPixels[scanLineStartOffset];
                    byte greenCurrent = pPixels[scanLineStartOffset + 1];
                    byte blueCurrent = pPixels[scanLineStartOffset + 2];
                    // The first pixel always matches itself, so the size grows by at least one.
                    if ((Math.Abs(redCurrent - redStart) <= 3) && (Math.Abs(greenCurrent - greenStart) <= 3) && (Math.Abs(blueCurrent - blueStart) <= 3))
                    {
                        estimatedHeight = estimatedHeight + 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // tags are vertically-oriented
                int midTagOffset = location.Y + (int)(estimatedHeight * 0.5f);
                if (midTagOffset >= bitmapData.Height)
                {
                    midTagOffset = bitmapData.Height - 1;
                }
                int scanLineStartOffset = midTagOffset * bitmapData.Stride + location.X * 4;
                int scanLineEndOffset = midTagOffset * bitmapData.Stride + bitmapData.Stride;

                byte redStart = pPixels[scanLineStartOffset];
                byte greenStart = pPixels[scanLineStartOffset + 1];
                byte blueStart = pPixels[scanLineStartOffset + 2];

                for (; scanLineStartOffset < scanLineEndOffset; scanLineStartOffset += 4)
                {
                    byte redCurrent = pPixels[scanLineStartOffset];
                    byte greenCurrent = pPixels[scanLineStartOffset + 1];
                    byte blueCurrent = pPixels[scanLineStartOffset + 2];
                    if ((Math.Abs(redCurrent - redStart) <= 3) && (Math.Abs(greenCurrent - greenStart) <= 3) && (Math.Abs(blueCurrent - blueStart) <= 3))
                    {
                        estimatedWidth = estimatedWidth + 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            Rectangle ancestralRect = new Rectangle(location.X, location.Y, estimatedWidth, estimatedHeight);
            this.blacklistRects.Add(ancestralRect);
        }

        /// <summary>
        /// A point is skipped when it lies in IgnoreRect (only if that has a positive width) or in
        /// any rectangle recorded during this scan. Rectangle.Contains excludes the right and
        /// bottom edges.
        /// </summary>
        private bool IsBlacklisted(int x, int y)
        {
            bool isBlacklisted = false;

            if (this.IgnoreRect.Width > 0)
            {
                isBlacklisted = this.IgnoreRect.Contains(x, y);
            }

            if (!isBlacklisted)
            {
                foreach (Rectangle rect in this.blacklistRects)
                {
                    if (rect.Contains(x, y))
                    {
                        isBlacklisted = true;
                        break;
                    }
                }
            }

            return isBlacklisted;
        }

        /// <summary>
        /// Treats every pixel as a possible first start block. Lines are image rows for horizontal
        /// tags and columns for vertical ones, and each candidate is decoded in full before the
        /// blacklist is consulted. A decoded tag at a position that is not blacklisted is stored
        /// with an estimated size, and its area is blacklisted. With findFirstOnly the scan returns
        /// as soon as one tag is stored.
        /// </summary>
        private unsafe List<TagInfo> FindTags(BitmapData bitmapData, bool findFirstOnly)
        {
            // Rectangles left from an earlier scan would otherwise hide tags in this image.
            this.blacklistRects.Clear();

            List<TagInfo> tagInfos = new List<TagInfo>();

            int width;
            int height;
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                width = bitmapData.Width;
                height = bitmapData.Height;

                this.spanOffsetIncrement = 4;
                this.scanlineOffsetIncrement = bitmapData.Width * 4;
            }
            else
            {
                // For vertical tags a line is a column: width and height trade places and the span
                // step becomes a whole row, so the loops below stay the same.
                width = bitmapData.Height;
                height = bitmapData.Width;

                this.spanOffsetIncrement = bitmapData.Width * 4;
                this.scanlineOffsetIncrement = 4;
            }
            this.maxImageOffset = bitmapData.Width * bitmapData.Height * 4 - 1;

            byte* pPixels = (byte*)bitmapData.Scan0;
 
            for (int scanlineIndex = 0, totalScanlineOffset = 0; scanlineIndex < height; scanlineIndex++)
            {
                int scanlineOffset = totalScanlineOffset;
                // Offset one past the last pixel of this line; in a vertical scan that is one row
                // below the bottom of the column.
                int scanlineOffsetEnd = scanlineOffset + width * this.spanOffsetIncrement;

                for (int scanOffset = 0; scanOffset < width; scanOffset++)
                {
                    int numPixelsRead = 0;
                    byte[] tagPayload = this.FindTagAtOffset(
                        pPixels,
                        totalScanlineOffset,
                        scanlineOffsetEnd,
                        out numPixelsRead);

                    if (tagPayload != null)
                    {
                        // The location is the pixel where sentinel one was found, the tag's first
                        // corner, converted with the real stride.
                        Point location = this.GetLocationFromOffset(totalScanlineOffset, bitmapData);

                        if (!this.IsBlacklisted(location.X, location.Y))
                        {
                            // With findFirstOnly the payload is also checked against the tags
                            // already listed. Without it, only the blacklist keeps a tag from
                            // being listed twice.
                            if (!findFirstOnly || !TagInfo.TagListContainsPayload(tagInfos, tagPayload, location.X, location.Y))
                            {
                                int estimatedWidth = 0;
                                int estimatedHeight = 0;

                                if (this.TagOrientation == TagOrientation.Horizontal)
                                {
                                    // The size along the tag comes from how far the reader got.
                                    // The other size starts at 5% of it, and BlacklistTagRect
                                    // extends it by walking across the tag.
                                    estimatedWidth = numPixelsRead;
                                    estimatedHeight = (int)(estimatedWidth * 0.05f);
                                }
                                else
                                {
                                    estimatedHeight = numPixelsRead;
                                    estimatedWidth = (int)(estimatedHeight  * 0.05f);
                                }

                                this.BlacklistTagRect(bitmapData, pPixels, location, ref estimatedWidth, ref estimatedHeight);

                                tagInfos.Add(new TagInfo()
                                {
                                    Payload = tagPayload,
                                    LocationX = location.X,
                                    LocationY = location.Y,
                                    Orientation = this.TagOrientation,
                                    EstimatedWidth = estimatedWidth,
                                    EstimatedHeight = estimatedHeight
                                });
                            }
                        }

                        if (findFirstOnly && tagInfos.Count > 0)
                        {
                            return tagInfos;
                        }
                    }

                    totalScanlineOffset += this.spanOffsetIncrement;
                }

                // The next line starts from this line's first pixel plus one line step, not from
                // where the span loop stopped.
                totalScanlineOffset = scanlineOffset + this.scanlineOffsetIncrement;
            }

            return tagInfos;
        }

        /// <summary>
        /// Runs the sentinel check, then the reader. The first data block's offset goes in as
        /// GetEmbeddedData's scanOffset, and the candidate pixel's offset goes in as its
        /// tagStartOffset. The version-0 reader treats that candidate offset as the start of the
        /// first line when it searches down for the next line's marker.
        /// </summary>
        private unsafe byte[] FindTagAtOffset(byte* pixels, int scanOffset, int spanOffsetEnd, out int numPixelsRead)
        {
            int tagStartOffset = this.DetectTagStart(pixels, scanOffset, spanOffsetEnd);
            if (tagStartOffset >= 0)
            {
                return this.GetEmbeddedData(pixels, tagStartOffset, spanOffsetEnd, scanOffset, out numPixelsRead);
            }

            numPixelsRead = 0;
            return null;
        }

        /// <summary>
        /// Converts a byte offset into pixel coordinates with the row stride; with a stride of 400,
        /// offset 1212 is row 3, column 3.
        /// </summary>
        private Point GetLocationFromOffset(int offset, BitmapData bitmapData)
        {
            int yOffset = offset / bitmapData.Stride;
            int xOffset = (offset - yOffset * bitmapData.Stride) / 4;

            return new Point(xOffset, yOffset);
        }

        /// <summary>
        /// Recognises the three-block start marker from a candidate pixel and returns the offset of
        /// the first data block, or -1. Each stage looks at most 32 pixels ahead and not past the
        /// line end. It skips pixels still inside the current sentinel, lets a Skip helper step
        /// over up to two blended pixels, and tests the next colour. A pixel that does not match
        /// does not end the stage; the search simply moves on.
        /// </summary>
        private unsafe int DetectTagStart(byte* pixels, int scanOffset, int spanOffsetEnd)
        {
            int tagStartOffset = -1; // -1 is not found
            // The 32-pixel window expressed in pointer bytes along the span.
            int searchInLengthInPixels = maxBlockWidthScannedForInPixels * this.spanOffsetIncrement;

            // Detect initial sentinel one pixel: red == 80 && green == 176 && blue == 112
            if (EqualsSentinalOne(pixels[scanOffset + 2], pixels[scanOffset + 1], pixels[scanOffset]))
            {
                // Found sentinel one pixel, look for sentinel two pixel red == 112 && green == 144 && blue == 80
                int sentinal2StartOffset = -1;
                int searchOffset = scanOffset + this.spanOffsetIncrement;
                // Pixels still matching sentinel one are passed over, so a start block of any
                // length within the window is accepted.
                while (sentinal2StartOffset < 0 && searchOffset < scanOffset + searchInLengthInPixels && searchOffset < spanOffsetEnd)
                {
                    if (!EqualsSentinalOne(pixels[searchOffset + 2], pixels[searchOffset + 1], pixels[searchOffset]))
                    {
                        int offsetAtTransitionEnd = this.SkipSentinalOneTwoTransition(pixels, searchOffset);
                        if (EqualsSentinalTwo(pixels[offsetAtTransitionEnd + 2], pixels[offsetAtTransitionEnd + 1], pixels[offsetAtTransitionEnd]))
                        {
                            sentinal2StartOffset = offsetAtTransitionEnd;
                        }
                    }
                    searchOffset += this.spanOffsetIncrement;
                }

                // Look for sentinel three pixel red == 80 && green == 176 && blue == 112
                int sentinal3StartOffset = -1;
                // Sentinel one lies before sentinel two, so sentinel two's offset is never 0 and >
                // 0 works as a found test.
                if (sentinal2StartOffset > 0)
                {
                    // Continue the search after the sentinel two region.
                    searchOffset = sentinal2StartOffset + this.spanOffsetIncrement;
                    while (sentinal3StartOffset < 0 && searchOffset < sentinal2StartOffset + searchInLengthInPixels && searchOffset < spanOffsetEnd)
                    {
                        if (!EqualsSentinalTwo(pixels[searchOffset + 2], pixels[searchOffset + 1], pixels[searchOffset]))
                        {
                            int offsetAtTransitionEnd = this.SkipSentinalTwoThreeTransition(pixels, searchOffset);
                            if (EqualsSentinalThree(pixels[offsetAtTransitionEnd + 2], pixels[offsetAtTransitionEnd + 1], pixels[offsetAtTransitionEnd]))
                            {
                                sentinal3StartOffset = offsetAtTransitionEnd;
                            }
                        }
                        searchOffset += this.spanOffsetIncrement;
                    }
                }

                if (sentinal3StartOffset > 0)
                {
                    // Search for the first non-sentinal region, which is the first payload block.
                    searchOffset = sentinal3StartOffset + this.spanOffsetIncrement;
                    while (tagStartOffset < 0 && searchOffset < sentinal3StartOffset + searchInLengthInPixels && searchOffset < spanOffsetEnd)
                    {
                        if (!EqualsSentinalThree(pixels[searchOffset + 2], pixels[searchOffset + 1], pixels[searchOffset]))
                        {
                            // The first pixel after sentinel three may be a blend. The skip helper
                            // moves up to two pixels on, until the blue byte shows the 144 level
                            // that opens every byte.
                            tagStartOffset = this.SkipSentinalThreeDataTransition(pixels, searchOffset);
                        }
                        searchOffset += this.spanOffsetIncrement;
                    }
                }
            }

            return tagStartOffset;
        }

        /// <summary>
        /// Reads the version byte with the non-wrapping reader, which is enough because the first
        /// line always holds it, and hands the rest to the reader for that version. Any other
        /// version, or a failed read, gives null.
        /// </summary>
        private unsafe byte[] GetEmbeddedData(byte* pixels, int scanOffset, int spanOffsetEnd, int tagStartOffset, out int numPixelsRead)
        {
            numPixelsRead = 0;

            byte version;
            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, spanOffsetEnd, out version);
            if (scanOffset < 0)
            {
                return null;
            }

            switch (version)
            {
                case 0:
                    return this.GetEmbeddedDataVersion0(pixels, scanOffset, spanOffsetEnd, tagStartOffset, out numPixelsRead);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads width, length, both checksums and the data in tag order. The payload is accepted
        /// only if the recomputed byte sum and the MD5-derived byte both match what the tag
        /// carries. After the width byte every read goes through the wrapping reader, which jumps
        /// to the next line when the block count reaches the stored width minus one, mirroring
        /// CreateTag.
        /// </summary>
        private unsafe byte[] GetEmbeddedDataVersion0(byte* pixels, int scanOffset, int spanOffsetEnd, int tagStartOffset, out int numPixelsRead)
        {
            int scanOffsetBackup = scanOffset;
            numPixelsRead = 0;

            byte maxTagWidthInBlocksFromTag;
            byte lengthHigh;
            byte lengthLow;
            byte checkSumPayload; // This is a variable as it gets read and compared to the calculated checkSumPayload
            byte checkSumMd5;
            byte embeddedByte;
            // The first line starts at the candidate pixel, passed in as tagStartOffset; the
            // line-wrap search walks down from here to find the next line's marker.
            int scanlineOffsetEnd = tagStartOffset;

            
            // Counts the blocks already used on the current line. It starts at 7 like CreateTag's
            // blockCount, covering the start marker, version and width.
            byte remainingBlocksOnScanLine;
            // Line index, raised on each wrap; AdjustOffsetIfEndOfScanline uses its parity to know
            // which marker colour the next line has.
            int scanlineCount = 0;
            byte version = 0;
            // Starts with the version, which is 0 on this path, so the sum matches CreateTag's
            // payloadCheckSum; the two checksum bytes themselves are never added.
            int checkSumPayloadPerceived = version;
          

            // Maximum tag width, specified in the stream
            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, spanOffsetEnd, out maxTagWidthInBlocksFromTag);
            if (scanOffset < 0) {
                return null;
            }

            checkSumPayloadPerceived += maxTagWidthInBlocksFromTag;
            // Pointer distance of one block, taken as half the width byte's two blocks; with
            // 3-pixel horizontal blocks it is 12. It only sizes the final estimate: a multi-line
            // tag 32 blocks wide gives 12 × 32 × 1.1 / 4 ≈ 105 pixels.
            int blockSpanBytes = (scanOffset - scanOffsetBackup) / 2;

            // Get remaining number of blocks for payload count
            remainingBlocksOnScanLine = 7;

            // Get payload length, 2 bytes (high/low)
            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, maxTagWidthInBlocksFromTag, ref spanOffsetEnd, ref scanlineOffsetEnd, ref remainingBlocksOnScanLine, ref scanlineCount, out lengthHigh);
            if (scanOffset < 0) {
                return null;
            }

            checkSumPayloadPerceived += lengthHigh;

            int lengthInBytes = lengthHigh * 256;

            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, maxTagWidthInBlocksFromTag, ref spanOffsetEnd, ref scanlineOffsetEnd, ref remainingBlocksOnScanLine, ref scanlineCount, out lengthLow);
            if (scanOffset < 0) {
                return null;
            }

            checkSumPayloadPerceived += lengthLow;

            lengthInBytes += lengthLow;

            // Get the tag payload checksum
            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, maxTagWidthInBlocksFromTag, ref spanOffsetEnd, ref scanlineOffsetEnd, ref remainingBlocksOnScanLine, ref scanlineCount, out checkSumPayload);
            if (scanOffset < 0)
            {
                return null;
            }

            // Get the MD5 checksum
            scanOffset = this.GetEmbeddedByte(pixels, scanOffset, maxTagWidthInBlocksFromTag, ref spanOffsetEnd, ref scanlineOffsetEnd, ref remainingBlocksOnScanLine, ref scanlineCount, out checkSumMd5);
            if (scanOffset < 0)
            {
                return null;
            }

            // Extract the embedded data bytes
            byte[] data = new byte[lengthInBytes];
            
            // Each data byte is read the same way and added to the running sum. A failed read at
            // any point, including a next line that cannot be found, drops the whole tag.
            for (int i = 0; i < lengthInBytes; i++)
            {
                scanOffset = this.GetEmbeddedByte(pixels, scanOffset, maxTagWidthInBlocksFromTag, ref spanOffsetEnd, ref scanlineOffsetEnd, ref remainingBlocksOnScanLine, ref scanlineCount, out embeddedByte);
                if (scanOffset < 0)
                {
                    return null;
                }

                checkSumPayloadPerceived += embeddedByte;

                data[i] = embeddedByte;
            }

            // Is the tag payload checksum correct?
            if ((byte)(checkSumPayloadPerceived % 256) != checkSumPayload)
            {
                return null;
            }

            // Check the MD5 checksum against the payload.
            byte[] dataArrayWithPreambleBytes = new byte[lengthInBytes + 4];
            dataArrayWithPreambleBytes[0] = version;
            dataArrayWithPreambleBytes[1] = maxTagWidthInBlocksFromTag;
            dataArrayWithPreambleBytes[2] = lengthHigh;
            dataArrayWithPreambleBytes[3] = lengthLow;

            for (int i = 0; i < lengthInBytes; i++)
            {
                dataArrayWithPreambleBytes[i + 4] += data[i];
            }

            // validate
            byte[] md5Bytes; lock (md5) { md5Bytes = md5.ComputeHash(dataArrayWithPreambleBytes); }
            int md5CheckSum = 0;
            foreach (byte md5Byte in md5Bytes)
            {
                md5CheckSum += md5Byte;
            }

            // Each of the two checks compares a single byte.
            if ((byte)(md5CheckSum % 256) != checkSumMd5)
            {
                return null;
            }

            // The run length in span steps is padded by 10%, which gives a rough tag width for the
            // blacklist. A tag over several lines uses its stored width in blocks times the block size.
            numPixelsRead = (int)((scanlineCount > 0 ? blockSpanBytes * maxTagWidthInBlocksFromTag : scanOffset - scanOffsetBackup) * 1.1f / this.spanOffsetIncrement);

            return data;
        }

        /// <summary>
        /// Called before each wrapping read. While the line still has room (block count below the
        /// stored width minus one), it returns scanOffset unchanged and only clamps spanOffsetEnd.
        /// Otherwise it walks down from the current line's start to the next line's marker and
        /// takes its middle row as the new line start. It then resets the count to 1, raises the
        /// line index, and returns the first high-nibble block on the new line, or -1 when any of
        /// these searches fails.
        /// </summary>
        private unsafe int AdjustOffsetIfEndOfScanline(
            byte* pixels,
            int scanOffset,
            byte maxWidthInBlocks,
            ref int spanOffsetEnd,
            ref int scanlineOffset,
            ref byte blockCount,
            ref int scanlineIndex)
        {
            // The same test as CreateTag's wrapping AddDataByte, so both sides break lines at the
            // same block.
            if (blockCount >= maxWidthInBlocks - 1)
            {
                bool isOddScanline;
                // Line-start markers have green 144 on odd lines and 176 on even ones, and the
                // byte read at +1 below is green. The next line has the opposite parity, so an odd
                // current line looks for green above 160, and an even one for green in 129..160.
                if ((scanlineIndex % 2) == 1)
                {
                    isOddScanline = true;
                }
                else
                {
                    isOddScanline = false;
                }

                byte blueChannel;
                int sentinelScan1Offset = -1;
                int searchInLengthInPixels = maxBlockWidthScannedForInPixels * this.scanlineOffsetIncrement;

                int searchOffset = scanlineOffset + this.scanlineOffsetIncrement;
                // The walk starts at the current line's first pixel, the column of the line-start
                // markers, and stays within 32 line steps of the current reading position.
                while (sentinelScan1Offset < 0 && searchOffset < maxImageOffset && searchOffset < scanOffset + searchInLengthInPixels && searchOffset < maxImageOffset)
                {
                    blueChannel = pixels[searchOffset + 1];
                    if ((isOddScanline && blueChannel > boundary23) || (!isOddScanline && blueChannel > boundary12 && blueChannel <= boundary23))
                    {
                        sentinelScan1Offset = searchOffset;
                    }


                    // Each step down also moves spanOffsetEnd down one line, so it follows the
                    // line being searched.
                    spanOffsetEnd += this.scanlineOffsetIncrement;
                    searchOffset += this.scanlineOffsetIncrement;
                }

                if (sentinelScan1Offset < 0)
                {
                    return sentinelScan1Offset;
                }

                // The second walk finds the first pixel below the marker whose green falls outside
                // the marker's range; the distance gives the marker's thickness in pixels.
                // Alternating marker colours, and the final-scanline block, make that change
                // appear within the tag.
                int sentinelScan2Offset = -1;
                int sentinalScan1Offset = sentinelScan1Offset;
                                
                searchOffset = sentinalScan1Offset + this.scanlineOffsetIncrement;
                while (sentinelScan2Offset < 0 && searchOffset < maxImageOffset && searchOffset < scanOffset + searchInLengthInPixels && searchOffset < maxImageOffset)
                {
                    blueChannel = pixels[searchOffset + 1];
                    if ((isOddScanline && blueChannel <= boundary23) || (!isOddScanline && (blueChannel <= boundary12 || blueChannel > boundary23)))
                    {
                        sentinelScan2Offset = searchOffset;
                    }

                    searchOffset += this.scanlineOffsetIncrement;
                }

                if (sentinelScan2Offset < 0)
                {
                    return sentinelScan2Offset;
                }

                // Example: a marker 5 pixels thick gives centre 2, so reading resumes two lines
                // below its first pixel. A thickness of 2 keeps the pixel with higher green when
                // 176 is expected and lower green when 144 is; a thickness of 1 keeps the only
                // pixel.
                int sentinelScan2Width = (sentinelScan2Offset - sentinalScan1Offset) / this.scanlineOffsetIncrement;
                if (sentinelScan2Width > 2)
                {
                    int centerOfScan = sentinelScan2Width / 2;
                    scanOffset = sentinalScan1Offset + centerOfScan * this.scanlineOffsetIncrement;
                    // Each wrap moves spanOffsetEnd one line step more than the line start. For a
                    // marker found 3 lines down and 1 pixel thick, the line start moves 3 steps
                    // and spanOffsetEnd moves 4.
                    spanOffsetEnd += (centerOfScan + 1) * this.scanlineOffsetIncrement;
                }
                else if (sentinelScan2Width == 2)
                {
                    if (isOddScanline)
                    {
                        if (pixels[sentinalScan1Offset + 1] > pixels[sentinalScan1Offset + this.scanlineOffsetIncrement + 1])
                        {
                            scanOffset = sentinalScan1Offset;
                            spanOffsetEnd += (this.scanlineOffsetIncrement);
                        }
                        else
                        {
                            scanOffset = sentinalScan1Offset + this.scanlineOffsetIncrement;
                            spanOffsetEnd += (2 * this.scanlineOffsetIncrement);
                        }
                    }
                    else
                    {
                        if (pixels[sentinalScan1Offset + 1] < pixels[sentinalScan1Offset + this.scanlineOffsetIncrement + 1])
                        {
                            scanOffset = sentinalScan1Offset;
                            spanOffsetEnd += (this.scanlineOffsetIncrement);
                        }
                        else
                        {
                            scanOffset = sentinalScan1Offset + this.scanlineOffsetIncrement;
                            spanOffsetEnd += (2 * this.scanlineOffsetIncrement);
                        }
                    }
                }
                else
                {
                    scanOffset = sentinalScan1Offset;
                    spanOffsetEnd += (this.scanlineOffsetIncrement);
                }
                
                // sentinel scan 2 has been found.
                blockCount = 1;
                // The line-start marker counts as the new line's first block, matching CreateTag's
                // reset to 1. The line index advances so the next wrap expects the other colour.
                scanlineIndex += 1;
                scanlineOffset = scanOffset;

                scanOffset = -1;
                searchInLengthInPixels = maxBlockWidthScannedForInPixels * this.spanOffsetIncrement;

                if (spanOffsetEnd > maxImageOffset)
                {
                    spanOffsetEnd = maxImageOffset;
                }
                searchOffset = scanlineOffset + this.spanOffsetIncrement;

                // Along the new line, the first pixel whose blue byte lies strictly between 128
                // and 160 is taken as the first block. Every byte opens with a block of blue 144,
                // and the line-start marker's blue is 112.
                while (scanOffset < 0 && searchOffset < spanOffsetEnd && searchOffset < scanlineOffset + searchInLengthInPixels && searchOffset < spanOffsetEnd)
                {
                    byte greenChannel = pixels[searchOffset];
                    if (greenChannel > boundary12 && greenChannel < boundary23)
                    {
                        // first block of data
                        scanOffset = searchOffset;                        
                    }

                    searchOffset += this.spanOffsetIncrement;
                }
            }

            if (spanOffsetEnd > maxImageOffset)
            {
                spanOffsetEnd = maxImageOffset;
            }

            return scanOffset;
        }

        /// <summary>
        /// Wraps to the next line first if needed, then reads one byte and counts its two blocks.
        /// scanlineCount is the line index that AdjustOffsetIfEndOfScanline updates.
        /// </summary>
        private unsafe int GetEmbeddedByte(
            byte* pixels,
            int scanOffset,
            byte maxWidthInBlocks,
            ref int spanOffsetEnd,
            ref int scanlineOffset,
            ref byte blockCount,
            ref int scanlineCount,
            out byte embeddedByte)
        {
            embeddedByte = 0;

            scanOffset = this.AdjustOffsetIfEndOfScanline(
            	pixels,
				scanOffset,
				maxWidthInBlocks,
				ref spanOffsetEnd,
				ref scanlineOffset,
				ref blockCount,
				ref scanlineCount);
            
            if (scanOffset >= 0)
            {
                scanOffset = GetEmbeddedByte(pixels, scanOffset, spanOffsetEnd, out embeddedByte);
                blockCount += 2;
            }

            return scanOffset;
        }

        /// <summary>
        /// Reads a byte as a high-nibble block followed by a low-nibble block. It returns the
        /// offset just past the low block, where the next block begins, or -1 if either block is
        /// not found.
        /// </summary>
        private unsafe int GetEmbeddedByte(byte* pixels, int scanOffset, int spanOffsetEnd, out byte embeddedByte)
        {
            embeddedByte = 0;

            // High order part of data byte
            byte embeddedHalfByte;
            scanOffset = this.GetEmbeddedHalfByte(pixels, scanOffset, spanOffsetEnd, level2, out embeddedHalfByte);
            if (scanOffset < 0)
            {
                return scanOffset;
            }

            embeddedByte = embeddedHalfByte;

            // Low order part of data byte
            scanOffset = this.GetEmbeddedHalfByte(pixels, scanOffset, spanOffsetEnd, level1, out embeddedHalfByte);
            if (scanOffset < 0)
            {
                return scanOffset;
            }

            embeddedByte += embeddedHalfByte;

            return scanOffset;
        }

        /// <summary>
        /// Reads one block. The blue byte at scanOffset must lie on the expected track (129..160
        /// for the high nibble, 97..128 for the low one), and the block ends at the first pixel off
        /// that track, within 32 pixels and before spanOffsetEnd. High blocks carry blue 144 and
        /// low blocks 112, and the end marker also has 144, so neighbouring blocks always differ in
        /// blue even when their red and green match. Returns the offset where the block ends, or
        /// -1.
        /// </summary>
        private unsafe int GetEmbeddedHalfByte(byte* pixels, int scanOffset, int spanOffsetEnd, byte targetTrack, out byte embeddedHalfByte)
        {
            // Only the first argument is tested; callers pass the blue byte of a pixel in it.
            Func<byte, byte, byte, bool> fnIsTargetTrack = delegate(byte r, byte g, byte b)
            {
                if (targetTrack == level2)
                {
                    return (r > boundary12 && r <= boundary23);
                }
                else
                {
                    return (r > boundary01 && r <= boundary12);
                }
            };

            embeddedHalfByte = 0;

            // Find the end of this block of color
            int transitionEnd = -1;
            int searchInLengthInPixels = maxBlockWidthScannedForInPixels * this.spanOffsetIncrement;
            byte red = pixels[scanOffset];

            if (!fnIsTargetTrack(red, 0, 0))
            {
                return -1;
            }

            int offset = scanOffset + this.spanOffsetIncrement;
            while (transitionEnd < 0 && offset < spanOffsetEnd && offset < scanOffset + searchInLengthInPixels && offset < spanOffsetEnd)
            {
                red = pixels[offset];

                if (!fnIsTargetTrack(red, 0, 0))
                {
                    transitionEnd = offset;
                }

                offset += this.spanOffsetIncrement;
            }

            if (transitionEnd < 0)
            {
                return transitionEnd;
            }

            // Get the average color of the middle of this block
            byte redChannel;
            byte blueChannel;

            int totalRed = 0;
            int totalBlue = 0;
            // Block length in pixels, measured from the image, so tags drawn with any block size
            // are read; this local hides the static field of the same name.
            int blockWidth = (transitionEnd - scanOffset) / this.spanOffsetIncrement;

            /*
             * The below averaging scheme does two things:
             * 1.  Atempts to almost completely avoid picking up pixels from
             *     neighboring blocks without reducing the sample size too much.
             * 2.  Excludes the possibility of the block-colored pixels along
             *     the edges of the block from biasing the sample.
             */
            if (blockWidth > 2)
            {
                // Example: a 5-pixel block averages its three inner pixels and drops the first and
                // last, which may be blended with the neighbouring blocks. The byte at +2 is red
                // and the one at +1 is green, whatever the totals are named.
                for (int i = scanOffset + this.spanOffsetIncrement; i < transitionEnd - this.spanOffsetIncrement && i < spanOffsetEnd; i += this.spanOffsetIncrement)
                {
                    totalRed += pixels[i + 2];
                    totalBlue += pixels[i + 1];
                }

                redChannel = (byte)(totalRed / (blockWidth - 2));
                blueChannel = (byte)(totalBlue / (blockWidth - 2));
            }
            else
            {
                // With two pixels, the one more typical of the track wins: the higher blue byte
                // for the 144 track, the lower for the 112 track.
                if (blockWidth == 2)
                {
                    if (targetTrack == level2)
                    {
                        if (pixels[scanOffset] > pixels[scanOffset + this.spanOffsetIncrement])
                        {
                            redChannel = pixels[scanOffset + 2];
                            blueChannel = pixels[scanOffset + 1];
                        }
                        else
                        {
                            redChannel = pixels[scanOffset + this.spanOffsetIncrement + 2];
                            blueChannel = pixels[scanOffset + this.spanOffsetIncrement + 1];
                        }
                    }
                    else
                    {
                        if (pixels[scanOffset] < pixels[scanOffset + this.spanOffsetIncrement])
                        {
                            redChannel = pixels[scanOffset + 2];
                            blueChannel = pixels[scanOffset + 1];
                        }
                        else
                        {
                            redChannel = pixels[scanOffset + this.spanOffsetIncrement + 2];
                            blueChannel = pixels[scanOffset + this.spanOffsetIncrement + 1];
                        }
                    }
                }
                else
                {
                    redChannel = pixels[scanOffset + 2];
                    blueChannel = pixels[scanOffset + 1];
                }
            }

            // Calculate embedded data from the red and blue channels
            embeddedHalfByte = 0;

            // Red gives the upper two bits and green the lower two, using the same boundaries as
            // the levels. Example: red 144 and green 176 give 8 + 3 = 11.
            if (redChannel > boundary23)
            {
                embeddedHalfByte += 12;
            }
            else if (redChannel > boundary12)
            {
                embeddedHalfByte += 8;
            }
            else if (redChannel > boundary01)
            {
                embeddedHalfByte += 4;
            }

            if (blueChannel > boundary23)
            {
                embeddedHalfByte += 3;
            }
            else if (blueChannel > boundary12)
            {
                embeddedHalfByte += 2;
            }
            else if (blueChannel > boundary01)
            {
                embeddedHalfByte += 1;
            }

            // A high-nibble value moves into the upper four bits, so 11 becomes 176 (0xB0), and
            // adding a low nibble of 6 rebuilds 0xB6.
            if (targetTrack == level2)
            {
                embeddedHalfByte *= 16;
            }

            return transitionEnd;
        }

        /// <summary>
        /// The sentinel predicates test ranges, not exact values, so blended or slightly shifted
        /// colours still match. Sentinels one and three use the same test, matching the identical
        /// colour CreateTag draws for the first and third start blocks.
        /// </summary>
        private bool EqualsSentinalOne(byte red, byte green, byte blue)
        {
            return (red <= boundary01 && green > boundary23 && blue > boundary01 && blue <= boundary12);
        }

        private bool EqualsSentinalTwo(byte red, byte green, byte blue)
        {
            return (red > boundary01 && red <= boundary12 && green > boundary12 && green <= boundary23 && blue <= boundary01);
        }

        private bool EqualsSentinalThree(byte red, byte green, byte blue)
        {
            return (red <= boundary01 && green > boundary23 && blue > boundary01 && blue <= boundary12);
        }

        /// <summary>
        /// Steps over at most two pixels blended between sentinel one and sentinel two. It stops
        /// early at a sentinel-two pixel, at the buffer end, or at a pixel outside the box both
        /// colours span (red above 128, green at most 128, or blue above 128). The caller then
        /// tests whichever pixel it stopped on.
        /// </summary>
        private unsafe int SkipSentinalOneTwoTransition(byte* pixels, int scanOffset)
        {
            for (int i = 0; i < 2; i++)
            {
                byte red = pixels[scanOffset + 2];
                byte green = pixels[scanOffset + 1];
                byte blue = pixels[scanOffset];
                if (EqualsSentinalTwo(red, green, blue))
                {
                    return scanOffset;
                }
                if (red > boundary12 || green <= boundary12 || blue > boundary12)
                {
                    return scanOffset;
                }
                if (scanOffset + this.spanOffsetIncrement >= this.maxImageOffset)
                {
                    return scanOffset;
                }

                scanOffset += this.spanOffsetIncrement;
            }

            return scanOffset;
        }

        /// <summary>
        /// The same step for the change from sentinel two to sentinel three; those two colours span
        /// the same box, so the same bounds apply.
        /// </summary>
        private unsafe int SkipSentinalTwoThreeTransition(byte* pixels, int scanOffset)
        {
            for (int i = 0; i < 2; i++)
            {
                byte red = pixels[scanOffset + 2];
                byte green = pixels[scanOffset + 1];
                byte blue = pixels[scanOffset];
                if (EqualsSentinalThree(red, green, blue))
                {
                    return scanOffset;
                }
                if (red > boundary12 || green <= boundary12 || blue > boundary12)
                {
                    return scanOffset;
                }
                if (scanOffset + this.spanOffsetIncrement >= this.maxImageOffset)
                {
                    return scanOffset;
                }

                scanOffset += this.spanOffsetIncrement;
            }

            return scanOffset;
        }

        /// <summary>
        /// Steps at most two pixels from the end of the start marker towards the first data block,
        /// stopping at a blue byte of 129..160. After two steps it returns the third pixel without
        /// testing it.
        /// </summary>
        private unsafe int SkipSentinalThreeDataTransition(byte* pixels, int scanOffset)
        {
            for (int i = 0; i < 2; i++)
            {
                byte blue = pixels[scanOffset];
                if (blue > boundary12 && blue <= boundary23)
                {
                    return scanOffset;
                }
                if (scanOffset + this.spanOffsetIncrement >= this.maxImageOffset)
                {
                    return scanOffset;
                }

                scanOffset += this.spanOffsetIncrement;
            }

            return scanOffset;
        }

        /// <summary>
        /// Draws the three start blocks that DetectTagStart looks for at the origin, the outer two
        /// in the same colour, and returns the position after them.
        /// </summary>
        private Point AddStartMarker(Graphics graphics)
        {
            Point position = new Point(0, 0);
            SolidBrush brush = new SolidBrush(Color.FromArgb(255, level0, level3, level1));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            brush = new SolidBrush(Color.FromArgb(255, level1, level2, level0));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            brush = new SolidBrush(Color.FromArgb(255, level0, level3, level1));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            return position;
        }

        /// <summary>
        /// Draws the end block with red and green at level 0 and blue at 144, so after a low-nibble
        /// block it reads as a change of track, then returns the start of the next line.
        /// </summary>
        private Point AddEndMarker(Graphics graphics, Point position)
        {
            SolidBrush brush = new SolidBrush(Color.FromArgb(255, level0, level0, level2));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X = 0;
            position.Y += SpectrumTagProcessor.blockHeight;

            return position;
        }

        /// <summary>
        /// Draws numberBytes random bytes of two blocks each without wrapping; counts below 1 draw
        /// nothing.
        /// </summary>
        private Point PadWithRandomBytes(Graphics graphics, Point position, int numberBytes)
        {
            if (numberBytes < 1)
            {
                return position;
            }

            byte[] randomBytes = new byte[numberBytes];
            System.Security.Cryptography.RandomNumberGenerator.Create().GetBytes(randomBytes);
            for (int i = 0; i < numberBytes; i++)
            {
                position = this.AddDataByte(graphics, position, randomBytes[i]);
            }

            return position;
        }

        /// <summary>
        /// Draws a single marker block at the start of the last line, coloured by that line's
        /// parity as AddLineStartMarker would colour it. Example: 7 lines put it at index 6, an
        /// even index, so its green is 176.
        /// </summary>
        private void AddFinalScanline(Graphics graphics, int numberScanlines)
        {
            SolidBrush brush;

            if ((numberScanlines - 1) % 2 == 1)
            {
                brush = new SolidBrush(Color.FromArgb(255, level1, level2, level1));
            }
            else
            {
                brush = new SolidBrush(Color.FromArgb(255, level1, level3, level1));
            }

            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, 0, (numberScanlines - 1) * SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, (numberScanlines - 1) * SpectrumTagProcessor.blockHeight, 0, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
        }

        /// <summary>
        /// Odd lines get R112 G144 B112 and even lines R112 G176 B112; AdjustOffsetIfEndOfScanline
        /// tells the next line apart by this green level.
        /// </summary>
        private Point AddLineStartMarker(Graphics graphics, int scanlineIndex, Point position)
        {
            SolidBrush brush;
            if (scanlineIndex % 2 == 1)
            {
                brush = new SolidBrush(Color.FromArgb(255, level1, level2, level1));
            }
            else
            {
                brush = new SolidBrush(Color.FromArgb(255, level1, level3, level1));
            }

            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            return position;
        }

        /// <summary>
        /// Ends the line and opens the next when the count reaches width minus one, leaving the
        /// last block for the end marker; the count restarts at 1 for the line-start marker.
        /// AdjustOffsetIfEndOfScanline applies the same test, so both sides agree where lines
        /// break.
        /// </summary>
        private Point AddDataByte(Graphics graphics, Point position, byte dataValue, int spanWidthInBlocks, ref int spanBlockCount, ref int scanlineIndex)
        {
            if (spanBlockCount >= spanWidthInBlocks - 1)
            {
                position = this.AddEndMarker(graphics, position);
                scanlineIndex += 1;

                position = this.AddLineStartMarker(graphics, scanlineIndex, position);
                spanBlockCount = 1;
            }

            position = this.AddDataByte(graphics, position, dataValue);
            spanBlockCount += 2;

            return position;
        }

        /// <summary>
        /// Draws one byte as two blocks: the high nibble with blue 144 and the low nibble with blue
        /// 112. In each nibble the upper two bits pick the red level and the lower two bits the
        /// green level; the value named blueChannel is passed as green. Example: 0xB6 draws R144
        /// G176 B144, then R112 G144 B112.
        /// </summary>
        private Point AddDataByte(Graphics graphics, Point position, byte dataValue)
        {
            SolidBrush brush;

            byte highNibble = (byte)(dataValue & 0xF0);
            byte lowNibble = (byte)(dataValue & 0x0F);

            int redChannel = level0;
            int blueChannel = level0;
            if ((highNibble & 0xC0) == 0xC0)
            {
                redChannel = level3;
            }
            else if ((highNibble & 0x80) == 0x80)
            {
                redChannel = level2;
            }
            else if ((highNibble & 0x40) == 0x40)
            {
                redChannel = level1;
            }

            if ((highNibble & 0x30) == 0x30)
            {
                blueChannel = level3;
            }
            else if ((highNibble & 0x20) == 0x20)
            {
                blueChannel = level2;
            }
            else if ((highNibble & 0x10) == 0x10)
            {
                blueChannel = level1;
            }

            brush = new SolidBrush(Color.FromArgb(255, redChannel, blueChannel, level2));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            redChannel = level0;
            blueChannel = level0;

            if ((lowNibble & 0x0C) == 0x0C)
            {
                redChannel = level3;
            }
            else if ((lowNibble & 0x08) == 0x08)
            {
                redChannel = level2;
            }
            else if ((lowNibble & 0x04) == 0x04)
            {
                redChannel = level1;
            }

            if ((lowNibble & 0x03) == 0x03)
            {
                blueChannel = level3;
            }
            else if ((lowNibble & 0x02) == 0x02)
            {
                blueChannel = level2;
            }
            else if ((lowNibble & 0x01) == 0x01)
            {
                blueChannel = level1;
            }

            brush = new SolidBrush(Color.FromArgb(255, redChannel, blueChannel, level1));
            if (this.TagOrientation == TagOrientation.Horizontal)
            {
                graphics.FillRectangle(brush, position.X, position.Y, SpectrumTagProcessor.blockWidth, SpectrumTagProcessor.blockHeight);
            }
            else
            {
                graphics.FillRectangle(brush, position.Y, position.X, SpectrumTagProcessor.blockHeight, SpectrumTagProcessor.blockWidth);
            }
            position.X += SpectrumTagProcessor.blockWidth;

            return position;
        }
    }
}
