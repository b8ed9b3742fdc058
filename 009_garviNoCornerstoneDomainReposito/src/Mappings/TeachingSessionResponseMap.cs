using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class TeachingSessionResponseMap : ClassMap<TeachingSessionResponse>
    {
        public TeachingSessionResponseMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            // The response is read and written through its field, so loading a row runs none of the
            // grading that the Response setter starts.
            Map(x => x.Response).Access.CamelCaseField();
            // ResponseType shows which subclass a row is; the column is written by the discriminator.
            Map(x => x.ResponseType).Not.Insert().Not.Update();
            DiscriminateSubClassesOnColumn("ResponseType");
            References<TeachingSessionQuestion>(x => x.TeachingSessionQuestion).Column("TeachingSessionQuestionId");
            References<TeachingSessionStudent>(x => x.TeachingSessionStudent).Column("TeachingSessionStudentId");
        }
    }
}
