namespace garviNo.Desktop.SRS
{
    using garviNo.Cornerstone.Domain.Entities;

    /// <summary>
    /// Join Result.
    /// </summary>
    public class JoinResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JoinResult" /> class.
        /// </summary>
        public JoinResult()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether [success].
        /// </summary>
        /// <value><c>true</c> if [sucess]; otherwise, <c>false</c>.</value>
        public bool Success { get; set; }

        /// <summary>
        /// Gets or sets the session student.
        /// </summary>
        /// <value>The session student.</value>
        public ITeachingSessionStudent SessionStudent { get; set; }

        /// <summary>
        /// Gets or sets the failure.
        /// </summary>
        /// <value>The failure.</value>
        public JoinFailure Failure { get; set; }
    }
}
