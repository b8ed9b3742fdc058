/*
 * Lets an application supply its entity mappings: HibernateUtilities assigns Configuration first
 * and then calls MapEntities.
 */
using garviNo.Cornerstone.Configuration;
using FluentNHibernate.Cfg;

namespace garviNo.Cornerstone.Hibernate
{
    public interface IPersistenceConfiguration
    {
        void MapEntities();
        FluentConfiguration Configuration { get; set; }
    }

    public abstract class PersistenceConfiguration : IPersistenceConfiguration
    {
        public FluentConfiguration Configuration { get; set; }
        /// <summary>
        /// T is the fluent mapping class, and U is the entity type registered so that session
        /// eviction and reattachment recognise it.
        /// </summary>
        protected void Map<T, U>()
        {
            Configuration.Mappings(m => m.FluentMappings.Add<T>());
            HibernateUtilities.Instance.RegisterMappedEntity(typeof(U));
        }

        public abstract void MapEntities();
    }

}
