/*
 * Holds a delegate type for parameterless work that returns nothing.
 */
namespace garviNo.Cornerstone.DomainLibrary
{
	public class RepositoryWork
	{
		public RepositoryWork()
		{
		}

		public delegate void DoRepositoryWork();
	}
}
