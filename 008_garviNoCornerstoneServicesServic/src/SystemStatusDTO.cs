/*
 * Reports counts of the server's runtime state: database sessions and native connections, auth,
 * data-entry and authorized-organization sessions, sync-enabled trackers and pending ids. It does
 * not derive from CornerstoneDTO, so it has no Id or timestamps. Every count is optional and reads
 * as 0 when it is absent from the message.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SystemStatusDTO
    {
        public SystemStatusDTO() { }

        [DataMember(IsRequired = false)]
        public int NumberOfDatabaseSessions { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfNativeDatabaseConnections { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfAuthSessions { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfDataEntrySessions { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfSyncEnabledTrackers { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfAuthorizedOrganizationSessions { get; set; }

        [DataMember(IsRequired = false)]
        public int NumberOfPendingIds { get; set; }
    }
}
