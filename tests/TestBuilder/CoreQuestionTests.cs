using System.Collections.Generic;
using System.Linq;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.TestBuilder.ViewModels;
using Xunit;

namespace Tests.TestBuilder
{
    [Collection("TestBuilder")]
    public class CoreQuestionTests
    {
        private readonly CoreTestBuilder tb = CoreTestBuilder.Started;

        private TBMainContainerViewModel Container
        {
            get { return tb.Main.MainContainterViewModel; }
        }

        private List<FlowQuestionDefinition> Questions
        {
            get { return tb.Controller.GetTestDefinition().QuestionDefinitions; }
        }

        private void Call(string path, params object[] args)
        {
            tb.MainPage.Call("MainContainterViewModel." + path, args);
        }

        /// <summary>As the page's type selector does: the type's label from the editor's list.</summary>
        private void ChooseType(string editor, int typeValue)
        {
            TBQuestionViewModel shown = (TBQuestionViewModel)typeof(TBMainContainerViewModel).GetProperty(editor).GetValue(Container, null);
            Call(editor + ".setQuestionType", shown.QuestionTypes.First(t => t.Value == typeValue).Key);
        }

        [Fact]
        public void QuestionsAreAddedMovedPreviewedAndRemoved()
        {
            tb.NewTest();
            Call("AddQuestion");
            Call("AddQuestion");
            Assert.Equal(new[] { "Question 1", "Question 2", "Question 3" }, Questions.Select(q => q.Stem));
            Assert.Equal(Questions[2].Id.ToString(), Container.PreviewedQuestionViewModel.QuestionGuid);

            Call("ChangeQuestionOrder", Questions[2].Id + "&0");
            Assert.Equal(new[] { "Question 3", "Question 1", "Question 2" }, Questions.Select(q => q.Stem));
            Assert.Equal(new[] { 0, 1, 2 }, Questions.Select(q => q.QuestionOrder));

            string secondId = Questions[1].Id.ToString();
            Call("PreviewQuestion", secondId);
            Assert.Equal(secondId, Container.PreviewedQuestionViewModel.QuestionGuid);

            int row = Container.QuestionVMList.ToList().FindIndex(q => q.QuestionGuid == secondId);
            tb.MainPage.Set("MainContainterViewModel.QuestionVMList." + row + ".IsSelected", true);
            Call("RemoveQuestion");
            Assert.Equal(new[] { "Question 3", "Question 2" }, Questions.Select(q => q.Stem));
            Assert.Equal(Questions[0].Id.ToString(), Container.PreviewedQuestionViewModel.QuestionGuid);
        }

        [Fact]
        public void EachQuestionTypeIsEdited()
        {
            tb.NewTest();
            FlowQuestionDefinition question = Questions[0];

            ChooseType("QuestionMCVM", 0);
            Assert.Equal(QuestionType.TrueFalse, question.QuestionType);
            Call("QuestionTFVM.setTFCorrectAnswer", Container.QuestionTFVM.QuestionPossibleAnswersTF.First(a => a.Value == 2).Key);
            Assert.Equal(new[] { false, true }, question.Answers.Select(a => a.IsCorrect));

            ChooseType("QuestionTFVM", 1);
            Assert.Equal(QuestionType.MultipleChoice, question.QuestionType);
            Call("QuestionMCVM.setAnswersNumber", "5");
            Call("QuestionMCVM.setMCCorrectAnswer", "C");
            Assert.Equal(5, question.Answers.Count);
            Assert.Equal("C", question.GetCorrectAnserwsLabel());

            ChooseType("QuestionMCVM", 2);
            Assert.Equal(QuestionType.MultipleSelect, question.QuestionType);
            tb.MainPage.Set("MainContainterViewModel.QuestionMAVM.PartialCredit", true);
            Call("QuestionMAVM.setPartialCredit");
            List<MAMCAnswerViewModel> rows = Container.QuestionMAVM.MCMAAnswers.ToList();
            foreach (int row in new[] { rows.FindIndex(r => r.Value == "A"), rows.FindIndex(r => r.Value == "C") })
            {
                tb.MainPage.Set("MainContainterViewModel.QuestionMAVM.MCMAAnswers." + row + ".IsCorrect", true);
                Call("QuestionMAVM.updateMACorrectAnswer", rows[row].Key);
            }
            Assert.True(question.AllowPartialCredit);
            Assert.Equal("AC", question.GetCorrectAnserwsLabel());
            Assert.Equal(new[] { 50.0, 50.0 }, question.GetCorrectAnswers().Select(a => a.PercentValue));

            // Advanced mode takes the place of partial credit and lets each answer carry its own share.
            tb.MainPage.Set("MainContainterViewModel.QuestionMAVM.AdvancedMode", true);
            Call("QuestionMAVM.setAdvancedMode");
            Assert.True(question.AdvancedMode);
            Assert.False(question.AllowPartialCredit);
            // A multiple-answer question stored without answers, shown after this one, opens in the
            // default modes that its four new answers take.
            Call("AddQuestion");
            FlowQuestionDefinition bare = Questions[1];
            bare.QuestionType = QuestionType.MultipleSelect;
            bare.Answers = new List<FlowAnswer>();
            Call("PreviewQuestion", question.Id.ToString());
            Call("PreviewQuestion", bare.Id.ToString());
            Assert.Equal(4, bare.Answers.Count);
            Assert.False(Container.QuestionMAVM.AdvancedMode);
            Call("PreviewQuestion", question.Id.ToString());
            Assert.True(Container.QuestionMAVM.AdvancedMode);
            int first = rows.FindIndex(r => r.Value == "A");
            tb.MainPage.Set("MainContainterViewModel.QuestionMAVM.MCMAAnswers." + first + ".AMPercentValue", "70");
            Call("QuestionMAVM.updateMAMC_AMPercentValue", rows[first].Key);
            Assert.Equal(70.0, question.Answers.First(a => a.DisplayValue == "A").PercentValue);

            ChooseType("QuestionMAVM", 3);
            Assert.Equal(QuestionType.ShortAnswer, question.QuestionType);
            tb.MainPage.Set("MainContainterViewModel.QuestionSTVM.STCorrectAnswer", "paris");
            Call("QuestionSTVM.AddTextAnswer");
            tb.MainPage.Set("MainContainterViewModel.QuestionSTVM.STCorrectAnswer", "Lutetia");
            Call("QuestionSTVM.AddTextAnswer");
            Call("QuestionSTVM.RemoveTextAnswer", "LUTETIA");
            Assert.Equal(new[] { "PARIS" }, question.Answers.Select(a => a.Answer));

            ChooseType("QuestionSTVM", 4);
            Assert.Equal(QuestionType.Numeric, question.QuestionType);
            Assert.NotNull(tb.MainPage.TrySet("MainContainterViewModel.QuestionNUVM.NuCorrectAnswer", "-3"));
            tb.MainPage.Set("MainContainterViewModel.QuestionNUVM.NuCorrectAnswer", "12.5");
            Call("QuestionNUVM.updateCorrectAnswerStr");
            tb.MainPage.Set("MainContainterViewModel.QuestionNUVM.NuErrorMargin", "0.5");
            Call("QuestionNUVM.updateErrorMarginStr");
            Assert.Equal(0.5, question.ErrorMargin);
            Assert.Equal("12.5", question.Answers[0].Answer);

            ChooseType("QuestionNUVM", 5);
            Assert.Equal(QuestionType.ConstructedResponse, question.QuestionType);
            ChooseType("QuestionCOVM", 6);
            Assert.Equal(QuestionType.Informative, question.QuestionType);
            Assert.Equal(0, question.Value);

            ChooseType("QuestionINVM", 1);
            Assert.NotNull(tb.MainPage.TrySet("MainContainterViewModel.QuestionMCVM.Title", " "));
            tb.MainPage.Set("MainContainterViewModel.QuestionMCVM.Title", "Capital of France");
            tb.MainPage.Set("MainContainterViewModel.QuestionMCVM.ExternalId", "Q-7");
            Call("QuestionMCVM.addTime");
            Call("QuestionMCVM.setQuestionPenalty", "25");
            Assert.Equal("Capital of France", question.Stem);
            Assert.Equal("Q-7", question.ExternalId);
            Assert.True(question.MaxTime.TotalSeconds > 30);
            Assert.Equal(25, question.Penalty);
        }
    }
}
