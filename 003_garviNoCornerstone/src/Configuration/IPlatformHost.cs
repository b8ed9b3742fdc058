using System.Drawing;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Host services for one platform, such as cursor, drag and drop, clipboard and main-thread
	/// dispatch, behind one interface.
	/// </summary>
	public interface IPlatformHost
	{
		void HandleInitializationStepComplete(InitializationStep step);

		void SetSystemCursor(SystemCursor cursor);

		void ExitApplication();
		
		bool LaunchElevatedProcess(string filename, params string[] args);

		IDragDropHandler DragDropHandler { get; set; }

		void ShowDraggableImage(int x, int y, int width, int height, string imagePath);
		void HideDraggableImage();

		/// <summary>
		/// For MacOS platform: true to do extra whitespace/lifecycle cleanup, false to exit the way that
		/// results in smooth/quick exits (faster then the Exit(int) method.)
		/// </summary>
		bool UseNativeExit {get; set;}

		/// <summary>
		/// An object whose creation can be platform-specific but whose presence
		/// is needed by .Net's various v2 APIs like FileDialog...
		/// </summary>
		object PlatformGUIAnchor
		{
			get;
			set;
		}

		/// <summary>
		/// For platforms that need an explicit signal that they should clean up
		/// </summary>
		void UnloadDMKexts();

		/// <summary>
		/// Display a deferred error message to the user, if appropriate for the platform.
		/// </summary>
		/// <param name="title">the title to display</param>
		/// <param name="body">the message to display</param>
		void ShowDeferredErrorMessage(string title, string body);

		int ScreenWidth{get;}
		int ScreenHeight{get;}

		/// <summary>
		/// Runs the action on the main thread. The async variant may return before the action has
		/// run.
		/// </summary>
		void InvokeOnMainThread(System.Action a);
		void InvokeAsyncOnMainThread(System.Action a);

		void BeginDrag(string data);
		void BeginDrag(Rectangle screenshotArea);
		void BeginDrag(ClipboardDataObject data);
		bool setClipboardData(ClipboardDataObject dataObject);
	}
}
