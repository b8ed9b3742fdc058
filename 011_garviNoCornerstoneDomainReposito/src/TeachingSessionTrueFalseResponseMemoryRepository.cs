using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionTrueFalseResponse objects.
    /// </summary>
    public class TeachingSessionTrueFalseResponseMemoryRepository : MemoryRepository<ITeachingSessionTrueFalseResponse>, ITeachingSessionTrueFalseResponseRepository, IInitializable
    {
        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // When the resolved parent is not a BaseMemoryRepository, true/false responses are
            // silently not registered with it.
            if (repository != null)
            {
                // Makes this repository known to the general response repository as a derived one.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
