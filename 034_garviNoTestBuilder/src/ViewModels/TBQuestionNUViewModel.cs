/*
 * Two property view models let a user edit a numeric question and a short-text question, each
 * backed by the _questionDefinition that both classes read and write. Edits flow through property
 * setters, which parse or clean the text, store a normalised string in a backing field, then copy
 * the typed value into the definition, refresh the parent's preview list and mark the document
 * unsaved through _mainController. Loading runs the other way: UpdateVMValues writes the backing
 * fields directly and raises change notifications, so no setter side effects fire. Numbers are
 * shown in the current culture, while the numeric correct answer is stored as invariant-culture
 * text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;                                // Para poder convertir CulruteInfo a string
using System.Linq;
using System.Text;
using FlowDomain;

namespace garviNo.TestBuilder.ViewModels
{
    /// <summary>
    /// ViewModel de Properties correspondiente a Numeric
    /// </summary>
    public class TBQuestionNUViewModel : TBQuestionViewModel
    {
        #region Textos auxiliares

        /// <summary>
        /// Label texts for the view; ChangeStringsLocalization fills them from the resource
        /// manager.
        /// </summary>
        private string textValue;
        public string TextValue
        {
            get { return this.textValue; }
            set
            {
                this.SetProperty(ref this.textValue, value);
            }
        }

        private string textPenalty;
        public string TextPenalty
        {
            get { return this.textPenalty; }
            set
            {
                this.SetProperty(ref this.textPenalty, value);
            }
        }

        private string textAnswer;
        public string TextAnswer
        {
            get { return this.textAnswer; }
            set
            {
                this.SetProperty(ref this.textAnswer, value);
            }
        }


        #endregion Textos auxiliares

        /// <summary>
        /// Holds the correct answer as current-culture text. The definition keeps the same number
        /// as invariant-culture text in Answers[0].Answer.
        /// </summary>
        private string _nuCorrectAnswer = "0";
        public string NuCorrectAnswer
        {
            get { return this._nuCorrectAnswer; }
            set
            {
                try
                {
                    // Round-tripping through double normalises the input, so under en-US "1.50" is
                    // stored and shown as "1.5".
                    double dbl = double.Parse(value, CultureInfo.CurrentCulture);                                       // Si no puedo parsear, termino en las execeiont de abajo
                    // A negative number clears _validValue, the flag IsValid checks, and throws an
                    // ArgumentException. That exception is not caught by the catch clauses below,
                    // because none of them matches ArgumentException itself, so the
                    // "qvm_error_numbers" message reaches the caller.
                    if (dbl < 0)
                    {
                        _validValue = false;
                        this._raiseIsValidChange();
                        throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("qvm_error_numbers"));
                    }
                    else
                    {
                        _validValue = true;
                        this._raiseIsValidChange();

                        string str = dbl.ToString(CultureInfo.CurrentCulture);
                        SetProperty(ref _nuCorrectAnswer, str);
                        // This writes Answers[0], so the definition must already hold at least one
                        // answer, as ResetQDefAnswers guarantees.
                        _updateQdefCorrectAnswer();
                    }
                }
                catch (ArgumentNullException)
                {
                    // Null, unparsable and overflowing input all end up as the same
                    // ArgumentException with the numeric-validation message, after the validity
                    // flag is cleared.
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }

        private string _nuErrorMargin = "0";
        /// <summary>
        /// The error margin has no sign check, so any parsable number, including a negative one, is
        /// accepted and normalised through double like the correct answer.
        /// </summary>
        public string NuErrorMargin
        {
            get { return this._nuErrorMargin; }
            set
            {
                try
                {
                    double dbl = double.Parse(value, CultureInfo.CurrentCulture);

                    _validNUMargin = true;
                    this._raiseIsValidChange();

                    string str = dbl.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _nuErrorMargin, str);
                    _updateQdefErrorMargin();
                }
                catch (Exception)
                {
                    // This catch covers everything in the try block, including failures from
                    // SetProperty or _updateQdefErrorMargin, so any such failure is reported as an
                    // invalid margin.
                    _validNUMargin = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_nu_validation_answer"));
                }
            }
        }                     // Parsear como únicamente numérica

        private string _penalty = "0";
        public string Penalty
        {
            // The getter appends "%"; the setter strips a trailing "%" from a written-back display
            // value before _updateQdefPenalty parses it.
            get { return this._penalty + "%"; }
            set
            {
                // A null value is stored as null, and any text that is not numeric once the '%' is
                // trimmed makes _updateQdefPenalty throw from double.Parse after _penalty has
                // already changed.
                SetProperty(ref _penalty, value != null ? value.TrimEnd('%') : value);
                _updateQdefPenalty();
            }
        }
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = garviNo.FlowUtils.Services.EnumerationUtils.QuestionPenalties;
        /// <summary>
        /// Yields each pair from _questionPenalties lazily, so a binding sees the items only as it
        /// enumerates them.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties { get { lock (QuestionPenalties) { foreach (var penalty in _questionPenalties) yield return penalty; } } }

        private bool _validValue = true;            // Control del valor de la pregunta: no puede ser negativo
        private string _questionValue = "1";
        public string QuestionValue
        {
            get { return this._questionValue; }
            set
            {
                // There is no try block here: null or non-numeric input lets the parse exception
                // escape unchanged and leaves _validValue as it was. The short-text class wraps
                // the same steps.
                double dbl = double.Parse(value, CultureInfo.CurrentCulture);
                if (dbl < 0)
                {
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("qvm_error_numbers"));
                }
                else
                {
                    _validValue = true;
                    this._raiseIsValidChange();

                    string str = dbl.ToString(CultureInfo.CurrentCulture);
                    SetProperty(ref _questionValue, str);
                    _updateQdefQuestionValue();
                }
            }
        }

        public TBQuestionNUViewModel(TBMainContainerViewModel parent)
            : base(parent)
        {
            // Passes true for silentChange on first construction; later language changes pass
            // false through HandleChangeLanguageMessage.
            this.ChangeStringsLocalization(true);
        }

        //--------------------------------------------------------------------//
        //  IsValid
        //--------------------------------------------------------------------//

        #region IsValid

        private bool _validNUAnswer = true;         // Control de la respuesta correcta
        private bool _validNUMargin = true;          // Control del valor del margen de error de la respuesta
        public bool IsValid
        {
            get
            {
                // _validTime comes from the base class. The numeric class adds the value,
                // correct-answer and margin flags, and all four must be true.
                Boolean isvalid = this._validTime && this._validValue && this._validNUAnswer && this._validNUMargin;
                return isvalid;
            }
        }

        #endregion IsValid

        //--------------------------------------------------------------------//
        //  Métodos públicos de inicialización y gestión de valores
        //--------------------------------------------------------------------//

        #region Métodos

        /// <summary>
        /// Carga los datos de la definición de la pregunta desde el FlowQuestionDefinition
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, Boolean resetAnswers = false)
        {
            // A null definition leaves every field and the current definition untouched.
            if (questionDefinition == null) return;

            // The lines below read _questionDefinition rather than the parameter, so they rely on
            // this base call having stored it. False is passed so any reset is done here, by this
            // class's own ResetQDefAnswers.
            base.UpdateVMValues(questionDefinition, false);

            // The reset runs before the answers are read, so after a reset the single-answer
            // branch below picks up the "0" default.
            if (resetAnswers == true)
            {
                this.ResetQDefAnswers();
            }

            // Penalty
            _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
            // The notification makes the view call the getter again, which appends "%", for
            // example 25 becomes "25%". No validation or SetNotSaved runs.
            RaisePropertyChanged("Penalty");

            // QuestionValue
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");

            // Correct value
            if (_questionDefinition.Answers != null && _questionDefinition.Answers.Count == 1)
            {
                // The answer is loaded only when there is exactly one; with zero or several
                // answers, _nuCorrectAnswer keeps whatever it held before.
                _nuCorrectAnswer = _questionDefinition.Answers[0].Answer;
                // The stored text is parsed as invariant culture and shown in the current culture:
                // "2.5" becomes "2,5" under es-ES. Blank text stays as it is, and non-numeric text
                // throws FormatException.
                if (!string.IsNullOrWhiteSpace(_nuCorrectAnswer))
                    _nuCorrectAnswer = double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            }
            // Raised even when the answer was not reloaded, so the view re-reads the current
            // field.
            RaisePropertyChanged("NuCorrectAnswer");

            // Error Margin
            _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
            // The margin is formatted straight from the stored double, so no invariant-culture
            // parse is needed here.
            RaisePropertyChanged("NuErrorMargin");
        }

        /// <summary>
        /// Actualiza la penalty seleccionada.
        /// </summary>
        /// <param name="selectedPenalty"></param>
        public void setQuestionPenalty(string selectedPenalty)
        {
            // Routes through the Penalty setter, so the "%" trimming, parsing and SetNotSaved all
            // apply.
            Penalty = selectedPenalty;
        }

        public override void ResetQDefAnswers()
        {
            // Replaces the answer list with one correct answer of "0", which keeps the Answers[0]
            // access in _updateQdefCorrectAnswer valid.
            _questionDefinition.Answers = new List<FlowAnswer>();
            FlowAnswer answer = new FlowAnswer();
            answer.DisplayValue = "0";
            answer.Answer = "0";
            answer.InternalId = "1";
            answer.IsCorrect = true;
            // PercentValue is 0 here, whereas short-text answers are added with 100.
            answer.PercentValue = 0;


            _questionDefinition.Answers.Add(answer);
            // Refreshes the parent's preview list and marks the document unsaved, as every
            // definition write in this class does.
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();
            TBQuestionViewModel._mainController.SetNotSaved();
        }


        #region Métodos privados

        /// <summary>
        /// Actualizar la penalty de la pregunta
        /// </summary>
        private void _updateQdefPenalty()
        {
            // Parses the already trimmed penalty text in the current culture. This step marks the
            // document unsaved but does not refresh the preview list.
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar el valor de la pregunta
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            // Parses back the string QuestionValue just normalised in the same culture, so this
            // parse cannot fail after a successful setter parse.
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();   // Para refrescar la visualización de la pregunta en la lista inferior --> Cambia Value (correspondiente al QuestionValue)
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar la respuesta correcta de la pregunta (NU)
        /// </summary>
        private void _updateQdefCorrectAnswer()
        {
            // Converts from display culture to invariant text for storage: under es-ES "1,5"
            // becomes 1.5 and is stored as "1.5". UpdateVMValues and updateCorrectAnswerStr
            // reverse this.
            _questionDefinition.Answers[0].Answer = double.Parse(_nuCorrectAnswer, CultureInfo.CurrentCulture).ToString(CultureInfo.InvariantCulture);
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();   // Para refrescar la visualización de la pregunta en la lista inferior --> Cambia Value (correspondiente al CorrectAnswer)
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar el margen de error de la pregunta (NU)
        /// </summary>
        private void _updateQdefErrorMargin()
        {
            // Copies the parsed margin into the definition's ErrorMargin.
            _questionDefinition.ErrorMargin = double.Parse(_nuErrorMargin, CultureInfo.CurrentCulture);
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();   // Para refrescar la visualización de la pregunta en la lista inferior --> Cambia Value (correspondiente al Margin)
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        #endregion Métodos privados

        #endregion Métodos

        #region HandleChangeLanguageMessage
        /// <summary>
        /// A language change reloads the labels and reformats the numbers, with silentChange false.
        /// </summary>
        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization(false);
        }
        #endregion HandleChangeLanguageMessage

        public void updateCorrectAnswerStr()
        {
            if (_questionDefinition != null)
            {
                // Unlike UpdateVMValues, this takes the first answer whenever at least one exists
                // and uses the empty string when there is none.
                _nuCorrectAnswer = _questionDefinition.Answers != null && _questionDefinition.Answers.Count > 0 ? _questionDefinition.Answers.ElementAt(0).Answer : string.Empty;
                // Re-renders the invariant-culture text in whatever culture is current, so a
                // stored "0.5" appears as "0,5" under es-ES.
                if (!string.IsNullOrWhiteSpace(_nuCorrectAnswer))
                    _nuCorrectAnswer = double.Parse(_nuCorrectAnswer, CultureInfo.InvariantCulture).ToString(CultureInfo.CurrentCulture);
            }
            // This notification is raised even when _questionDefinition is null, in which case the
            // field is left unchanged.
            RaisePropertyChanged("NuCorrectAnswer");
        }

        public void updateErrorMarginStr()
        {
            // Without a definition nothing changes and no notification is raised.
            if (_questionDefinition != null)
            {
                _nuErrorMargin = _questionDefinition.ErrorMargin.ToString(CultureInfo.CurrentCulture);
                RaisePropertyChanged("NuErrorMargin");
            }
        }

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            TextValue = TBQuestionNUViewModel.rm.GetString("main_qprops_value");
            TextPenalty = TBQuestionNUViewModel.rm.GetString("main_qprops_penalty");
            TextAnswer = TBQuestionNUViewModel.rm.GetString("main_qprops_answer");
            // Reformats the answer and margin after the labels so that displayed numbers follow
            // the culture current at that point.
            updateCorrectAnswerStr();
            updateErrorMarginStr();
        }
    }



    /// <summary>
    /// ViewModel de Properties correspondiente a Short Text
    /// </summary>
    public class TBQuestionSTViewModel : TBQuestionViewModel
    {
        #region Textos auxiliares

        /// <summary>
        /// Label texts for the short-text view, filled by ChangeStringsLocalization.
        /// </summary>
        private string textValue;
        public string TextValue
        {
            get { return this.textValue; }
            set
            {
                this.SetProperty(ref this.textValue, value);
            }
        }

        private string textPenalty;
        public string TextPenalty
        {
            get { return this.textPenalty; }
            set
            {
                this.SetProperty(ref this.textPenalty, value);
            }
        }

        private string textAnswer;
        public string TextAnswer
        {
            get { return this.textAnswer; }
            set
            {
                this.SetProperty(ref this.textAnswer, value);
            }
        }

        #endregion Textos auxiliares

        /// <summary>
        /// Same scheme as the numeric penalty: stored without '%', shown with it, and parsed into
        /// the definition on every set.
        /// </summary>
        private string _penalty = "0";
        public string Penalty
        {
            get { return this._penalty + "%"; }
            set
            {
                SetProperty(ref _penalty, value != null ? value.TrimEnd('%') : value);
                _updateQdefPenalty();
            }
        }
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = garviNo.FlowUtils.Services.EnumerationUtils.QuestionPenalties;
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties { get { lock (QuestionPenalties) { foreach (var penalty in _questionPenalties) yield return penalty; } } }

        private bool _validValue = true;            // Control del valor de la pregunta: no puede ser negativo
        private string _questionValue = "1";
        public string QuestionValue
        {
            get { return this._questionValue; }
            set
            {
                // Unlike the numeric class's QuestionValue, parse failures here are wrapped so
                // that _validValue is cleared and a localised ArgumentException is thrown.
                try
                {
                    double dbl = double.Parse(value, CultureInfo.CurrentCulture);                                       // Si no puedo parsear, termino en las execeiont de abajo
                    // A negative value throws an ArgumentException that the catch clauses below do
                    // not intercept, so its "qvm_error_numbers" message reaches the caller as is.
                    if (dbl < 0)
                    {
                        _validValue = false;
                        this._raiseIsValidChange();
                        throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("qvm_error_numbers"));
                    }
                    else
                    {
                        _validValue = true;
                        this._raiseIsValidChange();

                        string str = dbl.ToString(CultureInfo.CurrentCulture);
                        SetProperty(ref _questionValue, str);
                        _updateQdefQuestionValue();
                    }
                }
                catch (ArgumentNullException)
                {
                    // Null, unparsable and overflowing text all clear the flag and produce the
                    // same numeric-validation message.
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (FormatException)
                {
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
                catch (OverflowException)
                {
                    _validValue = false;
                    this._raiseIsValidChange();
                    throw new ArgumentException(TBQuestionNUViewModel.rm.GetString("main_qprops_validation_qvalue_numeric"));
                }
            }
        }

        /// <summary>
        /// Text typed for the next answer. AddTextAnswer consumes it and clears it.
        /// </summary>
        private string _sTCorrectAnswer = string.Empty;
        public string STCorrectAnswer
        {
            get { return this._sTCorrectAnswer; }
            set
            {
                SetProperty(ref _sTCorrectAnswer, value);
            }
        }

        /// <summary>
        /// Mirrors _questionDefinition.Answers for display, with each entry's key and value both
        /// set to the answer text.
        /// </summary>
        private List<KeyValueViewModel> _sTAnswers = new List<KeyValueViewModel>();
        public IEnumerable<KeyValueViewModel> STAnswers { get { lock (STAnswers) { foreach (var sTAnswer in _sTAnswers) yield return sTAnswer; } } }

        /// <summary>
        /// Loads the labels silently on construction.
        /// </summary>
        public TBQuestionSTViewModel(TBMainContainerViewModel parent)
            : base(parent)
        {
            this.ChangeStringsLocalization(true);
        }


        //--------------------------------------------------------------------//
        //  IsValid
        //--------------------------------------------------------------------//

        #region IsValid
        public bool IsValid
        {
            get
            {
                // Short-text validity depends only on the base time flag and the question value.
                Boolean isValid = this._validTime && this._validValue;
                return isValid;
            }
        }

        #endregion IsValid

        //--------------------------------------------------------------------//
        //  Métodos públicos de inicialización y gestión de valores
        //--------------------------------------------------------------------//

        #region Métodos

        /// <summary>
        /// Carga los datos de la definición de la pregunta desde el FlowQuestionDefinition
        /// </summary>
        public void UpdateVMValues(FlowQuestionDefinition questionDefinition, Boolean resetAnswers = false)
        {
            // A null definition is ignored and the current state is kept.
            if (questionDefinition == null) return;

            // What follows reads _questionDefinition, relying on this base call to have stored the
            // argument.
            base.UpdateVMValues(questionDefinition, false);

            // Resetting empties the definition's answers, so the rebuilt display list below also
            // comes out empty.
            if (resetAnswers == true)
            {
                this.ResetQDefAnswers();
            }

            // Penalty
            _penalty = _questionDefinition.Penalty.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("Penalty");

            // QuestionValue
            _questionValue = _questionDefinition.Value.ToString(CultureInfo.CurrentCulture);
            RaisePropertyChanged("QuestionValue");

            // The display list is rebuilt from the definition. The foreach requires Answers to be
            // non-null.
            _sTAnswers = new List<KeyValueViewModel>();
            foreach (FlowAnswer answer in _questionDefinition.Answers)
            {
                _sTAnswers.Add(new KeyValueViewModel(answer.Answer, answer.Answer));    
            }
            RaisePropertyChanged("STAnswers");
        }

        /// <summary>
        /// Actualiza la penalty seleccionada.
        /// </summary>
        /// <param name="selectedPenalty"></param>
        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty;
        }

        /// <summary>
        /// Adds the typed text as a new accepted answer, both to the display list and to the
        /// definition.
        /// </summary>
        public void AddTextAnswer()
        {
            // Blank input returns early and leaves the text box as it is.
            if (string.IsNullOrWhiteSpace(STCorrectAnswer)) return;

            // Upper-casing before trimming normalises case, so "  paris " becomes "PARIS".
            // Assigning it back also updates the view.
            STCorrectAnswer = STCorrectAnswer.ToUpper().Trim();
            KeyValueViewModel answer = new KeyValueViewModel(STCorrectAnswer, STCorrectAnswer);
            // Duplicates are detected with a culture-sensitive CompareTo on the already
            // upper-cased text, so "Paris" and "PARIS" count as the same answer.
            bool jaExiste = _sTAnswers.Any(keyValueViewModel => keyValueViewModel.Key.CompareTo(STCorrectAnswer) == 0);
            if (!jaExiste)
            {
                // The add must come first, because _updateQdefAddAnswer reads the last element of
                // _sTAnswers to build the definition entry.
                _sTAnswers.Add(answer);
                RaisePropertyChanged("STAnswers");
                _updateQdefAddAnswer();
            }

            // The input is cleared whether or not the answer was new.
            STCorrectAnswer = string.Empty;
        }

        /// <summary>
        /// Eliminar respuesta del texto.
        /// </summary>
        /// <param name="answerToRemove"></param>
        public void RemoveTextAnswer(String answerToRemove)
        {
            // Removes only the first entry whose value equals answerToRemove.
            foreach (KeyValueViewModel sTAnswer in _sTAnswers)
            {
                if (sTAnswer.Value.CompareTo(answerToRemove) != 0) continue;

                // The break is required: removing from the list and then continuing the foreach
                // would throw an InvalidOperationException.
                _sTAnswers.Remove(sTAnswer);
                break;
            }
            // Even when nothing matched, the view is notified and the definition is rebuilt.
            RaisePropertyChanged("STAnswers");
            // Rebuilds the whole definition list from _sTAnswers instead of removing a single
            // entry.
            _updateQdefRemoveAnswer();
        }

        /// <summary>
        /// Clears only the display list; the definition's Answers are left unchanged.
        /// </summary>
        public void resetSTAnswers()
        {
            _sTAnswers = new List<KeyValueViewModel>();
            RaisePropertyChanged("STAnswers");
        }

        public override void ResetQDefAnswers()
        {
            // Unlike the numeric class, the short-text reset leaves no default answer, just an
            // empty list.
            _questionDefinition.Answers = new List<FlowAnswer>();
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        #region Métodos privados

        /// <summary>
        /// Actualizar la penalty de la pregunta
        /// </summary>
        private void _updateQdefPenalty()
        {
            // Parses the trimmed penalty and marks the document unsaved without refreshing the
            // preview.
            _questionDefinition.Penalty = double.Parse(_penalty, CultureInfo.CurrentCulture);
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar el valor de la pregunta
        /// </summary>
        private void _updateQdefQuestionValue()
        {
            // Stores the normalised value and refreshes the preview list.
            _questionDefinition.Value = double.Parse(_questionValue, CultureInfo.CurrentCulture);
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();   // Para refrescar la visualización de la pregunta en la lista inferior --> Cambia Value (correspondiente al QuestionValue)
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar la definición de la pregunta.
        /// Al añadir una respuesta correcta.
        /// </summary>
        private void _updateQdefAddAnswer()
        {
            FlowAnswer answer = new FlowAnswer();
            // Takes the entry just appended by AddTextAnswer as the last item of _sTAnswers.
            answer.DisplayValue = _sTAnswers[_sTAnswers.Count-1].Value;
            answer.Answer = _sTAnswers[_sTAnswers.Count - 1].Value;
            // The id is one past the current count, so with two answers already present the new
            // one gets "3".
            answer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
            answer.IsCorrect = true;
            // Every short-text answer counts as fully correct, with 100 percent.
            answer.PercentValue = 100;


            _questionDefinition.Answers.Add(answer);
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        /// <summary>
        /// Actualizar la definición de la pregunta.
        /// Al eliminar una respuesta correcta.
        /// </summary>
        private void _updateQdefRemoveAnswer()
        {
            // Starts from an empty list so the loop renumbers the ids; removing "B" from A, B, C
            // leaves A with id 1 and C with id 2.
            _questionDefinition.Answers = new List<FlowAnswer>();
            foreach (KeyValueViewModel sTAnswer in _sTAnswers)
            {
                FlowAnswer answer = new FlowAnswer();
                answer.DisplayValue = sTAnswer.Value;
                answer.Answer = sTAnswer.Value;
                // The count grows by one on each pass, so the ids run 1, 2, 3 and so on.
                answer.InternalId = (_questionDefinition.Answers.Count + 1).ToString();
                answer.IsCorrect = true;
                answer.PercentValue = 100;

                _questionDefinition.Answers.Add(answer);
            }
            TBQuestionViewModel._parent.RefreshPreviewedQuestionOnList();
            TBQuestionViewModel._mainController.SetNotSaved();
        }

        #endregion Métodos privados

        #endregion Métodos

        #region HandleChangeLanguageMessage
        /// <summary>
        /// A language change reloads the labels with silentChange false.
        /// </summary>
        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization(false);
        }
        #endregion HandleChangeLanguageMessage

        #region ChangeStringsLocalization

        /// <summary>
        /// Only the labels are reloaded here; short-text answers are plain text and need no culture
        /// reformatting.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            base.ChangeStringsLocalization(silentChange);
            TextValue = TBQuestionSTViewModel.rm.GetString("main_qprops_value");
            TextPenalty = TBQuestionSTViewModel.rm.GetString("main_qprops_penalty");
            TextAnswer = TBQuestionSTViewModel.rm.GetString("main_qprops_answer");
        }

        #endregion ChangeStringsLocalization

    }
}
