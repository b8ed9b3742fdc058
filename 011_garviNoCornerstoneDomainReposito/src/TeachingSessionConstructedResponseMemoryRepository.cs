using System;
using System.Collections.Generic;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Repositories;

namespace garviNo.Cornerstone.Domain.Repositories
{
    /// <summary>
    /// Class representing the repository of TeachingSessionConstructedResponse objects.
    /// </summary>
    public class TeachingSessionConstructedResponseMemoryRepository : MemoryRepository<ITeachingSessionConstructedResponse>, ITeachingSessionConstructedResponseRepository, IInitializable
    {
        /// <summary>
        /// Gets all responses for a student that have images
        /// </summary>
        /// <param name="sessionStudent"></param>
        /// <returns></returns>
        public IEnumerable<ITeachingSessionConstructedResponse> GetResponsesWithImagesForStudent(ITeachingSessionStudent sessionStudent)
        {
            // Guid.Empty marks a response without an image. Responses whose student is null throw
            // during the filter, and the query runs again on each enumeration.
            return GetAll().Cast<ITeachingSessionConstructedResponse>()
                .Where(r => r.TeachingSessionStudent.Id == sessionStudent.Id && r.FullImageId != Guid.Empty);
        }

        #region IInitializable Members

        /// <summary>
        /// Initializes this object.
        /// </summary>
        public void Initialize()
        {
            // register this repository with the parent repository
            var repository = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionResponseRepository>() as BaseMemoryRepository;
            // Registration happens only if the general response repository is a
            // BaseMemoryRepository; otherwise it is silently skipped.
            if (repository != null)
            {
                // Registers constructed responses with the general response repository as a
                // derived repository.
                repository.RegisterDerivedRepository(this);
            }
        }

        #endregion
    }
}
