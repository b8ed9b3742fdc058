/*
 * Serializable contract carrying a file type's display name and upload extension.
 */
using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    [DataContract(Namespace = CornerstoneServices.ServiceModelNamespace)]
    public class AssessmentContentFileTypeDTO : CornerstoneDTO, IDTO
    {
        /// <summary>
        /// DataContractSerializer does not run constructors, so these empty-string defaults hold
        /// only for instances built in code. A missing optional element deserializes as null.
        /// </summary>
        public AssessmentContentFileTypeDTO()
        {
            Name = string.Empty;
            UploadExtension = string.Empty;
        }

        [DataMember(IsRequired = false)]
        public string Name { get; set; }

        [DataMember(IsRequired = false)]
        public string UploadExtension { get; set; }
    }
}
