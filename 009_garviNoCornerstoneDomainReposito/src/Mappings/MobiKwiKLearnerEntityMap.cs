namespace garviNo.Cornerstone.Domain.Repositories.Mappings
{
	using garviNo.Cornerstone.Domain.Entities;

	using FluentNHibernate.Mapping;

	/// <summary>
	/// The mobi kwi k learner entity map.
	/// </summary>
	public class MobiKwiKLearnerEntityMap : SubclassMap<MobiKwikLearnerEntity>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MobiKwiKLearnerEntityMap"/> class.
		/// </summary>
		public MobiKwiKLearnerEntityMap()
		{
			// Rows carrying this string load as MobiKwikLearnerEntity; it must differ from every
			// other subclass value in the table.
			this.DiscriminatorValue("MobiKwikLearnerEntity");

			// Only PowerLevel is mapped here; other properties come from the parent mapping.
			this.Map(x => x.PowerLevel);
		}
	}
}
