/*
 * Maps MobiHub as a device subtype stored under the discriminator "MobiHub", with one extra
 * Channel column.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class MobiHubMap : SubclassMap<MobiHub>
	{
		public MobiHubMap()
		{
			this.DiscriminatorValue("MobiHub");
			this.Map(x => x.Channel);
		}
	}
}
