namespace FlowDomainDTO
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using FlowDomain;

    /// <summary>
    /// A test as written to a .fll file and sent to the homework server. Time is in whole seconds;
    /// CreationDate is text, so a caller may put any date text in it.
    /// </summary>
    [XmlRoot("FlowTestDefinition")]
    public class FlowTestDefinitionDTO : FlowBaseDTO
    {
        public FlowTestDefinitionDTO()
        {
            QuestionDefinitions = new List<FlowQuestionDefinitionDTO>();
            TestModels = new List<FlowTestModelDTO>();
        }

        public Guid Id { get; set; }

        public FlowTestSource Source { get; set; }

        public string TestVersion { get; set; }

        public string TestId { get; set; }

        public string ExternalTestId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Author { get; set; }

        public int Time { get; set; }

        public bool ShuffleQuestions { get; set; }

        public string CreationDate { get; set; }

        [XmlArrayItem("Question")]
        public List<FlowQuestionDefinitionDTO> QuestionDefinitions { get; set; }

        [XmlArrayItem("TestModel")]
        public List<FlowTestModelDTO> TestModels { get; set; }
    }
}
