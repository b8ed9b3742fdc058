/*
 * Backs the test properties pop-up by loading a FlowTestDefinition's id, title, author,
 * description, time limit, shuffle flag and test models into bindable properties, then writing the
 * edits back on save. UpdateVMValues is the entry point: it fills the backing fields directly and
 * raises the change notifications in one batch at the end. saveProperties copies the fields back
 * into that same definition object, hides the pop-up and passes control to MainController. The
 * time limit is held both as text and as a TimeSpan. The TotalTime setter, addTime, takeTime and
 * UpdateVMValues each compare it with the summed question time to drive ShowTestTimeAdvice.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.FlowUtils.Services;
using garviNo.FlowUtils.messages;
using garviNo.TestBuilder.Services;
using FlowDomain;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace garviNo.TestBuilder.ViewModels
{
    public partial class TestDefinitionPropertiesViewModel
        : TBViewModel
    {
        #region Members

        /// <summary>
        /// Set by SetParent and left null by the constructor. The ShowTestPropertiesPopUp setter
        /// dereferences it, so SetParent must run before the pop-up visibility is changed.
        /// </summary>
        private TBMainViewModel _parent;
        /// <summary>
        /// The definition being edited; saveProperties writes into this same instance rather than a
        /// copy.
        /// </summary>
        private FlowTestDefinition _testDefinition;

        /// <summary>
        /// Stored by UpdateVMValues and passed unchanged to
        /// MainController.SaveTestPropertiesHandler when the user confirms.
        /// </summary>
        private bool _isSaveTestFile;

        //Visibility/MenuCommands
        private bool _showTestPropertiesPopUp;

        private string _testId;
        private string _testName;
        private string _testAuthor;
        private string _testDescription;

        /// <summary>
        /// Parsed counterpart of _totalTime; saveProperties writes this value, not the text, into
        /// the definition.
        /// </summary>
        private TimeSpan _totalTimeTS;
        /// <summary>
        /// Starts true and is only changed by validateTimespan.
        /// </summary>
        private bool _validTime = true;

        private string _totalTime;

        
        /// <summary>
        /// Summed question time from getTotalQuestionsProps; _validateTotalTime compares the test
        /// time against it, so it must be filled before that comparison runs.
        /// </summary>
        private TimeSpan _totalQuestionsTs;
        private string testTotalQuestionsTime;       

        private bool _shuffleQuestions;
        private string totalQuestions;
        private string totalGrade;
        
        private bool _showTestTimeAdvice;
        private string _totalTimeValidationError = string.Empty;

        /// <summary>
        /// Editable copies of the definition's test models; these replace the definition's list
        /// only when saveProperties runs.
        /// </summary>
        private List<TBTestModelViewModel> _testModels = new List<TBTestModelViewModel>();

        #endregion Members

        #region String Members

        private String _textTestId = String.Empty;
        private String _textTestName = String.Empty;
        private String _textTestAuthor = String.Empty;
        private String _textTestDescription = String.Empty;
        private String _textTotalTime = String.Empty;
        private String _textShuffleQuestions = String.Empty;
        private String _textTotalQuestions = String.Empty;
        private String _textTotalGrade = String.Empty;
        private String _textOk = String.Empty;
        private String _textCancel = String.Empty;        
        private String _textTextTotalQuestionsTime = String.Empty;        
        private String _textTestModels = String.Empty;
        private String _textTestPropertiesTitle = String.Empty;
        private String _textTotalTimeAdvice = String.Empty;
       
        #endregion

        #region Constructors

        public TestDefinitionPropertiesViewModel()
        {
            // Loads an empty definition so the text fields and model list start from a
            // definition's defaults instead of null.
            UpdateVMValues(new FlowTestDefinition(), false);
        }

        #endregion Constructors

        #region Methods

        public void SetParent(TBMainViewModel parent)
        {
            _parent = parent;
        }

        #endregion Methods

        #region Properties

        public bool ShowTestPropertiesPopUp
        {
            get { return _showTestPropertiesPopUp; }
            set
            {
                // Stores the flag first and then asks the parent to recompute pop-up visibility,
                // so the parent sees the new value.
                SetProperty(() => ShowTestPropertiesPopUp, ref _showTestPropertiesPopUp, value);
                _parent.UpdatePopupVisible();
            }
        }

        public string TestId
        {
            get { return _testId; }
            set { SetProperty(() => TestId, ref _testId, value); }
        }

        public string TestName
        {
            get { return _testName; }
            set { SetProperty(() => TestName, ref _testName, value); }
        }

        public string TestAuthor
        {
            get { return _testAuthor; }
            set { SetProperty(() => TestAuthor, ref _testAuthor, value); }
        }

        public string TestDescription
        {
            get { return _testDescription; }
            set { SetProperty(() => TestDescription, ref _testDescription, value); }
        }

        public bool ValidTime
        {
            get { return _validTime; }
        }

        public string TotalTime
        {
            get { return _totalTime; }
            set
            {
                // Throws ArgumentException on unparsable text before the assignment, so both
                // _totalTimeTS and _totalTime keep their previous values.
                _totalTimeTS = validateTimespan(value);
                // Stores the normalized TimeSpan text rather than the typed text, e.g. typing
                // "1:30" parses to 1 hour 30 minutes and is stored as "01:30:00".
                SetProperty(() => TotalTime, ref _totalTime, _totalTimeTS.ToString());
                // Raised explicitly as well as through SetProperty so the view re-reads the
                // normalized text.
                RaisePropertyChanged("TotalTime");                
            }
        }

        public string TotalTimeValidationError
        {
            get { return _totalTimeValidationError; }
            set
            {
                // Maps the literal text "null", in any letter case, to a real null; any other text
                // is stored as given.
                string sValue = value.ToLower().CompareTo("null") == 0 ? null : value;
                SetProperty(() => TotalTimeValidationError, ref _totalTimeValidationError, sValue);
            }
        }

        /// <summary>
        /// On success it marks the time valid and refreshes the advice flag against the question
        /// time. On a parse failure it marks it invalid and throws an ArgumentException carrying
        /// the localized "test_props_time_validation_error" message.
        /// </summary>
        private TimeSpan validateTimespan(String value)
        {
            TimeSpan retVal = new TimeSpan();
            try
            {
                retVal = TimeSpan.Parse(value);
                _validTime = true;
                RaisePropertyChanged("IsValid");
                _validateTotalTime(retVal);
            }
            catch (Exception)
            {
                _validTime = false;
                RaisePropertyChanged("IsValid");
                throw new ArgumentException(rm.GetString("test_props_time_validation_error"));
            }

            return retVal;
        }

        //Total Questions Time
        public string TestTotalQuestionsTime
        {
            // Text form of the summed question time, filled by UpdateVMValues.
            get { return testTotalQuestionsTime; }
            set { SetProperty(() => TestTotalQuestionsTime, ref testTotalQuestionsTime, value); }
        }

        public bool ShuffleQuestions
        {
            get { return _shuffleQuestions; }
            set { SetProperty(() => ShuffleQuestions, ref _shuffleQuestions, value); }
        }       

        public string TotalQuestions
        {
            // Question count as text, taken from the definition's QuestionDefinitions count.
            get { return totalQuestions; }
            set { SetProperty(() => TotalQuestions, ref totalQuestions, value); }
        }

        public string TotalGrade
        {
            get { return totalGrade; }
            set { SetProperty(() => TotalGrade, ref totalGrade, value); }
        }

        /// <summary>
        /// Yields the items of _testModels lazily, so the list is read when enumeration starts.
        /// _setUpTestModels replaces the list with a new one, and later enumerations see the new
        /// list.
        /// </summary>
        public IEnumerable<TBTestModelViewModel> TestModels
        {
            get
            {
                lock (TestModels)
                {
                    foreach (TBTestModelViewModel testModel in _testModels)
                    {
                        yield return testModel;
                    }
                }
            }
        }

        public bool ShowTestTimeAdvice
        {
            // True when the test time is shorter than the summed question time; set by
            // _validateTotalTime.
            get { return _showTestTimeAdvice; }
            set { SetProperty(() => ShowTestTimeAdvice, ref _showTestTimeAdvice, value); }
        }              
               

        #endregion Properties

        #region Methods        

        /// <summary>
        /// Fields are assigned directly, without per-property notifications, and all notifications
        /// are raised together at the end.
        /// </summary>
        public void UpdateVMValues(FlowTestDefinition testDefinition, bool isSaveTestFile)
        {            
            _testDefinition = testDefinition;
            _testId = _testDefinition.ExternalTestId;
            _testName = _testDefinition.Title;
            _testAuthor = _testDefinition.Author;
            _testDescription = _testDefinition.Description;
            // The TimeSpan and its text are loaded together so the two stay consistent.
            _totalTimeTS = _testDefinition.Time;
           
            _totalTime = _totalTimeTS.ToString();
           
            _shuffleQuestions = _testDefinition.ShuffleQuestions;

            this.totalQuestions = _testDefinition.QuestionDefinitions.Count.ToString();
            _totalQuestionsTs = new TimeSpan();
            double gradeTotal;
            // Fills the question time and grade total through out parameters. This must happen
            // before _validateTotalTime below, because the comparison uses _totalQuestionsTs.
            getTotalQuestionsProps(out _totalQuestionsTs, out gradeTotal);                        

            this.testTotalQuestionsTime = this._totalQuestionsTs.ToString();
            // Formatted with the current culture, e.g. a total of 7.5 shows as "7,5" where the
            // culture uses a decimal comma.
            this.totalGrade = gradeTotal.ToString(CultureInfo.CurrentCulture);

            _validateTotalTime(_totalTimeTS);

            this._isSaveTestFile = isSaveTestFile;            

            // Rebuilds the model list from the newly loaded definition, discarding any unsaved
            // model edits.
            _setUpTestModels();
            RaisePropertyChanged("TestId");
            RaisePropertyChanged("TestName");
            RaisePropertyChanged("TestAuthor");
            RaisePropertyChanged("TestDescription");
            RaisePropertyChanged("TotalTime");
            RaisePropertyChanged("TestTotalQuestionsTime");
            RaisePropertyChanged("ShuffleQuestions");
            RaisePropertyChanged("TotalQuestions");
            RaisePropertyChanged("TotalGrade");
        }

        /// <summary>
        /// Wraps each of the definition's test models in a TBTestModelViewModel, in their existing
        /// order.
        /// </summary>
        private void _setUpTestModels()
        {
            _testModels = new List<TBTestModelViewModel>();

            foreach (FlowTestModel ftm in _testDefinition.TestModels)
            {
                _testModels.Add(new TBTestModelViewModel(ftm));
            }

            RaisePropertyChanged("TestModels");
        }

        private void _validateTotalTime(TimeSpan tSpan)
        {
            // The advice shows only when the test time is strictly shorter, e.g. 00:20:00 against
            // 00:25:00 shows it, while equal times hide it.
            this.ShowTestTimeAdvice = !(tSpan >= this._totalQuestionsTs);
        }

        /// <summary>
        /// Builds new FlowTestModel objects from each view model's id, name and question order, in
        /// list order, rather than returning the instances loaded earlier.
        /// </summary>
        private List<FlowTestModel> _getFlowTestModels()
        {
            List<FlowTestModel> testModels = new List<FlowTestModel>();

            foreach (TBTestModelViewModel tmvm in this._testModels)
            {
                FlowTestModel ftm = new FlowTestModel();
                ftm.Id = tmvm._testModelId;
                ftm.TestName = tmvm.TestModelName;
                ftm.QuestionOrder = tmvm._questionOrder;
                testModels.Add(ftm);
            }

            return testModels;
        }

        /// <summary>
        /// Sets the text and TimeSpan together without validation or notification; callers raise
        /// TotalTime and refresh the advice themselves.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            this._totalTime = timeSpanToSet.ToString();
            this._totalTimeTS = timeSpanToSet;
        }

        /// <summary>
        /// Copies every edited field back into the loaded definition, replaces its test models with
        /// fresh copies, and closes the pop-up. It then asks MainController to continue the save
        /// with the flag stored by UpdateVMValues.
        /// </summary>
        public void saveProperties()
        {
            _testDefinition.ExternalTestId = _testId;
            _testDefinition.Title = _testName;
            _testDefinition.Author = _testAuthor;
            _testDefinition.Description = _testDescription;
            _testDefinition.ShuffleQuestions = this._shuffleQuestions;
            _testDefinition.Time = this._totalTimeTS;


            if (this._testModels != null)
            {
                _testDefinition.TestModels = this._getFlowTestModels();
            }

            ShowTestPropertiesPopUp = false;

            // The controller is resolved from the application container at call time, not held as
            // a field.
            var ctrl = ApplicationContainer.Instance.ResolveConcrete<MainController>();
            ctrl.SaveTestPropertiesHandler(_isSaveTestFile);
        }

        /// <summary>
        /// Closes the pop-up without copying anything back. The edited values stay in the fields
        /// until the next UpdateVMValues call overwrites them.
        /// </summary>
        public void cancel()
        {
            ShowTestPropertiesPopUp = false;
        }

        public void addTime()
        {
            TimeSpan tspan = new TimeSpan();
            try
            {
                // If the current text does not parse, the error is logged and the step starts from
                // zero.
                tspan = TimeSpan.Parse(this.TotalTime);
            }
            catch (Exception e)
            {
                log.Error(e.Message);                
            }

            // The current length in seconds goes to EnumerationUtils.addTime to get the new
            // length.
            double totalSeconds = EnumerationUtils.addTime(tspan.TotalSeconds);
            // The int cast drops fractional seconds, and the constructor normalizes the count,
            // e.g. 5400 seconds becomes 01:30:00.
            tspan = new TimeSpan(0, 0, (int)totalSeconds);
            this.setMaxTimeStr(tspan);                            

            RaisePropertyChanged("TotalTime");
            // Refreshes the advice against the new time, since setMaxTimeStr does not.
            this._validateTotalTime(tspan);
        }

        /// <summary>
        /// Mirrors addTime but gets the new length from EnumerationUtils.takeTime. An unparsable
        /// time is logged and treated as zero, and the result is truncated to whole seconds.
        /// </summary>
        public void takeTime()
        {
            TimeSpan tspan = new TimeSpan();
            try
            {
                tspan = TimeSpan.Parse(this.TotalTime);
            }
            catch (Exception e)
            {
               log.Error(e.Message);
            }

            double totalSeconds = EnumerationUtils.takeTime(tspan.TotalSeconds);
            tspan = new TimeSpan(0, 0, (int)totalSeconds);
            this.setMaxTimeStr(tspan);            
            
            RaisePropertyChanged("TotalTime");
            this._validateTotalTime(tspan);
        }

        public void AddTestModel()
        {
            // At most eight test models are allowed; further requests are ignored without
            // feedback.
            if (_testModels.Count >= 8)
            {
                return;
            }

            FlowTestModel ftm = new FlowTestModel();

            // The question order is produced from the definition over question indexes 0 through
            // count minus one.
            ftm.QuestionOrder = _testDefinition.GenerateRandomOrder(0, _testDefinition.QuestionDefinitions.Count - 1).ToList();
            // Names are 1-based positions, e.g. with three models the new one is named "4". No id
            // is set here.
            ftm.TestName = (_testModels.Count + 1).ToString();

            TBTestModelViewModel tmvm = new TBTestModelViewModel(ftm);

            _testModels.Add(tmvm);

            RaisePropertyChanged("TestModels");
        }

        /// <summary>
        /// Removes the first model whose id text matches, then renumbers all remaining models by
        /// position. If no id matches, nothing is removed, but the names are still renumbered.
        /// </summary>
        public void RemoveTestModel(string testModelId)
        {            
            foreach (TBTestModelViewModel tmvm in _testModels)
            {
                if (tmvm._testModelId.ToString().CompareTo(testModelId) != 0)
                    continue;

                _testModels.Remove(tmvm);
                RaisePropertyChanged("TestModels");
                // Leaving the loop straight after Remove is required, because continuing a foreach
                // over a List after changing it throws InvalidOperationException.
                break;
            }

            int i = 1;
            // Renumbering keeps names contiguous, e.g. removing "2" from models 1, 2 and 3 leaves
            // models named 1 and 2.
            foreach (TBTestModelViewModel tmvm in _testModels)
            {
                tmvm.TestModelName = i.ToString();
                i++;
            }
        }
        #endregion Methods

        #region String VM
        public string TextTestId
        {
            get { return _textTestId; }
            set
            {
                SetProperty(() => TextTestId, ref _textTestId, value);
            }
        }

        public string TextTestName
        {
            get { return _textTestName; }
            set
            {
                SetProperty(() => TextTestName, ref _textTestName, value);
            }
        }

        public string TextTestAuthor
        {
            get { return _textTestAuthor; }
            set
            {
                SetProperty(() => TextTestAuthor, ref _textTestAuthor, value);
            }
        }

        public string TextTestDescription
        {
            get { return _textTestDescription; }
            set
            {
                SetProperty(() => TextTestDescription, ref _textTestDescription, value);
            }
        }

        public string TextTotalTime
        {
            get { return _textTotalTime; }
            set
            {
                SetProperty(() => TextTotalTime, ref _textTotalTime, value);
            }
        }

        public string TextShuffleQuestions
        {
            get { return _textShuffleQuestions; }
            set
            {
                SetProperty(() => TextShuffleQuestions, ref _textShuffleQuestions, value);
            }
        }

        public string TextTotalQuestions
        {
            get { return _textTotalQuestions; }
            set
            {
                SetProperty(() => TextTotalQuestions, ref _textTotalQuestions, value);
            }
        }

        public string TextTotalGrade
        {
            get { return _textTotalGrade; }
            set
            {
                SetProperty(() => TextTotalGrade, ref _textTotalGrade, value);
            }
        }

        public string TextOk
        {
            get { return _textOk; }
            set
            {
                SetProperty(() => TextOk, ref _textOk, value);
            }
        }

        public string TextCancel
        {
            get { return _textCancel; }
            set
            {
                SetProperty(() => TextCancel, ref _textCancel, value);
            }
        }

        public string TextTextTotalQuestionsTime
        {
            get { return _textTextTotalQuestionsTime; }
            set
            {
                SetProperty(() => TextTextTotalQuestionsTime, ref _textTextTotalQuestionsTime, value);
            }
        }

        public string TextTestModels
        {
            get { return _textTestModels; }
            set
            {
                SetProperty(() => TextTestModels, ref _textTestModels, value);
            }
        }

        public string TextTestPropertiesTitle
        {
            get { return _textTestPropertiesTitle; }
            set
            {
                SetProperty(() => TextTestPropertiesTitle, ref _textTestPropertiesTitle, value);
            }
        }

        public string TextTotalTimeAdvice
        {
            get { return _textTotalTimeAdvice; }
            set
            {
                SetProperty(() => TextTotalTimeAdvice, ref _textTotalTimeAdvice, value);
            }
        }

        #endregion
        #region UILocalization

        /// <summary>
        /// Reloads all label texts whenever the language-change message arrives.
        /// </summary>
        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        ///<summary>Changes the localized strings in the UI</summary>

        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            // Each label is looked up by key in the shared resource manager, and each assignment
            // raises its own change notification.
            TextTestId = TBViewModel.rm.GetString("main_test_props_test_id");
            TextTestName = TBViewModel.rm.GetString("main_test_props_test_title");
            TextTestAuthor = TBViewModel.rm.GetString("main_test_props_test_author");
            TextTestDescription = TBViewModel.rm.GetString("main_test_props_test_description");
            TextTotalTime = TBViewModel.rm.GetString("main_test_props_test_total_time");
            TextShuffleQuestions = TBViewModel.rm.GetString("main_test_props_test_shuffle_questions");
            TextTotalQuestions = TBViewModel.rm.GetString("main_test_props_test_total_questions");
            TextTotalGrade = TBViewModel.rm.GetString("main_test_props_test_total_grade");
            TextOk = TBViewModel.rm.GetString("main_test_props_button_ok");
            TextCancel = TBViewModel.rm.GetString("main_test_props_button_cancel");
            TextTextTotalQuestionsTime = TBViewModel.rm.GetString("main_test_props_total_questions_time");
            TextTestModels = TBViewModel.rm.GetString("main_test_props_test_models");
            TextTestPropertiesTitle = TBViewModel.rm.GetString("main_test_props_popup_title");
            TextTotalTimeAdvice = TBViewModel.rm.GetString("main_test_props_test_time_under_questions_time_advice");
        }
        #endregion
    }
}
