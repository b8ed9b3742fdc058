using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of answer keys.
    /// </summary>
    public class AnswerKeyMemoryRepository : MemoryRepository<IAnswerKey>, IAnswerKeyRepository
    {
        /// <summary>
        /// Gets the number of questions in the answer key
        /// </summary>
        /// <param name="answerKey"></param>
        /// <returns></returns>
        public int GetQuestionCount(IAnswerKey answerKey)
        {
            // Throws if answerKey or its Questions collection is null; an answer key with no
            // questions gives zero.
            return answerKey.Questions.Count;
        }

        /// <summary>
        /// Determines if an answer key has existing TeachingSessionQuestions.
        /// </summary>
        /// <param name="answerKey">The answer key.</param>
        /// <returns>True if the answer key has existing TeachingSessionQuestions.</returns>
        public bool HasTeachingSessions(IAnswerKey answerKey)
        {
            // assume there is no existing teaching session
            var hasTeachingSession = false;

            // for each question in the answer key
            foreach (var question in answerKey.Questions)
            {
                // retrieve the teaching sessions that have a particular question in the answer key
                var teachingSessions = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().GetByProperty("Question", question);

                // Any match at all counts, so the loop body only records the hit. The break leaves
                // just the inner loop, and the outer loop still queries the remaining questions.
                foreach (var teachingSession in teachingSessions)
                {
                    // if the list is not empty, there is an existing teaching session
                    hasTeachingSession = true;

                    // exit now to save time
                    break;
                }
            }

            // False when the answer key has no questions or none of its questions is referenced by
            // a teaching session question.
            return hasTeachingSession;
        }
    }
}
