/*
 * Edits the numeric Value of a constructed-response question definition through a text property,
 * and can replace the definition's answers with one placeholder answer. UpdateVMValues runs the
 * base update first, then routes the definition's stored Value through the QuestionValue setter.
 * That setter parses the text in the current culture, rejects negative or unparseable text with a
 * localized ArgumentException, and writes accepted numbers back to the definition. Each accepted
 * or rejected input updates _validValue and raises the validity change before the setter returns
 * or throws.
 */
using garviNo.Cornerstone.Domain.Entities;
using garviNo.Cornerstone.Messaging;
using garviNo.Flow.Messages;
using garviNo.FlowUtils;
using garviNo.FlowUtils.messages;
using FlowDomain;
using System.Collections.Generic;

using System;
using System.Text;

using System.Globalization;
using System.Runtime.Serialization.Formatters;

namespace garviNo.Flow.ViewModels
{
    public class EditCOQuestionViewModel : EditQuestionViewModel
    {

        private bool _IsTouchMode;
        private bool _validValue = true;

        /// <summary>
        /// Copies the inherited _touch flag into IsTouchMode and sets the label text with
        /// silentChange true.
        /// </summary>
        public EditCOQuestionViewModel(EditEditorViewModel parent)
            : base(parent)
        {
            IsTouchMode = _touch;
            _parent = parent;
            ChangeStringsLocalization(true);
        }

        public bool IsTouchMode
        {
            get { return _IsTouchMode; }
            set { SetProperty(ref _IsTouchMode, value); }
        }

        public void UpdateVMValues(FlowDomain.FlowQuestionDefinition qdef, bool resetAnswers = false)
        {
            base.UpdateVMValues(qdef);

            // A negative stored Value makes this assignment throw.
            QuestionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);

            // True when the parent editor changes the question type through
            // UpdateQdefQuestionType.
            if (resetAnswers){
                ResetQDefAnswers();
            }
        }

        /// <summary>
        /// Assigns a new list rather than clearing the old one, then adds one answer that is not
        /// correct and is worth 0 percent.
        /// </summary>
        public override void ResetQDefAnswers()
        {
            _questionDefinition.Answers = new List<FlowAnswer>();
            FlowAnswer fa = new FlowAnswer() { 
                DisplayValue = "DOESNTAPPLY", 
                Answer = "DOESNTAPPLY", 
                InternalId = "1", 
                IsCorrect = false, 
                PercentValue = 0.00 
            };
            _questionDefinition.Answers.Add(fa);
        }

        /// <summary>
        /// Only called after the setter has stored a string it produced itself, so this parse
        /// receives text that already parsed in the same culture.
        /// </summary>
        void _updateQdefQuestionValue()
        {
            _questionDefinition.Value = Double.Parse(_questionValue, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Starts as "1" until UpdateVMValues loads the definition's Value.
        /// </summary>
        private string _questionValue = "1";

        public string QuestionValue
        {
            get
            {
                return _questionValue;
            }

            set
            {
                try
                {
                    double num = Double.Parse(value, CultureInfo.CurrentCulture);
                    // The ArgumentException thrown here is not one of the caught types, so it
                    // reaches the caller; _questionValue and the definition keep their previous
                    // values.
                    if ( num < 0)
                    {
                        _validValue = false;
                        _raiseIsValidChange();
                        throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                    }
                    _validValue = true;
                    _raiseIsValidChange();
                    // Normalizes the text: in en-US, "2.50" is stored as "2.5".
                    string val = num.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, val);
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

        private string textValue;

        public string TextValue
        {
            get { return textValue; }
            set { SetProperty(ref textValue, value);}
        }

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }
        /// <summary>
        /// Base strings first, then this view model's own label.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);

            TextValue = rm.GetString("tag_qprops_value");
        }
        /// <summary>
        /// Empty: closing needs no work here.
        /// </summary>
        public override void Close()
        {
        }
    }
}
