/*
 * Maps the short-answer response entity as an NHibernate subclass.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionShortAnswerResponseMap : FluentNHibernate.Mapping.SubclassMap<garviNo.Cornerstone.Domain.Entities.TeachingSessionShortAnswerResponse>
    {
        public TeachingSessionShortAnswerResponseMap()
        {
            // Written to the discriminator column on save and read back to pick this type on load.
            DiscriminatorValue("ShortAnswerResponse");
        }
    }
}
