using System;

namespace garviNo.Cornerstone.Configuration
{
	/// <summary>
	/// Simple exception to help abstract user-friendly error messages that should be presented to the user. We don't want exceptions
	/// containing sensitive information to be presented to the user in the release build, yet some exceptions do warrant being presented to the user.
	/// </summary>
	public class PresentableError : System.Exception
	{
		public PresentableError(string message)
			: base(message)
		{
		}
	}
}
