using System;
using garviNo.Cornerstone.Messaging;

namespace garviNo.PluginFramework {
	/// <summary>
    /// Notify Hardware plugin that we finish a resend/status resend
	/// </summary>
	public class PluginResendCompletedMessage : Message {
        /// <summary>
        /// Carries the outcome of a resend for one session, with the time and result of sending to
        /// the named partner.
        /// </summary>
        public PluginResendCompletedMessage() { }

        public Guid SessionId { get; set; }
        public Guid PluginId { get; set; }
        public DateTime SentToPartnerTime { get; set; }
        public Boolean SentToPartnerSuccess { get; set; }
        public String PartnerName { get; set; }
	}
}
