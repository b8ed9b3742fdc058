/*
 * Carries the application version, the database version and a database-available flag over the
 * service contract, with safe defaults when nothing has been filled in.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ApplicationPropertiesDTO
    {
        public ApplicationPropertiesDTO()
        {
            DatabaseVersion = DefaultVersion;
            ApplicationVersion = DefaultVersion;
            IsDatabaseAvailable = false;
        }

        /// <summary>
        /// Placeholder used for both version strings until a translator or caller sets real values.
        /// </summary>
        private const string DefaultVersion = "0.0.0.0";

        /// <summary>
        /// IsRequired means the serializer rejects a message whose element is missing, so every
        /// property below must be present on the wire.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsDatabaseAvailable { get; set; }

        [DataMember(IsRequired = true)]
        public string DatabaseVersion { get; set; }

        [DataMember(IsRequired = true)]
        public string ApplicationVersion { get; set; }
    }
}
