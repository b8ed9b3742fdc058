/*
 * Maps PulseReceiver as a device subtype under the discriminator "PulseReceiver", adding a Channel
 * column.
 */
namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	public class PulseReceiverMap : SubclassMap<PulseReceiver>
	{
		public PulseReceiverMap()
		{
			this.DiscriminatorValue("PulseReceiver");
			this.Map(x => x.Channel);
		}
	}
}
