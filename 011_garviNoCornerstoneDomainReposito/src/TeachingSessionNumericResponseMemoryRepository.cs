using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionNumericResponse objects.
    /// </summary>
    public class TeachingSessionNumericResponseMemoryRepository : MemoryRepository<ITeachingSessionNumericResponse>, ITeachingSessionNumericResponseRepository, IInitializable
    {
        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // Numeric responses are not registered when the parent repository is not a
            // BaseMemoryRepository.
            if (repository != null)
            {
                // Adds this repository to the general response repository as a derived one.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
