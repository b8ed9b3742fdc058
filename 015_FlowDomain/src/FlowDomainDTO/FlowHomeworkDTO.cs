/*
 * Holds one homework assignment as plain get/set properties, which XmlSerializer writes under the
 * root element FlowHomework together with whatever FlowBaseDTO contributes.
 */
namespace FlowDomainDTO
{
    using System;
    using System.Xml.Serialization;

    /// <summary>
    /// A homework assignment as sent to the homework server.
    /// </summary>
    [XmlRoot("FlowHomework")]
    public class FlowHomeworkDTO : FlowBaseDTO
    {
        public Guid Id { get; set; }

        public string HomeworkId { get; set; }

        public string HomeworkIdPrefix { get; set; }

        public string ClassName { get; set; }

        public string Description { get; set; }

        public string InstructorName { get; set; }

        public string InstructorEmail { get; set; }

        public string InstructorPassword { get; set; }

        public DateTime DateLimit { get; set; }
    }
}
