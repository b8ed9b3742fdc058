using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Entities {
    /// <summary>
    /// One usage record: a key/value context plus an optional key/value detail, tagged with the
    /// fingerprint and version.
    /// </summary>
    public class Usage : Entity, IEntity, IUsage {

        #region properties
        string fingerprint;

        /// <summary>
        /// The registration fingerprint of the application at the time of application usage logging.
        /// </summary>
        public virtual string Fingerprint {
            get { return fingerprint; }
            set { SetProperty("Fingerprint", ref fingerprint, value); }
        }

        string softwareVersion;

        /// <summary>
        /// The version of the application at the time of application usage logging.
        /// </summary>
        public virtual string SoftwareVersion {
            get {return softwareVersion; }
            set { SetProperty("SoftwareVersion", ref softwareVersion, value); }
        }

        string contextKey;

        /// <summary>
        /// A key summarizing the data being used.  For example, the user name of the user logged in. 
        /// </summary>
        public virtual string ContextKey {
            get { return contextKey; }
            set { SetProperty("ContextKey", ref contextKey, value); }
        }

        string contextValue;

        /// <summary>
        /// A value associated with the Context Key.  In the example, this is a unique identifier for the user.
        /// </summary>
        public virtual string ContextValue {
            get { return contextValue; }
            set { SetProperty("ContextValue", ref contextValue, value); }
        }

        /// <summary>
        /// Second key/value pair, used alongside ContextKey and ContextValue.
        /// </summary>
        string detailKey;

        /// <summary>
        /// Free-form detail; no rule limits its contents.
        /// </summary>
        public virtual string DetailKey {
            get { return detailKey; }
            set { SetProperty("DetailKey", ref detailKey, value); }
        }

        string detailValue;

        public virtual string DetailValue {
            get { return detailValue; }
            set { SetProperty("DetailValue", ref detailValue, value); }
        }

        #endregion
    }
}
