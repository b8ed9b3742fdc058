/*
 * Message carrying a list of annotation meta commands, which starts empty so callers can add to
 * it, and the teaching session student they concern.
 */
namespace garviNo.Desktop.Messages
{
    using System.Collections.Generic;
    using garviNo.Cornerstone.Domain.Entities;
    using garviNo.Cornerstone.Messaging;
    using garviNo.Cornerstone.Utility;

    public class AnnotationMetaCommandsMessage : Message
	{
        public AnnotationMetaCommandsMessage()
		{
            MetaCommands = new List<IAnnotationMetaCommand>();
		}

        public List<IAnnotationMetaCommand> MetaCommands { get; set; }
        public ITeachingSessionStudent Student { get; set; }
	}
}
