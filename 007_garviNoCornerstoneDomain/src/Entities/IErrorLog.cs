using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities
{
    /// <summary>
    /// A recorded client or server error; MD5Hash lets matching errors be grouped together.
    /// </summary>
    public interface IErrorLog : IEntity
    {
        /// <summary>
        /// The software application type of error log ("Insight 360","Itrac", "Cornerstone", "Cornerstone Agent", "Cornerstone Updater").
        /// </summary>
        string ErrorType { get; set; }
        /// <summary>
        /// The message of the error
        /// </summary>
        string ErrorMessage { get; set; }
        /// <summary>
        /// The stacktrace from the exception causing the error
        /// </summary>
        string ExceptionStackTrace { get; set; }
        /// <summary>
        /// MAC(s) of system that the error occured on.
        /// </summary>
        string UniqueSystemId { get; set; }
        /// <summary>
        /// The MD5 hash of the concatenation of the bytes of the Error Message and the first 500 bytes of any exception stack trace.
        /// </summary>
        string MD5Hash { get; set; }
    }
}
