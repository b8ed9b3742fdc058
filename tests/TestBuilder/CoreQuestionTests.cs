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

        /// <summary>As the page's type selector does: the type's label from the editor's list.</summary>
        private void ChooseType(TBQuestionViewModel editor, int typeValue)
        {
            editor.setQuestionType(editor.QuestionTypes.First(t => t.Value == typeValue).Key);
        }

        [Fact]
        public void QuestionsAreAddedMovedPreviewedAndRemoved()
        {
            tb.NewTest();
            Container.AddQuestion();
            Container.AddQuestion();
            Assert.Equal(new[] { "Question 1", "Question 2", "Question 3" }, Questions.Select(q => q.Stem));
            Assert.Equal(Questions[2].Id.ToString(), Container.PreviewedQuestionViewModel.QuestionGuid);

            Container.ChangeQuestionOrder(Questions[2].Id + "&0");
            Assert.Equal(new[] { "Question 3", "Question 1", "Question 2" }, Questions.Select(q => q.Stem));
            Assert.Equal(new[] { 0, 1, 2 }, Questions.Select(q => q.QuestionOrder));

            string secondId = Questions[1].Id.ToString();
            Container.PreviewQuestion(secondId);
            Assert.Equal(secondId, Container.PreviewedQuestionViewModel.QuestionGuid);

            Container.QuestionVMList.First(q => q.QuestionGuid == secondId).IsSelected = true;
            Container.RemoveQuestion();
            Assert.Equal(new[] { "Question 3", "Question 2" }, Questions.Select(q => q.Stem));
            Assert.Equal(Questions[0].Id.ToString(), Container.PreviewedQuestionViewModel.QuestionGuid);
        }

        [Fact]
        public void EachQuestionTypeIsEdited()
        {
            tb.NewTest();
            FlowQuestionDefinition question = Questions[0];

            ChooseType(Container.QuestionMCVM, 0);
            Assert.Equal(QuestionType.TrueFalse, question.QuestionType);
            TBQuestionTFViewModel tf = Container.QuestionTFVM;
            tf.setTFCorrectAnswer(tf.QuestionPossibleAnswersTF.First(a => a.Value == 2).Key);
            Assert.Equal(new[] { false, true }, question.Answers.Select(a => a.IsCorrect));

            ChooseType(tf, 1);
            Assert.Equal(QuestionType.MultipleChoice, question.QuestionType);
            TBQuestionMCViewModel mc = Container.QuestionMCVM;
            mc.setAnswersNumber("5");
            mc.setMCCorrectAnswer("C");
            Assert.Equal(5, question.Answers.Count);
            Assert.Equal("C", question.GetCorrectAnserwsLabel());

            ChooseType(mc, 2);
            Assert.Equal(QuestionType.MultipleSelect, question.QuestionType);
            TBQuestionMAViewModel ma = Container.QuestionMAVM;
            ma.PartialCredit = true;
            ma.setPartialCredit();
            foreach (MAMCAnswerViewModel row in ma.MCMAAnswers.Where(r => r.Value == "A" || r.Value == "C").ToList())
            {
                row.IsCorrect = true;
                ma.updateMACorrectAnswer(row.Key);
            }
            Assert.True(question.AllowPartialCredit);
            Assert.Equal("AC", question.GetCorrectAnserwsLabel());

            ChooseType(ma, 3);
            Assert.Equal(QuestionType.ShortAnswer, question.QuestionType);
            TBQuestionSTViewModel st = Container.QuestionSTVM;
            st.STCorrectAnswer = "paris";
            st.AddTextAnswer();
            st.STCorrectAnswer = "Lutetia";
            st.AddTextAnswer();
            st.RemoveTextAnswer("LUTETIA");
            Assert.Equal(new[] { "PARIS" }, question.Answers.Select(a => a.Answer));

            ChooseType(st, 4);
            Assert.Equal(QuestionType.Numeric, question.QuestionType);
            TBQuestionNUViewModel nu = Container.QuestionNUVM;
            nu.NuCorrectAnswer = "12.5";
            nu.updateCorrectAnswerStr();
            nu.NuErrorMargin = "0.5";
            nu.updateErrorMarginStr();
            Assert.Equal(0.5, question.ErrorMargin);
            Assert.Equal("12.5", question.Answers[0].Answer);

            ChooseType(nu, 5);
            Assert.Equal(QuestionType.ConstructedResponse, question.QuestionType);
            ChooseType(Container.QuestionCOVM, 6);
            Assert.Equal(QuestionType.Informative, question.QuestionType);
            Assert.Equal(0, question.Value);

            ChooseType(Container.QuestionINVM, 1);
            mc.Title = "Capital of France";
            mc.ExternalId = "Q-7";
            mc.addTime();
            mc.setQuestionPenalty("25");
            Assert.Equal("Capital of France", question.Stem);
            Assert.Equal("Q-7", question.ExternalId);
            Assert.True(question.MaxTime.TotalSeconds > 30);
            Assert.Equal(25, question.Penalty);
        }
    }
}
