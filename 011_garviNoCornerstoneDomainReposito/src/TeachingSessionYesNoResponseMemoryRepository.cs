using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionYesNoResponse objects.
    /// </summary>
    public class TeachingSessionYesNoResponseMemoryRepository : MemoryRepository<ITeachingSessionYesNoResponse>, ITeachingSessionYesNoResponseRepository, IInitializable
    {
        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // The cast fails when the parent repository is not a BaseMemoryRepository, and
            // registration is then skipped without an error.
            if (repository != null)
            {
                // Registers this repository with the general response repository, which then knows
                // about yes/no responses.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
