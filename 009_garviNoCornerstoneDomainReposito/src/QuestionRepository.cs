/*
 * Repository for questions; all of its behaviour comes from the generic Hibernate repository.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class QuestionRepository : HibernateRepository<IQuestion>, IQuestionRepository
    {  }
}
