/*
 * Reads teachers through NHibernate criteria. GetAll lists teachers with validation off and
 * duplicate root entities removed. GetFiltered rewrites the FullName pseudo property into real
 * properties before passing filters and sorts to the base implementation, and GetAssociations
 * lists what refers to a teacher.
 */
using System.Collections.Generic;
using NHibernate;
using NHibernate.Transform;
using NHibernate.Criterion;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Utility;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.DomainLibrary;

namespace garviNo.Cornerstone.Domain.Repositories
{
    public class TeacherHibernateRepository : CornerstoneHibernateRepository<ITeacher>, ITeacherRepository
    {
        /// <summary>
        /// As an iterator, this turns validation mode off only on the first MoveNext, and back on
        /// when enumeration ends or the enumerator is disposed.
        /// </summary>
        public override IEnumerable<ITeacher> GetAll()
        {
            Entity.BeginValidationMode(DataEntryMode.Off);
            try
            {
                ICriteria criteria = CreateCriteria().SetResultTransformer(new DistinctRootEntityResultTransformer());

                DecorateCriteria(criteria);

                IList<Teacher> teachers = criteria.List<Teacher>();

                foreach (Teacher teacher in teachers)
                {
                    yield return teacher;
                }
            }
            finally
            {
                Entity.EndValidationMode();
            }
        }

        /// <summary>
        /// Changes the caller's collections in place. Only the first FullName filter becomes a
        /// LastName filter, with the same operator and operands. The break is needed because
        /// removing from a collection during foreach would make the next MoveNext throw.
        /// </summary>
        public override IEnumerable<ITeacher> GetFiltered(ICollection<IDataFilter> filters, IList<ISortOrder> sorts)
        {
            // The teacher class has a full name pseudo property, this is our patch for it.
            foreach (IDataFilter filter in filters)
            {
                if (filter.FieldName == "FullName")
                {
                    filters.Remove(filter);
                    IDataFilter newFilter = new DataFilter();
                    newFilter.FieldName = "LastName";
                    newFilter.Operator = filter.Operator;
                    newFilter.Operand1 = filter.Operand1;
                    newFilter.Operand2 = filter.Operand2;
                    filters.Add(newFilter);
                    break;
                }

            }

            // The teacher class has a full name pseudo property, this is our patch for it.
            foreach (ISortOrder sort in sorts)
            {
                // Only the first FullName sort is replaced. Its two new sorts, FirstName then
                // LastName with the same direction, go to the end of the list, after any other
                // sort orders.
                if (sort.SortPropertyName == "FullName")
                {
                    sorts.Remove(sort);
                    ISortOrder newsort = new SortOrder();
                    newsort.SortPropertyName = "FirstName";
                    newsort.IsAscending = sort.IsAscending;
                    sorts.Add(newsort);
                    ISortOrder newsort2 = new SortOrder();
                    newsort2.SortPropertyName = "LastName";
                    newsort2.IsAscending = sort.IsAscending;
                    sorts.Add(newsort2);
                    break;
                }
            }
            return base.GetFiltered(filters, sorts);
        }

        #region Associations

        object lockObject = new object();
        private static Dictionary<string, List<string>> associations;        

        /// <summary>
        /// Filled on the first call and reused afterwards. Each key, such as Course, maps to the
        /// names, such as Teacher, that refer to a teacher.
        /// </summary>
        public override Dictionary<string, List<string>> GetAssociations()
        {
            lock (lockObject)
            {
                if (associations == null)
                {
                    associations = new Dictionary<string, List<string>>();
                    associations["DistributionTeachers"] = new List<string>();
                    associations["DistributionTeachers"].Add("TeacherId");
                    associations["Course"] = new List<string>();
                    associations["Course"].Add("Teacher");
                    associations["RemoteResponseSession"] = new List<string>();
                    associations["RemoteResponseSession"].Add("Owner");
                }
                return associations;
            }
        }

        #endregion

    }
}
