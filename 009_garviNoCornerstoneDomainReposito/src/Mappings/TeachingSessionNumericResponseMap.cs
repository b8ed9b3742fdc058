/*
 * Maps the numeric response entity as an NHibernate subclass.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionNumericResponseMap : FluentNHibernate.Mapping.SubclassMap<garviNo.Cornerstone.Domain.Entities.TeachingSessionNumericResponse>
    {
        public TeachingSessionNumericResponseMap()
        {
            // Must differ from every sibling subclass's value, or NHibernate cannot tell the types
            // apart.
            DiscriminatorValue("NumericResponse");
        }
    }
}
