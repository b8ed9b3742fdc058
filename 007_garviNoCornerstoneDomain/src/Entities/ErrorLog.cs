using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities {
    /// <summary>
    /// Records one reported exception together with the machine it came from.
    /// </summary>
    public class ErrorLog : Entity, IEntity, IErrorLog {

        #region properties
        string errorType;

        /// <summary>
        /// The type of the exception that caused the error.
        /// </summary>
        public virtual string ErrorType {
            get { return errorType; }
            set { SetProperty("ErrorType", ref errorType, value); }
        }

        string errorMessage;

        /// <summary>
        /// The message from the exception that caused the error.
        /// </summary>
        public virtual string ErrorMessage {
            get { return errorMessage; } 
            set { SetProperty("ErrorMessage", ref errorMessage, value); }
        }

        string exceptionStackTrace;

        /// <summary>
        /// The complete stack trace of the exception.
        /// </summary>
        public virtual string ExceptionStackTrace {
            get { return exceptionStackTrace; }
            set { SetProperty("ExceptionStackTrace", ref exceptionStackTrace, value); }
        }

        string uniqueSystemId;

        /// <summary>
        /// The unique system Id of the computer where the error was reported from.
        /// </summary>
        public virtual string UniqueSystemId {
            get { return uniqueSystemId; }
            set { SetProperty("UniqueSystemId", ref uniqueSystemId, value); }
        }

        /// <summary>
        /// Stored as given; no hash is computed in this class.
        /// </summary>
        string md5Hash;

        /// <summary>
        /// Only holds a value assigned from outside; ErrorLog never checks it against the other
        /// fields.
        /// </summary>
        public virtual string MD5Hash {
            get { return md5Hash; }
            set { SetProperty("MD5Hash", ref md5Hash, value); }
        }

        #endregion
    }
}
