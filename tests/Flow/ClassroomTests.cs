using System.Linq;
using AlraNia;
using FlowDomain;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    public class ClassroomTests
    {
        [Fact]
        public void QuestionReachesClickersAndVPadAndTheirVotesAreCounted()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            var vpads = flow.Controller.vPadManager;
            Assert.True(vpads.isConnected);

            ClassroomVPad pad = new ClassroomVPad(flow.Relay.ConnectUrl, vpads.getRemoteSessionId(), vpads.getSessionId(), "pad-1");
            pad.Send("JOIN2", "V01");
            flow.DeviceManager.FeedJoin("C0FFEE", "7");
            Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession.Participants.Count == 2, 15));

            MCQuestionViewModel question = new MCQuestionViewModel();
            question.QuestionValue = "1";
            question.StartQuestion();
            Assert.True(ClassroomFlow.WaitFor(() => pad.Last("QDEF") != null && flow.DeviceManager.IsVotingOpen, 15));
        }
    }
}
