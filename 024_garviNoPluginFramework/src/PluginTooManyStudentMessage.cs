/*
 * Router message holding only a class name as text; it has no behavior or validation.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	public class PluginTooManyStudentMessage : Message
	{
		//
		// Constructors
		//
		public PluginTooManyStudentMessage() : base() {
		}

		//
		// Properties
		//

		/* ClassName */
		public string ClassName {
			get; set;
		}
	}
}
