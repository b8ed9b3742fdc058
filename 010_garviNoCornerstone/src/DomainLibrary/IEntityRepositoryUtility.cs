/*
 * Bundles an entity type with its DTO type: the translator between them, the entity's repository,
 * and creation of unique entities.
 */
using garviNo.Cornerstone.Services.ServiceModel;

namespace garviNo.Cornerstone.DomainLibrary
{
    public interface IEntityRepositoryUtility<E, D> where E : IEntity where D : IDTO
    {
        IEntityTranslator<E, D> Translator { get; }

        IRepository<E> Repository { get; }

        E CreateUniqueEntity();

        E CreateUniqueEntity(bool save);

        void SetNextUniqueValues(D dto);
    }
}
