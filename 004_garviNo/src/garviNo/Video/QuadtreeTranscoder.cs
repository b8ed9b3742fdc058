/*
 * Turns a bitmap into a delta frame for QuadtreeRawDecoder. EncodeImage copies the image's pixels
 * and compares them block by block with a reference copy of what the receiver was last sent. It
 * writes each changed block, then copies those bytes into the reference, so later frames are
 * compared with what was actually sent. The reference and its size persist between calls on one
 * instance, so all frames for one receiver must go through the same instance. A size change starts
 * over with a full frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using garviNo.Cornerstone.Configuration;

namespace garviNo.Video
{
    /// <summary>
    /// Encodes the blocks that changed since the frame the receiver holds. Each block is written as
    /// x, y, width and height (little-endian 16-bit) followed by its pixels, row by row: 3 bytes
    /// (red, green, blue) each, or 1 palette index each when QuadtreeRawDecoder.UseColorQuantizer is
    /// set. The receiver's frame is tracked here, so small changes add up until they pass the
    /// threshold.
    /// </summary>
    public class QuadtreeTranscoder : IVideoTranscoder
    {
        private const int RootBlockSize = 64;

        private byte[] reference;
        private int width;
        private int height;

        public EncodedFrame EncodeImage(Bitmap image, Rectangle viewBox, bool isFullFrame)
        {
            int stride;
            byte[] current = ReadPixels(image, out stride);

            if (reference == null || width != image.Width || height != image.Height)
            {
                // The receiver holds nothing of this size yet: every pixel counts as changed.
                width = image.Width;
                height = image.Height;
                reference = new byte[current.Length];
                for (int i = 0; i < reference.Length; i++)
                {
                    // The complement of a byte never equals it (0x00 becomes 0xFF, 0x7F becomes
                    // 0x80), so every pixel compares as different.
                    reference[i] = (byte)~current[i];
                }
            }

            Rectangle area = new Rectangle(0, 0, width, height);
            // A full frame ignores the view box; otherwise only the part inside it is examined.
            // Blocks outside keep their old reference bytes until a later view box covers them or
            // a full frame is sent.
            if (!isFullFrame && !viewBox.IsEmpty)
            {
                area.Intersect(viewBox);
            }

            List<Rectangle> changed = new List<Rectangle>();
            // The area is tiled with 64-pixel roots clipped to it: for an area 100 wide, roots
            // start at x 0 (64 wide) and x 64 (36 wide). FindChanges is the only thing that fills
            // changed.
            for (int y = area.Top; y < area.Bottom; y += RootBlockSize)
            {
                for (int x = area.Left; x < area.Right; x += RootBlockSize)
                {
                    Rectangle root = Rectangle.Intersect(area, new Rectangle(x, y, RootBlockSize, RootBlockSize));
                    new QuadtreeBlock(root).FindChanges(current, reference, stride, changed);
                }
            }

            EncodedFrame frame = new EncodedFrame();
            // With no changed block, the frame gets an empty buffer, and neither HasData nor the
            // bounds are set.
            if (changed.Count == 0)
            {
                frame.Buffer = new byte[0];
                return frame;
            }

            bool quantize = QuadtreeRawDecoder.UseColorQuantizer;
            IColorQuantizer quantizer = quantize ? ApplicationContainer.Instance.ResolveConcrete<IColorQuantizer>() : null;
            Rectangle bounds = changed[0];
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                foreach (Rectangle block in changed)
                {
                    bounds = Rectangle.Union(bounds, block);
                    writer.Write((ushort)block.X);
                    writer.Write((ushort)block.Y);
                    writer.Write((ushort)block.Width);
                    writer.Write((ushort)block.Height);
                    for (int y = block.Top; y < block.Bottom; y++)
                    {
                        // stride includes the row's padding, so the offset moves by stride per row
                        // and by 3 bytes per pixel.
                        int offset = y * stride + block.Left * 3;
                        for (int x = 0; x < block.Width; x++, offset += 3)
                        {
                            // Bitmap rows are blue, green, red.
                            if (quantize)
                            {
                                writer.Write(quantizer.Quantize(current[offset + 2], current[offset + 1], current[offset]));
                            }
                            else
                            {
                                writer.Write(current[offset + 2]);
                                writer.Write(current[offset + 1]);
                                writer.Write(current[offset]);
                            }
                        }

                        // Only rows actually sent are copied into the reference, which keeps it
                        // equal to what the receiver holds after decoding.
                        Buffer.BlockCopy(current, y * stride + block.Left * 3, reference, y * stride + block.Left * 3, block.Width * 3);
                    }
                }

                writer.Flush();
                frame.Buffer = stream.ToArray();
            }

            frame.HasData = true;
            frame.BufferLength = frame.Buffer.Length;
            frame.MinX = bounds.Left;
            frame.MinY = bounds.Top;
            frame.MaxX = bounds.Right;
            frame.MaxY = bounds.Bottom;
            return frame;
        }

        /// <summary>
        /// The image as 24-bit rows, blue, green, red.
        /// </summary>
        private static byte[] ReadPixels(Bitmap image, out int stride)
        {
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                // 24-bit rows are padded to a multiple of four bytes: width 5 gives 15 bytes and a
                // stride of 16. A bottom-up bitmap reports a negative Stride, so the absolute
                // value sizes the rows, while Scan0 plus y times Stride still walks them top to
                // bottom.
                stride = Math.Abs(data.Stride);
                byte[] pixels = new byte[stride * image.Height];
                for (int y = 0; y < image.Height; y++)
                {
                    Marshal.Copy(IntPtr.Add(data.Scan0, y * data.Stride), pixels, y * stride, stride);
                }

                return pixels;
            }
            finally
            {
                image.UnlockBits(data);
            }
        }
    }
}
