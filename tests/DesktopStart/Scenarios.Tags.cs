/*
 * Draws a multiple-choice question tag with the tag manager, pastes it at (100, 50) on a white
 * bitmap 200 by 100 pixels larger than the tag, and runs the tag processor over that bitmap. It
 * prints how many tags were found. For each one it then prints the question read back from the
 * tag: its type, its description, its choices sorted by stem with credited choices starred, and
 * the position where the tag was found.
 */
using System.Drawing;
using System.Linq;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Desktop;
using garviNo.TagBase;
using garviNo.TagDetection;

namespace DesktopStart
{
    internal static partial class Scenarios
    {
        /// <summary>Tag:Description — a multiple-choice question's tag (five choices, C correct) made by the tag manager, shown on a screen and found again.</summary>
        public static void Tag(string description)
        {
            ISpectrumTagManager tags = ApplicationContainer.Instance.ResolveConcrete<ISpectrumTagManager>();
            using (Bitmap tag = tags.CreateTag(QuestionType.MultipleChoice, AnswerFormat.ALPHA, 5, 0, 0, null, new[] { MCAnswerChoice.C }, false, description, 0, TagOrientation.Horizontal, true))
            using (Bitmap screen = new Bitmap(tag.Width + 200, tag.Height + 100))
            {
                using (Graphics g = Graphics.FromImage(screen))
                {
                    g.Clear(Color.White);
                    g.DrawImage(tag, 100, 50, tag.Width, tag.Height);
                }
                TagInfo[] found = ApplicationContainer.Instance.ResolveConcrete<ITagProcessor>().FindTags(screen, false);
                Program.Print("tags", found.Length);
                foreach (TagInfo info in found)
                {
                    // Copied to a local because ExtractQuestionPayload takes a ref argument, which
                    // an iteration variable cannot supply.
                    TagInfo each = info;
                    IQuestion question = tags.ExtractQuestionPayload(ref each);
                    // A choice whose CreditValue is above zero gets a trailing "*", so the correct
                    // choice C is marked. The location comes from the unmodified info, not from
                    // the copy passed by ref.
                    Program.Print("tag", question.QuestionType + " " + question.Description + " " + string.Join(",", question.ResponseChoices.OrderBy(c => c.Stem).Select(c => c.Stem + (c.CreditValue > 0 ? "*" : ""))) + " at " + info.LocationX + "," + info.LocationY);
                }
            }
        }
    }
}
