/*
 * Maps a lesson screenshot: its original size, the ids of its background, full and thumbnail
 * images, its type and order, and its TeachingSession.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Hibernate;
using FluentNHibernate.Mapping;

namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
    public class LessonScreenshotMap : ClassMap<LessonScreenshot>
    {
        public LessonScreenshotMap()
        {
            Id(x => x.Id).GeneratedBy.Custom<EntityIdGenerator>();
            Version(x => x.Version);
            Map(x => x.CreatedTime);
            Map(x => x.ModifiedTime);
            Map(x => x.OriginalWidth);
            Map(x => x.OriginalHeight);
            Map(x => x.BackgroundImageId);
            Map(x => x.FullImageId);
            Map(x => x.ThumbImageId);
            Map(x => x.ScreenshotType);
            // Order is a reserved SQL word, so the backticks make NHibernate quote the column name
            // in the form the database dialect uses.
            Map(x => x.Order).Column("`Order`");
            References<TeachingSession>(x => x.TeachingSession).Column("TeachingSessionId");
        }
    }
}
