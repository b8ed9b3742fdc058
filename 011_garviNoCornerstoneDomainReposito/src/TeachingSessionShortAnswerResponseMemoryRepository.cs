using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionShortAnswerResponse objects.
    /// </summary>
    public class TeachingSessionShortAnswerResponseMemoryRepository : MemoryRepository<ITeachingSessionShortAnswerResponse>, ITeachingSessionShortAnswerResponseRepository, IInitializable
    {
        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // Registration is skipped without an error when the parent is not a
            // BaseMemoryRepository.
            if (repository != null)
            {
                // Links short answer responses to the general response repository as a derived
                // repository.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
