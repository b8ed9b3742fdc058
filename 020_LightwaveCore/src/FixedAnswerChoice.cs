namespace Lightwave.Core
{
    /// <summary>
    /// Encapsulates the state of a fixed answer choice
    /// </summary>
    public class FixedAnswerChoice
    {
        #region Lifecycle

        /// <summary>
        /// The short string is reused as the long one; only True/False and Yes/No supply separate
        /// long strings.
        /// </summary>
        public FixedAnswerChoice(string shortDisplayString, ushort buttonId)
            : this(shortDisplayString, shortDisplayString, buttonId)
        {
        }

        public FixedAnswerChoice(string shortDisplayString, string longDisplayString, ushort buttonId)
        {
            this.ShortDisplayString = shortDisplayString;
            this.LongDisplayString = longDisplayString;
            // ButtonId is fixed at construction; the display strings can be relabelled later but
            // the id cannot.
            this.ButtonId = buttonId;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets the short display string (eg, A, 1, T etc)
        /// </summary>
        public string ShortDisplayString { get; set; }

        /// <summary>
        /// Gets or sets the long display string
        /// </summary>
        public string LongDisplayString { get; set; }

        /// <summary>
        /// Gets or sets whether or not the short/long display string has been selected
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets the button id that  should be in the response data when 
        /// a ResponseData is selected
        /// </summary>
        public ushort ButtonId { get; private set; }

        #endregion
    }
}
