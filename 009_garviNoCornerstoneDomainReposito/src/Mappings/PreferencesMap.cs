/*
 * Maps a Preferences row: whether to prompt the teacher when a student rejoins, the join style,
 * the starting sticker id, whether handsets show correct or incorrect, and the remote video
 * quality level.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class PreferencesMap : ClassMap<Preferences>
    {
        public PreferencesMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.PromptTeacherOnStudentRejoin);
            Map(x => x.JoinStyle);
            Map(x => x.StartingStickerId);
            Map(x => x.ShowCorrectIncorrectOnHandset);
            Map(x => x.RemoteVideoQualityLevel);
        }
    }
}
