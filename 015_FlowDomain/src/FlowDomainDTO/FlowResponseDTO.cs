namespace FlowDomainDTO
{
    /// <summary>
    /// One answer of a saved session, tied to its participant by the participant's InternalId.
    /// Times are in seconds.
    /// </summary>
    public class FlowResponseDTO
    {
        public int ParticipantInternalId { get; set; }

        public string Response { get; set; }

        public string Comment { get; set; }

        public string TeacherComment { get; set; }

        public double TeacherValue { get; set; }

        public bool CorrectResponseByTeacher { get; set; }

        public string ResponseDate { get; set; }

        public double TimeToResponse { get; set; }

        public string ConstructedResponse { get; set; }
    }
}
