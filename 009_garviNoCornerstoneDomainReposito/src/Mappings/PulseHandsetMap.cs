/*
 * Maps PulseHandset under the discriminator "PulseHandset". Its PowerLevel and Channel columns are
 * the same shared-table columns other subtypes use.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class PulseHandsetMap : SubclassMap<PulseHandset>
	{
		public PulseHandsetMap()
		{
			this.DiscriminatorValue("PulseHandset");
			this.Map(x => x.PowerLevel);
			this.Map(x => x.Channel);
		}
	}
}
