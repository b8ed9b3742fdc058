using System;
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// The base repository behaviour, plus the query for responses that carry an image.
    /// </summary>
    public class TeachingSessionConstructedResponseHibernateRepository : HibernateRepository<ITeachingSessionConstructedResponse>, ITeachingSessionConstructedResponseRepository
    {
        public TeachingSessionConstructedResponseHibernateRepository()
        {

        }

        /// <summary>
        /// The given session student's responses that carry an image.
        /// </summary>
        public IEnumerable<ITeachingSessionConstructedResponse> GetResponsesWithImagesForStudent(ITeachingSessionStudent sessionStudent)
        {
            ISession session = ((HibernateDatabaseSession)GetSession()).HibernateSession;
            return session.CreateCriteria(typeof(TeachingSessionConstructedResponse))
                .Add(Restrictions.Eq("TeachingSessionStudent", sessionStudent))
                .Add(Restrictions.Not(Restrictions.Eq("FullImageId", Guid.Empty)))
                .List<ITeachingSessionConstructedResponse>();
        }
    }
}
