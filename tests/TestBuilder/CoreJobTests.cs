/*
 * Checks that starting a new test while the current one has an added question first asks for
 * confirmation, keeps both questions until the popup is accepted, and then leaves a single
 * multiple-choice question.
 */
using System.Linq;
using garviNo.Cornerstone.Domain.Entities;
using Xunit;

namespace Tests.TestBuilder
{
    [Collection("TestBuilder")]
    public class CoreJobTests
    {
        /// <summary>
        /// Every test class in the "TestBuilder" collection uses the same started builder, so its
        /// state carries from one test to the next.
        /// </summary>
        private readonly CoreTestBuilder tb = CoreTestBuilder.Started;

        [Fact]
        public void NewTestAsksBeforeDroppingUnsavedQuestions()
        {
            tb.NewTest();
            tb.MainPage.Call("MainContainterViewModel.AddQuestion");
            // A new test starts with one question, so one AddQuestion brings the count to 2.
            Assert.Equal(2, tb.Controller.GetTestDefinition().QuestionDefinitions.Count);

            tb.MainPage.Call("NewTestClick");

            Assert.True(tb.Main.PopupViewModel.Show);
            Assert.Equal(2, tb.Controller.GetTestDefinition().QuestionDefinitions.Count);
            tb.MainPage.Call("PopupViewModel.ClickAcceptButton");
            var question = tb.Controller.GetTestDefinition().QuestionDefinitions.Single();
            Assert.Equal(QuestionType.MultipleChoice, question.QuestionType);
            Assert.Single(tb.Main.MainContainterViewModel._questionVMList);
        }
    }
}
