using System;
using System.IO;
using System.Linq;
using FlowDomainDTO;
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
                QuestionSteps.EndQuestion(flow);

                ClassroomVPad pad = new ClassroomVPad(flow.Relay.ConnectUrl, vpads.getRemoteSessionId(), vpads.getSessionId(), "pad-1");
                pad.Send("JOIN2", "V02");
                flow.DeviceManager.FeedJoin("C0FFEE", "7");
                FlowSession session = flow.Controller.currentSession;
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("pad-1") != null && session.GetParticipantByDeviceId("C0FFEE") != null, 15));
                // The vPad leaves and joins again as the same student: it is connected and welcomed again.
                pad.Send("DISCONNECT", string.Empty);
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("pad-1").FlowParticipantStatus == FlowParticipantStatus.Disconected, 15));
                int welcomes = pad.Received.ToArray().Count(m => m.messageType == "WELCOME");
                pad.Send("JOIN2", "V02");
                Assert.True(ClassroomFlow.WaitFor(() => session.GetParticipantByDeviceId("pad-1").FlowParticipantStatus == FlowParticipantStatus.Connected, 15), "not connected again");
                Assert.True(ClassroomFlow.WaitFor(() => pad.Received.ToArray().Count(m => m.messageType == "WELCOME") > welcomes, 15), "no welcome again");

                QuestionStatisticsViewModel stats = new QuestionStatisticsViewModel(ResultsMode.Voting);
                stats.EnableHandlers();
                MCQuestionViewModel question = new MCQuestionViewModel();
                question.setAnswersNumber("4");
                question.QuestionValue = "1";
                question.StartQuestion();
                Assert.True(ClassroomFlow.WaitFor(() => pad.Last("QDEF") != null && session.Status == FlowSessionStatus.Voting, 15));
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

                // The response grid marks both as answered; the session results show each one's answer.
                ResponseGridViewModel grid = new ResponseGridViewModel();
                grid.LoadParticipants();
                Assert.All(new[] { "pad-1", "C0FFEE" }, device => Assert.Equal("OneResponse", grid.Participants.Single(row => row.Participant.FlowDevice.DeviceId == device).Status));
                SessionResultsParticipantsViewModel results = new SessionResultsParticipantsViewModel(ResultsMode.Voting);
                results.UpdateListOfParticipantsResults();
                results.SelectShowQuestionStatistics(session.GetParticipantByDeviceId("C0FFEE").Student.StudentId);
                Assert.Equal("2", results.ParticipantsQuestions.Single(row => row.InternalIdQues == questionId).Response);

                // The results go back to the vPad as its report.
                flow.Router.HandleMessage(new SendingResponsesToVpadMessage { cSendAverage = true });
                Assert.True(ClassroomFlow.WaitFor(() => pad.Last("RPT") != null, 15));
                QuestionSteps.EndQuestion(flow);

                // Each question's screen image is uploaded to the relay; with the two connections to
                // a host the program has, the questions after it still reach the vPad.
                for (int asks = 2; asks <= 3; asks++)
                {
                    System.Net.ServicePointManager.FindServicePoint(new Uri(flow.Relay.ConnectUrl)).ConnectionLimit = 2;
                    question = new MCQuestionViewModel();
                    question.setAnswersNumber("4");
                    question.QuestionValue = "1";
                    question.StartQuestion();
                    Assert.True(ClassroomFlow.WaitFor(() => pad.Received.ToArray().Count(m => m.messageType == "QDEF") == asks, 15), "question " + asks + " has not reached the vPad");
                    QuestionSteps.EndQuestion(flow);
                }
                // The statistics set the thread's culture to Flow's language.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
            }
        }

        [Fact]
        public void TestFromAFileIsStartedAndItsQuestionsAnsweredByAClicker()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                // A question asked before the test, answered by the clicker.
                QuestionSteps.AskAndAnswer(flow, "7E5701", "61", "1");
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;

                // A test of two four-choice questions, loaded and started as the test window does.
                FlowTestDefinition written = new FlowTestDefinition { TestId = "bank-" + Guid.NewGuid().ToString("N"), Title = "Bank", Time = TimeSpan.FromMinutes(5) };
                int before;
                FlowQuestion[] asked;
                TestViewModel test = StartTwoQuestionTest(flow, session, written, out before, out asked);
                Assert.Equal(new[] { "Q1", "Q2" }, asked.Select(q => q.getQuestionDefinition().Stem));
                Assert.All(asked, q => Assert.Equal(FlowQuestionSource.Test, q.QuestionSource));

                // The clicker answers the second question, then the first.
                Assert.True(flow.DeviceManager.FeedVote("7E5701", "61", "2", 2));
                Assert.True(flow.DeviceManager.FeedVote("7E5701", "61", "3", 1));
                FlowParticipant clicker = session.GetParticipantByDeviceId("7E5701");
                Assert.True(ClassroomFlow.WaitFor(() => asked.All(q => q.GetResponseByStudent(clicker) != null), 15), "responses: " + string.Join(",", asked.Select(q => q.StudentResponses.Count)));
                Assert.Equal(new[] { "3", "2" }, asked.Select(q => q.GetResponseByStudent(clicker).Response));
                Assert.Equal(new[] { false, true }, asked.Select(q => q.GetResponseByStudent(clicker).IsCorrectResponse));

                // Ended as the test window ends it (confirmed), then back to the main window.
                test.ClickEndVotingButton();
                test.PopUpViewModel.ClickAcceptButton();
                Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.TestLoaded, 15), "test not ended: " + session.Status);

                // The clicker's test results list the test's questions; the session keeps all it asked.
                int inSession = session.Questions.Count;
                TestResultsMainViewModel results = new TestResultsMainViewModel();
                results.GoToSelectedParticipantDetail(clicker.Student.StudentId);
                Assert.Equal(new[] { 1, 2 }, results.SessionResultsParticipantsViewModel.ParticipantsQuestions.Select(r => r.Number - before).OrderBy(n => n));
                Assert.Equal(inSession, session.Questions.Count);
                test.BackToMain();
                Assert.Equal(FlowSessionStatus.Ready, session.Status);
            }
        }

        [Fact]
        public void TwoLocalVPadFramesReadTogetherAreReadWholeWithTheirMarks()
        {
            // Nothing listens on port 1, so the link stays unconnected and only reads what it is given.
            AlraNia.A2ALocalTCPClient link = new AlraNia.A2ALocalTCPClient("127.0.0.1", 1);
            var read = new System.Collections.Generic.List<string>();
            link.MessageReceived += m => read.Add(m.messageContent);
            string frames = string.Empty;
            foreach (string text in new[] { "C# | F#", "V02" })
            {
                var frame = new AlraNia.A2ACheckResponseMessage { rsOk = true, items = new System.Collections.Generic.List<AlraNia.A2AMessageInfo> { new AlraNia.A2AMessageInfo { messageType = "ANSWER", messageContent = text } } };
                frames += "#" + frame.serialize() + "|\n";
            }
            // One read of both frames, whose last newline the read drops.
            link.ProcessMessage(frames.TrimEnd('\n'), "127.0.0.1:1");
            Assert.Equal(new[] { "C# | F#", "V02" }, read);
        }

        [Fact]
        public void ShuffledTestWithOneModelTakesEachVoteForTheQuestionTheClickerWasShown()
        {
            ClassroomFlow flow = ClassroomFlow.Started;
            using (flow.Enter())
            {
                QuestionSteps.AskAndAnswer(flow, "5AF701", "62", "1");
                QuestionSteps.EndQuestion(flow);
                FlowSession session = flow.Controller.currentSession;

                // Two questions, shuffled by their one model: the clickers get the second first.
                FlowTestDefinition written = new FlowTestDefinition { TestId = "shuffled-" + Guid.NewGuid().ToString("N"), Title = "Shuffled", Time = TimeSpan.FromMinutes(5), ShuffleQuestions = true };
                FlowTestModel model = new FlowTestModel { TestName = "1" };
                model.QuestionOrder.AddRange(new[] { 1, 0 });
                written.TestModels.Add(model);
                int before;
                FlowQuestion[] asked;
                TestViewModel test = StartTwoQuestionTest(flow, session, written, out before, out asked);

                // The clicker answers its first question (Q2) with 2 and its second (Q1) with 1.
                Assert.True(flow.DeviceManager.FeedVote("5AF701", "62", "2", 1));
                Assert.True(flow.DeviceManager.FeedVote("5AF701", "62", "1", 2));
                FlowParticipant clicker = session.GetParticipantByDeviceId("5AF701");
                Assert.True(ClassroomFlow.WaitFor(() => asked.All(q => q.GetResponseByStudent(clicker) != null), 15), "responses: " + string.Join(",", asked.Select(q => q.StudentResponses.Count)));
                Assert.Equal(new[] { "1", "2" }, asked.Select(q => q.GetResponseByStudent(clicker).Response));

                test.ClickEndVotingButton();
                test.PopUpViewModel.ClickAcceptButton();
                Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.TestLoaded, 15), "test not ended: " + session.Status);
                test.BackToMain();
                Assert.Equal(FlowSessionStatus.Ready, session.Status);
            }
        }

        /// <summary>
        /// Adds two four-choice questions to the test (Qn's right answer is n), writes it to a file as
        /// Flow writes one, loads it from the options menu and starts it from the test window. Gives
        /// the session's question count before the test and the questions the test asked.
        /// </summary>
        private static TestViewModel StartTwoQuestionTest(ClassroomFlow flow, FlowSession session, FlowTestDefinition written, out int before, out FlowQuestion[] asked)
        {
            for (int q = 1; q <= 2; q++)
            {
                FlowQuestionDefinition definition = new FlowQuestionDefinition { Stem = "Q" + q, QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType.MultipleChoice, MaxTime = TimeSpan.FromMinutes(1), Value = 1 };
                for (int a = 1; a <= 4; a++)
                {
                    definition.Answers.Add(new FlowAnswer { InternalId = a.ToString(), Answer = a.ToString(), DisplayValue = a.ToString(), IsCorrect = a == q, PercentValue = a == q ? 100 : 0 });
                }
                written.QuestionDefinitions.Add(definition);
            }
            FlowTestDefinitionDTO dto = new FlowTestDefinitionTranslator().StoreEntity(written);
            string name = written.Title.ToLower();
            string file = Path.Combine(QuestionSteps.Folder(name), name + ".fll");
            File.WriteAllBytes(file, dto.ToXMLMemoryStream(dto).ToArray());
            TestViewModel test = new TestViewModel();
            flow.FileDialog.Answer(file);
            new OptionsViewModel().LoadTest();
            Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.TestLoaded && test.Questions != null && test.Questions.Count() == 2, 15), "test not loaded: " + session.Status);
            int count = session.Questions.Count;
            test.ClickStartButton();
            Assert.True(ClassroomFlow.WaitFor(() => session.Status == FlowSessionStatus.TestVoting && flow.DeviceManager.IsVotingOpen && flow.DeviceManager.TestQuestions != null && flow.DeviceManager.TestQuestions.Count == 2, 15), "test not started: " + session.Status);
            asked = session.Questions.Cast<FlowQuestion>().OrderBy(q => q.QuestionNumber).Skip(count).ToArray();
            before = count;
            return test;
        }
    }
}
