/*
 * Two scenarios that link stored standards to questions. Standard stores one standard and has the
 * tag manager draw a true/false question tag carrying that standard's SimpleId. It pastes the tag
 * onto a white bitmap, finds it again with the tag processor, and prints whether the extracted
 * question points at the stored standard. StandardTestFile stores three standards and sets the
 * product registration's state, then starts a self-paced test from a file through the message
 * router. It waits for the result message, prints each question's stored standard in question
 * order, and ends the test.
 */
using System.Drawing;
using DeviceManagerStandIn;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Messaging;
using garviNo.Desktop;
using garviNo.Desktop.SRS;
using garviNo.TagBase;
using garviNo.TagDetection;
using SteamPunkMessaging;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>
        /// Standard:Number — a standard (SimpleId 4711) stored in the program's database; a question tag carrying
        /// that SimpleId is made by the tag manager, found on a screen, and its extracted question has the standard.
        /// </summary>
        public static void Standard(string number)
        {
            // Assigned inside the lambda below and read after the transaction, so its Id can be
            // compared with the extracted question's StandardId.
            IStandard stored = null;
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                IStandardRepository standards = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>();
                stored = standards.Create();
                stored.SimpleId = 4711;
                stored.State = "CC";
                stored.Number = number;
                stored.IsStandard = true;
                standards.Save(stored);
            });

            ISpectrumTagManager tags = ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>();
            // The SimpleId passed here matches the one given to the stored standard, and that link
            // is what the printed comparison checks.
            using (Bitmap tag = tags.CreateTag(QuestionType.TrueFalse, AnswerFormat.ALPHA, 2, 0, 0, null, new MCAnswerChoice[0], true, "Sky", 4711, TagOrientation.Horizontal, true))
            using (Bitmap screen = new Bitmap(tag.Width + 200, tag.Height + 100))
            {
                using (Graphics g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    // The screen is 200 pixels wider and 100 taller than the tag, and the tag is
                    // drawn at (100, 50), which leaves a white margin of 100 on the left and right
                    // and 50 above and below.
                    g.DrawImage(tag, 100, 50, tag.Width, tag.Height);
                }
                foreach (TagInfo info in ApplicationContainer.Instance.ResolveConcrete<ITagProcessor>().FindTags(screen, false))
                {
                    // ExtractQuestionPayload takes its argument by ref, and a foreach iteration
                    // variable cannot be passed by ref, so it is copied to a local first.
                    TagInfo each = info;
                    IQuestion question = tags.ExtractQuestionPayload(ref each);
                    // Prints the description, then the standard's state and number or "none", then
                    // True only when the question's StandardId equals the Id of the standard saved
                    // above.
                    Program.Print("standard.tag", question.Description + " " + (question.Standard == null ? "none" : question.Standard.State + " " + question.Standard.Number) + " " + (question.StandardId == stored.Id));
                }
            }
        }

        /// <summary>
        /// StandardTestFile:Path — standards TX TX.3.1, TX RL.3.1 and CC RL.3.1 stored, the product registration's
        /// state TX (after Consent); a self-paced test starts from the test file at Path. Prints each test question's
        /// standard as stored with the question ("order:state number" or "order:none"), then ends the test.
        /// </summary>
        public static void StandardTestFile(string path)
        {
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadAndWrite, session =>
            {
                IStandardRepository standards = ApplicationContainer.Instance.ResolveConcrete<IStandardRepository>();
                // Two rows share the number RL.3.1 under different states, and one TX row carries
                // its state inside the number itself.
                string[][] stored = { new[] { "TX", "TX.3.1" }, new[] { "TX", "RL.3.1" }, new[] { "CC", "RL.3.1" } };
                for (int i = 0; i < stored.Length; i++)
                {
                    IStandard standard = standards.Create();
                    // The rows get SimpleIds 4721, 4722 and 4723, in array order.
                    standard.SimpleId = (uint)(4721 + i);
                    standard.State = stored[i][0];
                    standard.Number = stored[i][1];
                    standard.IsStandard = true;
                    standards.Save(standard);
                }
                IProductRegistrationRepository registrations = ApplicationContainer.Instance.ResolveConcrete<IProductRegistrationRepository>();
                // First() throws when no registration exists, so Consent must already have run
                // against the same database.
                IProductRegistration registration = registrations.GetAll().First();
                // TX is the state that two of the three stored standards carry.
                registration.State = "TX";
                registrations.Save(registration);
            });

            DeviceManagerServer clickers = DeviceManager;   // the test is built on the Device Manager stand-in
            IMessageRouter router = ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();
            StartSelfPacedTestResultMessage result = null;
            // The handler is added before the start message is sent, so the result message cannot
            // arrive unseen.
            router.AddHandler<StartSelfPacedTestResultMessage>(m => result = m);
            // The test is attached to a new course named Standards.
            router.HandleMessage(new StartSelfPacedTestMessage { TestType = SelfPacedTestType.ExamView, ExamViewFilePath = path, SessionName = "Standards", SelectedCourseId = NewCourse("Standards", 3) });
            // Blocks until the handler above has stored a result; the text describes what is being
            // awaited.
            WaitUntil(() => result != null, "the test starts");
            ApplicationContainer.Instance.ResolveConcrete<IPersistenceSessionManager>().DoTransactedWork(SessionType.ReadOnly, session =>
            {
                // Each teaching-session question is reloaded by Id inside this read-only session,
                // so its Standard is the one stored with it; results are sorted by Order and
                // joined as, for example, "1:TX RL.3.1;2:none" after the success flag.
                Program.Print("standard.file", result.Success + " " + string.Join(";", ApplicationContainer.Instance.ResolveConcrete<ISrsSessionController>().TeachingSessionQuestions
                    .Select(tq => ApplicationContainer.Instance.ResolveConcrete<IQuestionRepository>().GetById(tq.Question.Id))
                    .OrderBy(q => q.Order).Select(q => q.Order + ":" + (q.Standard == null ? "none" : q.Standard.State + " " + q.Standard.Number))));
            });
            // Ends the self-paced test that the start message began.
            router.HandleMessage(new EndSelfPacedTestMessage());
        }
    }
}
