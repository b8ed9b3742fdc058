/*
 * Drives a print and preview dialog for one test definition. It builds the page-break choices,
 * localized from FlowPrintUtils, and the picture-size choices, lists the definition's test models
 * as selectable rows, and passes the chosen models, the numeric break value and the size
 * percentage to PrintController. updateViewModel must run before PrintAction or PreviewAction,
 * because both read _testDefinition. SetParent must run before ShowAssistant is assigned, because
 * its setter notifies the parent. A language change reloads every label and re-localizes the page
 * breaks and the current selection, while keeping the selected numeric value.
 */
using garviNo.Cornerstone.Configuration;
using garviNo.FlowUtils.messages;
using garviNo.FlowUtils.Services;
using garviNo.TestBuilder.Services;
using FlowDomain;
using Spinnaker.Core;
using System;
using System.Collections.Generic;

namespace garviNo.TestBuilder.ViewModels
{
    public class TBPrintAssistantViewModel : TBViewModel
    {

        #region VARS

        // PARENT VIEWMODEL
        private TBMainViewModel _parent;

        private FlowTestDefinition _testDefinition;

        /// <summary>
        /// Key is the localized label shown in the view, and Value is the numeric break passed to
        /// printing. The starting Value of 0 is looked up in FlowPrintUtils.InversePageBreaks
        /// during construction, so that map needs an entry for 0.
        /// </summary>
        private KeyValuePair<string, int> _selectedBreakPage = new KeyValuePair<string, int>(String.Empty, 0);

        /// <summary>
        /// Percentage text; Print and Preview strip the "%" and parse the rest as an int, so it
        /// must stay in that shape.
        /// </summary>
        private string _selectedPictureSize = "100%";

        private string _selectedTestModel = String.Empty;

        private bool _showAssistant;

        /// <summary>
        /// Value 2 means print only the selected test models; any other value sends an empty model
        /// list. updateViewModel resets it to 1.
        /// </summary>
        private int _radioDefaultOrTestModels;

        private Dictionary<string, int> _pictureSizes = new Dictionary<string, int>();

        /// <summary>
        /// Keys are localized labels built by initPageBreaks, so two breaks whose labels localize
        /// to the same text would make Dictionary.Add throw.
        /// </summary>
        private Dictionary<string, int> _pageBreaks = new Dictionary<string, int>();

        /// <summary>
        /// Rebuilt from the test definition by prepareTestModels each time updateViewModel runs.
        /// </summary>
        private List<TBPrintTestModelViewModel> _testModels = new List<TBPrintTestModelViewModel>();

        #region Translations

        private bool _renderPrintButton;
        private bool _renderPreviewButton;

        private string _textBreakPage;

        private string _textPictureSize;

        private string _textTestModel;

        private string _textPrint;

        private string _textPreview;

        private string _textCancel;

        private string _textPrintDefaultOrder;

        private string _textPrintTestModels;

        private string _textPrintAssistantTitle;

        #endregion

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Both choice lists are filled here, and the button visibility comes from TBGlobalConfig,
        /// so later configuration changes are not picked up by this instance.
        /// </summary>
        public TBPrintAssistantViewModel()
        {
            initPageBreaks();

            initPictureSizes();

            RenderPreviewButton = TBGlobalConfig.PreviewAvailable;
            RenderPrintButton = TBGlobalConfig.PrintAvailable;
        }
        public void SetParent(TBMainViewModel parent)
        {
            _parent = parent;
        }
        #endregion

        #region GETTERS & SETTERS
        /// <summary>
        /// Exposes only the localized label; the numeric value stays private and is used only when
        /// printing.
        /// </summary>
        public string SelectedBreakPage
        {
            get
            {
                return _selectedBreakPage.Key;
            }
        }

        public string SelectedPictureSize
        {
            get
            {
                return _selectedPictureSize;
            }
        }

        public string SelectedTestModel
        {
            get
            {
                return _selectedTestModel;
            }
        }

        public IEnumerable<KeyValuePair<string, int>> PictureSizes
        {
            get
            {
                lock (PictureSizes)
                {
                    foreach (KeyValuePair<string, int> keyValueViewModel in _pictureSizes)
                    {
                        yield return keyValueViewModel;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<string, int>> PageBreaks
        {
            get
            {
                lock (PageBreaks)
                {
                    foreach (KeyValuePair<string, int> keyValueViewModel in _pageBreaks)
                    {
                        yield return keyValueViewModel;
                    }
                }
            }
        }

        /// <summary>
        /// The parent is told after every assignment so it can recompute popup visibility; this
        /// needs SetParent to have been called first.
        /// </summary>
        public bool ShowAssistant
        {
            get { return _showAssistant; }
            set
            {
                SetProperty(ref _showAssistant, value);
                _parent.UpdatePopupVisible();
            }
        }

        public int RadioDefaultOrTestModels
        {
            get { return _radioDefaultOrTestModels; }
            set { SetProperty(ref _radioDefaultOrTestModels, value); }
        }

        public IEnumerable<TBPrintTestModelViewModel> TestModels
        {
            get
            {
                lock (TestModels)
                {
                    foreach (TBPrintTestModelViewModel testModel in _testModels)
                    {
                        yield return testModel;
                    }
                }
            }
        }

        /// <summary>
        /// Computed with no backing field, so nothing notifies the view on its own; updateViewModel
        /// and SelectTestModel raise the change explicitly. It is true when any row has Selected
        /// set.
        /// </summary>
        public bool SelectedTOrders
        {
            get
            {
                foreach (TBPrintTestModelViewModel tm in _testModels)
                {
                    if (tm.Selected)
                        return true;
                }

                return false;
            }
        }

        public bool RenderPrintButton
        {
            get { return _renderPrintButton; }
            set { SetProperty(ref _renderPrintButton, value); }
        }

        public bool RenderPreviewButton
        {
            get { return _renderPreviewButton; }
            set { SetProperty(ref _renderPreviewButton, value); }
        }

        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Order matters: the definition must be stored before prepareTestModels reads its
        /// TestModels.
        /// </summary>
        public void updateViewModel(FlowTestDefinition testDefinition)
        {
            RadioDefaultOrTestModels = 1;
            _testDefinition = testDefinition;
            prepareTestModels();
            RaisePropertyChanged("SelectedTOrders");
        }

        /// <summary>
        /// value is the numeric break as text, for example "2". It is parsed, mapped back to its
        /// key through InversePageBreaks, and that key is localized to form the label. Text that is
        /// not an int, or an int with no entry in the map, throws.
        /// </summary>
        public void SelectPageBreak(string value)
        {
            string localizedStr = rm.GetString("print_page_break_" + FlowPrintUtils.InversePageBreaks[int.Parse(value)]);
            _selectedBreakPage = new KeyValuePair<string, int>(localizedStr, int.Parse(value));
            RaisePropertyChanged("SelectedBreakPage");
        }

        public void SelectPictureSize(string pictureSize)
        {
            _selectedPictureSize = pictureSize;
            RaisePropertyChanged("SelectedPictureSize");
        }

        /// <summary>
        /// Selection state lives on each row's Selected flag; this only tells the view that the
        /// derived SelectedTOrders may have changed.
        /// </summary>
        public void SelectTestModel()
        {
            RaisePropertyChanged("SelectedTOrders");
        }

        /// <summary>
        /// In selected-models mode with no row selected, nothing is printed and no event is
        /// tracked.
        /// </summary>
        public void PrintAction()
        {
            if (RadioDefaultOrTestModels == 2)
            {
                if (!SelectedTOrders)
                    return;
            }

            List<FlowTestModel> selectedTestModels = _getSelectedTestModels();
            // For example, "100%" becomes "100" after Replace and Trim, then 100 after int.Parse.
            int pictureSizeInt = int.Parse(_selectedPictureSize.Replace("%", String.Empty).Trim());

            // HideAssistant is passed to the controller as the callback argument, together with
            // the break value and the parsed size.
            ApplicationContainer.Instance.ResolveConcrete<PrintController>().PrintAction(_testDefinition, selectedTestModels, _selectedBreakPage.Value, pictureSizeInt, HideAssistant);
            StatsManager.trackEvent("Print Assistant", "Print", "Clicked");
        }

        /// <summary>
        /// Same guard and argument preparation as PrintAction, but it calls the controller's
        /// preview entry point and tracks a different event label.
        /// </summary>
        public void PreviewAction()
        {
            if (RadioDefaultOrTestModels == 2)
            {
                if (!SelectedTOrders)
                    return;
            }

            List<FlowTestModel> selectedTestModels = _getSelectedTestModels();
            int pictureSizeInt = int.Parse(_selectedPictureSize.Replace("%", String.Empty).Trim());

            ApplicationContainer.Instance.ResolveConcrete<PrintController>().PreviewAction(_testDefinition, selectedTestModels, _selectedBreakPage.Value, pictureSizeInt, HideAssistant);
            StatsManager.trackEvent("Print Assistant", "Print preview", "Clicked");
        }

        public void CancelAction()
        {
            ShowAssistant = false;
        }

        public void HideAssistant()
        {
            ShowAssistant = false;
        }

        #endregion

        #region PRIVATE METHODS

        /// <summary>
        /// Rows are matched to definitions by TestName through string.CompareTo. Each selected row
        /// adds every definition with an equal name, so duplicate names yield duplicate entries. In
        /// any mode other than 2, the list is always empty.
        /// </summary>
        private List<FlowTestModel> _getSelectedTestModels()
        {
            List<FlowTestModel> selectedTestModels = new List<FlowTestModel>();
            if (RadioDefaultOrTestModels == 2)
            {
                foreach (TBPrintTestModelViewModel tm in _testModels)
                {
                    if (tm.Selected && _testDefinition.TestModels != null)
                    {
                        foreach (FlowTestModel ftm in _testDefinition.TestModels)
                        {
                            if (ftm.TestName.CompareTo(tm.TestName) == 0)
                            {
                                selectedTestModels.Add(ftm);
                            }
                        }

                    }
                }
            }
            return selectedTestModels;
        }

        /// <summary>
        /// With no test models, a single placeholder row (id 1, name "0") is shown; because
        /// TestModels is then null or empty, selecting it adds nothing in _getSelectedTestModels.
        /// Otherwise the ids run from 0 upward, for example 0, 1 and 2 for three models.
        /// </summary>
        private void prepareTestModels()
        {
            _testModels = new List<TBPrintTestModelViewModel>();
            if (_testDefinition.TestModels == null || _testDefinition.TestModels.Count == 0)
            {
                _testModels.Add(new TBPrintTestModelViewModel(1, "0"));
            }
            else
            {
                int count = 0;
                foreach (FlowTestModel fm in _testDefinition.TestModels)
                {
                    _testModels.Add(new TBPrintTestModelViewModel(count, fm.TestName));
                    count++;
                }
            }

            RaisePropertyChanged("TestModels");
        }

        /// <summary>
        /// Copies FlowPrintUtils.PictureSizes into a new dictionary, so the view sees a fresh
        /// instance each time this runs.
        /// </summary>
        public void initPictureSizes()
        {
            _pictureSizes = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> size in FlowPrintUtils.PictureSizes)
            {
                _pictureSizes.Add(size.Key, size.Value);
            }

            RaisePropertyChanged("QuestionTypes");
        }

        #endregion

        #region TRANSLATIONS

        public string TextBreakPage
        {
            get
            {
                return _textBreakPage;
            }
            set
            {
                SetProperty(ref _textBreakPage, value);
            }
        }

        public string TextPictureSize
        {
            get
            {
                return _textPictureSize;
            }
            set
            {
                SetProperty(ref _textPictureSize, value);
            }
        }

        public string TextTestModel
        {
            get
            {
                return _textTestModel;
            }
            set
            {
                SetProperty(ref _textTestModel, value);
            }
        }

        public string TextPrint
        {
            get
            {
                return _textPrint;
            }
            set
            {
                SetProperty(ref _textPrint, value);
            }
        }

        public string TextPreview
        {
            get
            {
                return _textPreview;
            }
            set
            {
                SetProperty(ref _textPreview, value);
            }
        }

        public string TextCancel
        {
            get
            {
                return _textCancel;
            }
            set
            {
                SetProperty(ref _textCancel, value);
            }
        }

        public string TextPrintDefaultOrder
        {
            get
            {
                return _textPrintDefaultOrder;
            }
            set
            {
                SetProperty(ref _textPrintDefaultOrder, value);
            }
        }

        public string TextPrintTestModels
        {
            get
            {
                return _textPrintTestModels;
            }
            set
            {
                SetProperty(ref _textPrintTestModels, value);
            }
        }

        public string TextPrintAssistantTitle
        {
            get
            {
                return _textPrintAssistantTitle;
            }
            set
            {
                SetProperty(ref _textPrintAssistantTitle, value);
            }
        }

        /// <summary>
        /// Each label comes from the resource key "print_page_break_" plus the break's name. The
        /// current selection is then re-localized so its label matches the rebuilt list.
        /// </summary>
        public void initPageBreaks()
        {
            _pageBreaks = new Dictionary<string, int>();

            foreach (KeyValuePair<string, int> breakPage in FlowPrintUtils.PageBreaks)
            {
                string localizedKey = rm.GetString("print_page_break_" + breakPage.Key);
                int breakPageValue = breakPage.Value;
                _pageBreaks.Add(localizedKey, breakPageValue);
            }
            updateSelectedPageBreak();
            RaisePropertyChanged("PageBreaks");
        }

        /// <summary>
        /// Keeps the numeric value and only replaces the label. This lets the selection survive a
        /// language change: the value is mapped back to its key, and that key is localized again.
        /// </summary>
        public void updateSelectedPageBreak()
        {
            int pageBreakValue = _selectedBreakPage.Value;

            string localizedStr = rm.GetString("print_page_break_" + FlowPrintUtils.InversePageBreaks[pageBreakValue]);
            _selectedBreakPage = new KeyValuePair<string, int>(localizedStr, pageBreakValue);

            RaisePropertyChanged("SelectedBreakPage");
        }

        #endregion

        #region ChangeLanguageMessages

        public override void HandleChangeLanguageMessage(ChangeLanguageMessage msg)
        {
            ChangeStringsLocalization();
        }

        /// <summary>
        /// Sets every dialog label from resources, then rebuilds the page-break list so its
        /// localized keys follow the new language.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {

            TextBreakPage = rm.GetString("print_label_page_break");
            TextPictureSize = rm.GetString("print_label_picture_size");
            TextTestModel = rm.GetString("print_label_test_model");
            TextPreview = rm.GetString("print_button_preview");
            TextPrint = rm.GetString("print_button_print");
            TextCancel = rm.GetString("print_button_cancel");
            TextPrintDefaultOrder = rm.GetString("print_label_print_default_order");
            TextPrintTestModels = rm.GetString("print_label_print_test_models");
            TextPrintAssistantTitle = rm.GetString("print_window_title");

            initPageBreaks();

        }
        #endregion
    }
}
