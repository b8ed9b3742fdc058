/*
 * Implements IWindow on Linux by forwarding window requests to native functions linked into the
 * running process. Only showing, hiding and bitmap display do any work. Title, URL, refresh,
 * progress and script calls are empty. Display locks the changed region of the bitmap and hands
 * its pixel pointer and layout to native code.
 */
using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using garviNo.Desktop;

namespace garviNo.LinuxSupport
{
	public class LinuxConstructedResponseSharedDisplayWindow : IWindow
	{
		/// <summary>
		/// Resolved once, when the type is first used, so the application container must be ready
		/// by then.
		/// </summary>
		private static ILog log = ApplicationContainer.Instance.ResolveConcrete<ILogManager>().GetLogger (typeof (LinuxConstructedResponseSharedDisplayWindow));

		#region Native calls

		/// <summary>
		/// "__Internal" makes Mono look up the symbol in the current process instead of a separate
		/// library file.
		/// </summary>
		[DllImport ("__Internal", EntryPoint = "ShowConstructedResponseSharedDisplayWindow")]
		private static extern void ShowConstructedResponseSharedDisplayWindow ();

		[DllImport ("__Internal", EntryPoint = "HideConstructedResponseSharedDisplayWindow")]
		private static extern void HideConstructedResponseSharedDisplayWindow ();

		[DllImport ("__Internal", EntryPoint = "DisplayBitmapData")]
		private static extern void DisplayBitmapData (IntPtr pBits, int x, int y, int width, int height, int stride);

		#endregion

		#region IWindow Members

		public void ShowIndeterminateProgress (bool show, string text)
		{
		}

		public void ShowWindow ()
		{
			log.Debug ("Making native call to ShowConstructedResponseSharedDisplayWindow");
			ShowConstructedResponseSharedDisplayWindow ();
		}

		public void HideWindow ()
		{
			log.Debug ("Making native call to HideConstructedResponseSharedDisplayWindow");
			HideConstructedResponseSharedDisplayWindow ();
		}

		public void SetTitle (string title)
		{
		}

		public void Refresh ()
		{
		}

		public void SetUrl (string url, Action navigationCompleteHandler)
		{
		}

		public void Display (System.Drawing.Bitmap bitmapToDisplay, System.Drawing.Rectangle dirtyRect)
		{
			// A zero-width or zero-height rectangle is skipped, so LockBits is never asked for an
			// empty area.
			if (dirtyRect.Width > 0 && dirtyRect.Height > 0)
			{
				// Scan0 points at the rectangle's top-left pixel, so x and y are passed separately
				// for placement, and Stride gives the bytes per row.
				BitmapData bitmapData = bitmapToDisplay.LockBits (dirtyRect, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
				try
				{
					log.Debug ("Making native call to SetConstructedResponseSharedDisplayBitmapData");
					DisplayBitmapData (bitmapData.Scan0, dirtyRect.X, dirtyRect.Y, dirtyRect.Width, dirtyRect.Height, bitmapData.Stride);
				}
				finally
				{
					// The unlock sits in finally so that the bitmap is released even if the native
					// call throws.
					bitmapToDisplay.UnlockBits (bitmapData);
				}
			}
		}


		public void ExecuteJavascript (string script)
		{
			// no javascript support
		}

		#endregion
	}
}
