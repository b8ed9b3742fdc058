/*
 * Round-trips a LatestJoinsVotesMessage, with its student, vote and aggregate lists, through
 * MessageSerializer's text form, then checks the fields of the copy.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.Messaging;
using Srs.Core;
using SteamPunkMessaging;
using Xunit;

namespace Tests.Devices
{
    public class SteamPunkMessageTests
    {
        [Fact]
        public void ProtobufMessageRoundTripsThroughTheSerializer()
        {
            DeviceTestContainer.Ensure();
            // Registers the message's assembly with the serializer; DeserializeMessage below
            // resolves the type from the name the text starts with.
            MessageSerializer.AddMessagingAssembly(typeof(LatestJoinsVotesMessage).Assembly);
            var message = new LatestJoinsVotesMessage
            {
                IsSelfPaced = true,
                SessionStudents = new List<SessionStudent> { new SessionStudent(12, "AB77", "Ada", "Byron") },
                Votes = new List<Vote> { new Vote { PadId = 12, DeviceId = "AB77", QuestionNumber = 2, Answer = "D", IsCorrect = true } },
                StudentAggregates = new List<StudentAggregate> { new StudentAggregate { PadId = 12, DeviceId = "AB77", TotalCorrect = 4 } }
            };

            string text = MessageSerializer.SerializeMessage(message);
            Assert.StartsWith(typeof(LatestJoinsVotesMessage).FullName + ":", text);

            var back = Assert.IsType<LatestJoinsVotesMessage>(MessageSerializer.DeserializeMessage(text));
            Assert.True(back.IsSelfPaced);
            Assert.Equal("Byron", back.SessionStudents[0].LastName);
            Assert.Equal(12, back.SessionStudents[0].PadId);
            // Compares the whole vote with Assert.Equal, so it passes on the deserialized copy
            // only if Vote's equality compares values.
            Assert.Equal(message.Votes[0], back.Votes[0]);
            Assert.Equal(4, back.StudentAggregates[0].TotalCorrect);
        }
    }
}
