using garviNo.Cornerstone.Configuration;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Initialize is called by ApplicationContainer only for singletons, once, right after the
	/// instance is created and cached.
	/// </summary>
	public interface IInitializable
	{
		/// <summary>
		/// Initialize the state of this object when it is created from the ApplicationContainer
		/// </summary>
		void Initialize();
	}
}
