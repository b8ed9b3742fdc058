/*
 * Edits an informative question. Resetting its answers forces the definition's type to
 * Informative, sets its value to 0, and leaves a single "DOESNTAPPLY" placeholder answer. It then
 * refreshes the parent's preview list and marks the test not saved. Answers are reset only when
 * UpdateVMValues is asked to.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBQuestionINViewModel : TBQuestionViewModel
    {
        #region INITIALIZATION

        public TBQuestionINViewModel(TBMainContainerViewModel parent)
            : base(parent)
        {
            ChangeStringsLocalization(true);
        }

        #endregion

        #region GETTERS & SETTERS

        public void UpdateVMValues(FlowQuestionDefinition qdef, bool resetAnswers = false)
        {
            // The base always gets false, so the informative-specific reset below is the only one
            // that runs.
            base.UpdateVMValues(qdef, false);
            if (resetAnswers)
            {
                ResetQDefAnswers();
            }
        }

        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new System.Collections.Generic.List<FlowAnswer>();
            // The type is forced here, so a reset turns whatever definition is loaded into an
            // informative question with no score.
            _questionDefinition.QuestionType = garviNo.Cornerstone.Domain.Entities.QuestionType.Informative;
            _questionDefinition.Value = 0;

            FlowAnswer defAnswer = new FlowAnswer();
            defAnswer.DisplayValue = "DOESNTAPPLY";
            defAnswer.Answer = "DOESNTAPPLY";
            defAnswer.InternalId = "1";
            defAnswer.IsCorrect = false;
            defAnswer.PercentValue = 0;
            _questionDefinition.Answers.Add(defAnswer);

            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        #endregion

        #region ChangeLanguageMessages

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
        }
        #endregion 
    }
}
