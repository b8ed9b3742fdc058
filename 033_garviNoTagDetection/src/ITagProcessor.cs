namespace garviNo.TagDetection
{
    using System.Drawing;

    using garviNo.TagBase;

    /// <summary>
    /// Processes data into a tag and a tag into data.
    /// </summary>
    public interface ITagProcessor
    {
        /// <summary>
        /// Creates a Bitmap with the tag imprinted on it.
        /// </summary>
        /// <param name="dataValues">
        /// The tag info to generate the tag with.
        /// </param>
        /// <param name="backgroundColor">
        /// The color of the background.
        /// </param>
        /// <returns>
        /// A Bitmap with a tag imprinted on it.
        /// </returns>
        Bitmap CreateTag(byte[] dataValues, Color backgroundColor);

        /// <summary>
        /// Locates tags within the given Bitmap.
        /// </summary>
        /// <param name="bitmap">
        /// The Bitmap to find tags in.
        /// </param>
        /// <param name="findFirstOnly">
        /// True to find only first tag.
        /// </param>
        /// <returns>
        /// An array of tag info describing all tags found; an empty array
        /// if none found.
        /// </returns>
        TagInfo[] FindTags(Bitmap bitmap, bool findFirstOnly);
    }
}
