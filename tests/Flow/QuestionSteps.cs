using System;
using System.IO;
using System.Linq;
using System.Net;
using FlowDomain;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// Steps the Flow tests share on the classroom Flow: a clicker question asked and answered
    /// as the teacher and the clickers do it, and the question ended as the launch page ends it.
    /// </summary>
    public static class QuestionSteps
    {
        /// <summary>
        /// A folder of its own under the temp folder.
        /// </summary>
        public static string Folder(string name)
        {
            string folder = Path.Combine(Path.GetTempPath(), "flowext-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Ends the question still open, if any, so the session is ready for the next one.
        /// </summary>
        public static void EndQuestion(ClassroomFlow flow)
        {
            // Flow and the test vPads share this process, so their relay polls share its two
            // connections to a host; Flow's posts must not wait behind the vPads' polls.
            ServicePointManager.FindServicePoint(new Uri(flow.Relay.ConnectUrl)).ConnectionLimit = 32;
            FlowSession session = flow.Controller.currentSession;
            ClassroomFlow.WaitFor(() => session.Status != FlowSessionStatus.OperationProcess, 10);
            if (session.Status == FlowSessionStatus.Voting)
            {
                // The question is over once the controller's end work has told the devices.
                bool ended = false;
                Action<QuestionEndProcessMessage> handler = m => ended = true;
                flow.Router.AddHandler(handler);
                try
                {
                    flow.Controller.QuestionEndMessage(null, false);
                    Assert.True(ClassroomFlow.WaitFor(() => ended, 15), "question end not processed");
                }
                finally
                {
                    flow.Router.RemoveHandler(handler);
                }
            }
            Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.Ready, 15), "session " + session.Status);
        }

        /// <summary>
        /// The clicker joins (once), a four-choice question is asked and the clicker answers it;
        /// returns the question once its answer is in.
        /// </summary>
        public static FlowQuestion AskAndAnswer(ClassroomFlow flow, string serial, string padId, string answer)
        {
            EndQuestion(flow);
            FlowSession session = flow.Controller.currentSession;
            // A roster import restarts the Device Manager's class; the question waits for it.
            Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.flowDeviceManager.isConnected && flow.DeviceManager.IsClassStarted, 15), "Device Manager class not started");
            if (session.GetParticipantByDeviceId(serial) == null)
            {
                flow.DeviceManager.FeedJoin(serial, padId);
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId(serial) != null, 15), serial + " has not joined");
            }
            int asked = session.Questions.Count;
            MCQuestionViewModel question = new MCQuestionViewModel();
            question.setAnswersNumber("4");
            question.QuestionValue = "1";
            question.StartQuestion();
            Assert.True(ClassroomFlow.WaitFor(() => session.Questions.Count == asked + 1 && session.Status == FlowSessionStatus.Voting, 15), "no question open: " + session.Status);
            FlowQuestion open = flow.Controller.currentQuestion;
            Assert.True(ClassroomFlow.WaitFor(() => flow.DeviceManager.FeedVote(serial, padId, answer), 15), "vote refused");
            Assert.True(ClassroomFlow.WaitFor(() => open.GetResponseByStudent(session.GetParticipantByDeviceId(serial)) != null, 15), "no response: visible " + session.GetParticipantByDeviceId(serial).IsVisible + " dm question " + flow.DeviceManager.CurrentQuestion + " q " + open.getQuestionDefinition().InternalId + " status " + session.Status + " " + string.Join("|", flow.DeviceManager.Requests.Skip(flow.DeviceManager.Requests.Count - 6).Select(r => r.Length > 150 ? r.Substring(0, 150) : r)));
            return open;
        }
    }
}
