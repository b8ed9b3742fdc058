/*
 * Message subclass with no payload; receivers act on its type alone.
 */
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils;

namespace garviNo.Flow.Messages {
    public class ImpromptuQuestionStartCanceled : Message {
    }
}
