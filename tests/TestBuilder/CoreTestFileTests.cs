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
        private readonly CoreTestBuilder tb = CoreTestBuilder.Started;

        private TBMainContainerViewModel Container
        {
            get { return tb.Main.MainContainterViewModel; }
        }

        private FlowTestDefinition Test
        {
            get { return tb.Controller.GetTestDefinition(); }
        }

        private static string NewFile()
        {
            return Path.Combine(Path.GetTempPath(), "tbcore-" + Guid.NewGuid().ToString("N") + ".fll");
        }

        private static void ChooseType(TBQuestionViewModel editor, int typeValue)
        {
            editor.setQuestionType(editor.QuestionTypes.First(t => t.Value == typeValue).Key);
        }

        /// <summary>A test of three questions: true/false, numeric and short text.</summary>
        private void BuildThreeQuestionTest()
        {
            tb.NewTest();
            ChooseType(Container.QuestionMCVM, 0);
            Container.QuestionTFVM.setTFCorrectAnswer(Container.QuestionTFVM.QuestionPossibleAnswersTF.First(a => a.Value == 2).Key);
            Container.AddQuestion();
            ChooseType(Container.QuestionMCVM, 4);
            Container.QuestionNUVM.NuCorrectAnswer = "12.5";
            Container.QuestionNUVM.NuErrorMargin = "0.5";
            Container.AddQuestion();
            ChooseType(Container.QuestionMCVM, 3);
            Container.QuestionSTVM.STCorrectAnswer = "paris";
            Container.QuestionSTVM.AddTextAnswer();
        }

        /// <summary>Save: the properties popup comes first, then the file dialog.</summary>
        private string Save()
        {
            string file = NewFile();
            tb.FileDialog.Answer(file);
            tb.Main.SaveTestClick();
            Assert.True(tb.Main.TestPropsVM.ShowTestPropertiesPopUp);
            tb.Main.TestPropsVM.TestName = "Capitals";
            tb.Main.TestPropsVM.TestAuthor = "Ann";
            tb.Main.TestPropsVM.saveProperties();
            Assert.True(File.Exists(file));
            return file;
        }

        /// <summary>The test as its file holds it, without the internal ids the program renumbers on opening.</summary>
        private static string Xml(FlowTestDefinition test)
        {
            FlowTestDefinitionDTO dto = new FlowTestDefinitionTranslator().StoreEntity(test);
            return Regex.Replace(dto.ToXML(dto), "<InternalId>[^<]*</InternalId>", string.Empty);
        }

        [Fact]
        public void PropertiesAndModelsAreSavedToTheTest()
        {
            tb.NewTest();
            Container.AddQuestion();
            Container.AddQuestion();
            tb.Main.TestPropertiesClick();
            TestDefinitionPropertiesViewModel props = tb.Main.TestPropsVM;
            Assert.Equal("3", props.TotalQuestions);
            Assert.Equal("3", props.TotalGrade);
            Assert.Equal("00:01:30", props.TestTotalQuestionsTime);

            props.TestName = "Rivers";
            props.TotalTime = "00:01:00";
            Assert.True(props.ShowTestTimeAdvice);
            props.AddTestModel();
            props.AddTestModel();
            props.RemoveTestModel(props.TestModels.First().TestModelId);
            props.saveProperties();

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
            tb.Main.PopupViewModel.ClickAcceptButton();

            tb.NewTest();
            tb.FileDialog.Answer(file);
            tb.Main.LoadClick();

            FlowTestDefinition opened = Test;
            Assert.NotSame(saved, opened);
            Assert.Equal(file, tb.Controller.FilePath);
            Assert.Equal("TrueFalse Numeric ShortAnswer", string.Join(" ", opened.QuestionDefinitions.Select(q => q.QuestionType)));
            Assert.Equal("Capitals", opened.Title);
            Assert.Equal("12.5±0.5", opened.QuestionDefinitions[1].GetCorrectAnserwsLabel());
            Assert.Equal(Xml(saved), Xml(opened));
            Assert.Equal(new[] { "1", "2", "3" }, opened.QuestionDefinitions.Select(q => q.InternalId));
            Assert.Equal(3, Container.QuestionVMList.Count());
        }

        [Fact]
        public void TestFileGivenOnTheCommandLineIsOpenedAtStart()
        {
            BuildThreeQuestionTest();
            string file = Save();
            tb.Main.PopupViewModel.ClickAcceptButton();
            tb.NewTest();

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
            Assert.False(TBGlobalConfig.IsLoadingFile);
        }

        [Fact]
        public void FileThatIsNoTestReportsAnError()
        {
            tb.NewTest();
            string file = NewFile();
            File.WriteAllText(file, "<html/>");
            tb.FileDialog.Answer(file);

            tb.Main.LoadClick();

            Assert.Single(Test.QuestionDefinitions);
            Assert.True(tb.Main.PopupViewModel.Show);
            Assert.Equal("The file is damaged or is not a test file.", tb.Main.PopupViewModel.ContentMessage);
        }

        [Fact]
        public void SelectedQuestionsAreImportedFromAnotherTest()
        {
            BuildThreeQuestionTest();
            string file = Save();
            tb.Main.PopupViewModel.ClickAcceptButton();
            tb.NewTest();

            tb.FileDialog.Answer(file);
            tb.Main.ImportFromFlowClick();
            Assert.Equal(3, tb.Import.Questions.Count());
            tb.Import.PreviewQuestion("1");
            tb.Import.Questions.First().IsSelected = false;
            tb.Import.UpdateAllSelected();
            tb.Import.ImportAction();

            Assert.Equal("MultipleChoice Numeric ShortAnswer", string.Join(" ", Test.QuestionDefinitions.Select(q => q.QuestionType)));
            Assert.Equal(new[] { "1", "2", "3" }, Test.QuestionDefinitions.Select(q => q.InternalId));
            Assert.False(tb.Main.IsMainBlocked);
        }
    }
}
