using garviNo.Cornerstone.Utility;
using System;
using System.Collections.Generic;

namespace SteamPunkMessaging
{
    /// <summary>
    /// Message that will be shared with the web application via SignalR and the 
    /// Constructed Response server to notify whether we have an active template (and/or annotations)
    /// that we should share with a logged in user.
    /// </summary>
    public class ConstructedResponseWebMessage : WebMessage
    {
        public ConstructedResponseWebMessage()
        {
            // Persistent, so a user who logs in later is sent the active template.
            this.IsPersistentState = true;
        }

        /// <summary>
        /// Bool indicating whether we should show the active template (and/or annotations)
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// A uint16 indicating the template type that should be rendered
        /// </summary>
        public ushort TemplateType { get; set; }

        /// <summary>
        /// A Base64 URL encoded string containing the background image represented as Base64 Url encoded string
        /// </summary>
        public string BackgroundImageBase64 { get; set; }

        /// <summary>
        /// A list of Annotation Meta Commands to be converted into javascript draw commands on the client.
        /// </summary>
        public List<AnnotationMetaCommand> AnnotationMetaCommands { get; set; }

        /// <summary>
        /// Storing this replaces a stored SMA test or TMA question, but those messages do not list
        /// this type in turn.
        /// </summary>
        public override IEnumerable<Type> GetSupercedingMessageTypes()
        {
            yield return typeof(SMATestWebMessage);
            yield return typeof(TMAQuestionWebMessage);
        }

    }
}
