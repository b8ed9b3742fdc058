/*
 * Drives a question-setup form: it validates what the user types for the question's value, option
 * count, numeric answer, error margin and per-option percentages, and keeps the shared
 * launchQuestion flag that StartQuestion checks before it publishes a QuestionStartMessage. Two
 * editing modes hold the same answer key in different shapes: standard mode uses the chA–chJ
 * checkboxes and advanced mode uses the AMA–AMJ percentage texts, and switching AdvancedMode
 * converts one into the other through ResetValues. Subclasses supply the concrete question through
 * SetupQuestion and PrepQuestionForStart, plus SetTime and SetCorrectInfoDropDownMC. The built
 * question is cached in tempQuestion until a QuestionEndMessage arrives, and OpenEditQuestion
 * snapshots it so that closing the edit window without saving can restore it.
 * SetOldInfoQuestionMessage prefills a new form from the session's last question.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Resources;
using System.Reflection;

using garviNo.Cornerstone.Messaging;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain.Entities;

using garviNo.Flow.Services;
using eiFlowUtils = garviNo.FlowUtils.Services;

using garviNo.Flow.Messages;

using System.Threading;
using garviNo.Flow.ViewModels;
using FlowDomain;
using garviNo.FlowUtils;
using garviNo.Cornerstone.Domain;

//QuestionViewModel
namespace garviNo.Flow.ViewModels
{
    public abstract class QuestionViewModel : FlowViewModel
    {
        /// <summary>
        /// Builds the concrete question from the form state. It is called lazily by StartQuestion
        /// and OpenEditQuestion only while tempQuestion is null, so its result is reused until
        /// HandlerQuestionEndMessage clears the cache.
        /// </summary>
        protected abstract FlowDomain.FlowQuestion SetupQuestion();
        /// <summary>
        /// Snapshot of the question definition taken by SaveOldQuestionInfo when the edit window
        /// opens. It is consumed and set back to null when that window closes without saving.
        /// </summary>
        private FlowQuestionDefinition oldInfoQuestion;
        /// <summary>
        /// Cached question that SetupQuestion produced. StartQuestion, OpenEditQuestion and
        /// SetQuestionInfoInPanel all read this one instance, and HandlerQuestionEndMessage resets
        /// it to null.
        /// </summary>
        private FlowDomain.FlowQuestion tempQuestion = null;

        /// <summary>
        /// Last question type returned by PrepQuestionForStart. It is refreshed by
        /// SetOldInfoQuestionMessage and AdvancedModePercentValueComprobation, and
        /// SetQuestionInfoInPanel reads it when no question is cached.
        /// </summary>
        private garviNo.Cornerstone.Domain.Entities.QuestionType questiontype;

        /// <summary>
        /// Resolved from the application container as this field is initialised, so the router
        /// already exists when the constructor body registers the handlers. It is also the channel
        /// for every message this class sends.
        /// </summary>
        private IMessageRouter messageRouter = Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<IMessageRouter>();

        /// <summary>
        /// Subscribes to three message types: the end of a running question, a language change, and
        /// the edit-window events. Each handler acts on this instance's cached question and labels.
        /// </summary>
        public QuestionViewModel()
            : base()
        {
            messageRouter.AddHandler<QuestionEndMessage>(this.HandlerQuestionEndMessage);
            messageRouter.AddHandler<FlowUtils.messages.ChangeLanguageMessage>(this.HandleChangeLanguageMessage);
            messageRouter.AddHandler<EventWindowsEditQuestionImpromtuMessage>(this.HandleEventWindowsEditQuestionImpromtuMessage);
        }

        public string cssClass { get; set; }

        /// <summary>
        /// Correct option of a multiple-choice question as text, either a letter "A".."J" or a
        /// number "1".."10". ResetValues turns it into a 100 percent entry, and the touch panel
        /// displays it.
        /// </summary>
        protected string correctAnswer { get; set; }
        /// <summary>
        /// Option count as typed. It starts at "2", the lowest value that NumberOfChoices accepts
        /// for launching.
        /// </summary>
        private string numChoices = "2";
        private string title;
        public string Title
        {
            get { return this.title; }
            set
            {
                this.SetProperty("Title", ref this.title, value);
            }
        }
        private string imputtextAnswer;
        /// <summary>
        /// Text being typed for a new short-answer key. AddAnswer consumes it and then clears it,
        /// so it must not be null when AddAnswer runs.
        /// </summary>
        public string imputTextAnswer
        {
            get { return this.imputtextAnswer; }
            set
            {
                this.SetProperty("imputTextAnswer", ref this.imputtextAnswer, value);
            }
        }
        private string tquestionValue = "1";

        private string values;
        /// <summary>
        /// Score value of the question. Only non-negative numbers that parse under the current
        /// culture are accepted. A valid value is stored in normalised form, so "007" becomes "7".
        /// </summary>
        public string QuestionValue
        {
            get { return this.values; }
            set
            {

                double i = 0;

                // NumberStyles.Any also admits currency symbols, thousands separators and
                // exponents. Under a comma-decimal culture "2,5" parses as 2.5 and is stored back
                // as "2,5".
                if (string.IsNullOrEmpty(value) || !Double.TryParse(value, NumberStyles.Any, CultureInfo.CurrentCulture, out i))
                {
                    // Clearing launchQuestion before the throw means StartQuestion will not launch
                    // until some later setter sets the flag again.
                    this.launchQuestion = false;
                    this.values = string.Empty;
                    this.SetProperty("QuestionValue", ref this.values, value);
                    throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                }

                // Zero is allowed. Only values strictly below zero, such as "-3", are rejected.
                if (i < 0)
                {
                    this.launchQuestion = false;
                    this.values = string.Empty;
                    this.SetProperty("QuestionValue", ref this.values, value);
                    throw new ArgumentException(rm.GetString("qvm_error_numbers"));
                }

                int choices;
                // A valid value re-derives the launch gate from the option count, so a good score
                // cannot make launching possible while NumberOfChoices holds something outside
                // 2..10. For example, "12" keeps the flag false.
                this.launchQuestion = Int32.TryParse(this.numChoices, out choices) && choices >= 2 && choices <= 10;

                // The stored text is the parsed number formatted again with the current culture,
                // which strips leading zeros and surplus formatting.
                this.values = i.ToString();
                this.SetProperty("QuestionValue", ref value, this.values);
            }
        }

        protected string templateName;
        public string TemplateName
        {
            get { return this.templateName; }
            set
            {
                this.SetProperty("TemplateName", ref this.templateName, value);
            }
        }

        protected bool isQuestionNumber;
        public bool IsQuestionNumber
        {
            get { return this.isQuestionNumber; }
            set
            {
                this.SetProperty("IsQuestionNumber", ref this.isQuestionNumber, value);
            }
        }

        protected bool isQuestionActive;
        public bool IsQuestionActive
        {
            get { return this.isQuestionActive; }
            set
            {
                this.SetProperty("IsQuestionActive", ref this.isQuestionActive, value);
            }
        }

        protected bool advancedMode;
        public bool AdvancedMode
        {
            get
            {
                return this.advancedMode;
            }
            // Setting the mode has side effects in a fixed order: the percentages are checked
            // again, the standard-mode and partial-credit flags are adjusted, the main window is
            // resized by message, the page script runs, and finally ResetValues converts the
            // answer key into the new mode's shape.
            set
            {
                this.SetProperty("AdvancedMode", ref this.advancedMode, value);

                // Runs right after the flag changes so that BEnable and launchQuestion follow the
                // new mode. In standard mode this call sets launchQuestion back to true.
                AdvancedModePercentValueComprobation();


                // Partial credit is turned off and disabled while in advanced mode. The per-option
                // percentages carry the grading there, and ShowCorrectNumberOfQuestions switches
                // to the advanced option flags.
                if (this.AdvancedMode)
                {
                    this.StandarMode = false;
                    this.AllowPartialCredit = false;
                    AllowPartialCreditEnabled = false;

                    ShowCorrectNumberOfQuestions();

                    this.messageRouter.HandleMessage(new garviNo.Flow.Messages.MaximizeMainWindowToAdvancedModeMessage());

                }
                else
                {
                    // Setting StandarMode to true triggers ShowCorrectNumberOfQuestions through
                    // its setter. AllowPartialCredit is not switched back on here; it stays false
                    // until the user sets it again.
                    this.StandarMode = true;
                    AllowPartialCreditEnabled = true;

                    this.messageRouter.HandleMessage(new garviNo.Flow.Messages.MinimiceMainWindowToAdvancedModeMessage());

                }
                // Calls the named page script function after either branch, so the page layout
                // follows the mode that was just set.
                base.ExecuteScriptFunction("ChangeMainToAdvancedOrStandarMode");

                // ResetValues must run after the flag change because it branches on AdvancedMode.
                // When entering advanced mode it builds percentages from the checkboxes; when
                // leaving, it rebuilds the checkboxes from the percentages.
                this.ResetValues();

            }
        }

        /// <summary>
        /// Message text that AdvancedModePercentValueComprobation sets when the multiple-select
        /// percentages do not add up. It holds the localized prefix followed by the actual sum, and
        /// it is empty when the sum is valid.
        /// </summary>
        protected string _TotalAnswerScore;
        public string TotalAnswerScore
        {
            get { return _TotalAnswerScore; }
            set
            {
                SetProperty("TotalAnswerScore", ref _TotalAnswerScore, value);
            }
        }

        protected bool standarMode = true;
        /// <summary>
        /// Setting this to true recomputes the standard-mode option flags. Setting it to false does
        /// nothing more, which lets ShowCorrectNumberOfQuestions set it to false from inside its
        /// advanced branch without recursion.
        /// </summary>
        public bool StandarMode
        {
            get { return this.standarMode; }
            set
            {
                this.SetProperty("StandarMode", ref this.standarMode, value);

                if (this.StandarMode)
                {
                    ShowCorrectNumberOfQuestions();
                }
            }
        }

        protected bool allowPartialCredit;
        /// <summary>
        /// Only turning partial credit on triggers a recount of the visible option flags.
        /// </summary>
        public bool AllowPartialCredit
        {
            get
            {
                return this.allowPartialCredit;
            }
            set
            {
                this.SetProperty("AllowPartialCredit", ref this.allowPartialCredit, value);

                if (this.AllowPartialCredit)
                {
                    ShowCorrectNumberOfQuestions();
                }
            }
        }

        /// <summary>
        /// Availability of the partial-credit switch. The AdvancedMode setter turns it off on entry
        /// and back on when leaving.
        /// </summary>
        private bool allowPartialCreditEnabled = true;
        public bool AllowPartialCreditEnabled
        {
            get { return this.allowPartialCreditEnabled; }
            set
            {
                this.SetProperty("AllowPartialCreditEnabled", ref this.allowPartialCreditEnabled, value);
            }
        }

        protected string answerNumeric;
        /// <summary>
        /// Correct numeric answer. The value must not be null because it is trimmed before parsing.
        /// Text that does not parse clears launchQuestion and throws; text that parses is stored in
        /// normalised form and sets launchQuestion to true.
        /// </summary>
        public string CorrectAnswerNumeric
        {
            get { return answerNumeric; }
            set
            {
                double val = 0;
                // Uses the same culture-aware parse as QuestionValue, so " 3.50 " is stored as
                // "3.5" under an English culture.
                if (!Double.TryParse(value.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out val))
                {
                    this.launchQuestion = false;
                    throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer"));
                }
                // The try and catch blocks run the same three steps. Whichever way the store goes,
                // launchQuestion ends as true and answerNumeric holds the normalised number.
                try
                {
                    this.launchQuestion = true;
                    this.answerNumeric = val.ToString();
                    this.SetProperty("CorrectAnswerNumeric", ref value, answerNumeric);
                }
                catch (Exception)
                {
                    this.launchQuestion = true;
                    this.answerNumeric = val.ToString();
                    this.SetProperty("CorrectAnswerNumeric", ref value, answerNumeric);
                }
            }
        }

        protected string lg;
        /// <summary>
        /// Tolerance for a numeric answer, parsed under the thread's current culture. Unlike
        /// CorrectAnswerNumeric the text is not trimmed first, and negative values pass the check.
        /// </summary>
        public string ErrorMargin
        {

            get { return this.lg; }
            set
            {


                double val = 0;
                // Text that does not parse clears launchQuestion and raises an ArgumentException
                // carrying the localized message for invalid answers.
                if (!Double.TryParse(value, NumberStyles.Any, Thread.CurrentThread.CurrentCulture, out val))
                { this.launchQuestion = false; throw new ArgumentException(rm.GetString("tag_qprops_nu_validation_answer")); }
                try
                {
                    this.launchQuestion = true;
                    this.lg = val.ToString();
                    this.SetProperty("ErrorMargin", ref value, this.lg);
                }
                catch (Exception)
                {
                    this.launchQuestion = true;
                    this.lg = val.ToString();
                    this.SetProperty("ErrorMargin", ref value, this.lg);
                }
            }
        }

        public string tQuestionValue
        {
            get { return this.tquestionValue; }
            set
            {
                this.SetProperty("tQuestionValue", ref value, this.tquestionValue);
            }
        }

        /// <summary>
        /// Set to true whenever advanced-mode values fail validation and set back to false when
        /// they pass. AdvancedModeImputValidation and AdvancedModePercentValueComprobation drive
        /// it.
        /// </summary>
        private bool bEnable;
        public bool BEnable
        {
            get
            {
                return this.bEnable;
            }
            set
            {
                this.SetProperty("BEnable", ref this.bEnable, value);
            }
        }

        /// <summary>
        /// Every text is stored, including invalid ones. Only text that parses to 2..10 leaves
        /// launchQuestion true, so "11" is kept but blocks launching. The option flags are
        /// recomputed afterwards.
        /// </summary>
        public string NumberOfChoices
        {
            get { return this.numChoices; }
            set
            {
                int i;

                // The range 2..10 matches the ten options A..J and the two that are always
                // present.
                if (string.IsNullOrEmpty(value) || !Int32.TryParse(value, out i) || (i < 2) || (i > 10))
                {
                    this.launchQuestion = false;
                }
                else
                {
                    this.launchQuestion = true;
                }

                this.SetProperty("NumberOfChoices", ref this.numChoices, value);
                // Runs after the new count is stored because ShowCorrectNumberOfQuestions switches
                // on the NumberOfChoices text. A text outside "2".."10" matches none of its cases.
                ShowCorrectNumberOfQuestions();
            }
        }

        public int answerNumberOfChoices = 0;

        protected FlowQuestionDefinition tempInfoQuestion = new FlowQuestionDefinition();
        private bool _IsMCorMaQuestion = false;
        public bool IsMCorMaQuestion
        {
            get
            {
                return _IsMCorMaQuestion;
            }
            set
            {
                SetProperty("IsMCorMaQuestion", ref _IsMCorMaQuestion, value);
            }
        }

        /// <summary>
        /// Localized strings come from the lstrings resources in the FlowBase assembly. Each
        /// GetString lookup uses the current UI culture at the time of the call, which is what lets
        /// ChangeStringsLocalization switch languages.
        /// </summary>
        private ResourceManager rm = new ResourceManager("garviNo.Flow.Locale.lstrings", Assembly.Load("FlowBase"));
        /// <summary>
        /// Shared launch gate that StartQuestion checks. Many setters and validators write it, and
        /// the last writer wins, so a later valid entry can re-enable launching after an earlier
        /// field failed.
        /// </summary>
        public bool launchQuestion = true;
        /// <summary>
        /// Enumeration is deferred: items come from whatever list correcttextAnswers holds when
        /// enumeration begins. AddAnswer and RemoveTextResponse replace that list and then raise
        /// CorrectTextAnswers so that bindings enumerate again.
        /// </summary>
        public IEnumerable<AnswersTextsViewModel> CorrectTextAnswers
        {
            get
            {
                lock (CorrectTextAnswers)
                {
                    foreach (AnswersTextsViewModel s in this.correcttextAnswers)
                    {
                        yield return s;
                    }
                }
            }
        }

        /// <summary>
        /// Display rows for the short-answer keys. They are rebuilt from auxListFlowAnswers after
        /// every add or remove.
        /// </summary>
        public List<AnswersTextsViewModel> correcttextAnswers = new List<AnswersTextsViewModel>();
        /// <summary>
        /// Short-answer keys themselves, stored in upper case. RemoveTextResponse copies edited row
        /// texts back into this list by index, so both lists must stay aligned.
        /// </summary>
        public List<FlowAnswer> auxListFlowAnswers = new List<FlowAnswer>();

        /// <summary>
        /// Standard-mode answer key: one checkbox flag per option, A through J. IsCorrectMA maps
        /// option numbers 1..10 onto these fields.
        /// </summary>
        private bool cha;
        private bool chb;
        private bool chc;
        private bool chd;
        private bool che;
        private bool chf;
        private bool chg;
        private bool chh;
        private bool chi;
        private bool chj;

        public bool chA
        {

            get { return this.cha; }
            set
            {
                this.SetProperty("chA", ref this.cha, value);
            }
        }
        public bool chB
        {


            get { return this.chb; }
            set
            {
                this.SetProperty("chB", ref this.chb, value);
            }
        }

        public bool chC
        {

            get { return this.chc; }
            set
            {
                this.SetProperty("chC", ref this.chc, value);
            }
        }

        public bool chD
        {
            get { return this.chd; }
            set
            {
                this.SetProperty("chD", ref this.chd, value);
            }
        }

        public bool chE
        {
            get { return this.che; }
            set
            {
                this.SetProperty("chE", ref this.che, value);
            }
        }

        public bool chF
        {
            get { return this.chf; }
            set
            {
                this.SetProperty("chF", ref this.chf, value);
            }
        }

        public bool chG
        {
            get { return this.chg; }
            set
            {
                this.SetProperty("chG", ref this.chg, value);
            }
        }

        public bool chH
        {
            get { return this.chh; }
            set
            {
                this.SetProperty("chH", ref this.chh, value);
            }
        }

        public bool chI
        {
            get { return this.chi; }
            set
            {
                this.SetProperty("chI", ref this.chi, value);
            }
        }

        public bool chJ
        {
            get { return this.chj; }
            set
            {
                this.SetProperty("chJ", ref this.chj, value);
            }
        }

        /// <summary>
        /// viA–viJ read and write the same fields as chA–chJ but notify under their own names.
        /// Setting viA therefore changes chA's value without raising a chA change.
        /// </summary>
        public bool viA
        {

            get { return this.cha; }
            set
            {
                this.SetProperty("viA", ref this.cha, value);

            }
        }
        public bool viB
        {


            get { return this.chb; }
            set
            {
                this.SetProperty("viB", ref this.chb, value);

            }
        }

        public bool viC
        {

            get { return this.chc; }
            set
            {
                this.SetProperty("viC", ref this.chc, value);

            }
        }

        public bool viD
        {
            get { return this.chd; }
            set
            {
                this.SetProperty("viD", ref this.chd, value);

            }
        }

        public bool viE
        {
            get { return this.che; }
            set
            {
                this.SetProperty("viE", ref this.che, value);

            }
        }

        public bool viF
        {
            get { return this.chf; }
            set
            {
                this.SetProperty("viF", ref this.chf, value);

            }
        }

        public bool viG
        {
            get { return this.chg; }
            set
            {
                this.SetProperty("viG", ref this.chg, value);

            }
        }

        public bool viH
        {
            get { return this.chh; }
            set
            {
                this.SetProperty("viH", ref this.chh, value);

            }
        }

        public bool viI
        {
            get { return this.chi; }
            set
            {
                this.SetProperty("viI", ref this.chi, value);

            }
        }

        public bool viJ
        {
            get { return this.chj; }
            set
            {
                this.SetProperty("viJ", ref this.chj, value);

            }
        }

        /// <summary>
        /// Option number that GetNumQuestionsCorrect compares against for options C..J. Its
        /// starting value is 0.
        /// </summary>
        private int nquestion = 0;

        private bool opitions3;
        /// <summary>
        /// Opitions3–Opitions10 mark options 3..10 as active in advanced mode.
        /// ShowCorrectNumberOfQuestions keeps them all false in standard mode.
        /// </summary>
        public bool Opitions3
        {
            get
            {
                return opitions3;
            }
            set
            {
                SetProperty("Opitions3", ref opitions3, value);
            }
        }

        private bool opitions4;
        public bool Opitions4
        {
            get
            {
                return opitions4;
            }
            set
            {
                SetProperty("Opitions4", ref opitions4, value);
            }
        }

        private bool opitions5;
        public bool Opitions5
        {
            get
            {
                return opitions5;
            }
            set
            {
                SetProperty("Opitions5", ref opitions5, value);
            }
        }

        private bool opitions6;
        public bool Opitions6
        {
            get
            {
                return opitions6;
            }
            set
            {
                SetProperty("Opitions6", ref opitions6, value);
            }
        }

        private bool opitions7;
        public bool Opitions7
        {
            get
            {
                return opitions7;
            }
            set
            {
                SetProperty("Opitions7", ref opitions7, value);
            }
        }

        private bool opitions8;
        public bool Opitions8
        {
            get
            {
                return opitions8;
            }
            set
            {
                SetProperty("Opitions8", ref opitions8, value);
            }
        }

        private bool opitions9;
        public bool Opitions9
        {
            get
            {
                return opitions9;
            }
            set
            {
                SetProperty("Opitions9", ref opitions9, value);
            }
        }

        private bool opitions10;
        public bool Opitions10
        {
            get
            {
                return opitions10;
            }
            set
            {
                SetProperty("Opitions10", ref opitions10, value);
            }
        }

        #region OptionsName

        /// <summary>
        /// The S variants are the standard-mode counterparts of Opitions3–10.
        /// ShowCorrectNumberOfQuestions clears all of them while advanced mode is on.
        /// </summary>
        private bool opitions3s;
        public bool Opitions3S
        {
            get
            {
                return opitions3s;
            }
            set
            {
                SetProperty("Opitions3S", ref opitions3s, value);
            }
        }

        private bool opitions4s;
        public bool Opitions4S
        {
            get
            {
                return opitions4s;
            }
            set
            {
                SetProperty("Opitions4S", ref opitions4s, value);
            }
        }

        private bool opitions5s;
        public bool Opitions5S
        {
            get
            {
                return opitions5s;
            }
            set
            {
                SetProperty("Opitions5S", ref opitions5s, value);
            }
        }

        private bool opitions6s;
        public bool Opitions6S
        {
            get
            {
                return opitions6s;
            }
            set
            {
                SetProperty("Opitions6S", ref opitions6s, value);
            }
        }

        private bool opitions7s;
        public bool Opitions7S
        {
            get
            {
                return opitions7s;
            }
            set
            {
                SetProperty("Opitions7S", ref opitions7s, value);
            }
        }

        private bool opitions8s;
        public bool Opitions8S
        {
            get
            {
                return opitions8s;
            }
            set
            {
                SetProperty("Opitions8S", ref opitions8s, value);
            }
        }

        private bool opitions9s;
        public bool Opitions9S
        {
            get
            {
                return opitions9s;
            }
            set
            {
                SetProperty("Opitions9S", ref opitions9s, value);
            }
        }

        private bool opitions10s;
        public bool Opitions10S
        {
            get
            {
                return opitions10s;
            }
            set
            {
                SetProperty("Opitions10S", ref opitions10s, value);
            }
        }

        #endregion

        /// <summary>
        /// Correct numeric answer as shown in the touch panel. When it is empty, the panel displays
        /// "0±0".
        /// </summary>
        protected string correctAnswerNu;

        //advanced mode part

        protected int maxtime;
        /// <summary>
        /// Penalty copied from the previous question in SetOldInfoQuestionMessage and shown with a
        /// percent sign in the touch panel.
        /// </summary>
        protected int penalty;

        /// <summary>
        /// Advanced-mode percentage texts for options A..J. They are always written through the AM
        /// properties, so each one holds a normalised number between -1000 and 100 or is still
        /// null.
        /// </summary>
        private string amA;
        private string amB;
        private string amC;
        private string amD;
        private string amE;
        private string amF;
        private string amG;
        private string amH;
        private string amI;
        private string amJ;

        /// <summary>
        /// Option labels: "A".."J" or "1".."10", depending on UseLettersChange.
        /// </summary>
        private string umA;
        private string umB;
        private string umC;
        private string umD;
        private string umE;
        private string umF;
        private string umG;
        private string umH;
        private string umI;
        private string umJ;

        /// <summary>
        /// Each AM setter follows the same path. The text is validated and normalised first, then
        /// stored, and then the whole set of percentages is checked again.
        /// </summary>
        public string AMA
        {
            get
            {
                return amA;
            }
            set
            {
                // When AdvancedModeImputValidation throws, the assignment never happens, so amA
                // keeps its previous text and the later check is skipped.
                amA = AdvancedModeImputValidation(value);
                this.SetProperty("AMA", ref value, amA);
                // Runs after every single change, so BEnable, launchQuestion and TotalAnswerScore
                // always describe the latest combination of values, including intermediate states
                // while several values are set in a row.
                AdvancedModePercentValueComprobation();

            }
        }

        public string AMB
        {
            get
            {
                return amB;
            }
            set
            {
                amB = AdvancedModeImputValidation(value);
                this.SetProperty("AMB", ref value, amB);
                AdvancedModePercentValueComprobation();

            }
        }

        public string AMC
        {
            get
            {
                return amC;
            }
            set
            {
                amC = AdvancedModeImputValidation(value);
                this.SetProperty("AMC", ref value, amC);
                AdvancedModePercentValueComprobation();

            }
        }

        public string AMD
        {
            get
            {
                return amD;
            }
            set
            {
                amD = AdvancedModeImputValidation(value);
                this.SetProperty("AMD", ref value, amD);
                AdvancedModePercentValueComprobation();

            }
        }

        public string AME
        {
            get
            {
                return amE;
            }
            set
            {
                amE = AdvancedModeImputValidation(value);
                this.SetProperty("AME", ref value, amE);
                AdvancedModePercentValueComprobation();
            }
        }

        public string AMF
        {
            get
            {
                return amF;
            }
            set
            {
                amF = AdvancedModeImputValidation(value);
                this.SetProperty("AMF", ref value, amF);
                AdvancedModePercentValueComprobation();
            }
        }


        public string AMG
        {
            get
            {
                return amG;
            }
            set
            {
                amG = AdvancedModeImputValidation(value);
                this.SetProperty("AMG", ref value, amG);
                AdvancedModePercentValueComprobation();
            }
        }

        public string AMH
        {
            get
            {
                return amH;
            }
            set
            {
                amH = AdvancedModeImputValidation(value);
                this.SetProperty("AMH", ref value, amH);
                AdvancedModePercentValueComprobation();
            }
        }

        public string AMI
        {
            get
            {
                return amI;
            }
            set
            {
                amI = AdvancedModeImputValidation(value);
                this.SetProperty("AMI", ref value, amI);
                AdvancedModePercentValueComprobation();
            }
        }

        public string AMJ
        {
            get
            {
                return amJ;
            }
            set
            {
                amJ = AdvancedModeImputValidation(value);
                this.SetProperty("AMJ", ref value, amJ);
                AdvancedModePercentValueComprobation();
            }

        }

        /// <summary>
        /// Label of option A. UseLettersChange rewrites uA–uJ as a group.
        /// </summary>
        public string uA
        {
            get
            {
                return umA;
            }
            set
            {
                this.SetProperty("uA", ref umA, value);
            }
        }

        public string uB
        {
            get
            {
                return umB;
            }
            set
            {
                this.SetProperty("uB", ref umB, value);
            }
        }

        public string uC
        {
            get
            {
                return umC;
            }
            set
            {
                this.SetProperty("uC", ref umC, value);
            }
        }

        public string uD
        {
            get
            {
                return umD;
            }
            set
            {
                this.SetProperty("uD", ref umD, value);
            }
        }

        public string uE
        {
            get
            {
                return umE;
            }
            set
            {
                this.SetProperty("uE", ref umE, value);
            }
        }

        public string uF
        {
            get
            {
                return umF;
            }
            set
            {
                this.SetProperty("uF", ref umF, value);
            }
        }

        public string uG
        {
            get
            {
                return umG;
            }
            set
            {
                this.SetProperty("uG", ref umG, value);
            }
        }

        public string uH
        {
            get
            {
                return umH;
            }
            set
            {
                this.SetProperty("uH", ref umH, value);
            }
        }

        public string uI
        {
            get
            {
                return umI;
            }
            set
            {
                this.SetProperty("uI", ref umI, value);
            }
        }

        public string uJ
        {
            get
            {
                return umJ;
            }
            set
            {
                this.SetProperty("uJ", ref umJ, value);
            }
        }

        /// <summary>
        /// TextTitle and the following text properties are interface captions.
        /// ChangeStringsLocalization fills the ones it sets from the resource strings.
        /// </summary>
        private string textTitle;
        public string TextTitle
        {
            get { return textTitle; }
            set
            {
                this.SetProperty("TextTitle", ref textTitle, value);
            }
        }

        private string textValue;
        public string TextValue
        {
            get { return textValue; }
            set
            {
                this.SetProperty("TextValue", ref textValue, value);
            }
        }

        private string textMaxTime;
        public string TextMaxTime
        {
            get { return textMaxTime; }
            set
            {
                this.SetProperty("TextMaxTime", ref textMaxTime, value);
            }
        }

        private string textPenalty;
        public string TextPenalty
        {
            get { return textPenalty; }
            set
            {
                this.SetProperty("TextPenalty", ref textPenalty, value);
            }
        }

        private string textAnswer;
        public string TextAnswer
        {
            get { return textAnswer; }
            set
            {
                this.SetProperty("TextAnswer", ref textAnswer, value);
            }
        }

        private string textStartQuestion;
        public string TextStartQuestion
        {
            get { return textStartQuestion; }
            set
            {
                this.SetProperty("TextStartQuestion", ref textStartQuestion, value);
            }
        }

        private string textNone;
        public string TextNone
        {
            get { return textNone; }
            set
            {
                this.SetProperty("TextNone", ref textNone, value);
            }
        }

        private string textTrue;
        public string TextTrue
        {
            get { return textTrue; }
            set
            {
                this.SetProperty("TextTrue", ref textTrue, value);
            }
        }

        private string textFalse;
        public string TextFalse
        {
            get { return textFalse; }
            set
            {
                this.SetProperty("TextFalse", ref textFalse, value);
            }
        }

        private string textNumberOfChoices;
        public string TextNumberOfChoices
        {
            get { return textNumberOfChoices; }
            set
            {
                this.SetProperty("TextNumberOfChoices", ref textNumberOfChoices, value);
            }
        }

        private string textUseLetters;
        public string TextUseLetters
        {
            get { return textUseLetters; }
            set
            {
                this.SetProperty("TextUseLetters", ref textUseLetters, value);
            }
        }

        private string textAdvanceMode;
        public string TextAdvanceMode
        {
            get { return textAdvanceMode; }
            set
            {
                this.SetProperty("TextAdvanceMode", ref textAdvanceMode, value);
            }
        }

        private string textAllowPartialCredit;
        public string TextAllowPartialCredit
        {
            get { return textAllowPartialCredit; }
            set
            {
                this.SetProperty("TextAllowPartialCredit", ref textAllowPartialCredit, value);
            }
        }

        private string textMainQuestionType;
        public string TextMainQuestionType
        {
            get { return textMainQuestionType; }
            set
            {
                this.SetProperty("TextMainQuestionType", ref textMainQuestionType, value);
            }
        }

        /// <summary>
        /// Instruction text for advanced multiple choice. The percentage check switches it between
        /// two messages according to how many options hold 100.
        /// </summary>
        private string aMInstructions;
        public string AMMCInstructions
        {
            get { return this.aMInstructions; }
            set
            {
                this.SetProperty("AMMCInstructions", ref this.aMInstructions, value);
            }
        }

        private string aMMAInstructions;
        public string AMMAInstructions
        {
            get { return this.aMMAInstructions; }
            set
            {
                this.SetProperty("AMMAInstructions", ref this.aMMAInstructions, value);
            }
        }

        private string _tScreenShot;
        public string tScreenShot
        {
            get { return _tScreenShot; }
            set
            {
                SetProperty("tScreenShot", ref _tScreenShot, value);
            }
        }

        #region Touch
        /// <summary>
        /// Labels and values of the touch-mode summary panel. ChangeStringsLocalization sets the
        /// labels, and SetQuestionInfoInPanel fills the values.
        /// </summary>
        private string _TipeQuestionLabel;
        public string TipeQuestionLabel
        {
            get { return _TipeQuestionLabel; }
            set
            {
                SetProperty("TipeQuestionLabel", ref _TipeQuestionLabel, value);
            }
        }

        private string _ValueLabel;
        public string ValueLabel
        {
            get { return _ValueLabel; }
            set
            {
                SetProperty("ValueLabel", ref _ValueLabel, value);
            }
        }

        private string _PenaltyLabel;
        public string PenaltyLabel
        {
            get { return _PenaltyLabel; }
            set
            {
                SetProperty("PenaltyLabel", ref _PenaltyLabel, value);
            }
        }

        private string _OptionsNumLabel;
        public string OptionsNumLabel
        {
            get { return _OptionsNumLabel; }
            set
            {
                SetProperty("OptionsNumLabel", ref _OptionsNumLabel, value);
            }
        }

        private string _CorrectAnswerLabel;
        public string CorrectAnswerLabel
        {
            get { return _CorrectAnswerLabel; }
            set
            {
                SetProperty("CorrectAnswerLabel", ref _CorrectAnswerLabel, value);
            }
        }

        /// <summary>
        /// The Text values mirror either the form state or the cached question, depending on which
        /// branch of SetQuestionInfoInPanel runs.
        /// </summary>
        private string _TipeQuestionText;
        public string TipeQuestionText
        {
            get { return _TipeQuestionText; }
            set
            {
                SetProperty("TipeQuestionText", ref _TipeQuestionText, value);
            }
        }

        private string _ValueText;
        public string ValueText
        {
            get { return _ValueText; }
            set
            {
                SetProperty("ValueText", ref _ValueText, value);
            }
        }

        private string _PenaltyText;
        public string PenaltyText
        {
            get { return _PenaltyText; }
            set
            {
                SetProperty("PenaltyText", ref _PenaltyText, value);
            }
        }

        private string _OptionsNumText;
        public string OptionsNumText
        {
            get { return _OptionsNumText; }
            set
            {
                SetProperty("OptionsNumText", ref _OptionsNumText, value);
            }
        }

        private string _CorrectAnswerText;
        public string CorrectAnswerText
        {
            get { return _CorrectAnswerText; }
            set
            {
                SetProperty("CorrectAnswerText", ref _CorrectAnswerText, value);
            }
        }



        #endregion

        /// <summary>
        /// Returns 0 regardless of state.
        /// </summary>
        public double GetPercentValue()
        {
            double val = 0;
            return val;
        }

        /// <summary>
        /// Starts the question without a partial screenshot.
        /// </summary>
        public void StartQuestion()
        {
            StartQuestion(false);
        }

        /// <summary>
        /// Launches only when the value fields validate, launchQuestion is set and no other
        /// operation is running. The question is built at most once per run, announced by message,
        /// and then advanced mode is turned off.
        /// </summary>
        public virtual void StartQuestion(bool usePartialScreenshot)
        {
            if (this.QuestionValidateError() && this.launchQuestion && (FlowBaseConfig.OperationInProcess == false))
            {
                // SetupQuestion supplies the object that is kept; the FlowQuestion created first
                // is replaced right away.
                if (this.tempQuestion == null) { this.tempQuestion = new FlowDomain.FlowQuestion(); this.tempQuestion = SetupQuestion(); }
                // Re-applied on every start, so a question cached from an earlier call still picks
                // up the current DomainConfig setting.
                this.tempQuestion.getQuestionDefinition().AllowChangeAnswer = DomainConfig.AllowChangeAnswer;
                this.tempQuestion.getQuestionDefinition().QuestionExtContentType = (FlowDomain.FlowContentType)7;
                // Sent before leaving advanced mode, so the question that goes out carries
                // whatever SetupQuestion built from the advanced settings.
                messageRouter.HandleMessage(new QuestionStartMessage() { question = this.tempQuestion, usePartialScreenshot = usePartialScreenshot });


                // Leaving advanced mode here runs the full AdvancedMode setter chain: it sends the
                // window-minimize message, runs the page script and converts percentages back into
                // checkboxes.
                if (this.AdvancedMode)
                {
                    this.AdvancedMode = false;

                }

            }
        }

        protected void CreateDefaultQuestion()
        {

        }

        /// <summary>
        /// Parses a percentage, accepts it only within -1000..100, and returns it as normalised
        /// text. Any failure leaves launchQuestion false and raises an ArgumentException with the
        /// localized range message.
        /// </summary>
        public string AdvancedModeImputValidation(string val)
        {
            double imp = 0;
            try
            {
                // Double.Parse uses the current culture. Under an English culture, " 25 " returns
                // "25", while "1,000" reads as 1000 and is rejected as out of range.
                imp = Double.Parse(val.Trim());
                // The range check throws inside the try block, so the catch below also handles it,
                // and both paths end with the same exception message.
                if ((imp < -1000) || (imp > 100))
                {
                    this.launchQuestion = false;
                    if (AdvancedMode)
                        BEnable = true;
                    throw new ArgumentException(rm.GetString("qvm_error_valid_range"));
                }
                else
                {
                    // An accepted value clears BEnable through the property. The following sum
                    // check may set it again.
                    this.launchQuestion = true;
                    BEnable = false;
                }
            }
            catch (Exception)
            {
                // Null input reaches this catch as well, because Trim throws first. In advanced
                // mode bEnable is set on the field directly, which raises no BEnable change
                // notification.
                this.launchQuestion = false;
                if (AdvancedMode)
                    bEnable = true;
                throw new ArgumentException(rm.GetString("qvm_error_valid_range"));
            }
            // Reached only on success. Under the current culture 100.0 comes back as "100", which
            // is the exact text the multiple-choice checks compare against.
            return imp.ToString();
        }

        /// <summary>
        /// Rest advance mode percent values and update question in drop down mult choice.
        /// </summary>
        public void ResetValues()
        {

            // Advanced branch: every percentage is zeroed first, then the checkbox key is turned
            // into percentages for the current question type.
            if (this.AdvancedMode == true)
            {
                this.AMA = "0";
                this.AMB = "0";
                this.AMC = "0";
                this.AMD = "0";
                this.AME = "0";
                this.AMF = "0";
                this.AMG = "0";
                this.AMH = "0";
                this.AMI = "0";
                this.AMJ = "0";

                // Question types other than multiple select and multiple choice keep all
                // percentages at zero.
                switch (this.PrepQuestionForStart())
                {
                    case QuestionType.MultipleSelect:

                        // n counts the checked options among the first NumberOfChoices. With 3 of
                        // 4 options checked, n = 3 and each checked option gets round(100 / 3, 2)
                        // = 33.33, a sum of 99.99 that the percentage check accepts.
                        double nrw = this.CountResponseCorrectsAllowPartialCreditMa();

                        if (this.chA)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMA = percent.ToString();
                        }
                        if (this.chB)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMB = percent.ToString();
                        }
                        if (this.chC)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMC = percent.ToString();
                        }
                        if (this.chD)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMD = percent.ToString();
                        }
                        if (this.chE)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AME = percent.ToString();
                        }
                        if (this.chF)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMF = percent.ToString();
                        }
                        if (this.chG)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMG = percent.ToString();
                        }
                        if (this.chH)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMH = percent.ToString();
                        }
                        if (this.chI)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMI = percent.ToString();
                        }
                        if (this.chJ)
                        {
                            double percent = Math.Round(100.0 / nrw, 2);
                            this.AMJ = percent.ToString();
                        }
                        break;

                    case QuestionType.MultipleChoice:

                        // The single correct option gets "100" and every other option "0". A
                        // correctAnswer that is not one of "A".."J" or "1".."10" leaves all
                        // options at zero.
                        SetCorrectPercentegeInMc(this.correctAnswer);
                        break;
                }

                // Notifies all ten percentages again at the end, so bindings re-read the final
                // values after the series of setter calls.
                this.RaisePropertyChanged("AMA");
                this.RaisePropertyChanged("AMB");
                this.RaisePropertyChanged("AMC");
                this.RaisePropertyChanged("AMD");
                this.RaisePropertyChanged("AME");
                this.RaisePropertyChanged("AMF");
                this.RaisePropertyChanged("AMG");
                this.RaisePropertyChanged("AMH");
                this.RaisePropertyChanged("AMI");
                this.RaisePropertyChanged("AMJ");

            }
            else
            {
                // Standard branch: every checkbox is cleared, then rebuilt from the percentages of
                // the current question type.
                this.chA = false;
                this.chB = false;
                this.chC = false;
                this.chD = false;
                this.chE = false;
                this.chF = false;
                this.chG = false;
                this.chH = false;
                this.chI = false;
                this.chJ = false;

                // Question types other than the two below keep every checkbox cleared.
                switch (this.PrepQuestionForStart())
                {
                    case QuestionType.MultipleSelect:

                        int nc = 0;
                        // When NumberOfChoices does not parse, nc becomes 0 and no option is
                        // checked.
                        int.TryParse(this.NumberOfChoices, out nc);
                        for (int i = 1; i <= nc; i++)
                        {
                            // Any option with a positive percentage counts as correct. For
                            // example, AMA = 60, AMB = 40 and AMC = -20 check A and B but not C.
                            double percent = this.GetPercentValueAdvancedMode(i);

                            switch (i)
                            {
                                case 1:
                                    this.chA = percent > 0.0;
                                    break;
                                case 2:
                                    this.chB = percent > 0.0;
                                    break;
                                case 3:
                                    this.chC = percent > 0.0;
                                    break;
                                case 4:
                                    this.chD = percent > 0.0;
                                    break;
                                case 5:
                                    this.chE = percent > 0.0;
                                    break;
                                case 6:
                                    this.chF = percent > 0.0;
                                    break;
                                case 7:
                                    this.chG = percent > 0.0;
                                    break;
                                case 8:
                                    this.chH = percent > 0.0;
                                    break;
                                case 9:
                                    this.chI = percent > 0.0;
                                    break;
                                case 10:
                                    this.chJ = percent > 0.0;
                                    break;
                            }
                        }
                        break;

                    case QuestionType.MultipleChoice:

                        // Compares the stored text exactly, relying on values normalised by
                        // AdvancedModeImputValidation. The first option holding "100" wins, and
                        // "0" is passed when no option holds it.
                        if (amA == "100") SetCorrectInfoDropDownMC("A");
                        else
                        if (amB == "100") SetCorrectInfoDropDownMC("B");
                        else
                        if (amC == "100") SetCorrectInfoDropDownMC("C");
                        else
                        if (amD == "100") SetCorrectInfoDropDownMC("D");
                        else
                        if (amE == "100") SetCorrectInfoDropDownMC("E");
                        else
                        if (amF == "100") SetCorrectInfoDropDownMC("F");
                        else
                        if (amG == "100") SetCorrectInfoDropDownMC("G");
                        else
                        if (amH == "100") SetCorrectInfoDropDownMC("H");
                        else
                        if (amI == "100") SetCorrectInfoDropDownMC("I");
                        else
                        if (amJ == "100") SetCorrectInfoDropDownMC("J");
                        else
                            SetCorrectInfoDropDownMC("0");

                        break;

                }

            }
        }

        /// <summary>
        /// Sets the multiple-choice key in percentage form: all ten options become "0", then the
        /// option named by a letter or a 1-based number becomes "100". For example, "C" and "3"
        /// both set AMC.
        /// </summary>
        public void SetCorrectPercentegeInMc(string opt)
        {
            // Zeroing goes through the setters, so each step re-runs the validity check. The last
            // assignment decides the final BEnable state.
            this.AMA = "0";
            this.AMB = "0";
            this.AMC = "0";
            this.AMD = "0";
            this.AME = "0";
            this.AMF = "0";
            this.AMG = "0";
            this.AMH = "0";
            this.AMI = "0";
            this.AMJ = "0";

            // Any other text, including empty text, leaves every option at "0".
            switch (opt)
            {
                case "1":
                case "A":
                    this.AMA = "100";
                    break;
                case "2":
                case "B":
                    this.AMB = "100";
                    break;
                case "3":
                case "C":
                    this.AMC = "100";
                    break;
                case "4":
                case "D":
                    this.AMD = "100";
                    break;
                case "5":
                case "E":
                    this.AME = "100";
                    break;
                case "6":
                case "F":
                    this.AMF = "100";
                    break;
                case "7":
                case "G":
                    this.AMG = "100";
                    break;
                case "8":
                case "H":
                    this.AMH = "100";
                    break;
                case "9":
                case "I":
                    this.AMI = "100";
                    break;
                case "10":
                case "J":
                    this.AMJ = "100";
                    break;

            }
        }

        /// <summary>
        /// Returns the percentage of option pos (1..10) as a number. Unparsable or null text, and
        /// positions outside 1..10, give 0.
        /// </summary>
        public double GetPercentValueAdvancedMode(int pos)
        {
            double val = 0;
            switch (pos)
            {
                case 1:
                    // TryParse writes 0 when it fails, so the returned val is always defined.
                    Double.TryParse(AMA, out val);
                    return val;

                case 2:
                    Double.TryParse(AMB, out val);
                    return val;

                case 3:
                    Double.TryParse(AMC, out val);
                    return val;

                case 4:
                    Double.TryParse(AMD, out val);
                    return val;

                case 5:
                    Double.TryParse(AME, out val);
                    return val;

                case 6:
                    Double.TryParse(AMF, out val);
                    return val;

                case 7:
                    Double.TryParse(AMG, out val);
                    return val;

                case 8:
                    Double.TryParse(AMH, out val);
                    return val;

                case 9:
                    Double.TryParse(AMI, out val);
                    return val;

                case 10:
                    Double.TryParse(AMJ, out val);
                    return val;

                default:
                    return val;
            }
        }

        /// <summary>
        /// Maps option number 1..10 to its checkbox. Any other number counts as not correct.
        /// </summary>
        public bool IsCorrectMA(int resp)
        {
            bool val = false;
            switch (resp)
            {
                case 1:
                    return this.chA;

                case 2:
                    return this.chB;

                case 3:
                    return this.chC;

                case 4:
                    return this.chD;

                case 5:
                    return this.chE;

                case 6:
                    return this.chF;

                case 7:
                    return this.chG;

                case 8:
                    return this.chH;

                case 9:
                    return this.chI;

                case 10:
                    return this.chJ;

                default:
                    return val;
            }
        }

        /// <summary>
        /// Runs when a question ends. The short-answer keys and their rows are discarded, and the
        /// form is marked inactive.
        /// </summary>
        public void HandlerQuestionEndMessage(QuestionEndMessage msg)
        {
            IsQuestionActive = false;
            auxListFlowAnswers = new List<FlowAnswer>();
            correcttextAnswers = new List<AnswersTextsViewModel>();
            // Clearing the cache makes the next StartQuestion or OpenEditQuestion call
            // SetupQuestion again, so the next question reflects the current form.
            tempQuestion = null;
        }

        /// <summary>
        /// Decides whether option labels are letters or numbers, applies that choice to uA–uJ, and
        /// returns it. The previous question's setting is inherited only when both it and the
        /// requested type are multiple choice, multiple select or true/false.
        /// </summary>
        public bool CheckChangeUseLetters(QuestionType type)
        {
            var session = Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            // The last question of the current session is cast to FlowQuestion and used as the
            // source for inheritance.
            FlowDomain.FlowQuestion pqa = (FlowDomain.FlowQuestion)session.GetLastQuestion();
            if (pqa != null)
            {
                FlowDomain.FlowQuestionDefinition defOption = pqa.getQuestionDefinition();

                if (defOption != null)
                {
                    // Any other pairing, such as a numeric question after a multiple-choice one,
                    // falls through to the letter default below.
                    if (type == QuestionType.MultipleChoice || type == QuestionType.MultipleSelect || type == QuestionType.TrueFalse)
                    {
                        if (defOption.QuestionType == QuestionType.MultipleChoice || defOption.QuestionType == QuestionType.MultipleSelect || defOption.QuestionType == QuestionType.TrueFalse)
                        {
                            this.UseLettersChange(defOption.UseLetters);

                            return defOption.UseLetters;
                        }

                    }
                }
                else
                {
                    // A question with no definition defaults to letters.
                    UseLettersChange(true);

                    return true;
                }

            }
            // Also covers a session without a last question and the non-matching type pairs from
            // above.
            UseLettersChange(true);

            return true;

        }

        /// <summary>
        /// Resets the form for a new question of the given type and, when the session already has
        /// questions, copies settings from the last one. The order matters because later setters
        /// such as NumberOfChoices and the AM properties re-run validation on top of the reset
        /// state.
        /// </summary>
        public virtual void SetOldInfoQuestionMessage(QuestionType type)
        {
            var session = Cornerstone.Configuration.ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            // Cached so that the touch panel and the short-answer test below see the subclass's
            // current type.
            questiontype = this.PrepQuestionForStart();
            string title = this.rm.GetString("qvm_q_base_name");
            // The default title numbers the new question after the existing ones. With 4 questions
            // in the session the title becomes the base name followed by 5.
            int countQ = session.Questions.Count + 1;
            this.Title = title + countQ;
            // Going through the setter validates the value and re-derives launchQuestion from the
            // option count.
            this.QuestionValue = "1";
            RaisePropertyChanged("QuestionValue");
            // Written to the field, so no BEnable change notification is raised here.
            this.bEnable = false;

            // Wipes both shapes of the answer key. The explicit notifications that follow make the
            // bindings refresh even where a value did not change.
            this.AMA = "0";
            this.AMB = "0";
            this.AMC = "0";
            this.AMD = "0";
            this.AME = "0";
            this.AMF = "0";
            this.AMG = "0";
            this.AMH = "0";
            this.AMI = "0";
            this.AMJ = "0";
            this.chA = false;
            this.chB = false;
            this.chC = false;
            this.chD = false;
            this.chE = false;
            this.chF = false;
            this.chG = false;
            this.chH = false;
            this.chI = false;
            this.chJ = false;

            this.RaisePropertyChanged("AMA");
            this.RaisePropertyChanged("AMB");
            this.RaisePropertyChanged("AMC");
            this.RaisePropertyChanged("AMD");
            this.RaisePropertyChanged("AME");
            this.RaisePropertyChanged("AMF");
            this.RaisePropertyChanged("AMG");
            this.RaisePropertyChanged("AMH");
            this.RaisePropertyChanged("AMI");
            this.RaisePropertyChanged("AMJ");
            this.RaisePropertyChanged("chA");
            this.RaisePropertyChanged("chB");
            this.RaisePropertyChanged("chC");
            this.RaisePropertyChanged("chD");
            this.RaisePropertyChanged("chE");
            this.RaisePropertyChanged("chF");
            this.RaisePropertyChanged("chG");
            this.RaisePropertyChanged("chH");
            this.RaisePropertyChanged("chI");
            this.RaisePropertyChanged("chJ");

            // Both short-answer lists are replaced with empty ones and the typed text is cleared,
            // so AddAnswer can trim it safely.
            this.auxListFlowAnswers = new List<FlowAnswer>();
            correcttextAnswers = new List<AnswersTextsViewModel>();
            imputTextAnswer = string.Empty;


            // Short-answer forms notify CorrectTextAnswers so that bound views re-read the list.
            if (type == QuestionType.ShortAnswer || questiontype == QuestionType.ShortAnswer)
            {
                foreach (FlowAnswer item in this.auxListFlowAnswers)
                {
                    var q = new AnswersTextsViewModel();
                    q.Answer = item.Answer;
                    q.IsNotVisible = false;
                    q.CorrectAnswerShortAnswer = string.Empty;
                    correcttextAnswers.Add(q);
                }

                RaisePropertyChanged("CorrectTextAnswers");
            }

            // Numeric forms start with answer 0 and margin 0. Setting them also sets
            // launchQuestion to true.
            if (type == QuestionType.Numeric)
            {
                this.CorrectAnswerNumeric = "0";
                this.ErrorMargin = "0";

                RaisePropertyChanged("CorrectAnswerNumeric");
                RaisePropertyChanged("ErrorMargin");
            }

            // Prefills from the previous question only when the session already holds at least
            // one.
            if (session.Questions.Count > 0)
            {

                FlowQuestion pqa = (FlowQuestion)session.GetLastQuestion();

                FlowQuestionDefinition defOption = pqa.getQuestionDefinition();
                // With a definition present, CheckChangeUseLetters reads the last question again
                // and decides the labels. Without one, letters are used.
                if (defOption != null)
                {
                    this.CheckChangeUseLetters(type);
                }
                else
                {
                    this.UseLettersChange(true);

                }

                // The previous score value goes through the QuestionValue setter, so it is
                // validated and normalised just like typed input.
                double val2 = defOption.Value;
                this.QuestionValue = val2.ToString();
                RaisePropertyChanged("QuestionValue");
                // Penalty is cast to int for the panel's percentage text.
                penalty = (int)defOption.Penalty;

                // Option counts, partial credit and numeric answers are copied only when the new
                // question has the same type as the previous one.
                if (type == defOption.QuestionType)
                {

                    if (pqa != null && defOption != null)
                    {
                        switch (type)
                        {
                            case QuestionType.MultipleChoice:

                                // The answer count becomes the option count. Five previous answers
                                // give "5", and the NumberOfChoices setter then updates the option
                                // flags.
                                int nn = pqa.getQuestionDefinition().Answers.Count;
                                this.NumberOfChoices = nn.ToString();
                                break;

                            case QuestionType.MultipleSelect:

                                int nc = pqa.getQuestionDefinition().Answers.Count;
                                this.NumberOfChoices = nc.ToString();
                                // Multiple select also inherits its partial-credit setting, and
                                // setting it to true recomputes the visible options.
                                this.AllowPartialCredit = defOption.AllowPartialCredit;

                                break;

                            case QuestionType.Numeric:

                                // Each loop iteration overwrites the same two fields, so when
                                // several answers exist the last one wins.
                                if (pqa.getQuestionDefinition().Answers != null)
                                {
                                    if (pqa.getQuestionDefinition().Answers.Count > 0)
                                    {
                                        foreach (FlowAnswer item in pqa.getQuestionDefinition().Answers)
                                        {
                                            this.CorrectAnswerNumeric = item.Answer;
                                            double val = defOption.ErrorMargin;
                                            this.ErrorMargin = val.ToString();
                                            RaisePropertyChanged("CorrectAnswerNumeric");
                                            RaisePropertyChanged("ErrorMargin");
                                        }
                                    }
                                }
                                break;
                        }
                    }
                }
                // In advanced mode each previous answer's percentage is copied into the option
                // whose letter or number label matches it. Answers with any other label are
                // ignored.
                if (this.AdvancedMode == true)
                {
                    foreach (FlowAnswer item in pqa.getQuestionDefinition().Answers)
                    {

                        // Percentages go through the AM setters, so a value outside -1000..100
                        // throws out of this method.
                        if (item.Answer.CompareTo("A") == 0 || item.Answer.CompareTo("1") == 0)
                        {
                            this.AMA = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("B") == 0 || item.Answer.CompareTo("2") == 0)
                        {
                            this.AMB = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("C") == 0 || item.Answer.CompareTo("3") == 0)
                        {
                            this.AMC = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("D") == 0 || item.Answer.CompareTo("4") == 0)
                        {
                            this.AMD = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("E") == 0 || item.Answer.CompareTo("5") == 0)
                        {
                            this.AME = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("F") == 0 || item.Answer.CompareTo("6") == 0)
                        {
                            this.AMF = item.PercentValue.ToString();
                        }

                        else
                        if (item.Answer.CompareTo("G") == 0 || item.Answer.CompareTo("7") == 0)
                        {
                            this.AMG = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("H") == 0 || item.Answer.CompareTo("8") == 0)
                        {
                            this.AMH = item.PercentValue.ToString();
                        }
                        else
                        if (item.Answer.CompareTo("I") == 0 || item.Answer.CompareTo("9") == 0)
                        {
                            this.AMI = item.PercentValue.ToString();
                        }

                        else
                        if (item.Answer.CompareTo("J") == 0 || item.Answer.CompareTo("10") == 0)
                        {
                            this.AMJ = item.PercentValue.ToString();
                        }
                    }
                    
                }
                // In touch mode the summary panel is refreshed before returning.
                if (FlowBaseConfig.TouchMode == true)
                    SetQuestionInfoInPanel();

                return;
            }
            // Same refresh for the case where the session has no previous question.
            if (FlowBaseConfig.TouchMode == true)
                SetQuestionInfoInPanel();

        }

        /// <summary>
        /// Sets which options 3..10 are active from the NumberOfChoices text: options up to that
        /// count are switched on and higher ones off. Options 1 and 2 are always present.
        /// Unrecognised text matches no case and leaves the flags of the current mode as they were.
        /// </summary>
        private void ShowCorrectNumberOfQuestions()
        {
            if (this.AdvancedMode)
            {
                // Advanced mode uses only the non-S flags, so all standard flags are cleared
                // first.
                this.Opitions3S = false;
                this.Opitions4S = false;
                this.Opitions5S = false;
                this.Opitions6S = false;
                this.Opitions7S = false;
                this.Opitions8S = false;
                this.Opitions9S = false;
                this.Opitions10S = false;
                // Setting it to false does not call back into this method, because the StandarMode
                // setter recomputes only on true.
                this.StandarMode = false;
                // For count N, Opitions3..N become true and the rest false. With "4", options 3
                // and 4 are on and 5..10 off.
                switch (this.NumberOfChoices)
                {
                    case "2":
                        this.Opitions3 = false;
                        this.Opitions4 = false;
                        this.Opitions5 = false;
                        this.Opitions6 = false;
                        this.Opitions7 = false;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        // Percentages of options beyond the count are zeroed through the setters,
                        // so hidden options cannot keep adding to the multiple-select sum.
                        this.AMC = "0";
                        this.AMD = "0";
                        this.AME = "0";
                        this.AMF = "0";
                        this.AMG = "0";
                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";


                        break;

                    case "3":
                        this.Opitions3 = true;
                        this.Opitions4 = false;
                        this.Opitions5 = false;
                        this.Opitions6 = false;
                        this.Opitions7 = false;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AMD = "0";
                        this.AME = "0";
                        this.AMF = "0";
                        this.AMG = "0";
                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";


                        break;

                    case "4":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = false;
                        this.Opitions6 = false;
                        this.Opitions7 = false;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AME = "0";
                        this.AMF = "0";
                        this.AMG = "0";
                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";

                        break;

                    case "5":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = false;
                        this.Opitions7 = false;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AMF = "0";
                        this.AMG = "0";
                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";

                        break;

                    case "6":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = true;
                        this.Opitions7 = false;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AMG = "0";
                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";

                        break;

                    case "7":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = true;
                        this.Opitions7 = true;
                        this.Opitions8 = false;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AMH = "0";
                        this.AMI = "0";
                        this.AMJ = "0";

                        break;

                    case "8":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = true;
                        this.Opitions7 = true;
                        this.Opitions8 = true;
                        this.Opitions9 = false;
                        this.Opitions10 = false;

                        this.AMI = "0";
                        this.AMJ = "0";

                        break;

                    case "9":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = true;
                        this.Opitions7 = true;
                        this.Opitions8 = true;
                        this.Opitions9 = true;
                        this.Opitions10 = false;

                        this.AMJ = "0";

                        break;

                    // With ten options every flag is on and no percentage needs clearing.
                    case "10":
                        this.Opitions3 = true;
                        this.Opitions4 = true;
                        this.Opitions5 = true;
                        this.Opitions6 = true;
                        this.Opitions7 = true;
                        this.Opitions8 = true;
                        this.Opitions9 = true;
                        this.Opitions10 = true;
                        break;
                }

                // Notifies all percentages again so bindings catch the zeroed values, whichever
                // case ran.
                this.RaisePropertyChanged("AMA");
                this.RaisePropertyChanged("AMB");
                this.RaisePropertyChanged("AMC");
                this.RaisePropertyChanged("AMD");
                this.RaisePropertyChanged("AME");
                this.RaisePropertyChanged("AMF");
                this.RaisePropertyChanged("AMG");
                this.RaisePropertyChanged("AMH");
                this.RaisePropertyChanged("AMI");
                this.RaisePropertyChanged("AMJ");
            }
            else
            {
                // Standard mode uses only the S flags, so all advanced flags are cleared first.
                // The percentages are left untouched in this branch.
                this.Opitions3 = false;
                this.Opitions4 = false;
                this.Opitions5 = false;
                this.Opitions6 = false;
                this.Opitions7 = false;
                this.Opitions8 = false;
                this.Opitions9 = false;
                this.Opitions10 = false;
                // The S flags follow the same pattern as the advanced ones: with "3", only
                // Opitions3S is on.
                switch (this.NumberOfChoices)
                {
                    case "2":
                        this.Opitions3S = false;
                        this.Opitions4S = false;
                        this.Opitions5S = false;
                        this.Opitions6S = false;
                        this.Opitions7S = false;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "3":
                        this.Opitions3S = true;
                        this.Opitions4S = false;
                        this.Opitions5S = false;
                        this.Opitions6S = false;
                        this.Opitions7S = false;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "4":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = false;
                        this.Opitions6S = false;
                        this.Opitions7S = false;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "5":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = false;
                        this.Opitions7S = false;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "6":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = true;
                        this.Opitions7S = false;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "7":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = true;
                        this.Opitions7S = true;
                        this.Opitions8S = false;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "8":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = true;
                        this.Opitions7S = true;
                        this.Opitions8S = true;
                        this.Opitions9S = false;
                        this.Opitions10S = false;
                        break;

                    case "9":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = true;
                        this.Opitions7S = true;
                        this.Opitions8S = true;
                        this.Opitions9S = true;
                        this.Opitions10S = false;
                        break;

                    case "10":
                        this.Opitions3S = true;
                        this.Opitions4S = true;
                        this.Opitions5S = true;
                        this.Opitions6S = true;
                        this.Opitions7S = true;
                        this.Opitions8S = true;
                        this.Opitions9S = true;
                        this.Opitions10S = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Revalidates the advanced-mode percentages and sets BEnable and launchQuestion. For
        /// multiple answer, only positive percentages are summed and the sum must fall between
        /// 99.95 and 100.05 inclusive; three options of 33.33 give 99.99, which passes, while 40 + 40
        /// = 80 fails and shows the count message. Negative values never lower the sum.
        /// </summary>
        public void AdvancedModePercentValueComprobation()
        {
            // The question type is fetched on every check so that the check follows the subclass's
            // current type.
            questiontype = this.PrepQuestionForStart();
            double val = 0;
            double suma = 0;
            bool correcta = false;
            if (this.AdvancedMode)
            {
                if (questiontype == QuestionType.MultipleSelect)
                {
                    // Unparsable or null text counts as 0, since TryParse writes 0 on failure.
                    Double.TryParse(this.AMA, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }

                    Double.TryParse(this.AMB, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMC, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMD, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AME, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMF, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMG, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMH, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMI, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }


                    Double.TryParse(this.AMJ, out val);
                    if (val > 0)
                    {
                        suma = suma + val;
                        val = 0;
                    }
                    // The tolerance absorbs rounding from ResetValues, where percentages are
                    // rounded to two places.
                    if (suma <= 100.05 && suma >= 99.95)
                    {
                        this.BEnable = false;
                        launchQuestion = true;
                        this.TotalAnswerScore = "";
                    }
                    else
                    {
                        // Failure blocks launching and shows the sum, so 40 + 40 reports 80
                        // together with the localized prefix.
                        this.BEnable = true;
                        launchQuestion = false;
                        this.TotalAnswerScore = this.rm.GetString("main_qprops_ma_message_count") + " " + suma;
                    }
                }

                // Multiple choice is valid only when exactly one option equals 100 exactly. Values
                // such as 50 on other options do not affect the result.
                if (questiontype == QuestionType.MultipleChoice)
                {
                    var mc = false;
                    var correctmc = false;
                    Double.TryParse(this.AMA, out val);
                    // For option A, mc is still false at this point, so a 100 here always marks
                    // the first correct option.
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }

                    Double.TryParse(this.AMB, out val);
                    if (val == 100)
                    {
                        // A second 100 makes the key invalid and records that more than one option
                        // is marked. Any further 100s keep it invalid.
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }

                    Double.TryParse(this.AMC, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }

                    Double.TryParse(this.AMD, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }


                    Double.TryParse(this.AME, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }

                    Double.TryParse(this.AMF, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }


                    Double.TryParse(this.AMG, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }


                    Double.TryParse(this.AMH, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }


                    Double.TryParse(this.AMI, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }


                    Double.TryParse(this.AMJ, out val);
                    if (val == 100)
                    {
                        if (mc)
                        {
                            correcta = false;
                            correctmc = true;
                        }
                        else
                        {
                            correcta = true;
                            mc = true;
                        }
                    }

                    // Multiple choice never shows a sum message, so any text left from a previous
                    // check is cleared.
                    this.TotalAnswerScore = "";
                    // The second instruction text is used only when two or more options hold 100.
                    // Otherwise the first one is shown, including when none does.
                    this.AMMCInstructions = rm.GetString((correctmc == false) ? "qvm_q_new_advanced_mode_mc_ins1" : "qvm_q_new_advanced_mode_mc_ins2");
                    // Example: AMB = 100 with all others 0 gives correcta = true, so BEnable is
                    // false and launching is allowed. AMA = AMC = 100 gives the opposite.
                    this.BEnable = !correcta;
                    launchQuestion = correcta;


                }
            }
            else
            {
                // Outside advanced mode the check always passes. This overrides any false
                // launchQuestion left by earlier field validation.
                this.BEnable = false;
                launchQuestion = true;
            }
        }

        /// <summary>
        /// Returns the question type for the subclass. It decides which branches ResetValues, the
        /// percentage check, validation and the panel take.
        /// </summary>
        protected abstract QuestionType PrepQuestionForStart();

        /// <summary>
        /// Adds the typed short answer as a key, trimmed and in upper case, then rebuilds the rows
        /// and clears the input. The ans argument is not read; the text comes from imputTextAnswer.
        /// </summary>
        public void AddAnswer(string ans)
        {
            // Blank or whitespace-only input adds nothing.
            if (string.IsNullOrEmpty(imputTextAnswer.Trim()))
                return;
            // Duplicates are checked against the upper-cased form, so " paris " stored as "PARIS"
            // blocks a later "Paris".
            if (auxListFlowAnswers.Any(resps => resps.Answer.CompareTo(imputTextAnswer.Trim().ToUpper()) == 0)) { return; }
            auxListFlowAnswers.Add(new FlowAnswer() { Answer = imputTextAnswer.Trim().ToUpper() });

            // The rows are replaced as a new list rather than edited in place, which matches how
            // CorrectTextAnswers enumerates.
            correcttextAnswers = new List<AnswersTextsViewModel>();

            foreach (FlowAnswer item in this.auxListFlowAnswers)
            {
                var q = new AnswersTextsViewModel();
                q.CorrectAnswerShortAnswer = item.Answer;
                correcttextAnswers.Add(q);
            }
            // Clearing the input lets the next answer be typed straight away.
            imputTextAnswer = string.Empty;
            RaisePropertyChanged("CorrectTextAnswers");
        }
        /// <summary>
        /// Removes the key whose stored text equals ans, after first syncing edits from the rows.
        /// The last remaining row is left editable and visible. At least one row must exist, and
        /// auxListFlowAnswers must be at least as long as the rows.
        /// </summary>
        public void RemoveTextResponse(string ans)
        {
            int cicles = 0;

            // A trailing row with empty text is dropped. When that row had a matching key, the
            // key's text is emptied so the two lists stay aligned.
            if (string.IsNullOrEmpty(correcttextAnswers[correcttextAnswers.Count - 1].CorrectAnswerShortAnswer))
            {
                correcttextAnswers.RemoveAt(correcttextAnswers.Count - 1);
                if (auxListFlowAnswers.Count > correcttextAnswers.Count)
                {
                    auxListFlowAnswers[auxListFlowAnswers.Count - 1].Answer = string.Empty;

                }
            }

            // Copies the row texts back into the keys by index, so text edited in a row is what
            // the removal compares against.
            for (int i = 0; i < correcttextAnswers.Count; i++)
            {
                auxListFlowAnswers[i].Answer = correcttextAnswers[i].CorrectAnswerShortAnswer;
            }


            // Only the first match is removed. The comparison is exact, so ans must carry the
            // stored upper-case text.
            for (int i = 0; i < auxListFlowAnswers.Count; i++)
            {
                if (auxListFlowAnswers[i].Answer.CompareTo(ans) == 0)
                {
                    auxListFlowAnswers.RemoveAt(i);
                    break;
                }
            }

            // Rebuilds the rows from the remaining keys. With keys [A, B, C] and ans "B", the rows
            // become A and C, and only C is editable.
            correcttextAnswers = new List<AnswersTextsViewModel>();

            foreach (FlowAnswer item in this.auxListFlowAnswers)
            {
                var q = new AnswersTextsViewModel();
                q.CorrectAnswerShortAnswer = item.Answer;
                // cicles counts the rows built so far, so this holds only for the final row.
                if ((auxListFlowAnswers.Count == (cicles + 1)))
                {
                    q.IsNotVisible = false;
                    q.ReadOnly = false;

                }
                else
                {
                    q.IsNotVisible = true;
                    q.ReadOnly = true;

                }
                cicles++;
                 correcttextAnswers.Add(q);
            }

            RaisePropertyChanged("CorrectTextAnswers");
        }

        /// <summary>
        /// Only acts while advanced mode is on. Leaving advanced mode goes through the AdvancedMode
        /// setter, which resets the values and runs the layout script before the minimize message
        /// below is sent.
        /// </summary>
        public void ResizeMain()
        {
            if (AdvancedMode)
            {
                AdvancedMode = false;

                this.messageRouter.HandleMessage(new garviNo.Flow.Messages.MinimiceMainWindowToAdvancedModeMessage());

            }

        }

        /// <summary>
        /// true selects letter labels "A".."J"; false selects number labels "1".."10".
        /// </summary>
        public void UseLettersChange(bool Use)
        {
            if (Use)
            {
                uA = "A";
                uB = "B";
                uC = "C";
                uD = "D";
                uE = "E";
                uF = "F";
                uG = "G";
                uH = "H";
                uI = "I";
                uJ = "J";
            }
            else
            {
                uA = "1";
                uB = "2";
                uC = "3";
                uD = "4";
                uE = "5";
                uF = "6";
                uG = "7";
                uH = "8";
                uI = "9";
                uJ = "10";
            }
        }

        /// <summary>
        /// Counts checked options. A and B always count, while C..J count only when nquestion
        /// equals that option's number. For example, with nquestion 4 and A, C and D checked, the
        /// count is 1 + 0 + 1 = 2.
        /// </summary>
        public double GetNumQuestionsCorrect()
        {
            double i = 0;

            if (this.chA) i++;
            if (this.chB) i++;
            if (this.chC && this.nquestion == 3) i++;
            if (this.chD && this.nquestion == 4) i++;
            if (this.chE && this.nquestion == 5) i++;
            if (this.chF && this.nquestion == 6) i++;
            if (this.chG && this.nquestion == 7) i++;
            if (this.chH && this.nquestion == 8) i++;
            if (this.chI && this.nquestion == 9) i++;
            if (this.chJ && this.nquestion == 10) i++;

            return i;
        }

        /// <summary>
        /// Counts checked options among the first NumberOfChoices. With "4" and A, D and E checked
        /// the result is 2, because E is beyond the count.
        /// </summary>
        private double CountResponseCorrectsAllowPartialCreditMa()
        {
            int ops = 2;
            double count = 0;
            // On failure TryParse overwrites the default of 2 with 0, so an unparsable count gives
            // 0.
            int.TryParse(NumberOfChoices, out ops);
            for (int i = 1; i <= ops; i++)
            {
                if (IsCorrectMA(i))
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Returns true when the inputs are usable: QuestionValue parses to a non-negative number
        /// and, for numeric questions, the answer and margin also parse.
        /// </summary>
        private bool QuestionValidateError()
        {
            double i = 0;

            // For numeric questions CorrectAnswerNumeric must not be null, because it is trimmed
            // before parsing.
            return !string.IsNullOrEmpty(QuestionValue) &&
                Double.TryParse(this.QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out i) &&
                !(i < 0) &&
                (this.PrepQuestionForStart() != QuestionType.Numeric || Double.TryParse(this.CorrectAnswerNumeric.Trim(), NumberStyles.Any, CultureInfo.CurrentCulture, out i)) &&
                (this.PrepQuestionForStart() != QuestionType.Numeric || Double.TryParse(this.ErrorMargin, NumberStyles.Any, CultureInfo.CurrentCulture, out i));
        }

        /// <summary>
        /// Moves one option's percentage to the next step chosen by EnumerationUtils. Letters other
        /// than "A".."J" do nothing.
        /// </summary>
        public void Increase(string letter)
        {
            switch (letter)
            {
                case "A":

                    // The current text must be a number, since Double.Parse throws on null or
                    // other text. The result goes through the AM setter, so it is validated and
                    // re-checked like typed input.
                    this.AMA = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMA)).ToString();
                    RaisePropertyChanged("AMA");
                    break;

                case "B":

                    this.AMB = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMB)).ToString();
                    RaisePropertyChanged("AMB");
                    break;

                case "C":

                    this.AMC = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMC)).ToString();
                    RaisePropertyChanged("AMC");
                    break;

                case "D":

                    this.AMD = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMD)).ToString();
                    RaisePropertyChanged("AMD");
                    break;

                case "E":

                    this.AME = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AME)).ToString();
                    RaisePropertyChanged("AME");
                    break;

                case "F":

                    this.AMF = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMF)).ToString();
                    RaisePropertyChanged("AMF");
                    break;

                case "G":

                    this.AMG = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMG)).ToString();
                    RaisePropertyChanged("AMG");
                    break;

                case "H":

                    this.AMH = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMH)).ToString();
                    RaisePropertyChanged("AMH");
                    break;

                case "I":

                    this.AMI = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMI)).ToString();
                    RaisePropertyChanged("AMI");
                    break;

                case "J":

                    this.AMJ = eiFlowUtils.EnumerationUtils.getNextStep(Double.Parse(this.AMJ)).ToString();
                    RaisePropertyChanged("AMJ");
                    break;
            }
        }

        /// <summary>
        /// Counterpart of Increase, moving one option's percentage to the previous step through the
        /// same setters and with the same preconditions.
        /// </summary>
        public void Decrease(string letter)
        {
            switch (letter)
            {
                case "A":

                    this.AMA = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMA)).ToString();
                    RaisePropertyChanged("AMA");
                    break;

                case "B":

                    this.AMB = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMB)).ToString();
                    RaisePropertyChanged("AMB");
                    break;

                case "C":

                    this.AMC = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMC)).ToString();
                    RaisePropertyChanged("AMC");
                    break;

                case "D":

                    this.AMD = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMD)).ToString();
                    RaisePropertyChanged("AMD");
                    break;

                case "E":

                    this.AME = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AME)).ToString();
                    RaisePropertyChanged("AME");
                    break;

                case "F":

                    this.AMF = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMF)).ToString();
                    RaisePropertyChanged("AMF");
                    break;

                case "G":

                    this.AMG = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMG)).ToString();
                    RaisePropertyChanged("AMG");
                    break;

                case "H":

                    this.AMH = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMH)).ToString();
                    RaisePropertyChanged("AMH");
                    break;

                case "I":

                    this.AMI = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMI)).ToString();
                    RaisePropertyChanged("AMI");
                    break;

                case "J":

                    this.AMJ = eiFlowUtils.EnumerationUtils.getPreviousStep(Double.Parse(this.AMJ)).ToString();
                    RaisePropertyChanged("AMJ");
                    break;
            }
        }

        /// <summary>
        /// A language change only reloads the captions. Values the user entered are left alone.
        /// </summary>
        public override void HandleChangeLanguageMessage(FlowUtils.messages.ChangeLanguageMessage msg)
        {
            this.ChangeStringsLocalization();
        }

        /// <summary>
        /// Reloads the captions from the resources. GetString reads the current UI culture, so this
        /// call must come after the culture has been switched.
        /// </summary>
        public override void ChangeStringsLocalization(bool silentChange = false)
        {
            this.TextTitle = rm.GetString("qvm_q_new_title");
            this.TextValue = rm.GetString("qvm_q_new_value");
            this.ValueLabel= rm.GetString("qvm_q_new_value");
            this.TextMaxTime = rm.GetString("qvm_error_valid_numbers");
            this.TextPenalty = rm.GetString("qvm_q_new_penalty");
            this.PenaltyLabel = rm.GetString("qvm_q_new_penalty");
            this.TextAnswer = rm.GetString("qvm_q_new_answer");
            this.CorrectAnswerLabel = rm.GetString("qvm_q_new_answer");
            this.TextStartQuestion = rm.GetString("qvm_q_b_new_ask_quesiton");
			this.TextMainQuestionType =rm.GetString("qvm_q_new_question_type");
            tScreenShot = rm.GetString("qvm_q_new_picturegalery");


        }//ChangeLanguage

        /// <summary>
        /// Sends the cached question to the edit window, building it first if needed, and then
        /// snapshots it so that a cancelled edit can be undone.
        /// </summary>
        public void OpenEditQuestion()
        {
            // Uses the same lazy build as StartQuestion, so editing and launching share one
            // question instance.
            if (this.tempQuestion == null) { this.tempQuestion = new FlowDomain.FlowQuestion(); this.tempQuestion = SetupQuestion(); }

            this.messageRouter.HandleMessage(new EventWindowsEditQuestionImpromtuMessage()
            {
                Event = FlowUtils.EventWindows.EditQuestion,
                quest = this.tempQuestion
            });
            // The snapshot is taken after the message is sent.
            // HandleEventWindowsEditQuestionImpromtuMessage restores it when the window closes
            // without saving.
            SaveOldQuestionInfo();
        }

        /// <summary>
        /// Fills the touch-panel texts. Without a cached question they come from the form fields;
        /// with one they come from its definition, and the time is passed to SetTime.
        /// </summary>
        public void SetQuestionInfoInPanel()
        {
            // This branch uses the type cached by SetOldInfoQuestionMessage or by the last
            // percentage check, not a fresh PrepQuestionForStart call.
            if (this.tempQuestion == null)
            {
                this.TipeQuestionText = this.questiontype.ToString();
                this.ValueText = this.QuestionValue;
                this.PenaltyText = this.penalty.ToString() + "%";
                if (this.questiontype == QuestionType.MultipleChoice || this.questiontype == QuestionType.MultipleSelect)
                {
                    this.IsMCorMaQuestion = true;
                    this.OptionsNumText = this.numChoices;
                }
                else
                {
                    this.OptionsNumText = string.Empty;
                    this.IsMCorMaQuestion = false;
                }
                if (this.questiontype != QuestionType.Numeric)
                {
                    // Non-numeric questions show the correct option, or the localized "none" text
                    // when none is set.
                    this.CorrectAnswerText = (string.IsNullOrEmpty(this.correctAnswer) ? this.rm.GetString("newq_none") : this.correctAnswer);
                }
                else
                {
                    // Numeric questions show "0±0" until correctAnswerNu holds a value.
                    this.CorrectAnswerText = (string.IsNullOrEmpty(this.correctAnswerNu) ? "0±0" : this.correctAnswerNu);
                }

            }

            // A cached question takes precedence and also updates Title from its stem, so edits
            // made in the edit window appear here.
            if (this.tempQuestion != null)
            {
                this.Title = this.tempQuestion.getQuestionDefinition().Stem;
                this.TipeQuestionText = this.tempQuestion.getQuestionDefinition().QuestionTypeDescription();
                this.ValueText = this.tempQuestion.getQuestionDefinition().Value.ToString();
                this.PenaltyText = this.tempQuestion.getQuestionDefinition().Penalty.ToString() + "%";
                this.OptionsNumText = this.tempQuestion.getQuestionDefinition().Answers.Count.ToString();
                this.CorrectAnswerText = this.tempQuestion.getQuestionDefinition().GetCorrectAnserwsLabel();
                // SetTime, implemented by the subclass, receives the question's maximum time.
                SetTime(tempQuestion.getQuestionDefinition().MaxTime);
            }
        }

        /// <summary>
        /// Reacts when the edit window closes. A save refreshes the panel from the edited question,
        /// and a cancel restores the snapshot once.
        /// </summary>
        public void HandleEventWindowsEditQuestionImpromtuMessage(EventWindowsEditQuestionImpromtuMessage msg)
        {
            // OpenEditQuestion sends a message of this same type with the EditQuestion event; only
            // Close events are acted on here.
            if (msg.Event == FlowUtils.EventWindows.Close)
            {
                if (msg.Save)
                {
                    SetQuestionInfoInPanel();
                }
                else
                {
                    // The snapshot is cleared after use, so a second cancel without a new
                    // OpenEditQuestion does nothing.
                    if (this.oldInfoQuestion != null)
                    {
                        SetOldQuestionInfo();
                        this.oldInfoQuestion = null;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the cached question's answers and main settings into a separate definition.
        /// tempQuestion must not be null.
        /// </summary>
        public void SaveOldQuestionInfo()
        {
            this.oldInfoQuestion = new FlowQuestionDefinition();
            // New FlowAnswer objects are created for each answer, so edits to the question's
            // answers do not change the snapshot.
            foreach (FlowAnswer repAux in this.tempQuestion.getQuestionDefinition().Answers)
            {
                this.oldInfoQuestion.Answers.Add(new FlowAnswer
                {
                    InternalId = repAux.InternalId,
                    Answer = repAux.Answer,
                    ChoosenCount = repAux.ChoosenCount,
                    DisplayValue = repAux.DisplayValue,
                    IsCorrect = repAux.IsCorrect,
                    PercentValue = repAux.PercentValue
                });
            }
            // Only the fields listed here are saved. Other parts of the definition, such as
            // MaxTime, are not covered by the restore.
            this.oldInfoQuestion.Stem = this.tempQuestion.getQuestionDefinition().Stem;
            this.oldInfoQuestion.Penalty = this.tempQuestion.getQuestionDefinition().Penalty;

            this.oldInfoQuestion.UseLetters = this.tempQuestion.getQuestionDefinition().UseLetters;
            this.oldInfoQuestion.AdvancedMode = this.tempQuestion.getQuestionDefinition().AdvancedMode;
            this.oldInfoQuestion.AllowPartialCredit = this.tempQuestion.getQuestionDefinition().AllowPartialCredit;
            this.oldInfoQuestion.Value = this.tempQuestion.getQuestionDefinition().Value;
            this.oldInfoQuestion.ErrorMargin = this.tempQuestion.getQuestionDefinition().ErrorMargin;
        }

        /// <summary>
        /// Writes the snapshot back into the cached question. Both tempQuestion and oldInfoQuestion
        /// must be set.
        /// </summary>
        public void SetOldQuestionInfo()
        {
            // The question gets a new answer list built from fresh copies, so the snapshot itself
            // is not shared with the restored question.
            this.tempQuestion.getQuestionDefinition().Answers = new List<FlowAnswer>();
            foreach (FlowAnswer repAux in this.oldInfoQuestion.Answers)
            {
                this.tempQuestion.getQuestionDefinition().Answers.Add(new FlowAnswer
                {
                    InternalId = repAux.InternalId,
                    Answer = repAux.Answer,
                    ChoosenCount = repAux.ChoosenCount,
                    DisplayValue = repAux.DisplayValue,
                    IsCorrect = repAux.IsCorrect,
                    PercentValue = repAux.PercentValue
                });
            }
            this.tempQuestion.getQuestionDefinition().Stem = this.oldInfoQuestion.Stem;
            this.tempQuestion.getQuestionDefinition().Penalty = this.oldInfoQuestion.Penalty;

            this.tempQuestion.getQuestionDefinition().UseLetters = this.oldInfoQuestion.UseLetters;
            this.tempQuestion.getQuestionDefinition().AdvancedMode = this.oldInfoQuestion.AdvancedMode;
            this.tempQuestion.getQuestionDefinition().AllowPartialCredit = this.oldInfoQuestion.AllowPartialCredit;
            this.tempQuestion.getQuestionDefinition().Value = this.oldInfoQuestion.Value;
            this.tempQuestion.getQuestionDefinition().ErrorMargin = this.oldInfoQuestion.ErrorMargin;
        }

        /// <summary>
        /// Receives the cached question's maximum time when the touch panel is filled.
        /// </summary>
        protected abstract void SetTime(TimeSpan time);

        /// <summary>
        /// Receives the selected multiple-choice option as a letter "A".."J", or "0" when no option
        /// holds 100 percent.
        /// </summary>
        protected abstract void SetCorrectInfoDropDownMC(String val);
    }
}
