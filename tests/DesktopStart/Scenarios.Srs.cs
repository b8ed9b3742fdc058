using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.DeviceManagement;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using Lightwave.Core;
using PufferFish.Core.DataModel.Entities;
using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// SrsVerbal — the Device Manager stand-in runs on its port and the started program's hardware device
        /// manager connects to it; a class of one student (sticker 7) starts; the student's tablet joins and confirms
        /// its identity, two clickers join through the Device Manager; the teacher asks a multiple-choice question and
        /// marks B correct; the tablet answers A, the clickers B; prints the responses stored, the answer distribution
        /// a played presenter device is sent, each pad's number correct as announced, and the distribution on the projected screen;
        /// then a short-answer question gets one batch with an answer the database refuses: prints what is announced and stored.
        /// </summary>
        public static void SrsVerbal(string argument)
        {
            DeviceManagerServer dm = DeviceManager;
            ConcurrentQueue<IMessage> shown = DeviceShows();
            DeviceMessenger device = PlayPresenterDevice();

            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            StartClass("Biology", 7);
            Program.Print("srs.class", controller.State + " " + dm.IsClassStarted);

            BlockingCollection<IMessage> received = new BlockingCollection<IMessage>();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<DataUpdateDeviceMessage>(received.Add);
            DeviceMessenger tablet = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, (int)StarfishWellKnownPorts.SoftMobiLearnerServer) };
            tablet.ConnectStudentToHost(StudentEntity.CreateBytePacketFromStudentEntity(new StudentEntity { ApplicationId = "SMLA", StickerId = 7, UniqueDeviceID = Guid.NewGuid() }), (connected, reason) => { });
            tablet.SendMessage(new StudentConfirmedIdentityMessage { StudentDatabaseID = Next<StudentEntity>(received).StudentDatabaseID.Value });
            dm.FeedJoin("AB4712", "0");
            dm.FeedJoin("AB4713", "0");
            WaitUntil(() => controller.NumberOfJoinedStudents == 3, "three students join");
            // The clickers join by serial as anonymous students; the pads the session gave them are the pads they vote with.
            Dictionary<string, int> pads = controller.JoinedStudents.ToDictionary(st => st.StudentIdInputForSession, st => st.PadId);
            Program.Print("srs.joined", string.Join(",", pads.OrderBy(p => p.Value).Select(p => p.Key + ":" + p.Value)));

            TeachingSessionQuestion asked = new TeachingSessionQuestion { Question = new Question { QuestionType = QuestionType.MultipleChoice, Description = "Organelles" } };
            Question.CreateMultipleChoiceResponseChoices(asked.Question, 4, false);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new StartVerbalQuestionMessage(asked, QuestionMode.Verbal));
            Program.Print("srs.question", controller.State + " " + dm.IsVotingOpen + " " + dm.CurrentQuestion);
            // The teacher marks B correct; each vote announces its student's number correct.
            ConcurrentQueue<StudentAggregate> scores = new ConcurrentQueue<StudentAggregate>();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<LatestJoinsVotesMessage>(m => m.StudentAggregates.ForEach(scores.Enqueue));
            controller.UpdateSessionQuestionCorrectAnswer("2", "", false);   // the answer set: bit 2 is B

            tablet.SendMessage(new SoftVoteMessage { QuestionNumber = 1, Answer = "A" });
            dm.FeedVote("AB4712", pads["4712"].ToString(), "B");
            dm.FeedVote("AB4713", pads["4713"].ToString(), "B");
            WaitUntil(() => controller.CurrentTeachingSessionQuestion.StudentResponses.Count == 3, "three responses are stored");
            Program.Print("srs.stored", string.Join(",", controller.CurrentTeachingSessionQuestion.StudentResponses
                .OrderBy(r => r.TeachingSessionStudent.PadId).Select(r => r.TeachingSessionStudent.PadId + ":" + r.DisplayValue)));
            Func<AnswerDistributionReportDeviceMessage> report = () => shown.OfType<AnswerDistributionReportDeviceMessage>().LastOrDefault();
            WaitUntil(() => report() != null && report().Data.Sum(d => d.TotalResponses) == 3, "the device's results zone shows three answers");
            Program.Print("srs.report", string.Join(",", report().Data.OrderBy(d => d.Answer).Select(d => d.Answer + ":" + d.TotalResponses)));
            WaitUntil(() => scores.Select(a => a.PadId).Distinct().Count() == 3, "every vote's score is announced");
            Program.Print("srs.scores", string.Join(",", scores.GroupBy(a => a.PadId).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Last().TotalCorrect)));

            // The presenter device asks for the distribution on the projected screen: it goes to the main window's page.
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new DisplayOnScreenResponseDistributionMessage { IsVisible = true });
            RiaHost.RiaMessageReceiver pages = (RiaHost.RiaMessageReceiver)ApplicationContainer.Instance.ResolveConcrete<IMessageReceiver>();
            WaitUntil(() => pages.Received("Main").OfType<garviNo.Desktop.Messages.AnswerDistributionReportMessage>().Any(), "the distribution reaches the projected screen");
            Program.Print("srs.projected", string.Join(",", pages.Received("Main").OfType<garviNo.Desktop.Messages.AnswerDistributionReportMessage>().Last().ReportData.Select(d => d.Answer + ":" + d.TotalResponses)));

            // A short-answer question; one batch of votes holds pad 1's answer and pad 2's answer of 80 characters,
            // which the database refuses, so neither is stored. Prints the votes announced and the number stored.
            ConcurrentQueue<Srs.Core.Vote> announced = new ConcurrentQueue<Srs.Core.Vote>();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<LatestJoinsVotesMessage>(m => m.Votes.ForEach(announced.Enqueue));
            TeachingSessionQuestion shortAnswer = new TeachingSessionQuestion { Question = new Question { QuestionType = QuestionType.ShortAnswer, Description = "Powerhouse" } };
            Question.CreateShortAnswerResponseChoice(shortAnswer.Question, "Mitochondria", false);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new StartVerbalQuestionMessage(shortAnswer, QuestionMode.Verbal));
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new ValidVotesMessage { ValidVotes = new List<Srs.Core.IVote> {
                new Srs.Core.Vote { PadId = pads["4712"], Answer = "Nucleus" }, new Srs.Core.Vote { PadId = pads["4713"], Answer = new string('x', 80) } } });
            int stored = -1;
            Guid shortAnswerId = controller.CurrentTeachingSessionQuestion.Id;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
                stored = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionQuestionRepository>().GetById(shortAnswerId).StudentResponses.Count);
            Program.Print("srs.refused", "announced=" + string.Join(",", announced.Select(v => v.PadId + ":" + v.Answer)) + " stored=" + stored);
            tablet.Disconnect();
            device.Disconnect();
        }

        /// <summary>
        /// SrsSerial — with students joining by serial number (join style DeviceId), a class starts; two clickers of the
        /// Device Manager stand-in join by serial as anonymous students; a multiple-choice question is asked and they
        /// answer B and C. Prints the votes stored and announced, under their students' device ids.
        /// </summary>
        public static void SrsSerial(string argument)
        {
            DeviceManagerServer dm = DeviceManager;
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            ConcurrentQueue<Srs.Core.Vote> announced = new ConcurrentQueue<Srs.Core.Vote>();
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<LatestJoinsVotesMessage>(m => m.Votes.ForEach(announced.Enqueue));
            controller.Preferences.JoinStyle = JoinStyle.DeviceId;
            StartClass("Chemistry", 7);
            dm.FeedJoin("AB4714", "0");
            dm.FeedJoin("AB4715", "0");
            WaitUntil(() => controller.NumberOfJoinedStudents == 2, "two clickers join");
            Dictionary<string, int> pads = controller.JoinedStudents.ToDictionary(st => st.StudentIdInputForSession, st => st.PadId);

            TeachingSessionQuestion asked = new TeachingSessionQuestion { Question = new Question { QuestionType = QuestionType.MultipleChoice, Description = "Bonds" } };
            Question.CreateMultipleChoiceResponseChoices(asked.Question, 4, false);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new StartVerbalQuestionMessage(asked, QuestionMode.Verbal));
            dm.FeedVote("AB4714", pads["4714"].ToString(), "B");
            dm.FeedVote("AB4715", pads["4715"].ToString(), "C");
            WaitUntil(() => announced.Count == 2, "two votes are stored and announced");
            Program.Print("srs.serial", string.Join(",", announced.OrderBy(v => v.DeviceId).Select(v => v.DeviceId + ":" + v.Answer)));
        }

        /// <summary>
        /// SrsAnswerKey — with no class running, the teacher starts a self-paced test of a class of two (pads 3, 4)
        /// from an answer key of three multiple-choice questions (keys A, C, B); the students' clickers answer through
        /// the Device Manager stand-in (pad 3: A C D, pad 4: B C B); the test ends. First prints the start result of
        /// the same test without a class or a name. Prints the start result, each
        /// question's stored answers, each pad's number correct as last announced, and the ended session's percents.
        /// </summary>
        public static void SrsAnswerKey(string argument)
        {
            Guid answerKeyId = Guid.Empty;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IAnswerKey key = ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Create();
                key.Name = "Quiz 1";
                string[] masks = { "1", "4", "2" };
                for (int i = 0; i < masks.Length; i++)
                {
                    IQuestion question = ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().Create();
                    question.QuestionType = QuestionType.MultipleChoice;
                    question.Order = i + 1;
                    question.Description = "Question " + (i + 1);
                    Question.CreateMultipleChoiceResponseChoices(question, 4, false);
                    Question.SetCorrectAnswer(question, masks[i], 0, false);
                    key.AddQuestion(question);
                }
                ApplicationContainer.Instance.ResolveConcrete<IAnswerKeyRepository>().Save(key);
                answerKeyId = key.Id;
            });
            // Without a class or a name the session cannot be stored, so the test does not start.
            StartSelfPacedTestResultMessage unnamed = null;
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().AddHandler<StartSelfPacedTestResultMessage>(m => unnamed = unnamed ?? m);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.AnswerKey, SelectedAnswerKeyId = answerKeyId });
            WaitUntil(() => unnamed != null, "the unnamed test's start result");
            Program.Print("srs.unnamed", unnamed.Success + " " + ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().State);
            SelfPacedTest(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.AnswerKey, SelectedAnswerKeyId = answerKeyId, SessionName = "Quiz 1" },
                new[] { "A C D", "B C B" });
        }

        /// <summary>
        /// SrsTestFile:Path — as SrsAnswerKey, from the test file at Path (the test names its questions and keys):
        /// pad 3 answers A B, pad 4 answers B A.
        /// </summary>
        public static void SrsTestFile(string path)
        {
            SelfPacedTest(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.ExamView, ExamViewFilePath = path, SessionName = "File test" },
                new[] { "A B", "B A" });
        }

        /// <summary>Starts the self-paced test for a new class of pads 3 and 4, plays their clickers' answers, prints them as stored and the scores announced, ends the test and prints its results as stored.</summary>
        private static void SelfPacedTest(StartSelfPacedTestMessage start, string[] answers)
        {
            DeviceManagerServer dm = DeviceManager;
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            StartSelfPacedTestResultMessage result = null;
            router.AddHandler<StartSelfPacedTestResultMessage>(m => result = m);
            ConcurrentQueue<StudentAggregate> announced = new ConcurrentQueue<StudentAggregate>();
            router.AddHandler<LatestJoinsVotesMessage>(m => m.StudentAggregates.ForEach(announced.Enqueue));
            start.SelectedCourseId = NewCourse(start.SessionName, 3, 4);
            router.HandleMessage(start);
            WaitUntil(() => result != null, "the test starts");
            Program.Print("srs.test", result.Success + " " + controller.State + " keys=" + string.Join(",", result.QuestionAnswerStrings ?? new List<string>())
                + " gradable=" + result.TotalGradableQuestions + " dm=" + string.Join(",", dm.TestQuestions));

            for (int pad = 3; pad <= 4; pad++)
            {
                string[] votes = answers[pad - 3].Split(' ');
                for (int q = 0; q < votes.Length; q++)
                {
                    dm.FeedVote("AB470" + pad, pad.ToString(), votes[q], q + 1);
                }
            }
            WaitUntil(() => controller.TeachingSessionQuestions.Sum(tq => tq.StudentResponses.Count) == 2 * answers[0].Split(' ').Length, "every answer is stored");
            Program.Print("srs.stored", string.Join(";", controller.TeachingSessionQuestions.OrderBy(tq => tq.Question.Order).Select(tq => tq.Question.Order + ":"
                + string.Join(",", tq.StudentResponses.OrderBy(r => r.TeachingSessionStudent.PadId).Select(r => r.DisplayValue)))));
            WaitUntil(() => announced.Count == 2 * answers[0].Split(' ').Length, "every answer's score is announced");
            Program.Print("srs.scores", string.Join(",", announced.GroupBy(a => a.PadId).OrderBy(g => g.Key).Select(g => g.Key + ":" + g.Last().TotalCorrect)));
            Guid sessionId = controller.CurrentTeachingSession.Id;
            router.HandleMessage(new EndSelfPacedTestMessage());
            Program.Print("srs.ended", controller.State);
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
            {
                ITeachingSession ended = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(sessionId);
                Program.Print("srs.results", string.Join(",", ended.Students.OrderBy(st => st.PadId).Select(st => st.PadId + ":" + Math.Round(st.PercentCorrect * 100)))
                    + " average=" + Math.Round(ended.Average * 100));
            });
        }

        private static DeviceManagerServer deviceManager;

        /// <summary>The Device Manager stand-in, started once for the program's run, and the program connected to it.</summary>
        private static DeviceManagerServer DeviceManager
        {
            get
            {
                if (deviceManager == null)
                {
                    deviceManager = StartDeviceManager();
                    HardwareDeviceManager hardware = (HardwareDeviceManager)ApplicationContainer.Instance.ResolveConcrete<IHardwareDeviceManager>();
                    WaitUntil(() => hardware.IsConnected, "the hardware device manager connects");
                }
                return deviceManager;
            }
        }

        /// <summary>The Device Manager stand-in on the port the program's client uses (another run may hold it a moment).</summary>
        private static DeviceManagerServer StartDeviceManager()
        {
            DeviceManagerServer dm = new DeviceManagerServer();
            DateTime deadline = DateTime.UtcNow.AddSeconds(60);
            while (true)
            {
                try
                {
                    dm.Start();
                    return dm;
                }
                catch (SocketException) when (DateTime.UtcNow < deadline)
                {
                    Program.RunLoop(0.5);
                }
            }
        }

        /// <summary>Starts the class of a new course of one student per pad id, without scanning the screen for question tags (their own job).</summary>
        private static void StartClass(string name, params int[] padIds)
        {
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            controller.TeachingSessionCourseDTO = new CourseDTO { Id = NewCourse(name, padIds), Name = name, Period = "2" };
            ((SrsSessionController)controller).UseSpectrumTags = false;
            controller.StartTeachingSession();
        }

        /// <summary>A course of one student per pad id, stored as the class list would store it.</summary>
        private static Guid NewCourse(string name, params int[] padIds)
        {
            Guid courseId = Guid.Empty;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                ICourse course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Create();
                course.Name = name;
                course.Period = "2";
                foreach (int padId in padIds)
                {
                    IStudent student = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Create();
                    student.StudentId = name.Substring(0, 4) + padId;
                    student.FirstName = "Pad";
                    student.LastName = padId.ToString();
                    ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Save(student);
                    course.AddStudent(student, padId);
                }
                ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Save(course);
                courseId = course.Id;
            });
            return courseId;
        }

        private static void WaitUntil(Func<bool> condition, string what)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("Not seen: " + what);
                }
                Program.RunLoop(0.1);
            }
        }
    }
}
