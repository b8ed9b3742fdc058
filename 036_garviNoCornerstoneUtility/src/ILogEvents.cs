/*
 * Lets callers subscribe to logged errors and raise that event with an exception.
 */
using System;

namespace garviNo.Cornerstone.Utility
{
    public interface ILogEvents
	{
		event LogEvents.ErrorLoggedHandler OnErrorLogged;

		void RaiseErrorLogged(Exception ex);
	}
}
