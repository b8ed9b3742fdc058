/*
 * Maps the multiple-choice response entity as an NHibernate subclass.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionMultipleChoiceResponseMap : FluentNHibernate.Mapping.SubclassMap<garviNo.Cornerstone.Domain.Entities.TeachingSessionMultipleChoiceResponse>
    {
        public TeachingSessionMultipleChoiceResponseMap()
        {
            // Rows with this discriminator load as this type, so changing it stops stored rows
            // loading as multiple-choice responses.
            DiscriminatorValue("MultipleChoiceResponse");
        }
    }
}
