using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using DeviceManagerStandIn;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;
using garviNo.Device;
using garviNo.Device.DeviceMessages;
using PufferFish.Core.DataModel.Entities;
using PufferFish.Domain;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// A class of two students starts; the first student's tablet, played with the device messenger over 127.0.0.1,
        /// joins with the student's sticker, confirms its identity, receives the multiple-choice question the teacher
        /// starts on a presenter device connected to the program (and its screenshot) and answers it; the device stops it,
        /// marks its answer correct and starts a second one, which the tablet and the second student, on a clicker through
        /// the Device Manager stand-in, answer.
        /// Prints what the tablet received, what the session stored, what the device is sent (its status bar's joined count
        /// on connecting and when it asks, its question zone's states and votes, the rows of its report pages) and what the
        /// database holds, read back in a new session.
        /// </summary>
        public static void StudentTablet(string argument)
        {
            DeviceManagerServer dm = DeviceManager;
            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            Guid courseId = Guid.Empty;
            Guid screenshotId = Guid.Empty;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, s =>
            {
                IStudent student = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Create();
                student.StudentId = "S-17";
                student.FirstName = "Ada";
                student.LastName = "Byron";
                ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Save(student);
                ICourse course = ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Create();
                course.Name = "Algebra";
                course.Period = "1";
                course.AddStudent(student, 7);
                IStudent second = ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Create();
                second.StudentId = "S-18";
                second.FirstName = "Alan";
                second.LastName = "Kay";
                ApplicationContainer.Instance.ResolveConcrete<IStudentRepository>().Save(second);
                course.AddStudent(second, 8);
                ApplicationContainer.Instance.ResolveConcrete<ICourseRepository>().Save(course);
                courseId = course.Id;
            });
            controller.TeachingSessionCourseDTO = new CourseDTO { Id = courseId, Name = "Algebra", Period = "1" };
            // Spectrum tags are a job of their own; this class starts without scanning for them.
            ((SrsSessionController)controller).UseSpectrumTags = false;
            controller.StartTeachingSession();
            Program.Print("tablet.class", controller.State);

            BlockingCollection<IMessage> received = new BlockingCollection<IMessage>();
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            router.AddHandler<DataUpdateDeviceMessage>(received.Add);
            router.AddHandler<BulkDataDeviceMessage>(received.Add);

            // A tablet with a sticker no student of the class has is refused.
            DeviceMessenger stranger = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, (int)StarfishWellKnownPorts.SoftMobiLearnerServer) };
            stranger.ConnectStudentToHost(StudentEntity.CreateBytePacketFromStudentEntity(new StudentEntity { ApplicationId = "SMLA", StickerId = 9 }), (connected, reason) => { });
            Program.Print("tablet.stranger", stranger.IsConnected);
            stranger.Disconnect();

            StudentEntity me = new StudentEntity { ApplicationId = "SMLA", StickerId = 7, UniqueDeviceID = Guid.NewGuid() };
            DeviceMessenger tablet = new DeviceMessenger { HostEndpoint = new IPEndPoint(IPAddress.Loopback, (int)StarfishWellKnownPorts.SoftMobiLearnerServer) };
            tablet.ConnectStudentToHost(StudentEntity.CreateBytePacketFromStudentEntity(me), (connected, reason) => { });
            Program.Print("tablet.connected", tablet.IsConnected);
            StudentEntity joined = Next<StudentEntity>(received);
            Program.Print("tablet.student", joined.StudentName + " " + joined.ConnectionState + " " + joined.ApplicationState);

            tablet.SendMessage(new StudentConfirmedIdentityMessage { StudentDatabaseID = joined.StudentDatabaseID.Value });
            ClassroomEntity classroom = Next<ClassroomEntity>(received);
            Program.Print("tablet.classroom", classroom.ClassName);

            // The teacher starts a multiple-choice question of five choices on the presenter device's question zone, which
            // takes its screenshot. The device connects after the stranger: in this one process the stranger's answer
            // reaches its messenger too.
            ConcurrentQueue<IMessage> sent = DeviceShows();
            DeviceMessenger presenter = PlayPresenterDevice();
            // The device's status bar, sent on connecting and when the device asks for it, counts the joined student.
            presenter.SendMessage(new RequestStatusBarUpdateDeviceMessage());
            WaitUntil(() => sent.OfType<StatusBarViewStateDeviceMessage>().Count() >= 2, "the device's status bar is sent twice");
            Program.Print("tablet.statusbar", string.Join(",", sent.OfType<StatusBarViewStateDeviceMessage>().Take(2).Select(m => m.ClickerCount)));
            presenter.SendMessage(new PageActiveDeviceMessage { PageId = ControlMap.PageId.QuestionZone });
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionTypeQZ, ButtonId = (ushort)ControlMap.QuestionTypeButtonId.MC5 });
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionZone, ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop });
            TestEntity test = Next<TestEntity>(received);
            QuestionEntity question = test.Questions.Single();
            Program.Print("tablet.question", question.QuestionDescription + " " + question.QuestionType + " " + question.NumChoices);
            BulkDataDeviceMessage screenshot = Next<BulkDataDeviceMessage>(received);
            Program.Print("tablet.screenshot", screenshot.ContentOwner + " " + screenshot.Name);

            tablet.SendMessage(new SoftVoteMessage { QuestionNumber = 1, Answer = "B" });
            QuestionEntity answered = Next<QuestionEntity>(received);
            Program.Print("tablet.answered", answered.Answered + " " + answered.Answer);
            ITeachingSessionResponse stored = controller.CurrentTeachingSessionQuestion.StudentResponses.Single();
            Program.Print("tablet.stored", stored.TeachingSessionStudent.Student.StudentId + " " + stored.DisplayValue);
            // The device's question zone counts the vote; each of its report pages shows the answer in its rows.
            WaitUntil(() => sent.OfType<QuestionZoneViewStateDeviceMessage>().Any(m => m.TotalUniqueVotes == 1), "the device's question zone counts the vote");
            Program.Print("tablet.zone", string.Join(",", sent.OfType<QuestionZoneViewStateDeviceMessage>().Select(m => (Lightwave.Core.QuestionState)m.QuestionState + " " + m.TotalUniqueVotes).Distinct()));
            Program.Print("tablet.reports", string.Join(",", Show<AnswerDistributionReportDeviceMessage>(presenter, sent, ControlMap.PageId.ResultAnswerDistribution).Data.Select(d => d.Answer + ":" + d.TotalResponses))
                + " " + string.Join(",", Show<StudentPerformanceReportDeviceMessage>(presenter, sent, ControlMap.PageId.ResultStudentPerformance).Data.Select(d => d.PadId + ":" + d.FullName + ":" + d.Answer))
                + " " + string.Join(",", Show<PerformanceSummaryReportDeviceMessage>(presenter, sent, ControlMap.PageId.ResultPerformanceSummary).Data.Select(d => d.PadId + ":" + d.FullName + ":" + d.TotalCorrect))
                + " " + string.Join(",", Show<ItemSummaryReportDeviceMessage>(presenter, sent, ControlMap.PageId.ResultItemSummary).Data.Select(d => d.QuestionNumber + ":" + d.TotalCorrect)));

            // The device stops the question and, on its answer page, marks B correct, then shows its question zone again.
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionZone, ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop });
            WaitUntil(() => controller.State == SrsSessionState.EndQuestion, "the device stops the question");
            presenter.SendMessage(new PageActiveDeviceMessage { PageId = ControlMap.PageId.AnswerFormatQZ });
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.AnswerFormatQZ, ButtonId = (ushort)ControlMap.MultipleChoiceAnswerButtonId.B });
            presenter.SendMessage(new PageActiveDeviceMessage { PageId = ControlMap.PageId.QuestionZone });
            WaitUntil(() => controller.CurrentTeachingSessionQuestion.Question.HasCorrectAnswer, "the device marks B correct");
            // It readies the next question and starts it; the tablet answers C, and so does the second student on the clicker of pad 8.
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionZone, ButtonId = (ushort)ControlMap.QuestionButtonId.Next });
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionZone, ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop });
            WaitUntil(() => dm.IsVotingOpen && dm.CurrentQuestion == 2, "the device starts the second question");
            tablet.SendMessage(new SoftVoteMessage { QuestionNumber = 2, Answer = "C" });
            dm.FeedVote("AB4708", "8", "C");
            WaitUntil(() => controller.CurrentTeachingSessionQuestion.StudentResponses.Count == 2, "both answers are stored");
            presenter.SendMessage(new ButtonClickDeviceMessage { PageId = ControlMap.PageId.QuestionZone, ButtonId = (ushort)ControlMap.QuestionButtonId.StartStop });
            WaitUntil(() => controller.State == SrsSessionState.EndQuestion, "the device stops the second question");
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, s =>
            {
                ITeachingSession saved = ApplicationContainer.Instance.ResolveConcrete<ITeachingSessionRepository>().GetById(controller.CurrentTeachingSession.Id);
                Program.Print("tablet.saved", string.Join(";", saved.Questions.OrderBy(q => q.Question.Order).Select(q => q.Question.Order + " key " + q.Question.AnswerString + (q.Screenshot != null ? " shot:" : ":")
                    + string.Join(",", q.StudentResponses.OrderBy(r => r.TeachingSessionStudent.PadId).Select(r => r.TeachingSessionStudent.PadId + " " + r.DisplayValue))))
                    + " correct:" + string.Join(",", saved.Students.OrderBy(t => t.PadId).Select(t => t.PadId + " " + t.NumberCorrect)));
            });
            tablet.Disconnect();
            presenter.Disconnect();
        }

        /// <summary>The first entity of type T the tablet receives in a data update (within 10 s), the GTK loop running meanwhile.</summary>
        private static T Next<T>(BlockingCollection<IMessage> received) where T : class
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 10)
            {
                IMessage message;
                while (received.TryTake(out message))
                {
                    T found = message as T ?? (message is DataUpdateDeviceMessage ? ((DataUpdateDeviceMessage)message).DeltaEntityList.OfType<T>().FirstOrDefault() : null);
                    if (found != null)
                    {
                        return found;
                    }
                }
                Program.RunLoop(0.1);
            }
            throw new TimeoutException("The tablet received no " + typeof(T).Name);
        }
    }
}
