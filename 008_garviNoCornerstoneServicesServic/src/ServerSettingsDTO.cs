/*
 * Carries server-wide settings: the auth session timeout, the per-user and system-wide filespace
 * allocations, whether the client can update, and the database version. Only DatabaseVersion is
 * required. It is not initialized, so it stays null until it is set.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class ServerSettingsDTO : CornerstoneDTO, IDTO
    {
        public ServerSettingsDTO() { }

        [DataMember(IsRequired = false)]
        public int AuthSessionTimeoutMinutes { get; set; }

        [DataMember(IsRequired = false)]
        public long PerUserFilespaceAllocation { get; set; }

        [DataMember(IsRequired = false)]
        public long SystemwideFilespaceAllocation { get; set; }

        [DataMember(IsRequired = false)]
        public bool CanClientUpdate { get; set; }

        [DataMember(IsRequired = true)]
        public string DatabaseVersion { get; set; }
    }
}
