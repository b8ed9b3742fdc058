namespace FlowDomainDTO
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The list of images posted with a homework; the files themselves travel as parts of the
    /// same request.
    /// </summary>
    [XmlRoot("PostImages")]
    public class TBPostImagesDTO : FlowBaseDTO
    {
        public TBPostImagesDTO()
        {
            Images = new List<TBImageDefinitionDTO>();
        }

        public string HomeworkId { get; set; }

        [XmlArrayItem("Image")]
        public List<TBImageDefinitionDTO> Images { get; set; }
    }
}
