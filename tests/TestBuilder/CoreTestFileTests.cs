/*
 * Checks TestBuilder's test-file handling end to end on the one shared CoreTestBuilder. Each test
 * starts with NewTest, builds or opens questions by calling view model members through the main or
 * import page, and reads the result back from the controller's test definition. Files go to unique
 * temporary .fll paths, and FileDialog is answered before the click that opens it. Save always
 * passes through the properties popup, so each saved test carries the title Capitals and one
 * model. The Collection attribute groups these tests with others that share the name, and xUnit
 * runs such tests one after another.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FlowDomain;
using FlowDomainDTO;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.TestBuilder.Services;
using garviNo.TestBuilder.ViewModels;
using Xunit;

namespace Tests.TestBuilder
{
    /// <summary>Test properties and models, saving, opening and importing .fll files.</summary>
    [Collection("TestBuilder")]
    public class CoreTestFileTests
    {
        /// <summary>
        /// The same started instance serves every test, so state carries over between tests, and
        /// each test first calls NewTest.
        /// </summary>
        private readonly CoreTestBuilder tb = CoreTestBuilder.Started;

        private TBMainContainerViewModel Container
        {
            get { return tb.Main.MainContainterViewModel; }
        }

        private FlowTestDefinition Test
        {
            // Read afresh on each access, so after a load it returns the opened definition, not
            // the one held before.
            get { return tb.Controller.GetTestDefinition(); }
        }

        private static string NewFile()
        {
            return Path.Combine(Path.GetTempPath(), "tbcore-" + Guid.NewGuid().ToString("N") + ".fll");
        }

        private void Call(string path, params object[] args)
        {
            tb.MainPage.Call(path, args);
        }

        private void ChooseType(int typeValue)
        {
            // Finds the entry whose Value matches and passes its Key. First throws if no type has
            // that value.
            Call("MainContainterViewModel.QuestionMCVM.setQuestionType", Container.QuestionMCVM.QuestionTypes.First(t => t.Value == typeValue).Key);
        }

        /// <summary>A test of three questions: true/false, numeric and short text.</summary>
        private void BuildThreeQuestionTest()
        {
            tb.NewTest();
            // Type values 0, 4 and 3 give TrueFalse, Numeric and ShortAnswer, in that order, as
            // SavedTestOpensBackUnchanged asserts.
            ChooseType(0);
            Call("MainContainterViewModel.QuestionTFVM.setTFCorrectAnswer", Container.QuestionTFVM.QuestionPossibleAnswersTF.First(a => a.Value == 2).Key);
            Call("MainContainterViewModel.AddQuestion");
            ChooseType(4);
            // With a correct answer of "12.5" and a margin of "0.5", the label reads "12.5±0.5",
            // which is checked after reopening.
            tb.MainPage.Set("MainContainterViewModel.QuestionNUVM.NuCorrectAnswer", "12.5");
            tb.MainPage.Set("MainContainterViewModel.QuestionNUVM.NuErrorMargin", "0.5");
            Call("MainContainterViewModel.AddQuestion");
            ChooseType(3);
            tb.MainPage.Set("MainContainterViewModel.QuestionSTVM.STCorrectAnswer", "paris");
            Call("MainContainterViewModel.QuestionSTVM.AddTextAnswer");
        }

        /// <summary>Save: the properties popup comes first, then the file dialog.</summary>
        private string Save()
        {
            string file = NewFile();
            // The path is queued before SaveTestClick, because the file dialog only comes after
            // the properties are saved.
            tb.FileDialog.Answer(file);
            Call("SaveTestClick");
            Assert.True(tb.Main.TestPropsVM.ShowTestPropertiesPopUp);
            tb.MainPage.Set("TestPropsVM.TestName", "Capitals");
            tb.MainPage.Set("TestPropsVM.TestAuthor", "Ann");
            Call("TestPropsVM.AddTestModel");
            Call("TestPropsVM.saveProperties");
            // The file exists only when saveProperties has gone on to write it.
            Assert.True(File.Exists(file));
            return file;
        }

        /// <summary>The test as its file holds it, without the internal ids the program renumbers on opening.</summary>
        private static string Xml(FlowTestDefinition test)
        {
            FlowTestDefinitionDTO dto = new FlowTestDefinitionTranslator().StoreEntity(test);
            // The pattern also matches empty InternalId elements, so two files that differ only in
            // numbering compare equal.
            return Regex.Replace(dto.ToXML(dto), "<InternalId>[^<]*</InternalId>", string.Empty);
        }

        [Fact]
        public void PropertiesAndModelsAreSavedToTheTest()
        {
            tb.NewTest();
            Call("MainContainterViewModel.AddQuestion");
            Call("MainContainterViewModel.AddQuestion");
            Call("TestPropertiesClick");
            TestDefinitionPropertiesViewModel props = tb.Main.TestPropsVM;
            // One default question and two added ones give three questions, a grade of 3 and a
            // question time of 00:01:30.
            Assert.Equal("3", props.TotalQuestions);
            Assert.Equal("3", props.TotalGrade);
            Assert.Equal("00:01:30", props.TestTotalQuestionsTime);

            tb.MainPage.Set("TestPropsVM.TestName", "Rivers");
            // TrySet returns non-null for text that is not a time. Then a total of one minute,
            // shorter than the 00:01:30 of the questions, is expected to show the time advice.
            Assert.NotNull(tb.MainPage.TrySet("TestPropsVM.TotalTime", "ten minutes"));
            tb.MainPage.Set("TestPropsVM.TotalTime", "00:01:00");
            Assert.True(props.ShowTestTimeAdvice);
            Call("TestPropsVM.AddTestModel");
            Call("TestPropsVM.AddTestModel");
            // Two models are added and the first is removed. The one left must be named "1" and
            // hold all question indexes 0, 1 and 2.
            Call("TestPropsVM.RemoveTestModel", props.TestModels.First().TestModelId);
            Call("TestPropsVM.saveProperties");

            Assert.Equal("Rivers", Test.Title);
            Assert.Equal(TimeSpan.FromMinutes(1), Test.Time);
            FlowTestModel model = Test.TestModels.Single();
            Assert.Equal("1", model.TestName);
            Assert.Equal(new[] { 0, 1, 2 }, model.QuestionOrder.OrderBy(i => i));
            Assert.True(tb.Controller.ReviewTestTime);
        }

        [Fact]
        public void SavedTestOpensBackUnchanged()
        {
            BuildThreeQuestionTest();
            string file = Save();
            Assert.Equal("fll", tb.FileDialog.LastDialog.FilterType.filterTypes[0].ToString());
            FlowTestDefinition saved = Test;
            // Dismisses the popup left open after saving, so the next NewTest starts from a clear
            // main view.
            Call("PopupViewModel.ClickAcceptButton");

            tb.NewTest();
            tb.FileDialog.Answer(file);
            Call("LoadClick");

            FlowTestDefinition opened = Test;
            // NotSame proves that LoadClick really replaced the definition instead of keeping the
            // saved object.
            Assert.NotSame(saved, opened);
            Assert.Equal(file, tb.Controller.FilePath);
            Assert.Equal("TrueFalse Numeric ShortAnswer", string.Join(" ", opened.QuestionDefinitions.Select(q => q.QuestionType)));
            Assert.Equal("Capitals", opened.Title);
            Assert.Equal("12.5±0.5", opened.QuestionDefinitions[1].GetCorrectAnserwsLabel());
            Assert.Equal(Xml(saved), Xml(opened));
            // Ids come back as 1 to 3 after opening, which is why Xml strips them before the
            // comparison.
            Assert.Equal(new[] { "1", "2", "3" }, opened.QuestionDefinitions.Select(q => q.InternalId));
            Assert.Equal(3, Container.QuestionVMList.Count());
        }

        [Fact]
        public void PictureTravelsInsideTheTestFile()
        {
            tb.GivePictureToFirstQuestion();
            string picture = Test.QuestionDefinitions[0].QuestionExtContent;
            // The bytes are read while the picture still exists, since it is deleted right after
            // saving.
            byte[] pictureBytes = File.ReadAllBytes(picture);
            string file = Save();
            Call("PopupViewModel.ClickAcceptButton");
            // With the source picture deleted, the opened question can only show it if the picture
            // was stored in the .fll file. The test then checks for a new path with the same
            // bytes.
            File.Delete(picture);

            tb.NewTest();
            tb.FileDialog.Answer(file);
            Call("LoadClick");

            FlowQuestionDefinition opened = Test.QuestionDefinitions[0];
            Assert.Equal(FlowContentType.Image, opened.QuestionExtContentType);
            Assert.NotEqual(picture, opened.QuestionExtContent);
            Assert.Equal(pictureBytes, File.ReadAllBytes(opened.QuestionExtContent));
        }

        [Fact]
        public void TestFileGivenOnTheCommandLineIsOpenedAtStart()
        {
            BuildThreeQuestionTest();
            string file = Save();
            Call("PopupViewModel.ClickAcceptButton");
            tb.NewTest();

            // These globals stand for command-line arguments. HasCommandLineArgs is reset in
            // finally, so a failed load still leaves later LoadInitTest calls on the normal path.
            TBGlobalConfig.HasCommandLineArgs = true;
            TBGlobalConfig.CommandLineFilePath = file;
            try
            {
                tb.Controller.LoadInitTest();
            }
            finally
            {
                TBGlobalConfig.HasCommandLineArgs = false;
            }

            Assert.Equal(file, tb.Controller.FilePath);
            Assert.Equal(3, Test.QuestionDefinitions.Count);
            // The loading flag must be cleared once the load at start has finished.
            Assert.False(TBGlobalConfig.IsLoadingFile);
        }

        [Fact]
        public void FileThatIsNoTestReportsAnError()
        {
            tb.NewTest();
            string file = NewFile();
            // The content is well-formed markup but not a test. The current one-question test must
            // stay, and the popup must show the error.
            File.WriteAllText(file, "<html/>");
            tb.FileDialog.Answer(file);

            Call("LoadClick");

            Assert.Single(Test.QuestionDefinitions);
            Assert.True(tb.Main.PopupViewModel.Show);
            Assert.Equal("The file is damaged or is not a test file.", tb.Main.PopupViewModel.ContentMessage);
        }

        [Fact]
        public void SelectedQuestionsAreImportedFromAnotherTest()
        {
            BuildThreeQuestionTest();
            string file = Save();
            Call("PopupViewModel.ClickAcceptButton");
            tb.NewTest();

            tb.FileDialog.Answer(file);
            // The import open message reaches the handler that CoreTestBuilder added, which fills
            // Import from the chosen file, giving three questions.
            Call("ImportFromFlowClick");
            Assert.Equal(3, tb.Import.Questions.Count());
            tb.ImportPage.Call("PreviewQuestion", "1");
            // Deselecting the first imported question, the true/false one, leaves Numeric and
            // ShortAnswer. These are added after the default MultipleChoice question, and the ids
            // are renumbered 1 to 3.
            tb.ImportPage.Set("Questions.0.IsSelected", false);
            tb.ImportPage.Call("UpdateAllSelected");
            tb.ImportPage.Call("ImportAction");

            Assert.Equal("MultipleChoice Numeric ShortAnswer", string.Join(" ", Test.QuestionDefinitions.Select(q => q.QuestionType)));
            Assert.Equal(new[] { "1", "2", "3" }, Test.QuestionDefinitions.Select(q => q.InternalId));
            Assert.False(tb.Main.IsMainBlocked);
        }
    }
}
