namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	/// <summary>
	/// The mobi fish entity map.
	/// </summary>
	public class MobiFishEntityMap : SubclassMap<MobiFishEntity>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobiFishEntityMap"/> class.
		/// </summary>
		public MobiFishEntityMap()
		{
			// The discriminator column holds this string to tell MobiFishEntity rows apart in the
			// shared table; renaming it orphans rows already stored.
			this.DiscriminatorValue("MobiFishEntity");

			// PowerLevel maps to a column named after the property.
			this.Map(x => x.PowerLevel);
		}
	}
}
