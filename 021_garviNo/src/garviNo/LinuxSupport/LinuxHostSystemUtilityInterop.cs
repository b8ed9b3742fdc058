/*
 * Linux variant that reuses the Mono host utility interop unchanged.
 */
using MonoSupport;

namespace garviNo.LinuxSupport
{
	public class LinuxHostSystemUtilityInterop : MonoHostSystemUtilityInterop
	{
		public LinuxHostSystemUtilityInterop()
		{
		}
	}
}
