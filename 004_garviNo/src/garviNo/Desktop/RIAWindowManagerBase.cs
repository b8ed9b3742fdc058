/*
 * Keeps a registry from window id to window and routes every public window operation through
 * ExecuteUIOperation. That method looks up the window, logs a warning and skips the work when none
 * is registered, and otherwise passes the work to the platform host to run on the main thread.
 * Windows must be registered with RegisterWindow before any operation on them has an effect.
 */
using System;
using System.Collections.Generic;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using System.Drawing;

namespace garviNo.Desktop
{
	public abstract class RIAWindowManagerBase
	{
		#region Constructor

		protected RIAWindowManagerBase()
		{
			this.riaWindows = new Dictionary<RIAWindow, IWindow>();
		}

		#endregion
		
		#region Public Methods

		public void RegisterWindow(RIAWindow windowId, IWindow window)
		{
            log.Debug("Registering RIAWindow [" + windowId + "]");

			// Registering an id a second time replaces the earlier window instead of throwing, so
			// the last registration wins.
			if(!this.riaWindows.ContainsKey(windowId))
			{
				this.riaWindows.Add(windowId, window);
			}
			else
			{
				this.riaWindows[windowId] = window;
			}
		}

		public void ShowWindow(RIAWindow windowId)
		{
            // If no window is registered for the id, nothing is shown and only a warning is
            // logged.
            ExecuteUIOperation(windowId, window => window.ShowWindow());
		}

		public void HideWindow(RIAWindow windowId)
		{
            ExecuteUIOperation(windowId, window => window.HideWindow());
		}

        public void SetWindowTitle(RIAWindow windowId, string title)
        {
            ExecuteUIOperation(windowId, window => window.SetTitle(title));
        }

		public void SetUrl(RIAWindow windowId, string url, Action navigationCompleteHandler)
		{
			ExecuteUIOperation(windowId, window => window.SetUrl(url, navigationCompleteHandler));
		}

        public void SetUrl(RIAWindow windowId, string url)
        {
            // Same as the overload above, but with no navigation-complete callback.
            ExecuteUIOperation(windowId, window => window.SetUrl(url, null));
        }

		public void ShowIndeterminateProgress(RIAWindow windowId, bool show, string text)
		{
			ExecuteUIOperation(windowId, window => window.ShowIndeterminateProgress(show, text));
		}

		public void ExecuteJavascript(RIAWindow windowId, string script)
		{
			ExecuteUIOperation(windowId, window => window.ExecuteJavascript(script));
		}

		public void Refresh(RIAWindow windowId)
		{
			this.ExecuteUIOperation(windowId, window => window.Refresh());
		}

        public void Display(RIAWindow windowId, Bitmap bitmapToDisplay, Rectangle dirtyRect)
        {
            this.ExecuteUIOperation(windowId, window => window.Display(bitmapToDisplay, dirtyRect));
        }
		#endregion

		#region Protected Members

		protected IWindow GetWindow(RIAWindow windowId)
		{
			// Returns null for an unregistered id, so callers must check for null.
			IWindow window = this.GetRegisteredWindow(windowId);

			if(window == null)
			{
                log.Warn("Unable to retrieve RIAWindow [" + windowId + "]");
			}

			return window;
		}

		protected IWindow GetRegisteredWindow(RIAWindow windowId)
		{
			IWindow window = null;

			// A missing key yields null here rather than the exception the indexer would throw.
			if(this.riaWindows.ContainsKey(windowId))
			{
				window = this.riaWindows[windowId];
			}

			return window;
		}

		protected void ExecuteUIOperation(RIAWindow windowId, Action<IWindow> uiWork)
		{
			IWindow window = this.GetWindow(windowId);

			if(window != null)
			{
				// The window is looked up on the calling thread, but the work itself runs through
				// the platform host's main-thread invocation.
				this.platformHost.InvokeOnMainThread(() => uiWork(window));
			}
		}

		#endregion

		#region Protected Fields
        private static readonly ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger(typeof(RIAWindowManagerBase));

        protected Dictionary<RIAWindow, IWindow> riaWindows;

        /// <summary>
        /// Resolved from the container when each instance is created, before the constructor body
        /// runs.
        /// </summary>
        private IPlatformHost platformHost = ApplicationContainer.Instance.ResolveConcrete<IPlatformHost>();

		#endregion
	}
}
