/*
 * Bundles a session student, question, response record and answer text into one object whose
 * properties start null and are filled after construction.
 */
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Desktop.SRS
{
    public class SessionResponseArgs
    {
        public SessionResponseArgs()
        { }

        public ITeachingSessionStudent SessionStudent { get; set; }
        public ITeachingSessionQuestion SessionQuestion { get; set; }
        public ITeachingSessionResponse SessionResponse { get; set; }
        public string Response { get; set; }
    }
}
