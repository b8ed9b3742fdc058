/*
 * One variant of a test: a name plus a list of question numbers giving its order; each new
 * instance gets a fresh Guid and an empty list.
 */
namespace FlowDomain
{
    using System;
    using System.Collections.Generic;
    using garviNo.Cornerstone.DomainLibrary;

    public class FlowTestModel : Entity
    {
        public FlowTestModel()
        {
            Id = Guid.NewGuid();
            QuestionOrder = new List<int>();
        }

        public List<int> QuestionOrder { get; set; }

        public string TestName { get; set; }
    }
}
