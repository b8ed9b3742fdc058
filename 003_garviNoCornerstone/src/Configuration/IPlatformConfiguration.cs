/*
 * Declares one parameterless registration call for a platform configuration to implement.
 */
namespace garviNo.Cornerstone.Configuration
{
	public interface IPlatformConfiguration
	{
		void RegisterTypes();
	}
}
