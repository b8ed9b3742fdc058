/*
 * Answers two read-only questions about an answer key by querying NHibernate directly: how many
 * questions it holds, and whether any of its questions is used in a teaching session. Each method
 * sets entity validation to DataEntryMode.Off before querying and ends it in a finally block, so
 * the mode is restored even when a query throws.
 */
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class AnswerKeyHibernateRepository : HibernateRepository<IAnswerKey>, IAnswerKeyRepository
    {
        public int GetQuestionCount(IAnswerKey answerKey)
        {
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

                // Matches the answer key by Id, inner-joins it to its Questions and counts the
                // joined rows, so a key with no questions yields 0.
                var result = session.CreateCriteria(typeof(AnswerKey))
                    .Add(Restrictions.Eq("Id", answerKey.Id))
                    .CreateCriteria("Questions")
                    .SetProjection(Projections.RowCount())
                    .FutureValue<int>();

                return result.Value;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        public bool HasTeachingSessions(IAnswerKey answerKey)
        {
            bool result = false;
            Entity.BeginValidationMode(DataEntryMode.Off);

            try
            {
                ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;

                // Runs one count query per question and stops at the first question that has any
                // TeachingSessionQuestion row. An empty Questions collection returns false without
                // querying.
                foreach (IQuestion question in answerKey.Questions)
                {
                    int count = session.CreateCriteria(typeof(TeachingSessionQuestion))
                        .Add(Restrictions.Eq("Question", question))
                        .SetProjection(Projections.RowCount())
                        .FutureValue<int>()
                        .Value;

                    result = (count > 0);

                    if (result)
                        break;
                }

                return result;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }
    }
}
