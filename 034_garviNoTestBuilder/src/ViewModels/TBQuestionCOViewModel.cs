/*
 * Edits a question whose only editable property is a non-negative numeric value, with a single
 * fixed placeholder answer. Every valid value entered is normalized in the current culture,
 * written back to the question definition, and shown in the parent's preview list, and the test is
 * marked not saved. Invalid input clears the value-validity flag and throws an ArgumentException
 * with a localized message. IsValid combines that flag with the time flag from the base class.
 */
using System;
using System.Globalization;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using Spinnaker.Core;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBQuestionCOViewModel : TBQuestionViewModel
    {
        #region INITIALIZATION

        public TBQuestionCOViewModel(TBMainContainerViewModel parent)
            : base(parent)
        {
            // Passing true makes the localization a silent change; TextValue is still filled in,
            // so the label is present from construction onward.
            ChangeStringsLocalization(true);
        }

        #endregion

        #region GETTERS & SETTERS

        /// <summary>
        /// Kept as text in the current culture's format; it is what _updateQdefQuestionValue parses
        /// back into the definition.
        /// </summary>
        private string _questionValue = "1";

        public string QuestionValue
        {
            get { return _questionValue; }
            // Negative numbers and text that is null, malformed or overflowing all set the value
            // invalid and throw. Only a valid number is stored. For example, "2.50" in a culture
            // whose decimal separator is a period becomes 2.5 and is stored as "2.5".
            set
            {
                // Validate as double;
                try
                {
                    double doubleValue = double.Parse(value, CultureInfo.CurrentCulture);
                    if (doubleValue < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        // This ArgumentException is not caught by the handlers below, so it
                        // reaches the caller with the negative-number message.
                        throw new System.ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();

                    // Storing the number re-formatted, rather than the raw input, keeps the string
                    // round-trippable by the parse in _updateQdefQuestionValue.
                    string parsedValueStr = doubleValue.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, parsedValueStr);
                    _updateQdefQuestionValue();
                }
                catch (ArgumentNullException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException) {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new System.ArgumentException(rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }

        private bool _validValue = true;

        public bool IsValid
        {
            get
            {
                return _validTime && _validValue;
            }
        }

        /// <summary>
        /// Assigning through the QuestionValue setter re-validates the stored value and writes it
        /// back, which also refreshes the parent list and marks the test not saved. The base call
        /// always gets false, so any answer reset happens here, after the value is set.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition qdef, bool resetAnswers = false)
        {
            base.UpdateVMValues(qdef, false);

            QuestionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);

            if (resetAnswers)
            {
                ResetQDefAnswers();
            }
        }

        /// <summary>
        /// Replaces every existing answer with one "DOESNTAPPLY" placeholder that has id "1", is
        /// not correct and is worth 0 percent.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new System.Collections.Generic.List<FlowAnswer>();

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

        /// <summary>
        /// Parses the stored string with the same culture it was formatted in, so the definition
        /// gets the validated number.
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);

            _parent.RefreshPreviewedQuestionOnList();
            _mainController.SetNotSaved();
        }

        #region Translations

        private string textValue;
        public string TextValue
        {
            get
            {
                return textValue;
            }
            set
            {
                SetProperty(ref textValue, value);
            }
        }

        #endregion

        #endregion


        #region ChangeLanguageMessages

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);

            // TRANSLATIONS
            TextValue = rm.GetString("main_qprops_value");
        }
        #endregion
    }
}
