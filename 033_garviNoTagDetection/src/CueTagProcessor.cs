/*
 * Draws a small tag image that encodes up to 255 bytes as coloured pixels, and finds and decodes
 * such tags in a screenshot. CreateTag lays out red, green and blue start sentinels and a row-two
 * marker. It then writes a type byte, a length byte, a four-byte sum of MD5 bytes and the payload,
 * two bits per pixel. FindTags scans the locked bitmap for reddish pixels. For each one, FindTag
 * chains FindSentinel3Vertically, FindLocalMaximum for green and then blue, and finally ReadTag,
 * which checks the sum. These steps share state through instance fields (currentBitmapData,
 * dataEnd, row2Start, tagEndPoint), so they only give meaningful results inside one FindTags call,
 * which holds a lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using garviNo.Cornerstone.Utility;
using garviNo.TagBase;

namespace garviNo.TagDetection
{
    public partial class CueTagProcessor : ITagProcessor
    {
        private const byte thresholdHigh = 160;
        private const byte thresholdLow = 110; //  43%

        /// <summary>
        /// Largest Manhattan colour distance, out of 765, that FindLocalMaximum accepts as a
        /// sentinel match; a pixel (200,40,30) against pure red scores 55 + 40 + 30 = 125 and
        /// passes.
        /// </summary>
        private const int manhattanThreshold = 350;
        private static ILog log = garviNo.Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<garviNo.Cornerstone.Utility.ILogManager>().GetLogger(typeof(CueTagProcessor));

        /// <summary>
        /// Locked pixel data of the image being scanned; FindTags sets it and every pointer helper
        /// reads it, so those helpers only make sense while FindTags holds the bits locked.
        /// </summary>
        private BitmapData currentBitmapData;
        private bool debugTagging = false;
        /// <summary>
        /// Screen position just past the last tag read; ReadTag writes it and FindTags uses it for
        /// the tag width and to resume scanning after the tag.
        /// </summary>
        private Point tagEndPoint;
        /// <summary>
        /// Row-one start sentinels drawn by CreateTag, in the same red, green, blue order FindTag
        /// looks for them.
        /// </summary>
        private Brush sentinel1Brush = new SolidBrush(Color.FromArgb(255, 0, 0));
        private Brush sentinel2Brush = new SolidBrush(Color.FromArgb(0, 255, 0));
        private Brush sentinel3Brush = new SolidBrush(Color.FromArgb(0, 0, 255));

        /// <summary>
        /// Tags found by the current FindTags call; cleared at its start and checked for duplicate
        /// payloads before each add.
        /// </summary>
        private List<TagInfo> foundTags = new List<TagInfo>();
        /// <summary>
        /// Address of the first byte of the image's last row; the search helpers stop before it so
        /// that their three-byte reads stay inside the buffer.
        /// </summary>
        private ulong dataEnd;
        /// <summary>
        /// One hasher shared by all instances; every use locks on it because a hash object is not
        /// meant to be used by several threads at once.
        /// </summary>
        private static MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        private ulong rowEnd;
        /// <summary>
        /// Address of the row-two marker found by FindTag; ReadTag jumps here when the payload
        /// wraps.
        /// </summary>
        private ulong row2Start;

        /// <summary>
        /// Turns on debug logging and image dumps when a DebugTagging.dat file exists in the user's
        /// home folder (HOME on Mac, USERPROFILE elsewhere); any exception while checking leaves
        /// them off.
        /// </summary>
        public CueTagProcessor()
        {
            try
            {
                if (Platform.isMac)
                {
                    debugTagging = File.Exists(Environment.GetEnvironmentVariable("HOME") + "/DebugTagging.dat");
                }
                else
                {
                    debugTagging = File.Exists(Environment.GetEnvironmentVariable("USERPROFILE") + "\\DebugTagging.dat");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a five-row, 24-bit tag image; backgroundColor is not read, and the image is
        /// filled white. Payloads over 255 bytes throw because the length must fit in one encoded
        /// byte.
        /// </summary>
        public Bitmap CreateTag(byte[] payload, Color backgroundColor)
        {
            if (debugTagging)
            {
                log.Debug("Encoding " + payload.Length + " bytes");
            }

            if (payload.Length > 255)
            {
                throw new ArgumentException("Max CueTag payload size is 255 bytes");
            }

            // Scratch width estimate; for an empty payload spaceForData is 0 + 8 + 8 + 32 = 48 and
            // width is 48 * 4 + 15 - 95 = 112. The returned image is cropped to the pixels
            // actually drawn.
            int spaceForData = 8 *(int)Math.Ceiling(payload.Length * 0.5f) + 8 + 8 + 32;

            int width = spaceForData * 4 + 15 - 95;
            int height = 5;

            //Create the image
            Bitmap signalBitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            int maxX = 0;

            using (Graphics g = Graphics.FromImage(signalBitmap))
            {
                //Fill it white first
                using (Brush backgroundBrush = new SolidBrush(Color.White))
                {
                    g.FillRectangle(backgroundBrush, new Rectangle(0, 0, signalBitmap.Width, signalBitmap.Height));
                }

                //Specify the (x, y) location of the min rectangle
                int x = 0;
                int y = 1;

                // Three-pixel-wide sentinels on row 1 at x 0 to 8; FindTags' reddish screen
                // triggers on the red one.
                g.FillRectangle(sentinel1Brush, new Rectangle(0, 1, 3, 1));
                g.FillRectangle(sentinel2Brush, new Rectangle(3, 1, 3, 1));
                g.FillRectangle(sentinel3Brush, new Rectangle(6, 1, 3, 1));

                // Blue marker on row 4 below the start. FindSentinel3Vertically finds it by
                // walking down from the red sentinel past the white rows 2 and 3, and it marks
                // where row two of the data begins.
                g.FillRectangle(sentinel3Brush, new Rectangle(0, 4, 3, 1));

                x = 9;

                // Type byte 1, the only type ReadTag accepts; its four pixels land at x 13, 17, 21
                // and 25 because EncodeByte steps 4 before each pixel.
                x = EncodeByte(g, x, y, 1);

                x = EncodeByte(g, x, y, (byte)payload.Length);

                // Checksum input is the length byte followed by the payload, the same bytes
                // ReadTag rebuilds.
                byte[] checksumData = new byte[payload.Length + 1];
                checksumData[0] = (byte)payload.Length;
                for (int i = 0; i < payload.Length; ++i)
                {
                    checksumData[i + 1] = payload[i];
                }

                byte[] checksum; lock (md5) { checksum = md5.ComputeHash(checksumData); }
                // The 16 MD5 bytes are summed, so sumResult is at most 16 * 255 = 4080 and its top
                // two bytes are always zero.
                uint sumResult = 0;
                foreach (byte b in checksum)
                {
                    sumResult += b;
                }

                if (debugTagging)
                {
                    log.Debug("Encoding checksum [" + sumResult + "]");
                }

                x = EncodeByte(g, x, y, (byte)(sumResult & 0x000000FF));
                x = EncodeByte(g, x, y, (byte)((sumResult & 0x0000FF00) >> 8));
                x = EncodeByte(g, x, y, (byte)((sumResult & 0x00FF0000) >> 16));
                x = EncodeByte(g, x, y, (byte)((sumResult & 0xFF000000) >> 24));

                //Encode the byte payload
                for (int i = 0; i < payload.Length; ++i)
                {
                    // The wrap point is payload.Length / 2 - 3 in integer division. Length 10
                    // wraps before index 2, and lengths 6 or 7 wrap before index 0. Lengths of 5
                    // or less never wrap, because the index is negative. ReadTag uses the same
                    // formula.
                    if (i == (payload.Length / 2) - 3) //Wrap to row 2 for long values only
                    {
                        // Restarts at x 10 on row 4, so the first wrapped pixel lands at x 14, to
                        // the right of the row-two blue marker.
                        x = 10;
                        y += 3;
                    }

                    x = EncodeByte(g, x, y, payload[i]);

                    // maxX only follows payload bytes, so with an empty payload it stays 0 and the
                    // returned image is 6 pixels wide.
                    if (x > maxX)
                    {
                        maxX = x;
                    }
                }
            }

            // Copies the top-left maxX + 6 columns, five pixels past the last drawn data pixel,
            // into the returned image.
            Bitmap targetBitmap = new Bitmap(maxX + 6, height, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(targetBitmap))
            {
                g.DrawImage(signalBitmap, new Rectangle(0, 0, targetBitmap.Width, targetBitmap.Height), new Rectangle(0, 0, targetBitmap.Width, targetBitmap.Height), GraphicsUnit.Pixel);
            }

            return targetBitmap;
        }

        /// <summary>
        /// Draws one byte as four single pixels of two bits each, low bits first, spaced four
        /// pixels apart starting 4 right of x. It returns the x of the last pixel so the next call
        /// continues 4 further on. In each pair the lower bit sets red and the higher bit sets
        /// green; both give yellow and neither gives blue, so 0x06 becomes green, red, blue, blue.
        /// </summary>
        private int EncodeByte(Graphics g, int x, int y, byte val)
        {
            byte red = 0; byte green = 0; byte blue = 0;

            x += 4;
            red = ((val & 0x01) > 0) ? (byte)255 : (byte)0;
            green = ((val & 0x02) > 0) ? (byte)255 : (byte)0;
            blue = (red > 0 || green > 0) ? (byte)0 : (byte)255;
            Brush valBrush = new SolidBrush(Color.FromArgb(red, green, blue));

            g.FillRectangle(valBrush, new Rectangle(x, y, 1, 1));

            x += 4;
            red = ((val & 0x04) > 0) ? (byte)255 : (byte)0;
            green = ((val & 0x08) > 0) ? (byte)255 : (byte)0;
            blue = (red > 0 || green > 0) ? (byte)0 : (byte)255;
            valBrush = new SolidBrush(Color.FromArgb(red, green, blue));

            g.FillRectangle(valBrush, new Rectangle(x, y, 1, 1));

            x += 4;
            red = ((val & 0x10) > 0) ? (byte)255 : (byte)0;
            green = ((val & 0x20) > 0) ? (byte)255 : (byte)0;
            blue = (red > 0 || green > 0) ? (byte)0 : (byte)255;
            valBrush = new SolidBrush(Color.FromArgb(red, green, blue));

            g.FillRectangle(valBrush, new Rectangle(x, y, 1, 1));

            x += 4;
            red = ((val & 0x40) > 0) ? (byte)255 : (byte)0;
            green = ((val & 0x80) > 0) ? (byte)255 : (byte)0;
            blue = (red > 0 || green > 0) ? (byte)0 : (byte)255;
            valBrush = new SolidBrush(Color.FromArgb(red, green, blue));

            g.FillRectangle(valBrush, new Rectangle(x, y, 1, 1));

            return x;
        }

        /// <summary>
        /// This assumes 3 bytes per pixel and that the pointer lies inside currentBitmapData.
        /// The offset is taken on 64-bit addresses.
        /// </summary>
        private unsafe Point GetScreenPoint(byte* pPixel)
        {
            // With stride S, a byte offset of 3 * 5 + 2 * S maps to the point (5, 2).
            int offsetFromStart = (int)((long)pPixel - (long)currentBitmapData.Scan0);

            return new Point(offsetFromStart % currentBitmapData.Stride / 3, offsetFromStart / currentBitmapData.Stride);
        }

        /// <summary>
        /// Returns the tags with distinct payloads found in the image, or just the first one when
        /// findFirstOnly is set. The image is locked as 24-bit RGB, so each pixel is read as three
        /// bytes in blue, green, red order whatever its source format.
        /// </summary>
        public unsafe TagInfo[] FindTags(Bitmap imageToSearch, bool findFirstOnly)
        {
            // Locking the instance stops concurrent calls from sharing the fields the helpers use.
            lock (this)
            {
                this.foundTags.Clear();

                if (debugTagging)
                {
                    if (Platform.isMac)
                    {
                        imageToSearch.Save(Environment.GetEnvironmentVariable("HOME") + "/scanned.png");
                    }
                    else
                    {
                        imageToSearch.Save(Environment.GetEnvironmentVariable("USERPROFILE") + "\\scanned.png");
                    }
                }

                BitmapData bData = imageToSearch.LockBits(new System.Drawing.Rectangle(0, 0, imageToSearch.Width, imageToSearch.Height), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);

                try
                {
                    currentBitmapData = bData;
                    byte* scan0 = (byte*)bData.Scan0.ToPointer();

                    byte* pixel = scan0;
                    // end is one past the last row; dataEnd below is the start of that last row.
                    byte* end = scan0 + bData.Height * bData.Stride;
                    dataEnd = (ulong)end - (ulong)bData.Stride;

                    while (pixel < end)
                    {
                        // The last 160 pixels (480 bytes) of each row are never tested as a tag
                        // start; on an image narrower than 160 pixels, rowEnd lies before pixel
                        // and nothing is tested.
                        byte* rowEnd = pixel + bData.Width * 3 - 480;
                        this.rowEnd = (ulong)rowEnd;
                        for (byte* data = pixel; data < rowEnd; data += 3)
                        {
                            //This is a fast screen to look for any starts that are reddish
                            byte r = *(data + 2);
                            byte g = *(data + 1);
                            byte b = *(data);

                            // Cheap prefilter for the red sentinel: red at least 180, more than 40
                            // above both green and blue, and green and blue within 120 of each
                            // other. (255,0,0) passes; (200,170,0) fails the 40 margin.
                            if (r >= 180)
                            {
                                if (r - 40 > g && r - 40 > b)
                                {
                                    int purpleness = g - b;
                                    if (purpleness < 120 && purpleness > -120)
                                    {
                                        if (debugTagging)
                                        {
                                            log.Debug("Searching for potential tag at " + GetScreenPoint(data) + " color = " + *(data + 2) + "," + *(data + 1) + "," + *data);
                                        }

                                        TagInfo info = FindTag(data, end);

                                        // A payload already in foundTags is skipped, so a tag seen
                                        // twice is reported once.
                                        if (info != null && !ContainsPayload(foundTags, info.Payload))
                                        {
                                            Point p = GetScreenPoint(data);

                                            info.LocationX = p.X;
                                            info.LocationY = p.Y;
                                            // Width runs from the red sentinel to the end point
                                            // ReadTag recorded; height is fixed at 12.
                                            info.EstimatedWidth = tagEndPoint.X - p.X;
                                            info.EstimatedHeight = 12;

                                            if (debugTagging)
                                            {
                                                log.Debug("Found tag at " + info.LocationX + "," + info.LocationY);
                                            }

                                            foundTags.Add(info);

                                            if (findFirstOnly)
                                            {
                                                // Returning from inside the try still runs the
                                                // finally, so the bits are unlocked.
                                                return foundTags.ToArray();
                                            }
                                            else
                                            {
                                                // Jumps to the tag's recorded end so its own pixels
                                                // are not screened again; the loop step then adds 3
                                                // more bytes.
                                                data = (byte*)currentBitmapData.Scan0.ToPointer() + (this.tagEndPoint.Y * currentBitmapData.Stride) + (this.tagEndPoint.X * 3);

                                            }
                                        }

                                    }

                                }
                            }
                        }
                        // Advances by stride rather than Width * 3, since locked rows can be
                        // padded.
                        pixel += bData.Stride;
                    }
                }

                finally
                {
                    imageToSearch.UnlockBits(bData);
                }
            }

            if (debugTagging)
            {
                log.Debug("Found " + foundTags.Count + " tags");
            }


            return foundTags.ToArray();

        }

        /// <summary>
        /// True when any found tag starts less than 12 pixels away in both x and y.
        /// </summary>
        private bool IsNearTagStart(Point p)
        {
            bool toReturn = false;
            foreach (TagInfo info in foundTags)
            {
                int xDiff = info.LocationX - p.X;
                if (xDiff < 0)
                {
                    xDiff = xDiff * -1;
                }

                int yDiff = info.LocationY - p.Y;
                if (yDiff < 0)
                {
                    yDiff = yDiff * -1;
                }

                if (yDiff < 12 && xDiff < 12) //A 12x12 box around a known start - just double checking, this shouldn't be possible
                {
                    toReturn = true;
                    break;
                }

            }

            return toReturn;
        }

        /// <summary>
        /// Walks straight down from the red sentinel, at most 20 rows and not into the last row,
        /// looking for the row-two blue marker. Only after a bright pixel (all channels above 170)
        /// does it score bluish pixels (red and green below 185, blue above 166) by distance to
        /// pure blue. The first bluish pixel is kept, a later one replaces it if no farther, and
        /// the walk stops at the first one that is farther. Returns null when no bluish pixel
        /// follows a bright one.
        /// </summary>
        private unsafe byte* FindSentinel3Vertically(byte* pPixel)
        {
            byte* minEvenWorks = pPixel + (currentBitmapData.Stride * 20);
            byte* dataEnd2 = (byte*)this.dataEnd;
            if (minEvenWorks > dataEnd2)
            {
                minEvenWorks = dataEnd2;
            }

            bool seenBrightSpot = false;
            bool seenDarkSpot = false;
            byte* darkestSpot = null;
            int lowestManhattanYet = int.MaxValue;
            while (pPixel < minEvenWorks)
            {

                if (pPixel[2] > 170 && pPixel[1] > 170 && *(pPixel) > 170)
                {
                    seenBrightSpot = true;
                }

                if (seenBrightSpot && pPixel[2] < 185 && pPixel[1] < 185 && *(pPixel) > 166)
                {
                    if (seenDarkSpot)
                    {
                        int manhattanDist = this.GetManhattanDistance(pPixel, 0, 0, 255, false);

                        if (manhattanDist <= lowestManhattanYet)
                        {
                            lowestManhattanYet = manhattanDist;
                            darkestSpot = pPixel;
                        }
                        else
                        {

                            break;
                        }
                    }
                    else
                    {
                        seenDarkSpot = true;
                        darkestSpot = pPixel;
                        lowestManhattanYet = this.GetManhattanDistance(pPixel, 0, 0, 255, false);
                    }

                }

                pPixel += currentBitmapData.Stride;
            }
            return darkestSpot;
        }

        /// <summary>
        /// Checks the sentinels in order and returns ReadTag's result, or null as soon as a step
        /// fails. The row-two marker must be found below, then green within 30 pixels right of red,
        /// then blue within 30 pixels right of green. Each match must also have its own channel at
        /// 150 or more, on top of the distance test.
        /// </summary>
        private unsafe TagInfo FindTag(byte* pStartPixel, byte* pEnd)
        {
            TagInfo toReturn = null;
            byte* pixel = pStartPixel;
            if (pixel != null)
            {
                if (debugTagging)
                {
                    log.Debug("Sentinel1 at " + GetScreenPoint(pixel));
                }

                byte* row2StartPixel = FindSentinel3Vertically(pixel);
                if (row2StartPixel != null)
                {
                    if (debugTagging)
                    {
                        log.Debug("Row 2 start at " + GetScreenPoint(row2StartPixel));
                    }

                    // Saved for ReadTag, which has no other way to locate row two.
                    this.row2Start = (ulong)row2StartPixel;

                    // The search starts one pixel (3 bytes) to the right so it does not match the
                    // sentinel just found.
                    byte* pixel2 = FindLocalMaximum(pixel + 3, 0, 255, 0, false);
                    if (pixel2 != null)
                    {
                        if (pixel2[1] >= 150)
                        {
                            if (debugTagging)
                            {
                                log.Debug("Sentinel2 at " + GetScreenPoint(pixel2));
                            }

                            byte* pixel3 = FindLocalMaximum(pixel2 + 3, 0, 0, 255, false);
                            if (pixel3 != null)
                            {
                                if (*(pixel3) >= 150)
                                {
                                    if (debugTagging)
                                    {
                                        log.Debug("Sentinel3 at " + GetScreenPoint(pixel3));
                                    }

                                    toReturn = ReadTag(pixel3, pEnd);
                                }
                            }
                        }
                    }
                }


            }

            return toReturn;
        }



        /// <summary>
        /// Finds the pixel with the smallest Manhattan distance to the target colour among the next
        /// 30 pixels. Returns null when the 30-pixel window would reach the last row or the best
        /// distance exceeds manhattanThreshold. When another pixel ties the best distance it
        /// returns a point between them, so a run of equally close pixels yields its centre.
        /// </summary>
        private unsafe byte* FindLocalMaximum(byte* pStartPixel, byte targetRed, byte targetGreen, byte targetBlue, bool coarse)
        {
            byte* end = (byte*)this.dataEnd;
            byte* end2 = pStartPixel + 30 * 3; //30 pixels * 3 bytes per pixel
            // Both the start and the end of the 90-byte window must lie before dataEnd.
            if (pStartPixel >= end || end2 >= end)
            {
                return null;
            }

            if (pStartPixel < (byte*)currentBitmapData.Scan0)
                pStartPixel = (byte*)currentBitmapData.Scan0;

            byte* pixel = pStartPixel;

            byte* darkestSpot = null;
            byte* darkestSpot2 = null;
            int lowestManhattanYet = int.MaxValue;
            // The search stops once a pixel is at least 1.5 times as far as the best so far: a
            // best of 100 stops it at 150 or more, and a best of 0 stops it at the first worse
            // pixel.
            int maxForOtherSpot = (1 << 30) - 1;
            while (pixel < end2)
            {
                int manhattanDist = this.GetManhattanDistance(pixel, targetRed, targetGreen, targetBlue, coarse);
                if (debugTagging)
                {
                    log.Debug("dist for " + GetScreenPoint(pixel) + " with values " + *(pixel + 2) + "," + *(pixel + 1) + "," + *(pixel) + " = " + manhattanDist);

                }

                if (manhattanDist < lowestManhattanYet)
                {
                    lowestManhattanYet = manhattanDist;
                    maxForOtherSpot = (int)(lowestManhattanYet * 1.5f);
                    darkestSpot = pixel;
                }
                else if (manhattanDist == lowestManhattanYet)
                {
                    // Keeps the latest pixel that equals the best distance.
                    darkestSpot2 = pixel;
                }
                else if (manhattanDist >= maxForOtherSpot)
                {
                    break;
                }
                pixel += 3;
            }

            if (lowestManhattanYet <= manhattanThreshold)
            {
                if (darkestSpot2 != null)
                {
                    // The two addresses differ by a multiple of 3, so m1 - m2 is the pixel count
                    // between them; ties 3 pixels apart give ceil(1.5) = 2, returning the pixel
                    // two to the right of darkestSpot.
                    long m1 = (long)darkestSpot2 / 3;
                    long m2 = (long)darkestSpot / 3;
                    int diff = (int)(m1 - m2);
                    double diff2 = diff / 2.0;
                    int midpoint = (int)Math.Ceiling(diff2);
                    return darkestSpot + (midpoint*3);
                }
                else
                {
                    return darkestSpot;
                }

            }
            else
            {
                return null;
            }

        }
        /// <summary>
        /// Sum of absolute channel differences from the target, from 0 to 765, with bytes read in
        /// blue, green, red order. In coarse mode each channel first snaps to 255 above 142 and to
        /// 0 otherwise, so (150,100,0) scores 0 against pure red. Every call shown passes coarse as
        /// false.
        /// </summary>
        private unsafe int GetManhattanDistance(byte* pPixel, byte targetRed, byte targetGreen, byte targetBlue, bool coarse)
        {
            byte r = *(pPixel + 2);
            byte g = *(pPixel + 1);
            byte b = *(pPixel);

            //If we know it is coarse we reduce the significant bits.  In a fine search we use
            //exact colors which may be twice as precise
            if (coarse)
            {
                if (r > 142)
                {
                    r = 255;
                }
                else 
                {
                    r = 0;
                }


                if (g > 142)
                {
                    g = 255;
                }
                else 
                {
                    g = 0;
                }


                if (b > 142)
                {
                    b = 255;
                }
                else 
                {
                    b = 0;
                }
            }

            //Manhattan
            int mr = r - targetRed;
            if (mr < 0)
            {
                mr = mr * -1;
            }

            int mg = g - targetGreen;
            if (mg < 0)
            {
                mg = mg * -1;
            }

            int mb = b - targetBlue;
            if (mb < 0)
            {
                mb = mb * -1;
            }

            return (mr + mg + mb);
        }

        /// <summary>
        /// The duplicate test is delegated to TagInfo.PayloadEquals on each stored tag.
        /// </summary>
        private bool ContainsPayload(IEnumerable<TagInfo> infos, byte[] payload)
        {
            return infos.Any(x => x.PayloadEquals(payload));
        }

        /// <summary>
        /// Decodes the fields in the order CreateTag wrote them. Returns null if the type is not 1,
        /// the length is 0, the sum does not match, or an exception is thrown, which is logged as a
        /// warning. Each DecodeByte call gets pPixel by ref, so the position it leaves is where the
        /// next call starts.
        /// </summary>
        private unsafe TagInfo ReadTag(byte* pPixel, byte* pEnd)
        {
            TagInfo toReturn = null;
            try
            {
                byte payloadType = DecodeByte(ref pPixel);
                if (payloadType == 1) //Meaning 1) encoded CueTag id
                {
                    int numPayloadBytes = DecodeByte(ref pPixel);
                    // A decoded byte is at most 255, so only a zero length is rejected here.
                    if (numPayloadBytes > 0 && numPayloadBytes < 256)
                    {
                        if (debugTagging)
                        {
                            log.Debug("Read numPayloadBytes [" + numPayloadBytes + "]");
                        }

                        byte sumLSB = DecodeByte(ref pPixel);
                        byte sumB2 = DecodeByte(ref pPixel);
                        byte sumB3 = DecodeByte(ref pPixel);
                        byte sumMSB = DecodeByte(ref pPixel);
                        uint windowsSum = sumLSB + ((uint)sumB2 << 8) + ((uint)sumB3 << 16) + sumMSB;

                        if (debugTagging)
                        {
                            log.Debug("Read checksum [" + windowsSum + "]");
                        }

                        List<byte> payload = new List<byte>(numPayloadBytes);
                        // Position after the checksum, used as the tag's right edge when the
                        // payload does not wrap.
                        this.tagEndPoint = GetScreenPoint(pPixel);

                        for (int i = 0; i < numPayloadBytes; ++i)
                        {
                            //Move to the 2nd row
                            if (i == (numPayloadBytes / 2) - 3)
                            {
                                if (debugTagging)
                                {
                                    log.Debug("Moving to row 2 from " + GetScreenPoint(pPixel) + " to " + GetScreenPoint((byte*)row2Start));
                                }
                                this.tagEndPoint = GetScreenPoint(pPixel);
                                pPixel = (byte*)row2Start;
                                Point p = GetScreenPoint(pPixel);
                                this.tagEndPoint.Y = p.Y;
                                this.rowEnd = row2Start + (ulong)this.currentBitmapData.Stride;
                            }

                            payload.Add(DecodeByte(ref pPixel));
                        }

                        // The end point becomes whichever of the row-one end and the final
                        // position lies further right, and likewise further down; FindTags uses it
                        // for width and as the resume point.
                        Point sentinel3Point = GetScreenPoint(pPixel);
                        if (sentinel3Point.X > tagEndPoint.X)
                        {
                            tagEndPoint.X = sentinel3Point.X;
                        }

                        if (sentinel3Point.Y > tagEndPoint.Y)
                        {
                            tagEndPoint.Y = sentinel3Point.Y;
                        }

                        toReturn = new TagInfo();
                        toReturn.Payload = payload.ToArray();

                        // Rebuilds the length byte plus payload and sums the MD5 bytes exactly as
                        // CreateTag does; a mismatch discards the tag.
                        byte[] checksumData = new byte[toReturn.Payload.Length + 1];
                        checksumData[0] = (byte)toReturn.Payload.Length;
                        for (int i = 0; i < toReturn.Payload.Length; ++i)
                        {
                            checksumData[i + 1] = toReturn.Payload[i];
                        }

                        byte[] checksum; lock (md5) { checksum = md5.ComputeHash(checksumData); }
                        uint sumResult = 0;
                        foreach (byte b in checksum)
                        {
                            sumResult += b;
                        }

                        if (sumResult != windowsSum)
                        {
                            if (debugTagging)
                            {
                                log.Debug("Checksum fail");
                            }
                            toReturn = null;
                        }
                        else
                        {
                            if (debugTagging)
                            {
                                log.Debug("Tag found");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn("Failed to read tag", ex);
            }

            return toReturn;

        }
    }
}
