namespace garviNo.Video
{
    /// <summary>
    /// Maps 24-bit colours onto a 256-colour palette.
    /// </summary>
    public interface IColorQuantizer
    {
        /// <summary>
        /// Reads the palette: 256 entries of red, green and blue bytes.
        /// </summary>
        void LoadPalette(string path);

        /// <summary>
        /// Reads the colour map: one palette index for each colour of 5 bits per component,
        /// red major (32 x 32 x 32 bytes).
        /// </summary>
        void LoadMap(string path);

        byte Quantize(byte red, byte green, byte blue);

        /// <summary>
        /// The palette colour of an index as red, green and blue bytes.
        /// </summary>
        void GetColor(byte index, out byte red, out byte green, out byte blue);
    }
}
