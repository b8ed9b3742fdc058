/*
 * Declares a mobile entity for one constructed-response session: its ID, background template type,
 * annotation meta commands, content URL and a started flag, all read-write.
 */
using System.Collections.Generic;
using PufferFish.Core.DataModel.Entities;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Cornerstone.Utility;
using System;

namespace PufferFish.Domain {
	
	public interface IConstructedResponseSessionEntity : IMobileEntityBase {
		Guid? ConstructedResponseSessionID { get; set; }
		ConstructedResponseBackgroundTemplateType? TemplateType { get; set; }
		List<IAnnotationMetaCommand> AnnotationMetaCommands { get; set; }
		string ContentURL { get; set; }
		bool? ConstructedResponseStarted { get; set; }
	}
}
