/*
 * Message subclass carrying a single public string field, lenguage.
 */
using garviNo.Cornerstone.Messaging;

namespace garviNo.FlowUtils.messages
{
	public class ChangeLanguageMessage: Message
	{
		public string lenguage;
		
		public ChangeLanguageMessage ()
		{
		}
	}
}
