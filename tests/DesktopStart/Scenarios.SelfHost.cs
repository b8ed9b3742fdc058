using System.Linq;
using System.Net;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Services.ServiceModel;
using garviNo.Desktop.SRS;
using garviNo.Desktop.WebClicker;
using garviNo.Device;
using Lightwave.Core;
using ServiceStack.Text;
using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        private static readonly string SelfHostAddress = "http://127.0.0.1:" + (int)StarfishWellKnownPorts.SelfHostHttp;

        /// <summary>
        /// SelfHost — a browser student, played by an HTTP client, opens the started program's class page, takes an id
        /// and attaches; the teacher starts a class and the student joins it (the cloud off); the teacher asks a multiple-choice
        /// question, the student reads it from its messages and answers C. Prints the page's title line, the join result the
        /// student received, whether the question it received is open, its number of choices, the answer stored and the
        /// acknowledgement the student received. Then the student of pad 5 joins by its number from a page, draws two strokes
        /// (a pen and a highlighter) and joins again from a new page, and the first page leaves with an unjoin (as a page of the
        /// cloud does): prints the drawing the new page received back with its join, both join results, the second's pad and
        /// whether a student was reported unjoined. A detach and a messages request without an id: prints both answers and
        /// whether the class page still opens after them. With the class ended, the teacher starts a self-paced
        /// test from the test file at argument: prints whether it started, and whether the test the open page received is
        /// under way and its number of questions.
        /// </summary>
        public static void SelfHost(string argument)
        {
            Program.Print("selfhost.page", Browse("/Class").Contains("Join Class"));
            string id = JsonSerializer.DeserializeFromString<GuidWebMessage>(Browse("/Guid")).NakedGuid;
            Browse("/Attach?id=" + id);

            ISrsSessionController controller = ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>();
            StartClass("Chemistry", 5);
            Send(new JoinWebMessage { ConnectionId = id, StudentId = string.Empty });
            JoinResultWebMessage joined = null;
            WaitUntil(() => (joined = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + id)).OfType<JoinResultWebMessage>().LastOrDefault()) != null, "the join result reaches the browser");
            Program.Print("selfhost.joined", joined.Success + " " + joined.StudentName + " " + joined.PadId);
            TeachingSessionQuestion asked = new TeachingSessionQuestion { Question = new Question { QuestionType = QuestionType.MultipleChoice, Description = "Bonds" } };
            Question.CreateMultipleChoiceResponseChoices(asked.Question, 4, false);
            ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>().HandleMessage(new StartVerbalQuestionMessage(asked, QuestionMode.Verbal));

            TMAQuestionWebMessage question = null;
            WaitUntil(() => (question = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + id)).OfType<TMAQuestionWebMessage>().LastOrDefault()) != null, "the question reaches the browser");
            Program.Print("selfhost.question", question.IsActive + " " + question.NumberOfResponseChoices);
            Send(new VoteWebMessage { ConnectionId = id, Vote = "C", QuestionNumber = 1, VoteSequenceNumber = 1 });
            WaitUntil(() => controller.CurrentTeachingSessionQuestion.StudentResponses.Count == 1, "the answer is stored");
            Program.Print("selfhost.stored", string.Join(",", controller.CurrentTeachingSessionQuestion.StudentResponses.Select(r => r.DisplayValue)));
            VoteAckWebMessage ack = null;
            WaitUntil(() => (ack = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + id)).OfType<VoteAckWebMessage>().LastOrDefault()) != null, "the vote acknowledgement reaches the browser");
            Program.Print("selfhost.ack", ack.QuestionNumber + " " + ack.VoteSequenceNumber);

            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            bool unjoined = false;
            router.AddHandler<StudentDisconnectMessage>(m => unjoined |= m.State == DisconnectionState.Unjoined);
            string first = Browser();
            JoinResultWebMessage firstJoined = Join(first, "5");
            Send(new AnnotationsWebMessage { ConnectionId = first, PointsX = new[] { 0.25, 0.5, 0.75, 0.5 }, PointsY = new[] { 0.25, 0.5, 0.75, 0.25 },
                IsDowns = new[] { true, true, false, true }, Tools = new[] { 2, 3 }, Sizes = new[] { 1, 3 }, Colors = new[] { 3, 19 } });
            string again = Browser();
            Send(new JoinWebMessage { ConnectionId = again, StudentId = "5" });
            WebMessage[] rejoined = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + again));
            JoinResultWebMessage joinedAgain = rejoined.OfType<JoinResultWebMessage>().Last();
            AnnotationsWebMessage replayed = rejoined.OfType<AnnotationsWebMessage>().Single();
            Program.Print("selfhost.replayed", string.Join(",", replayed.PointsX) + " " + string.Join(",", replayed.PointsY) + " " + string.Join(",", replayed.IsDowns)
                + " " + string.Join(",", replayed.Tools) + " " + string.Join(",", replayed.Sizes) + " " + string.Join(",", replayed.Colors));
            Send(new UnjoinWebMessage { ConnectionId = first });
            Program.Print("selfhost.rejoin", firstJoined.Success + " " + joinedAgain.Success + " " + joinedAgain.PadId + " unjoined=" + unjoined);
            Browse("/Detach?id=" + first);
            Browse("/Detach?id=" + id);
            Program.Print("selfhost.noid", Browse("/Detach") + "|" + Browse("/GetMessages") + "|" + Browse("/Class").Contains("Join Class"));
            controller.EndTeachingSession();

            StartSelfPacedTestResultMessage started = null;
            router.AddHandler<StartSelfPacedTestResultMessage>(m => started = m);
            router.HandleMessage(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.ExamView, ExamViewFilePath = argument, SessionName = "File test", SelectedCourseId = NewCourse("File test", 6) });
            WaitUntil(() => started != null, "the test starts");
            SMATestWebMessage test = null;
            WaitUntil(() => (test = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + again)).OfType<SMATestWebMessage>().LastOrDefault()) != null, "the test reaches the browser");
            Program.Print("selfhost.test", started.Success + " " + test.IsActive + " " + test.QuestionTypes.Length);
            router.HandleMessage(new EndSelfPacedTestMessage());
            Browse("/Detach?id=" + again);
        }

        /// <summary>A browser opens a page of the class: takes an id and attaches.</summary>
        private static string Browser()
        {
            string id = JsonSerializer.DeserializeFromString<GuidWebMessage>(Browse("/Guid")).NakedGuid;
            Browse("/Attach?id=" + id);
            return id;
        }

        /// <summary>The page joins by the student id and waits for its join result.</summary>
        private static JoinResultWebMessage Join(string id, string studentId)
        {
            Send(new JoinWebMessage { ConnectionId = id, StudentId = studentId });
            JoinResultWebMessage joined = null;
            WaitUntil(() => (joined = JsonSerializer.DeserializeFromString<WebMessage[]>(Browse("/GetMessages?id=" + id)).OfType<JoinResultWebMessage>().LastOrDefault()) != null, "the join result reaches the browser");
            return joined;
        }

        private static string Browse(string path)
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(SelfHostAddress + path);
            }
        }

        private static void Send(WebMessage message)
        {
            using (WebClient client = new WebClient())
            {
                client.UploadString(SelfHostAddress + "/PutMessage", JsonSerializer.SerializeToString<WebMessage>(message));
            }
        }
    }
}
