/*
 * Message subclass with no fields of its own.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.FlowUtils.messages
{
	public class ConfigureOSUtilsMessage : Message
	{
		public ConfigureOSUtilsMessage ()
		{
		}
	}
}
