namespace FlowDomainDTO
{
    using System;

    /// <summary>
    /// One answer option of a question in a test file.
    /// </summary>
    public class FlowAnswerDTO
    {
        public Guid Id { get; set; }

        public string InternalId { get; set; }

        public string Answer { get; set; }

        public string DisplayValue { get; set; }

        public bool IsCorrect { get; set; }

        public double PercentValue { get; set; }
    }
}
