using System.Drawing;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Domain.Repositories;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Desktop;
using garviNo.TagBase;
using garviNo.TagDetection;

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
            using (Bitmap tag = tags.CreateTag(QuestionType.TrueFalse, AnswerFormat.ALPHA, 2, 0, 0, null, new MCAnswerChoice[0], true, "Sky", 4711, TagOrientation.Horizontal, true))
            using (Bitmap screen = new Bitmap(tag.Width + 200, tag.Height + 100))
            {
                using (Graphics g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    g.DrawImage(tag, 100, 50, tag.Width, tag.Height);
                }
                foreach (TagInfo info in ApplicationContainer.Instance.ResolveConcrete<ITagProcessor>().FindTags(screen, false))
                {
                    TagInfo each = info;
                    IQuestion question = tags.ExtractQuestionPayload(ref each);
                    Program.Print("standard.tag", question.Description + " " + (question.Standard == null ? "none" : question.Standard.State + " " + question.Standard.Number) + " " + (question.StandardId == stored.Id));
                }
            }
        }
    }
}
