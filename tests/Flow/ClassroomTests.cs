using System.Linq;
using System.Xml.Linq;
using FlowDomain;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>Flow's classroom jobs through SessionController, the device managers and the view models.</summary>
    public class ClassroomTests
    {
        [Fact]
        public void QuestionReachesClickersAndVPadAndTheirVotesAreCountedAndReported()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
                var vpads = flow.Controller.vPadManager;
                Assert.True(vpads.isConnected);
                // The shared classroom may have ended questions before; none is open now.
                ExtFlow.EndQuestion(flow);

                ClassroomVPad pad = new ClassroomVPad(flow.Relay.ConnectUrl, vpads.getRemoteSessionId(), vpads.getSessionId(), "pad-1");
                pad.Send("JOIN2", "V02");
                flow.DeviceManager.FeedJoin("C0FFEE", "7");
                FlowSession session = flow.Controller.currentSession;
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("pad-1") != null && session.GetParticipantByDeviceId("C0FFEE") != null, 15));

                QuestionStatisticsViewModel stats = new QuestionStatisticsViewModel(ResultsMode.Voting);
                stats.EnableHandlers();
                MCQuestionViewModel question = new MCQuestionViewModel();
                question.setAnswersNumber("4");
                question.QuestionValue = "1";
                question.StartQuestion();
                Assert.True(ClassroomFlow.WaitFor(() => pad.Last("QDEF") != null && flow.DeviceManager.IsVotingOpen, 15));
                FlowQuestion asked = flow.Controller.currentQuestion;
                Assert.True(ClassroomFlow.WaitFor(() => XDocument.Parse(pad.Last("QDEF").messageContent).Root.Element("InternalId").Value == asked.getQuestionDefinition().InternalId, 15));
                // A vPad that joined between questions is sent only the question asked after, not one ended before.
                Assert.Single(pad.Received.ToArray(), m => m.messageType == "QDEF");

                // The vPad answers the question it was sent, by the question id in its definition.
                string questionId = XDocument.Parse(pad.Last("QDEF").messageContent).Root.Element("InternalId").Value;
                pad.Send("CANS:r1:" + questionId, "1");
                Assert.True(flow.DeviceManager.FeedVote("C0FFEE", "7", "2"));
                Assert.True(ClassroomFlow.WaitFor(() => asked.StudentResponses.Count == 2, 15), "responses: " + string.Join(",", asked.StudentResponses.Cast<FlowResponse>().Select(r => r.Response)) + " vPad got: " + string.Join(",", pad.Received.Select(m => m.messageType)) + " participant: " + session.GetParticipantByDeviceId("pad-1").IsVisible);
                Assert.True(ClassroomFlow.WaitFor(() => stats.AnswerDistributionStats.Count(s => s.Value > 0) == 2, 10), "statistics: " + string.Join(",", stats.AnswerDistributionStats.Select(s => s.Key + "=" + s.Value)));
                Assert.Equal(new[] { 1.0, 1.0, 0.0, 0.0 }, stats.AnswerDistributionStats.Select(s => s.Value));
                stats.DisableHandlers();

                // The results go back to the vPad as its report.
                flow.Router.HandleMessage(new SendingResponsesToVpadMessage { cSendAverage = true });
                Assert.True(ClassroomFlow.WaitFor(() => pad.Last("RPT") != null, 15));
                ExtFlow.EndQuestion(flow);
                // The statistics set the thread's culture to Flow's language.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            }
        }
    }
}
