/*
 * Shows fatal errors through a native function in the host process by overriding the base class's
 * PresentFatalError hook.
 */
using System.Runtime.InteropServices;

using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Messaging;
using garviNo.Desktop;

namespace garviNo.LinuxSupport
	{
	public class LinuxErrorHandler : ErrorHandlerBase
		{
		// Native calls to back-end layer
		[DllImport ("__Internal", EntryPoint = "PresentFatalError")]
		private static extern void PresentFatalErrorNative ([MarshalAs (UnmanagedType.LPTStr)] string text);

		/// <summary>
		/// The text is marshalled as LPTStr before the native call.
		/// </summary>
		protected override void PresentFatalError (string text)
			{
			PresentFatalErrorNative (text);
			}
		}
	}
