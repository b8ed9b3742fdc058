/*
 * Maps MobiViewEntity as a device subtype under the discriminator "MobiViewEntity", adding only
 * PowerLevel to the shared table.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class MobiViewEntityMap : SubclassMap<MobiViewEntity>
	{
		public MobiViewEntityMap()
		{
			this.DiscriminatorValue("MobiViewEntity");
			this.Map(x => x.PowerLevel);
		}
	}
}
