/*
 * Maps a saved student import layout: a MappingName, the position of each field (student id,
 * first, middle, last and second last name, grade), and the number of header lines.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class StudentImportMapMap : ClassMap<StudentImportMap>
    {
        public StudentImportMapMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.MappingName);
            Map(x => x.StudentIdPosition);
            Map(x => x.FirstNamePosition);
            Map(x => x.MiddleNamePosition);
            Map(x => x.LastNamePosition);
            Map(x => x.SecondLastNamePosition);
            Map(x => x.GradePosition);
            // The positions and the header count are stored as given; this map sets no range on
            // them.
            Map(x => x.NumHeaderLines);
        }
    }
}
