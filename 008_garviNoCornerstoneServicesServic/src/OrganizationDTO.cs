/*
 * Serializable organization node with a name, a location, URLs and a school flag, linked to a
 * parent and to children so a hierarchy can travel as one object graph.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class OrganizationDTO : CornerstoneDTO, IDTO
    {
        public OrganizationDTO() : base()
        {
			Name = string.Empty;
            Location = string.Empty;
			Parent = null;
			Children = new List<OrganizationDTO>();
        }

		[DataMember(IsRequired = false)]
        public string Name { get; set; }

		[DataMember(IsRequired = false)]
        public string Location { get; set; }

		/// <summary>
		/// Parent and Children are both serialized, so linking a child back to its parent forms a
		/// cycle. DataContractSerializer fails on a cycle unless it is set to preserve object
		/// references.
		/// </summary>
		[DataMember(IsRequired = false)]
		public OrganizationDTO Parent { get; set; }

		[DataMember(IsRequired = false)]
		public List<OrganizationDTO> Children { get; set; }

		[DataMember(IsRequired = false)]
		public string ServicesUrl { get; set; }

		[DataMember(IsRequired = false)]
		public string WebUrl { get; set; }

		[DataMember(IsRequired = false)]
		public bool IsSchool { get; set; }
    }
}
