using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionResponse objects.
    /// </summary>
    public class TeachingSessionResponseMemoryRepository : MemoryRepository<ITeachingSessionResponse>, ITeachingSessionResponseRepository
    {
        /// <summary>
        /// Gets the response of a student to a question
        /// </summary>
        /// <param name="sessionStudent">The student.</param>
        /// <param name="sessionQuestion">The teaching session question.</param>
        /// <returns></returns>
        public ITeachingSessionResponse GetStudentResponseForQuestion(ITeachingSessionStudent sessionStudent, ITeachingSessionQuestion sessionQuestion)
        {
            // Returns null when the student has not answered; if there are several matches, the
            // first in storage order wins. A response with a null student or question throws.
            return GetAll().Cast<ITeachingSessionResponse>()
                .Where(r => r.TeachingSessionStudent.Id == sessionStudent.Id && r.TeachingSessionQuestion.Id == sessionQuestion.Id)
                .FirstOrDefault();
        }
    }
}
