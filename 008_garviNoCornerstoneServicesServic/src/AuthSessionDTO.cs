/*
 * Carries an authentication session, meaning when it was last used and the user it authorizes, on
 * top of the common CornerstoneDTO fields.
 */
using System;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class AuthSessionDTO : CornerstoneDTO, IDTO
    {
        public AuthSessionDTO()
        {
            LastUsed = DefaultDate;
            // A new session has no authorized user until one is assigned.
            AuthorizedUser = null;
        }

        [DataMember(Order = 0)]
        public DateTime LastUsed { get; set; }

        [DataMember(Order = 1)]
        public UserDTO AuthorizedUser { get; set; }
    }
}
