/*
 * Capture and Release pair up, IsCaptured reports the state and IsEnabled is settable.
 */
namespace garviNo.Cornerstone.Utility
{
    public interface IMouseHook
	{
		void Capture();

		void Release();

		bool IsCaptured { get; }

		bool IsEnabled { get; set; }
	}
}
