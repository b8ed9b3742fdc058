namespace Lightwave.Core
{
    /// <summary>
    /// Encapsulates the state of a numeric answer choice
    /// </summary>
    public class NumericAnswerChoice
    {
        #region Lifecycle

        /// <summary>
        /// Creates a numeric answer choice instance
        /// </summary>
        public NumericAnswerChoice()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets the numeric answer
        /// </summary>
        public string Answer { get; set; }

        /// <summary>
        /// Gets or sets the margin of error
        /// </summary>
        public string MarginOfError { get; set; }

        /// <summary>
        /// Gets or sets whether or not the student is using graded format
        /// </summary>
        public bool GradeFormatting { get; set; }

        #endregion
    }
}
