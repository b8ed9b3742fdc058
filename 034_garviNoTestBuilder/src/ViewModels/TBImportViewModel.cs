/*
 * Drives the import dialog. updateViewModel builds one TBImportQuestionViewModel per question
 * definition, previews the first configured one in the content viewer and sets the window title
 * according to ImportFromPPT. Selection is kept in step both ways: setting AllQuestionsSelected
 * pushes the value to every row, while UpdateAllSelected recomputes both summary flags from the
 * rows. Unconfigured rows count for selection and import only when IncludeUntaggedSlides is on.
 * ImportAction hands the chosen definitions to MainController. Import and cancel both close the
 * window and unlock the main window through the message router.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Messages;
using garviNo.TestBuilder.Services;
using FlowDomain;
using System.Collections;
using garviNo.FlowUtils;
using System.Windows;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBImportViewModel : TBViewModel
    {
        private bool _importFromPPT;
        private bool _includeUntaggedSlides;
        private bool _allQuestionsSelected;
        private bool _allQuestionsUnselected;
        
        private FlowTestDefinition _testDefinition = new FlowTestDefinition();
        /// <summary>
        /// Rows in definition order. updateViewModel replaces this list rather than clearing it,
        /// and each row's QNumber is its index here.
        /// </summary>
        private List<TBImportQuestionViewModel> _questions = new List<TBImportQuestionViewModel>();

        /// <summary>
        /// Viewer that shows the previewed question. The constructor creates it with no question,
        /// and later loads update it in place.
        /// </summary>
        public TBContentViewerViewModel _contentViewerViewModel;
        
        private string _textCancel = String.Empty;
        private string _textImport = String.Empty;
        private string _textIncludeUntaggedSlides;
        private string _questionIdHeader = String.Empty;
        private string _titleHeader = String.Empty;
        private string _answerHeader = String.Empty;
        private string _headerWindowTitle;
        private string _textSelectQuestions;


        #region Properties


        public bool ImportFromPPT
        {
            get { return _importFromPPT; }
            set
            {
                SetProperty("ImportFromPPT", ref _importFromPPT, value); 
            }
        }

        public bool IncludeUntaggedSlides
        {
            get { return _includeUntaggedSlides; }
            set
            {
                SetProperty("IncludeUntaggedSlides", ref _includeUntaggedSlides, value);
            }
        }

        public bool AllQuestionsSelected
        {
            get { return _allQuestionsSelected; }
            set
            {
                SetProperty("AllQuestionsSelected", ref _allQuestionsSelected, value);
                // Overwrites IsSelected on every row, including unconfigured rows that are left
                // out of the import.
                _selectAllQuestions();
            }
        }

        public bool AllQuestionsUnselected
        {
            get { return _allQuestionsUnselected; }
            set
            {
                SetProperty("AllQuestionsUnselected", ref _allQuestionsUnselected, value);
            }
        }

        /// <summary>
        /// Yields the rows of the list that _questions refers to when enumeration starts. A list
        /// swapped in later by updateViewModel is not seen by an enumeration already under way.
        /// </summary>
        public IEnumerable<TBImportQuestionViewModel> Questions
        {
            get 
            {
                lock (Questions)
                    foreach (TBImportQuestionViewModel currentQuestion in _questions)
                        yield return currentQuestion; 
            }
        }

        
        public TBContentViewerViewModel ContentViewerViewModel
        {
            get { return _contentViewerViewModel; }

            set
            {
                SetProperty("ContentViewerViewModel", ref _contentViewerViewModel, value);
            }
        }

        
        #endregion Properties

        #region Constructor

        public TBImportViewModel()
        {
            _contentViewerViewModel = new TBContentViewerViewModel(null, true);
        } 

        #endregion Constructor


        #region UI Actions (slots)

        /// <summary>
        /// QNumber arrives as text and is matched against each row's number as a string. '3'
        /// previews the row whose QNumber is 3 and loads its definition into the viewer, while
        /// every other row loses its preview mark. With no match, all marks are cleared. The viewer
        /// script runs again either way.
        /// </summary>
        public void PreviewQuestion(String QNumber)
        {
            foreach (TBImportQuestionViewModel q in Questions)
            {
                if (q.QNumber.ToString().CompareTo(QNumber) != 0)
                {
                    q.IsPreviewed = false;
                }else{
                    q.IsPreviewed = true;
                    _contentViewerViewModel.UpdateContentViewer(q.getQDef(),true);
                    RaisePropertyChanged("ContentViewerViewModel");
                }
            }
            
      
            ExecuteScriptFunction("InitContentViewerTestBuilder");
        }
        
        
        private void _selectAllQuestions()
        {
            foreach (TBImportQuestionViewModel q in Questions)
            {
                q.IsSelected = _allQuestionsSelected;
            }
                
        }

        /// <summary>
        /// Counts only rows that take part in import: configured rows, or every row when untagged
        /// slides are included. AllQuestionsSelected ends true when none of them is unselected, and
        /// AllQuestionsUnselected when none is selected. With three counted rows and two selected,
        /// both are false; with no counted rows, both are true.
        /// </summary>
        public void UpdateAllSelected()
        {
           bool evalSelectedQuesttions = true;
           bool evalUnselectedQuestions =true;


           foreach (TBImportQuestionViewModel q in Questions)
            {
                if(!q.IsConfigured && !IncludeUntaggedSlides)
                    continue;

                 if (q.IsSelected)
                     evalUnselectedQuestions = false;
                 else
                     evalSelectedQuesttions=false;
            }

           // The backing fields are written directly, so the AllQuestionsSelected setter does not
           // push its value back onto the rows.
           _allQuestionsSelected = evalSelectedQuesttions;
           _allQuestionsUnselected = evalUnselectedQuestions;

            RaisePropertyChanged("AllQuestionsSelected");
            RaisePropertyChanged("AllQuestionsUnselected");

        }

        
        /// <summary>
        /// A row is imported only when it is selected and either configured or allowed by
        /// _includeUntaggedSlides. The definitions keep list order.
        /// </summary>
        private List<FlowQuestionDefinition> getSelectedQuestions()
        {
            List<FlowQuestionDefinition> selectedQuestions = new List<FlowQuestionDefinition>();
            foreach (TBImportQuestionViewModel q in Questions)
            {
                if (!q.IsSelected)
                    continue;

                if (!(q.IsConfigured) && !_includeUntaggedSlides)
                    continue;
                
                selectedQuestions.Add(q.getQDef());
            }

            return selectedQuestions;
        }
        
        
        /// <summary>
        /// Marks the first configured row as previewed and returns its definition, or null when no
        /// row is configured. Other rows' preview marks are not touched.
        /// </summary>
        private FlowQuestionDefinition SelectFirstQuestion()
        {
            FlowQuestionDefinition qDef =null;
            foreach (TBImportQuestionViewModel q in _questions)
            {
                if (q.getQDef().isConfigured)
                {
                    qDef = q.getQDef();
                    q.IsPreviewed = true;
                    break;
                }
            }
            
            return qDef;
        }

        /// <summary>
        /// Imports the selected definitions, then closes the import window, then unlocks the main
        /// window. An empty selection is still passed to the controller.
        /// </summary>
        public void ImportAction()
        {
            List<FlowQuestionDefinition> selectedQuestions = getSelectedQuestions();
            ApplicationContainer.Instance.ResolveConcrete<MainController>().ImportQuestions(selectedQuestions);
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Close));

            //Unlock the main window
            messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));

        }

        public void CancelAction()
        {
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Close));
            
            //Unlock the main window
            messageRouter.HandleMessage(new LockUnlockMainWindowMessage(false));

        }


        /// <summary>
        /// Close (hide) import app
        /// </summary>
        public void CloseApp()
        {
            // Closing behaves like cancel: nothing is imported and the main window is unlocked.
            CancelAction();
        }
        /// <summary>
        /// Minimize app
        /// </summary>
        public void MinimizeApp()
        {
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Minimice));
        }

        /// <summary>
        /// Maximize App
        /// </summary>
        public void MaximizeApp()
        {
            messageRouter.HandleMessage(new EventWindowsImportMessage(EventWindows.Maximice));
        }


        #endregion UI Actions (slots)

        #region Update viewmodel

        /// <summary>
        /// Rebuilds the whole dialog from a test definition. When ImportFromPPT is off, every
        /// definition is marked configured, which changes the objects passed in, so no row is left
        /// out as untagged.
        /// </summary>
        public void updateViewModel(FlowTestDefinition testDefinition, bool importFromPPT)
        {
            _testDefinition = testDefinition;
            ImportFromPPT = importFromPPT;
            // Runs over the previous rows, because the new list is built afterwards. The new rows
            // still start selected, since each row's setVMValues sets IsSelected.
            AllQuestionsSelected = true;

            TBImportQuestionViewModel q;
            int i=0;
            _questions = new List<TBImportQuestionViewModel>();
            foreach (FlowQuestionDefinition qDef in _testDefinition.QuestionDefinitions)
            {
                if(!importFromPPT){
                    qDef.isConfigured = true;
                }
                
                // Rows are numbered from 0 in definition order, matching the strings
                // PreviewQuestion compares.
                q = new TBImportQuestionViewModel(qDef, i);
                _questions.Add(q);
                ++i;            
            }


            // Null is passed to the viewer when no definition is configured.
            FlowQuestionDefinition qFirst = SelectFirstQuestion();
            
            // The constructor always creates a viewer, so updating it is the usual path. Creation
            // covers a viewer that was set to null through the property.
            if(ContentViewerViewModel == null)
             ContentViewerViewModel = new TBContentViewerViewModel(qFirst, true);
            else
                ContentViewerViewModel.UpdateContentViewer(qFirst, true);

            SetWindowHeader();

            RaisePropertyChanged("Questions");
            ExecuteScriptFunction("InitContentViewerTestBuilder");
        }

        #endregion Update viewmodel


        #region Texts & Locatizaion

        public string TextCancel
        {
            get { return _textCancel; }
            set
            {
                SetProperty("TextCancel", ref _textCancel, value); 
            }
        }

        public string TextImport
        {
            get { return _textImport; }
            set
            {
                SetProperty("TextImport", ref _textImport, value); 
            }
        }

        public string TextIncludeUntaggedSlides
        {
            get { return _textIncludeUntaggedSlides; }
            set
            {
                SetProperty("TextIncludeUntaggedSlides", ref _textIncludeUntaggedSlides, value);
            }
        }

        public string QuestionIdHeader
        {
            get { return _questionIdHeader; }
            set
            {
                SetProperty("QuestionIdHeader", ref _questionIdHeader, value);
            }
        }

        public string TitleHeader
        {
            get { return _titleHeader; }
            set
            {
                SetProperty("TitleHeader", ref _titleHeader, value);
            }
        }

        public string AnswerHeader
        {
            get { return _answerHeader; }
            set
            {
                SetProperty("AnswerHeader", ref _answerHeader, value);
            }
        }

        public string HeaderWindowTitle
        {
            get { return _headerWindowTitle; }
            set
            {
                SetProperty("HeaderWindowTitle", ref _headerWindowTitle, value);
            }
        }

        public string TextSelectQuestions
        {
            get { return _textSelectQuestions; }
            set
            {
                SetProperty("TextSelectQuestions", ref _textSelectQuestions, value);
            }
        }

        /// <summary>
        /// The localized title template receives the source label, chosen by ImportFromPPT, as its
        /// first format argument.
        /// </summary>
        private void SetWindowHeader()
        {
            String evalTitle = ImportFromPPT ? rm.GetString("import_ppt") : rm.GetString("import_flow_test");
            HeaderWindowTitle = String.Format(rm.GetString("import_header_title"), evalTitle);
        }

        #endregion Texts & Localization

        #region Translations

        public override void HandleChangeLanguageMessage(garviNo.FlowUtils.messages.ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Update string localization for the import viewmodel
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            TextCancel = rm.GetString("import_button_cancel");
            TextImport = rm.GetString("import_button_import");
            TextIncludeUntaggedSlides = rm.GetString("import_include_untagged");
            QuestionIdHeader = rm.GetString("import_qtable_qid_header");
            TitleHeader = rm.GetString("import_qtable_qtitle_header");
            AnswerHeader = rm.GetString("import_qtable_qanswer_header");
            // The header is rebuilt rather than loaded from a single key, so it keeps the current
            // source label in the new language.
            SetWindowHeader();
            TextSelectQuestions = rm.GetString("import_select_questions");
        }

        
        #endregion Translations

    }

}
