using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionMultipleChoiceResponse objects.
    /// </summary>
    public class TeachingSessionMultipleChoiceResponseMemoryRepository : MemoryRepository<ITeachingSessionMultipleChoiceResponse>, ITeachingSessionMultipleChoiceResponseRepository, IInitializable
    {
        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // The cast gives null for any other repository type, and registration is then skipped
            // silently.
            if (repository != null)
            {
                // Registers multiple choice responses with the general response repository.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
