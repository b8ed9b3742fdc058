/*
 * Database manager whose property-set validation is fixed on; assignments are ignored.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
	public class MemoryDatabaseManager : BaseDatabaseManager
	{
		public MemoryDatabaseManager()
		{
		}

		public override bool ShouldValidatePropertySet
		{
			get { return true; }
			set { }
		}
	}
}
