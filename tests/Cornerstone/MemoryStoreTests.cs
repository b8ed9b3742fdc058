/*
 * Tests the in-memory repository and persistence session: saving, lookup by id and by a unique
 * property, filtering and sorting through lists of filters and sort orders, deleting, and tracking
 * a transaction on a memory session and session manager. Each test builds its own repository or
 * session, so no state carries over between tests. Pupil is the entity type the repository is
 * built for.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.DomainLibrary.Query;
using garviNo.Cornerstone.Repositories;
using Xunit;

namespace Tests.Cornerstone
{
    /// <summary>
    /// A minimal entity with one string property and one int property, so filters and sorts can be
    /// tried on both kinds. Its Id comes from the Entity base, and the test uses it right after
    /// Save to look the pupil up.
    /// </summary>
    public class Pupil : Entity
    {
        public virtual string Name { get; set; }

        public virtual int Grade { get; set; }
    }

    public class MemoryStoreTests
    {
        [Fact]
        public void MemoryRepositoryFiltersSortsAndDeletes()
        {
            MemoryRepository<Pupil> repository = new MemoryRepository<Pupil>();
            // Each row holds a name and a grade as text. int.Parse turns "7" into 7 before the
            // pupil is saved.
            foreach (string[] row in new[] { new[] { "Ada", "7" }, new[] { "Cy", "9" }, new[] { "Bo", "8" }, new[] { "Di", "3" } })
            {
                repository.Save(new Pupil { Name = row[0], Grade = int.Parse(row[1]) });
            }
            // The pupil looked up by its unique Name must be the very instance the repository
            // returns for its Id.
            Pupil cy = repository.GetByUniqueProperty("Name", "Cy");
            Assert.Same(cy, repository.GetById(cy.Id));

            // Grade >= 7 keeps Ada (7), Cy (9) and Bo (8) and drops Di (3). The operand is given
            // as text even though Grade is an int. Sorting by Name ascending then gives Ada, Bo,
            // Cy.
            List<IDataFilter> filters = new List<IDataFilter> { new DataFilter { FieldName = "Grade", Operator = Operator.GreaterThanOrEqual, Operand1 = "7" } };
            List<ISortOrder> sorts = new List<ISortOrder> { new SortOrder { SortPropertyName = "Name", IsAscending = true } };
            Assert.Equal(new[] { "Ada", "Bo", "Cy" }, repository.GetFiltered(filters, sorts).Select(p => p.Name));

            // After the delete, GetById returns null instead of throwing, and Count falls from 4
            // to 3.
            repository.Delete(cy);
            Assert.Null(repository.GetById(cy.Id));
            Assert.Equal(3, repository.Count);
        }

        [Fact]
        public void MemoryRepositoryFiltersAndSortsPastANullValue()
        {
            MemoryRepository<Pupil> repository = new MemoryRepository<Pupil>();
            // This pupil has a null Name, so the equality filter and the sort below must both
            // handle a null value.
            repository.Save(new Pupil { Name = null, Grade = 7 });
            repository.Save(new Pupil { Name = "Bo", Grade = 8 });
            repository.Save(new Pupil { Name = "Ada", Grade = 9 });

            List<IDataFilter> filters = new List<IDataFilter> { new DataFilter { FieldName = "Name", Operator = Operator.Equal, Operand1 = "Bo" } };
            // Only Bo equals "Bo", and the null-named pupil is skipped without an error, so the
            // only grade left is 8.
            Assert.Equal(new[] { 8 }, repository.GetFiltered(filters, new List<ISortOrder>()).Select(p => p.Grade));
            List<ISortOrder> sorts = new List<ISortOrder> { new SortOrder { SortPropertyName = "Name", IsAscending = true } };
            // An ascending sort by Name puts the null name first (grade 7), then Ada (9), then Bo
            // (8), so the grades are 7, 9, 8.
            Assert.Equal(new[] { 7, 9, 8 }, repository.GetFiltered(new List<IDataFilter>(), sorts).Select(p => p.Grade));
        }

        [Fact]
        public void MemorySessionTracksItsTransaction()
        {
            IPersistenceSession session = new MemoryPersistenceSessionFactory().CreateSession();
            // BeginTransaction returns the transaction and also records it, with its isolation
            // level, on the session.
            ITransaction transaction = session.BeginTransaction(IsolationLevel.ReadUncommitted);
            Assert.Same(transaction, session.Transaction);
            Assert.Equal(IsolationLevel.ReadUncommitted, session.IsolationLevel);

            // Commit clears Transaction. The RollbackTransaction that follows has no open
            // transaction and must not throw.
            session.CommitTransaction();
            Assert.Null(session.Transaction);
            session.RollbackTransaction();

            IPersistenceSession worked = null;
            MemorySessionManager manager = new MemorySessionManager();
            // DoTransactedWork passes its session to the callback, so the captured session is the
            // same instance that GetSession returns.
            manager.DoTransactedWork(SessionType.ReadAndWrite, s => worked = s);
            Assert.Same(manager.GetSession(), worked);
        }
    }
}
