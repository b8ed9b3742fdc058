/*
 * Edits a numeric-value question in the tag editor, building on TagQuestionViewModel.
 * QuestionValue parses the text, rejects bad input and normalizes accepted input in the current
 * culture, then writes it into the question definition and reports validity. The answer list is
 * replaced by a single placeholder entry.
 */
using System;
using System.Collections.Generic;
using garviNo.Flow.Services;
using IMessageRouter = garviNo.Cornerstone.Messaging.IMessageRouter;
using System.Globalization;
using garviNo.FlowUtils;
using FlowDomain;

namespace garviNo.Flow.ViewModels
{
    public class TagCOQuestionViewModel : TagQuestionViewModel
    {
        private string textValue;
        private string _questionValue = "1";
        private bool _validValue = true;

        /// <summary>
        /// Localizes silently once the base is built, so TextValue is filled before binding.
        /// </summary>
        public TagCOQuestionViewModel(TagEditorViewModel parent) : base(parent)
        {
            _parent = parent;
            ChangeStringsLocalization(true);
        }

        public string QuestionValue
        {
            get { return _questionValue; }
            // Parses with the current culture. On success it marks the value valid, stores the
            // normalized text and copies the number into the definition. Every failure marks it
            // invalid and throws an ArgumentException with a localized message.
            set 
            {
                try 
                {
                    double valueDouble = double.Parse(value, CultureInfo.CurrentCulture);
                    if (valueDouble < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        // This exception is not caught by the handlers below, so negative numbers
                        // propagate with their own message and the stored value stays unchanged.
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();
                    // Round-tripping normalizes the text. In a culture with a comma decimal
                    // separator, "1,50" becomes "1,5".
                    string doubleValue = valueDouble.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, doubleValue);
                    _updateQdefQuestionValue();
                }
                catch (ArgumentNullException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    _raiseIsValidChange();
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
            }
        }

        /// <summary>
        /// After the base loads the definition, its Value is fed back through QuestionValue, so the
        /// loaded number is checked and its validity reported like user input.
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition qdef, bool resetAnswers=false)
        {
            base.UpdateVMValues(qdef);
            QuestionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            if (resetAnswers)
            {
                ResetQDefAnswers();
            }
        }

        /// <summary>
        /// Replaces any answers with one placeholder entry, with internal id "1", marked incorrect
        /// and at 0 percent.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new System.Collections.Generic.List<FlowAnswer>();
            FlowAnswer a = new FlowAnswer();
            a.DisplayValue = "DOESNTAPPLY";
            a.Answer = "DOESNTAPPLY";
            a.InternalId = "1";
            a.IsCorrect = false;
            a.PercentValue = 0;
            _questionDefinition.Answers.Add(a);
        }

        /// <summary>
        /// Re-parses the already normalized text in the same culture, so this cannot fail after the
        /// setter's own parse succeeded.
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        public string TextValue
        {
            get { return textValue; }
            set { SetProperty(ref textValue, value); }
        }

        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            TextValue = rm.GetString("tag_qprops_value");
        }

        public override void Close()
        {
        }
    }
}
