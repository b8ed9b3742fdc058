namespace FlowDomainDTO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// One test model in a test file: its name and the 1-based question order.
    /// </summary>
    public class FlowTestModelDTO
    {
        public FlowTestModelDTO()
        {
            QuestionOrder = new List<int>();
        }

        public Guid Id { get; set; }

        public string TestName { get; set; }

        [XmlArrayItem("Position")]
        public List<int> QuestionOrder { get; set; }
    }
}
