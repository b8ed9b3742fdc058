using System;

namespace garviNo.Cornerstone.Utility
{
    /// <summary>
    /// Method class to safely dispose of any IDisposable objects
    /// </summary>
    public static class SafeDispose
    {
		/// <summary>
		///   Safely disposes the object passed in as a ref<..>
		/// </summary>
		/// <typeparam name = "DisposableT">Type type of the object to dispose</typeparam>
		/// <param name = "robj">reference to the object</param>
		public static void Of<DisposableT>(ref DisposableT robj)
		{
			// A non-null value whose type lacks IDisposable throws InvalidCastException.
			if (robj == null) { return; }
			((System.IDisposable) robj).Dispose();
			// Clearing the caller's variable makes a repeat call a no-op.
			robj = default(DisposableT);
		}
	}
}
