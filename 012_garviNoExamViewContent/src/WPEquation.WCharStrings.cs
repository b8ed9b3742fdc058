namespace garviNo.ExamViewContent
{
    public partial class WPEquation
    {
        /// <summary>
        /// A UTF-16LE field of an equation record, up to its first null character.
        /// </summary>
        private string ReadWCharString(byte[] unicodeBytes)
        {
            return ExamViewContentContainer.WCharString(unicodeBytes);
        }
    }
}
