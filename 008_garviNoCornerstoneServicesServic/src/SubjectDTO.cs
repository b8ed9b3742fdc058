using System.Runtime.Serialization;

namespace garviNo.Cornerstone.Services.ServiceModel
{
    /// <summary>
    /// Carries only a name on top of the shared Id and timestamps; Name is required but not
    /// defaulted, so it stays null until set.
    /// </summary>
    [DataContract(Namespace = "http://schemas.garvino.com/cornerstone/servicemodel")]
    public class SubjectDTO : CornerstoneDTO
    {
        /// <summary>
        /// parameterless constructor
        /// </summary>
        public SubjectDTO() { }

        /// <summary>
        /// The subject name to create/modify/delete
        /// </summary>
        [DataMember(IsRequired = true)]
        public string Name { get; set; }
    }
}
