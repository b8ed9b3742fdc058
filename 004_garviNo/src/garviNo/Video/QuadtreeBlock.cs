using System;
using System.Collections.Generic;
using System.Drawing;

namespace garviNo.Video
{
    /// <summary>
    /// A square area of the frame that is either unchanged, changed as a whole, or split into four
    /// quarters. A block changes when any colour component of any pixel differs from the reference
    /// frame by more than pixelComponentDifferenceThreshold.
    /// </summary>
    public class QuadtreeBlock
    {
        public const int defaultPixelComponentDifferenceThreshold = 24;

        /// <summary>
        /// Shared by every encoder; the stream controller lowers it when a frame comes out empty.
        /// </summary>
        public static int pixelComponentDifferenceThreshold = defaultPixelComponentDifferenceThreshold;

        /// <summary>
        /// Blocks this size or smaller are sent whole rather than split further.
        /// </summary>
        public const int MinimumBlockSize = 8;

        public QuadtreeBlock(Rectangle bounds)
        {
            Bounds = bounds;
        }

        public Rectangle Bounds { get; private set; }

        /// <summary>
        /// Adds the changed leaf rectangles of this block to changed. Both frames are 24-bit pixel
        /// rows of the given stride.
        /// </summary>
        public void FindChanges(byte[] current, byte[] reference, int stride, List<Rectangle> changed)
        {
            if (!IsChanged(current, reference, stride))
            {
                return;
            }

            if (Bounds.Width <= MinimumBlockSize && Bounds.Height <= MinimumBlockSize)
            {
                changed.Add(Bounds);
                return;
            }

            int halfWidth = Math.Max(1, Bounds.Width / 2);
            int halfHeight = Math.Max(1, Bounds.Height / 2);
            foreach (Rectangle quarter in new[]
            {
                new Rectangle(Bounds.X, Bounds.Y, halfWidth, halfHeight),
                new Rectangle(Bounds.X + halfWidth, Bounds.Y, Bounds.Width - halfWidth, halfHeight),
                new Rectangle(Bounds.X, Bounds.Y + halfHeight, halfWidth, Bounds.Height - halfHeight),
                new Rectangle(Bounds.X + halfWidth, Bounds.Y + halfHeight, Bounds.Width - halfWidth, Bounds.Height - halfHeight)
            })
            {
                if (quarter.Width > 0 && quarter.Height > 0)
                {
                    new QuadtreeBlock(quarter).FindChanges(current, reference, stride, changed);
                }
            }
        }

        private bool IsChanged(byte[] current, byte[] reference, int stride)
        {
            int threshold = pixelComponentDifferenceThreshold;
            for (int y = Bounds.Top; y < Bounds.Bottom; y++)
            {
                int offset = y * stride + Bounds.Left * 3;
                int end = offset + Bounds.Width * 3;
                for (int i = offset; i < end; i++)
                {
                    if (Math.Abs(current[i] - reference[i]) > threshold)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
