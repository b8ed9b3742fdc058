/*
 * Converts a version 6 test into an HTML page in a new temp folder and checks that the page holds
 * its questions and the answer image it names. A second fact checks that ExtractFractions reads a
 * mixed number back from its markup.
 */
using System.IO;
using garviNo.ExamViewContent;
using garviNo.ExamViewHTMLConverter;
using Xunit;
using F = Tests.ExamView.ExamViewFiles;

namespace Tests.ExamView
{
    [Collection("Drawing")]
    public class EVHTMLConverterTests
    {
        [Fact]
        public void AConvertedTestsPageHoldsItsQuestionsAndTheImagesItNames()
        {
            // TypeArea starts with the zero-based answer index, as in MultipleChoice, so 2 marks
            // Jupiter as the answer.
            var bimodal = new F.Question { Id = 21, Type = (int)QuestionType.Bimodal, TypeArea = new[] { 2, 0, 3, 1, 0, 0 }, Points = 1, Text = F.Choices("Which planet is largest?", "Mars", "Venus", "Jupiter") };
            var test = ExamViewFile.Load(F.Save(F.TestV6("Science", ExamViewContentTests.MultipleChoice(), bimodal), ".tst"));
            string folder = Path.Combine(Path.GetTempPath(), "evhtml-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string page = Path.Combine(folder, "test.html");

            new EVHTMLConverter().Convert(test, page);

            string html = File.ReadAllText(page);
            Assert.Contains("What is 2 + 3?", html);
            Assert.Contains("Which planet is largest?", html);
            Assert.Contains("Jupiter", html);
            Assert.Contains("AnswerOptionAlpha2.png", html);
            Assert.True(File.Exists(Path.Combine(folder, "AnswerOptionAlpha2.png")));
            // No @Model text may remain in the page, so every template placeholder was filled.
            Assert.DoesNotContain("@Model", html);
        }

        [Fact]
        public void AMixedNumberIsReadBackFromItsHtml()
        {
            string text;
            // Superscript, fraction slash and subscript read back as "2 3/4"; a plain decimal
            // holds no fraction, so the call returns false.
            Assert.True(EVHTMLConverter.ExtractFractions("<span>2 <sup>3</sup>&frasl;<sub>4</sub></span>", out text));
            Assert.Equal("2 3/4", text);
            Assert.False(EVHTMLConverter.ExtractFractions("<span>2.75</span>", out text));
        }
    }
}
