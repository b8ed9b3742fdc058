/*
 * Edit model for informative questions. It reuses the base question editor and can turn the
 * current definition into an informative question whose only answer is a fixed "DOESNTAPPLY" entry
 * with internal id "1", value 0 and percent 0.
 */
using System.Collections.Generic;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;

namespace garviNo.Flow.ViewModels
{
    public class EditINQuestionViewModel : EditQuestionViewModel
    {
        public EditINQuestionViewModel(EditEditorViewModel parent) : base(parent)
        {
            // Loads the localized strings silently while the object is being built.
            ChangeStringsLocalization(true);
        }

        public void UpdateVMValues(FlowQuestionDefinition qdef, bool resetAnswers = false)
        {
            base.UpdateVMValues(qdef);
            if (resetAnswers)
            {
                // Runs after the base update, so the reset is the last change made to the
                // definition.
                ResetQDefAnswers();
            }
        }

        public override void ResetQDefAnswers()
        {
            // Replaces the answer list instead of clearing it, so every earlier answer is dropped
            // from the definition.
            _questionDefinition.Answers = new List<FlowAnswer>();
            _questionDefinition.QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType.Informative;
            _questionDefinition.Value = 0;
            var ans = new FlowAnswer()
            {
                DisplayValue = "DOESNTAPPLY",
                Answer = "DOESNTAPPLY",
                InternalId = "1",
                IsCorrect = false,
                PercentValue = 0
            };
            _questionDefinition.Answers.Add(ans);
        }

        // We need to override ChangeStringsLocalization() in each ViewModel
        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
        }
    }
}
