namespace garviNo.Video
{
    /// <summary>
    /// One encoded video frame: the changed blocks of the frame in Buffer (the first BufferLength
    /// bytes), and the bounding box of those blocks. HasData is false when nothing changed.
    /// </summary>
    public class EncodedFrame
    {
        public bool HasData { get; set; }

        public byte[] Buffer { get; set; }

        public int BufferLength { get; set; }

        public int MinX { get; set; }

        public int MinY { get; set; }

        public int MaxX { get; set; }

        public int MaxY { get; set; }
    }
}
