/*
 * Finds every link row between a teaching session and one given student, returning them lazily
 * from an iterator.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.Transform;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeachingSessionStudentHibernateRepository : HibernateRepository<ITeachingSessionStudent>, ITeachingSessionStudentRepository
    {
        #region ITeachingSessionStudentRepository Members

        public IEnumerable<ITeachingSessionStudent> GetByStudent(IStudent student)
        {
            // Runs only when enumeration starts. The whole list loads on the first MoveNext, the
            // transformer removes repeated root rows, and the finally ends validation mode once
            // enumeration completes or the enumerator is disposed.
            Entity.BeginValidationMode(DataEntryMode.Off);
                
            try
            {
                ICriteria criteria = CreateCriteria().Add(Restrictions.Eq("Student", student))
                    .SetResultTransformer(new DistinctRootEntityResultTransformer());

                foreach (ITeachingSessionStudent teachingSessionStudent in criteria.List<TeachingSessionStudent>())
                    yield return teachingSessionStudent;
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }
        #endregion
    }
}
