/*
 * Carries a user's username, a role as a nested RoleDTO, a password change flag, a logging
 * preference flag and the last login time. The constructor sets an empty username, no role, no
 * forced password change, and LastLoginDate at CornerstoneDTO.DefaultDate instead of the DateTime
 * default.
 */
using System;
using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class UserDTO : CornerstoneDTO, IDTO
    {
        public UserDTO()
        {
            Username = string.Empty;
            Role = null;
            RequiresPasswordChange = false;
            LastLoginDate = CornerstoneDTO.DefaultDate;
        }
        [DataMember(IsRequired = false)]
        public string Username { get; set; }
        [DataMember(IsRequired = false)]
        public RoleDTO Role { get; set; }
        [DataMember(IsRequired = false)]
        public bool RequiresPasswordChange { get; set; }
        [DataMember(IsRequired = false)]
        public bool PrefersLogging { get; set; }
        [DataMember(IsRequired = false)]
        public DateTime LastLoginDate { get; set; }
    }
}
