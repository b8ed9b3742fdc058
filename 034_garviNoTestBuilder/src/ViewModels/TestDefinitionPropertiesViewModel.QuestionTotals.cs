using FlowDomain;
using System;

namespace garviNo.TestBuilder.ViewModels
{
    public partial class TestDefinitionPropertiesViewModel
    {
        /// <summary>
        /// The questions' total time (as FlowTestDefinition.GetTotalTime, whole seconds) and the sum
        /// of their values, for the definition last loaded by UpdateVMValues.
        /// </summary>
        private void getTotalQuestionsProps(out TimeSpan totalQuestionsTime, out double gradeTotal)
        {
            totalQuestionsTime = _testDefinition.GetTotalTime();
            gradeTotal = 0;
            foreach (FlowQuestionDefinition questionDefinition in _testDefinition.QuestionDefinitions)
            {
                gradeTotal += questionDefinition.Value;
            }
        }
    }
}
