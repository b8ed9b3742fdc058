/*
 * Carries a role's name and its privileges as a list of PrivilegeDTO. The constructor sets an
 * empty name and an empty list, so neither starts null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class RoleDTO : CornerstoneDTO, IDTO
    {
        public RoleDTO()
        {
            Name = string.Empty;
            Privileges = new List<PrivilegeDTO>();
        }
        [DataMember(IsRequired = false)]
        public string Name { get; set; }
        [DataMember(IsRequired = false)]
        public List<PrivilegeDTO> Privileges { get; set; }
    }
}
