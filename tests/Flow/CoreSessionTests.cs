using System;
using System.IO;
using System.Linq;
using FlowDomain;
using garviNo.Flow;
using garviNo.Flow.Messages;
using garviNo.Flow.ViewModels;
using Xunit;

namespace Tests.Flow
{
    /// <summary>Flow's session: a question's answers saved to a file and loaded back.</summary>
    public class CoreSessionTests
    {
        [Fact]
        public void SessionWithAnsweredQuestionIsSavedAndLoadedBackEqual()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                // The shared classroom may have a question open from an earlier test; none is open now.
                QuestionSteps.EndQuestion(flow);
                string folder = Path.Combine(Path.GetTempPath(), "flow-session-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                bool anonymous = FlowBaseConfig.AllowAnonUsers;
                Assert.True(flow.ClearParticipants(), "devices not available again");
                flow.DeviceManager.FeedJoin("5E5501", "11");
                flow.DeviceManager.FeedJoin("5E5502", "12");
                FlowSession session = flow.Controller.currentSession;
                Assert.True(ClassroomFlow.WaitFor(() => session.Participants.Count == 2, 15), "joined " + session.Participants.Count);

                MCQuestionViewModel question = new MCQuestionViewModel();
                question.setAnswersNumber("4");
                question.QuestionValue = "3";
                question.StartQuestion();
                // The Device Manager keeps an idle question open between questions; this one is open once the session votes.
                Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.Voting && flow.DeviceManager.IsVotingOpen, 15), "voting " + session.Status + " " + flow.DeviceManager.IsVotingOpen);
                FlowQuestion asked = flow.Controller.currentQuestion;
                Assert.True(flow.DeviceManager.FeedVote("5E5501", "11", "3"));
                Assert.True(flow.DeviceManager.FeedVote("5E5502", "12", "1"));
                Assert.True(ClassroomFlow.WaitFor(() => asked.StudentResponses.Count == 2, 15), "responses " + asked.StudentResponses.Count);

                // The question ends as its launch page ends it (pause, then accept).
                QuestionLaunchViewModel launch = new QuestionLaunchViewModel();
                launch.EndQuestion();
                launch.EndQuestion();
                Assert.True(ClassroomFlow.WaitFor(() => session.Status != FlowSessionStatus.Voting, 15), "ended");

                // Saved from the results window into the file the dialog answers.
                string file = Path.Combine(folder, "saved.fls");
                flow.FileDialog.Answer(file);
                SessionResultsMainViewModel results = new SessionResultsMainViewModel();
                results.SaveSession();
                Assert.True(ClassroomFlow.WaitFor(() => results.PopUpViewModel.MessageType != (int)PopUpViewModel.PopupMessageTypes.LOADING, 15), "saved");
                Assert.Equal((int)PopUpViewModel.PopupMessageTypes.MESSAGE, results.PopUpViewModel.MessageType);

                // Loaded back, as the main view's load does after its warning.
                flow.FileDialog.Answer(file);
                flow.Router.HandleMessage(new SessionLoadMessage());
                Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession != session, 15), "loaded");
                FlowSession loaded = flow.Controller.currentSession;
                Assert.Equal(session.Participants.Cast<FlowParticipant>().Select(p => p.FlowDevice.DeviceId).OrderBy(d => d),
                    loaded.Participants.Cast<FlowParticipant>().Select(p => p.FlowDevice.DeviceId).OrderBy(d => d));
                Assert.Equal(session.Questions.Count, loaded.Questions.Count);
                FlowQuestion back = loaded.Questions.Cast<FlowQuestion>().Last();
                Assert.Equal(asked.getQuestionDefinition().QuestionType, back.getQuestionDefinition().QuestionType);
                Assert.Equal(asked.getQuestionDefinition().Answers.Count, back.getQuestionDefinition().Answers.Count);
                Assert.Equal(Responses(asked), Responses(back));
                Assert.Equal(FlowSessionStatus.Ready, loaded.Status);

                // The classroom's session again, for the other tests.
                flow.Controller.currentSession = session;
                session.ChangeStatusToReady();
                FlowBaseConfig.AllowAnonUsers = anonymous;
                Assert.True(flow.ClearParticipants(), "devices not available again");
            }
        }

        [Fact]
        public void SessionIsAutosavedWhenAQuestionEnds()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                // The shared classroom may have a question open from an earlier test; none is open now.
                QuestionSteps.EndQuestion(flow);
                string folder = Path.Combine(Path.GetTempPath(), "flow-autosave-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                FlowBaseConfig.Auto_Save_Folder = folder;
                FlowBaseConfig.Auto_Save_Enabled = true;
                flow.DeviceManager.FeedJoin("5E5501", "11");
                try
                {
                    Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession.Participants.Count > 0, 15));
                    MCQuestionViewModel question = new MCQuestionViewModel();
                    question.setAnswersNumber("4");
                    question.QuestionValue = "1";
                    question.StartQuestion();
                    Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession.Status == FlowSessionStatus.Voting, 15));
                    QuestionLaunchViewModel launch = new QuestionLaunchViewModel();
                    launch.EndQuestion();
                    launch.EndQuestion();
                    Assert.True(ClassroomFlow.WaitFor(() => Directory.GetFiles(folder, "Flow_*.fls").Length == 1, 15));
                    Assert.True(ClassroomFlow.WaitFor(() => flow.Controller.currentSession.Status == FlowSessionStatus.Ready, 15));
                }
                finally
                {
                    FlowBaseConfig.Auto_Save_Enabled = false;
                    Assert.True(flow.ClearParticipants(), "devices not available again");
                }
            }
        }

        [Fact]
        public void QuestionMovedToTheLastNumberInSessionResultsComesLast()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                QuestionSteps.AskAndAnswer(flow, "5E5503", "13", "1");
                QuestionSteps.AskAndAnswer(flow, "5E5503", "13", "2");
                QuestionSteps.EndQuestion(flow);
                try
                {
                    // The results page moves a question by its new 1-based number.
                    SessionResultsQuestionsViewModel results = new SessionResultsQuestionsViewModel(ResultsMode.Session);
                    results.UpdateQuestions(ResultsMode.Session);
                    SessionResultsQuestionViewModel first = results.Questions.First();
                    int last = results.Questions.Count();
                    results.ChangeQuestionOrder(first.InternalId + "&" + last);
                    Assert.Same(first, results.Questions.Last());
                    Assert.Equal(last, first.QuestionNumber);
                }
                finally
                {
                    Assert.True(flow.ClearParticipants(), "devices not available again");
                }
            }
        }

        [Fact]
        public void RemovingAnAnonymousParticipantTakesOnlyItsOwnAnswers()
        {
            using (ClassroomFlow.Started.Enter())
            {
                // Two anonymous participants, neither with a student id, have each answered.
                FlowSession session = new FlowSession();
                FlowQuestion question = new FlowQuestion();
                session.AddQuestion(question);
                FlowParticipant[] anonymous = new FlowParticipant[2];
                for (int i = 0; i < 2; i++)
                {
                    anonymous[i] = new FlowParticipant { InternalId = i + 1 };
                    anonymous[i].FlowDevice.DeviceId = "A0000" + i;
                    session.AddParticipant(anonymous[i]);
                    question.StudentResponses.Add(new FlowResponse { TeachingSessionStudent = anonymous[i], Response = (i + 1).ToString() });
                }

                Assert.True(session.RemoveParticipantAndResults(2));
                Assert.Equal(new[] { "1" }, question.StudentResponses.Cast<FlowResponse>().Select(r => r.Response));
            }
        }

        [Fact]
        public void MultipleSelectStatIsNamedByItsLetterLabel()
        {
            using (ClassroomFlow.Started.Enter())
            {
                FlowAnswerStat stat = new FlowAnswerStat { choice = "AC", choiceType = (int)garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleSelect };
                Assert.Equal("AC", stat.choiceName);
            }
        }

        private static string[] Responses(FlowQuestion question)
        {
            return question.StudentResponses.Cast<FlowResponse>()
                .Select(r => ((FlowParticipant)r.TeachingSessionStudent).FlowDevice.DeviceId + "=" + r.Response + ":" + r.IsCorrectResponse)
                .OrderBy(s => s).ToArray();
        }
    }
}
