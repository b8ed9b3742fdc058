namespace Lightwave.Core
{
    /// <summary>
    /// Specifies options for answer formats
    /// </summary>
    public enum AnswerFormat
    {
        /// <summary>
        /// When format is relevant
        /// </summary>
        NotApplicable = 0,

        /// <summary>
        /// Letters
        /// </summary>
        Letters = 1,

        /// <summary>
        /// Numbers
        /// </summary>
        Numbers = 2,
        MCAlpha = Letters
    }
}
