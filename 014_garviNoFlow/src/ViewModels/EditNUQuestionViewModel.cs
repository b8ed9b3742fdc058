using garviNo.Cornerstone.Domain.Entities;
using garviNo.Flow.Messages;
using FlowDomain;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.Messaging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text;

namespace garviNo.Flow.ViewModels
{
  /// <summary>
  /// View model for numeric-answer questions; numbers are shown in the current culture but the
  /// stored correct answer is kept in invariant culture.
  /// </summary>
  public class EditNUQuestionViewModel : EditQuestionViewModel
  {
    private bool _IsTouchMode;

    #region Decralations
    private string textValue;
    private string textPenalty;
    private string textAnswer;
    #endregion
    /// <summary>
    /// Display strings start as "0" and "1" and are overwritten from the question definition by
    /// UpdateVMValues.
    /// </summary>
    private string _nuCorrectAnswer = "0";
    private string _nuErrorMargin = "0";
    private string _penalty = "0";
    /// <summary>
    /// NOTE: THESE VALUES SHOULD NEVER CHANGE. They just need to match the default
    /// values on the server. These values then match the 'Q_Penalty' column on
    /// the 'FLOW_Question' table in the database. If them these values don't match
    /// the question penalties from the server it will reset the penalty to 0. (We 
    /// cannot guarantee that the required penalty values will be one of these or 
    /// manifested into the system.
    /// </summary>
    public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
    private bool _validValue = true;
    private bool _validNUAnswer = true;
    private bool _validNUMargin = true;
    private string _questionValue = "1";

    public EditNUQuestionViewModel(EditEditorViewModel parent)
        : base(parent)
    {
      IsTouchMode = _touch;

      ChangeStringsLocalization(true);
    }
    public string NuCorrectAnswer
    {
      get
      {
        return _nuCorrectAnswer;
      }

      set
      {

        try
        {
          // A null, malformed or out-of-range entry throws here, so the invalid flag is set before
          // the ArgumentException reaches the binding.
          double tryD = double.Parse(value, CultureInfo.CurrentCulture);
          _validNUAnswer = true;
          _raiseIsValidChange();
          // Round-trips the parsed number so the shown text is normalized, e.g. "1.50" becomes
          // "1.5" under an en-US culture.
          var correctedNum = tryD.ToString(CultureInfo.CurrentCulture);
          SetProperty(ref _nuCorrectAnswer, correctedNum);
          // Assumes Answers[0] exists and is a TeachingSessionQuestionAnswer; UpdateVMValues with
          // resetAnswers or a loaded definition supplies it.
          _updateQdefCorrectAnswer();
        }
        catch (System.Exception e)
        {
          _validNUAnswer = false;
          _raiseIsValidChange();
          throw new System.ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
        }

      }
    }

    public string NuErrorMargin
    {
      get
      {
        return _nuErrorMargin;
      }

      set
      {
        try
        {
          // Same parse rule as the correct answer; a negative margin is not rejected here.
          double tryD = double.Parse(value, CultureInfo.CurrentCulture);
          _validNUMargin = true;
          _raiseIsValidChange();
          var correctedNum = tryD.ToString(CultureInfo.CurrentCulture);
          SetProperty(ref _nuErrorMargin, correctedNum);

          // The margin is written to the definition as a double, so only the display string
          // depends on the culture.
          _updateQdefErrorMargin();
        }
        catch (System.Exception e)
        {
          _validNUMargin = false;
          _raiseIsValidChange();
          throw new System.ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
        }
      }
    }

    public string Penalty
    {
      get
      {
        // The stored value has no percent sign; the sign is added only for display.
        return _penalty + "%";
      }
      set
      {
        // The value must parse as a current-culture number or _updateQdefPenalty throws after the
        // field has already changed.
        SetProperty(ref _penalty, value);
        _updateQdefPenalty();
      }
    }

    public bool IsTouchMode
    {
      get { return _IsTouchMode; }
      set
      {
        SetProperty(ref _IsTouchMode, value);
      }
    }

    public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
    {
      get
      {
        // Reading QuestionPenalties again inside the lock creates a new iterator object, so the
        // lock is taken on a different instance each time.
        lock (QuestionPenalties)
        {
          foreach (KeyValuePair<string, int> penalty in _questionPenalties)
            yield return penalty;
        }
      }
    }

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
          double tryD = double.Parse(value, CultureInfo.CurrentCulture);
          // Only negative values are rejected; zero points is allowed.
          if (tryD < 0)
          {
            _validValue = false;
            _raiseIsValidChange();
            throw new System.ArgumentException(rm.GetString("qvm_error_numbers"));
          }
          _validValue = true;
          _raiseIsValidChange();
          var correctedNum = tryD.ToString(CultureInfo.CurrentCulture);
          SetProperty(ref _questionValue, correctedNum);
          _updateQdefQuestionValue();
        }
        catch (ArgumentNullException e)
        {
          _validValue = false;
          _raiseIsValidChange();
          throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
        }
        catch (FormatException e)
        {
          _validValue = false;
          _raiseIsValidChange();
          throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
        }
        catch (OverflowException e)
        {
          _validValue = false;
          _raiseIsValidChange();
          throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
        }
      }
    }   

   
    /// <summary>
    /// Update the VM properly given a new question def.
    /// </summary>
    /// <param name="questionDefinition"></param>
    /// <param name="resetAnswers">set true if question answers in presentation need to be set back to default values</param>
    public void UpdateVMValues(FlowQuestionDefinition questionDefinition, bool resetAnswers = false)
    {
      if (questionDefinition == null)
        return;

      // The base call stores the definition in _questionDefinition, which the rest of this method
      // reads.
      base.UpdateVMValues(questionDefinition);

      if (resetAnswers)
      {
        // Resetting before the fields are read makes the correct answer below show "0".
        ResetQDefAnswers();
      }

      // Fields are set directly rather than through the setters, so loading does not write back to
      // the definition or raise validity changes.
      _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
      RaisePropertyChanged("Penalty");
      //Decimal Localization
      _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);          
      RaisePropertyChanged("QuestionValue");

      // Local copies of the answers are only in some templates of FQD, so some of them
      // may still be null - we want to ignore it.
      if (_questionDefinition.Answers != null && _questionDefinition.Answers.Count == 1)
      {
        // A single answer is expected for numeric questions; with any other count the previous
        // display value is kept.
        _nuCorrectAnswer = _questionDefinition.Answers[0].Answer;
        if (!String.IsNullOrWhiteSpace(_nuCorrectAnswer))
        {
          // The stored answer is in invariant culture, e.g. "2.5" shows as "2,5" under a
          // comma-decimal culture.
          _nuCorrectAnswer = (Double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture)).ToString(CultureInfo.CurrentCulture);
        }        
      }
      RaisePropertyChanged("NuCorrectAnswer");

      //Decimal Localization
      _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
      RaisePropertyChanged("NuErrorMargin");
    }

    /// <summary>
    /// Check the validity of the question, e.g. all values are in bounds. This
    /// does NOT perform correctness on time, etc. (e.g. if you've added 5 true/false
    /// answers, etc), that is done elsewhere.
    /// </summary>
    public bool IsValid
    {
      get
      {
        // All four flags must hold; each is cleared by a failed setter and restored by the next
        // good entry.
        return _validValue && _validTime && _validNUAnswer && _validNUMargin;
      }
    }

    public void setQuestionPenalty(string selectedPenalty)
    {
      Penalty = selectedPenalty;
    }

    /// <summary>
    /// Bring back to default values, e.g. empty strings.
    /// </summary>
    public virtual void ResetQDefAnswers()
    {
      // Replaces the whole list with one correct answer, so any previous answers are dropped.
      _questionDefinition.Answers = new List<FlowAnswer>();
      var correctAnswer = new FlowAnswer();
      //Decimal Localization
      correctAnswer.DisplayValue = "0";
      // Stored as "0", which reads the same in every culture.
      correctAnswer.Answer = "0";
      correctAnswer.InternalId = "1";
      correctAnswer.IsCorrect = true;
      correctAnswer.PercentValue = 0;
      _questionDefinition.Answers.Add(correctAnswer);
    }

    #region "private members"

    /// <summary>
    /// Parses the current-culture string, so a culture change between set and write would break
    /// this parse.
    /// </summary>
    private void _updateQdefPenalty()
    {
      //Decimal Localization
      _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
    }

    private void _updateQdefQuestionValue()
    {
      //Decimal Localization
      _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Converts the current-culture display text back to invariant form, e.g. "2,5" becomes "2.5"
    /// under a comma-decimal culture.
    /// </summary>
    private void _updateQdefCorrectAnswer()
    {
      //Decimal Localization
      _questionDefinition.Answers[0].Answer = 
          (Double.Parse(_nuCorrectAnswer, CultureInfo.CurrentCulture)).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Updates the error margin on the question defintion.
    /// </summary>
    private void _updateQdefErrorMargin()
    {
      //Decimal Localization
      _questionDefinition.ErrorMargin = double.Parse(_nuErrorMargin, CultureInfo.CurrentCulture);            
    }

        #endregion

        #region Localized Strings

        public string TextValue
        {
            get { return textValue; }
            set
            {
                SetProperty(ref textValue, value);
            }
        }
        public string TextPenalty
        {
            get { return textPenalty; }
            set
            {
                SetProperty(ref textPenalty, value);
            }
        }
        public string TextAnswer
        {
            get { return textAnswer; }
            set
            {
                SetProperty(ref textAnswer, value);
            }
        }        
        #endregion

        #region Decimal Localization
        /// <summary>
        /// Set the string properly for localization.
        /// </summary>
        public void updateCorrectAnswerStr() {

            if(_questionDefinition != null)
            {
          // An empty or missing answer list leaves an empty display string, which is skipped by
          // the parse below.
          _nuCorrectAnswer = _questionDefinition.Answers != null && _questionDefinition.Answers.Count > 0 ? _questionDefinition.Answers[0].Answer : string.Empty;

                if (!string.IsNullOrWhiteSpace(_nuCorrectAnswer))
                {
                    _nuCorrectAnswer = (Double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture)).ToString(CultureInfo.CurrentCulture);
                }  
            }
            RaisePropertyChanged("NuCorrectAnswer");
        }

        /// <summary>
        /// Set the string properly for localization.
        /// </summary>
        public void updateErrorMarginStr()
        {
            if (_questionDefinition != null)
            {
                _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged("NuErrorMargin");
            }
        }
        #endregion

        #region Language Handlers

        /// <summary>
        /// We're changing languages from the settings page - set the internal string that contains
        /// all the strings we'll display on this page.
        /// </summary>
        /// <param name="msg"></param>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            // The base handler is overridden, so ChangeStringsLocalization is called only once,
            // through the override.
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Handle changing the strings for localization if necessary.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // The base refreshes the shared labels and question types first; this adds the numeric
            // labels and reformats numbers for the new culture.
            base.ChangeStringsLocalization(silentChange);
            TextValue = rm.GetString("tag_qprops_value");
            TextPenalty = rm.GetString("tag_qprops_penalty");
            TextAnswer = rm.GetString("tag_qprops_answer");

            // Reformatting is needed because the decimal separator may differ in the new language.
            updateCorrectAnswerStr();
            updateErrorMarginStr();
        }
        #endregion
    }
}
