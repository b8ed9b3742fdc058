using System;
using System.IO;
using System.Linq;
using FlowDomain;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>
    /// Steps the issue-10 tests share on the classroom Flow: a clicker question asked and answered
    /// as the teacher and the clickers do it, and the question ended as the launch page ends it.
    /// </summary>
    public static class ExtFlow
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
            FlowSession session = flow.Controller.currentSession;
            ClassroomFlow.WaitFor(() => session.Status != FlowSessionStatus.OperationProcess, 10);
            if (session.Status == FlowSessionStatus.Voting)
            {
                flow.Controller.QuestionEndMessage(null, false);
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
            if (session.GetParticipantByDeviceId(serial) == null)
            {
                flow.DeviceManager.FeedJoin(serial, padId);
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId(serial) != null, 15));
            }
            int asked = session.Questions.Count;
            MCQuestionViewModel question = new MCQuestionViewModel();
            question.setAnswersNumber("4");
            question.QuestionValue = "1";
            question.StartQuestion();
            Assert.True(ClassroomFlow.WaitFor(() => session.Questions.Count == asked + 1 && session.Status == FlowSessionStatus.Voting, 15));
            FlowQuestion open = flow.Controller.currentQuestion;
            Assert.True(ClassroomFlow.WaitFor(() => flow.DeviceManager.FeedVote(serial, padId, answer), 15));
            Assert.True(ClassroomFlow.WaitFor(() => open.GetResponseByStudent(session.GetParticipantByDeviceId(serial)) != null, 15));
            return open;
        }
    }
}
