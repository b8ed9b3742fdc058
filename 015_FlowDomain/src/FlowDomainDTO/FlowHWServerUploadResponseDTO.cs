namespace FlowDomainDTO
{
    using System.Xml.Serialization;

    /// <summary>
    /// The homework server's answer to each upload step: a status ("OK" on success) and the id of
    /// the homework it concerns.
    /// </summary>
    [XmlRoot("UploadResponse")]
    public class FlowHWServerUploadResponseDTO : FlowBaseDTO
    {
        [XmlElement("status")]
        public string Status { get; set; }

        [XmlElement("homeworkId")]
        public string HomeworkId { get; set; }
    }
}
