/*
 * Router message pairing a plugin Id with free text; it holds data only, with no behavior.
 */
using System;

using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework
{
	public class PluginStudentEditMessage : Message
	{
		public PluginStudentEditMessage() : base() {
		}

		/* PluginId */
		public Guid PluginId {
			get; set;
		}

		/* Text */
		public string Text {
			get; set;
		}
	}
}
