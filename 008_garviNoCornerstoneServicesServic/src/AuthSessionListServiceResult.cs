/*
 * Returns a list of authentication-session DTOs inside the common ServiceResult envelope, with the
 * list marked as required on the wire.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class AuthSessionListServiceResult : ServiceResult
    {
        [DataMember(IsRequired = true)]
        public List<AuthSessionDTO> AuthSessions { get; set; }
    }
}
