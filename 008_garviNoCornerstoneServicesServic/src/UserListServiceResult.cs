/*
 * Returns a list of user DTOs in the common ServiceResult envelope, and a result built in code
 * starts with an empty list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class UserListServiceResult : garviNo.Cornerstone.Services.ServiceModel.ServiceResult
    {
        public UserListServiceResult()
        {
            // Callers can add users straight away without first creating the list.
            Users = new List<UserDTO>();
        }

        [DataMember(IsRequired = true)]
        public List<UserDTO> Users { get; set; }
    }
}
