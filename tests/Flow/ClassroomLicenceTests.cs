using System.Linq;
using FlowDomain;
using garviNo.Cornerstone.Configuration;
using garviNo.Flow.Messages;
using garviNo.Flow.Services;
using Xunit;

namespace Tests.Flow
{
    /// <summary>The licence caps on who joins, under the trial the licence manager starts with.</summary>
    public class ClassroomLicenceTests
    {
        /// <summary>A vPad's join as VPadManager reports it.</summary>
        private static ParticipantJoinsMessage VPadJoins(string deviceId)
        {
            FlowParticipant p = new FlowParticipant();
            p.FlowDevice.DeviceId = deviceId;
            p.FlowDevice.DeviceInfo.Type = FlowDeviceType.vPad;
            p.Student.StudentId = deviceId;
            p.ChangeParticipantStatusToConnected();
            return new ParticipantJoinsMessage { participant = p };
        }

        [Fact]
        public void TrialTakesVPadsUpToItsCapAndClickersBeyondIt()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                FlowSession session = flow.Controller.currentSession;
                LicenseInfo licence = ApplicationContainer.Instance.ResolveConcrete<FlowLicenseManager>().GetCurrentLicense();
                Assert.True(licence.MaxVpads < licence.MaxParticipants);

                // Delete all, as DeleteAllParticipants does on its thread; the vPad count starts again.
                Assert.True(flow.ClearParticipants(), "devices not available again");
                Assert.Empty(session.Participants);

                for (int i = 1; i <= licence.MaxVpads + 2; i++)
                {
                    flow.Router.HandleMessage(VPadJoins("cap-" + i));
                }
                Assert.Equal(licence.MaxVpads, session.Participants.Count);
                Assert.Null(session.GetParticipantByDeviceId("cap-" + (licence.MaxVpads + 1)));

                // A vPad already in the session may join again at the cap; a clicker is under the participant cap.
                flow.Router.HandleMessage(VPadJoins("cap-1"));
                flow.DeviceManager.FeedJoin("BEEF01", "9");
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("BEEF01") != null, 15));
                Assert.Equal(licence.MaxVpads + 1, session.Participants.Count);

                // Delete all, as DeleteAllParticipants does on its thread; the vPad count starts again.
                Assert.True(flow.ClearParticipants(), "devices not available again");
                Assert.Empty(session.Participants);
            }
        }
    }
}
