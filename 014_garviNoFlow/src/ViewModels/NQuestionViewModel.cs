/*
 * Backs the editor for a numeric question: the UI binds to string fields for the time limit,
 * penalty, correct answer, error margin and points, and the class turns them into a FlowQuestion.
 * The time limit is held twice, as spinner text and as the TimeSpan maxtimeTS. Setting the text
 * parses it and records success in launchQuestion, and both build paths (StartQuestion, and
 * SetupQuestion through EditQuestionForLaunch) use that flag to decide whether to fill a fresh
 * tempQuestion. A filled question has one correct answer and takes the next number in the current
 * session, and only StartQuestion hands it on to the base class. SetOldInfoQuestion resets the
 * fields to defaults and then carries over the time, penalty and points of the session's last
 * question.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.Cornerstone.Domain.Entities;
using System.Linq;
using System.Security.Cryptography;
using garviNo.Flow.Services;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Domain;

namespace garviNo.Flow.ViewModels
{
    public class NQuestionViewModel : QuestionViewModel
    {
        protected FlowQuestionDefinition questionQuestionDefinition = new FlowQuestionDefinition();
        /// <summary>
        /// The question being built. Each build replaces it with a new instance, and in touch mode
        /// setMaxTimeStr writes the time limit straight into it.
        /// </summary>
        private FlowQuestion tempQuestion = new FlowQuestion();

        /// <summary>
        /// Penalty choices from EnumerationUtils, enumerated one by one by QuestionPenalties.
        /// </summary>
        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;
        private int errorMargin;
        /// <summary>
        /// TimeSpan form of MaxTimeSelectedSpinner. _validateTimespan and setMaxTimeStr keep it
        /// current, and both build paths copy it into the question's MaxTime.
        /// </summary>
        private TimeSpan maxtimeTS;
        /// <summary>
        /// Display form of the penalty with a "%" suffix; the numeric form lives in penalty.
        /// </summary>
        private string _Penaly;
        private string maxTimeSelectedSpinner;

        public NQuestionViewModel()
    	{
        }

        public IEnumerable<KeyValuePair<string, int>> QuestionMaxTimesNU
        {
            get
            {
                return EnumerationUtils.QuestionTimes;
            }
        }
        public IEnumerable<KeyValuePair<string, int>> QuestionPenaltiesNU
        {
            get
            {
                return EnumerationUtils.QuestionPenalties;
            }
        }
        public IEnumerable<KeyValuePair<string, int>> QuestionPenalties
        {
            get
            {
                lock (QuestionPenalties)
                {
                    foreach (var penalty in _questionPenalties)
                    {
                        yield return penalty;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the display text and the number in step: "25" gives Penalty "25%" and penalty 25.
        /// int.Parse throws on text that is not a whole number, such as "25%" or an empty string.
        /// </summary>
        public void setQuestionPenalty(String selectedPenalty)
        {
            Penalty = selectedPenalty + "%";
            penalty = int.Parse(selectedPenalty);
        }

        public String Penalty
        {
            get { return _Penaly; }
            set { SetProperty(ref _Penaly, value); }
        }
        public String MaxTimeSelectedSpinner
        {
            get
            {
                return maxTimeSelectedSpinner;
            }
            // Validation runs before the value is stored, so launchQuestion and maxtimeTS follow
            // every assignment. For example, "00:01:30" sets maxtimeTS to 90 seconds and
            // launchQuestion to true, while "abc" sets it to false and keeps the previous
            // maxtimeTS.
            set
            {
                _validateTimespan(value);
                SetProperty(ref maxTimeSelectedSpinner, value);
            }
        }
        /// <summary>
        /// If the current text does not parse, the error is logged and the step starts from zero
        /// seconds. The result of addTime is cut to whole seconds and written back through
        /// setMaxTimeStr, which validates it again.
        /// </summary>
        public void UpTime()
        {
            TimeSpan ts = new TimeSpan();
            try
            {
                ts = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception exc)
            {
                log.Error(exc.Message);
            }
            double up = EnumerationUtils.addTime(ts.TotalSeconds);
            setMaxTimeStr(new TimeSpan(0, 0, (int)up));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// Mirrors UpTime but steps down with EnumerationUtils.takeTime, with the same zero
        /// fallback when the text does not parse.
        /// </summary>
        public void DownTime()
        {
            TimeSpan ts = new TimeSpan();
            try
            {
                ts = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception exc)
            {
                log.Error(exc.Message);
            }

            double down = EnumerationUtils.takeTime(ts.TotalSeconds);
            setMaxTimeStr(new TimeSpan(0, 0, (int)down));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// TimeSpan.ToString produces text such as "00:01:30", which TimeSpan.Parse reads back in
        /// _validateTimespan, so a time set here also sets launchQuestion to true.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            maxtimeTS = timeSpanToSet;
            MaxTimeSelectedSpinner = timeSpanToSet.ToString();
            if (FlowBaseConfig.TouchMode && tempQuestion != null)
            {
                tempQuestion.getQuestionDefinition().MaxTime = timeSpanToSet;
            }
        }

        /// <summary>
        /// Rebuilds tempQuestion from the current fields; when launchQuestion is false it returns
        /// an empty new FlowQuestion.
        /// </summary>
        protected override FlowQuestion SetupQuestion()
        {
            EditQuestionForLaunch();
            return tempQuestion;
        }

        protected override void SetTime(TimeSpan time)
        {
            setMaxTimeStr(time);
        }

        protected override QuestionType PrepQuestionForStart()
        {
            return QuestionType.Numeric;
        }

        protected override void SetCorrectInfoDropDownMC(String val)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {
        }

        public override void Close()
        {
        }

        /// <summary>
        /// Builds the question the same way as EditQuestionForLaunch and then calls the base start.
        /// When launchQuestion is false, tempQuestion is only replaced with an empty instance and
        /// nothing starts.
        /// </summary>
        public override void StartQuestion(bool usePartialScreenshot)
        {
            double errorMarginDouble = 0;
            double valueDouble = 0;
            double pointsForQuestionDouble = 0;
            string correctAnswerValue = string.Empty;
            string questionValue = string.Empty;
            string errorMarginValue = string.Empty;
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");

            tempQuestion = new FlowQuestion();
            if (launchQuestion)
            {
                FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

                // Commas become dots so that both "3,5" and "3.5" parse as 3.5 under the invariant
                // culture.
                correctAnswerValue = CorrectAnswerNumeric.Replace(",", ".");
                errorMarginValue = ErrorMargin.Replace(",", ".");
                questionValue = QuestionValue.Replace(",", ".");

                // Text that does not parse as a number is stored as the answer "0". The margin and
                // points have no such check, and TryParse leaves them at 0 on failure.
                if (!Double.TryParse(correctAnswerValue, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDouble))
                {
                    correctAnswerValue = "0";
                }
                Double.TryParse(errorMarginValue, NumberStyles.Any, CultureInfo.InvariantCulture, out errorMarginDouble);
                Double.TryParse(questionValue, NumberStyles.Any, CultureInfo.InvariantCulture, out pointsForQuestionDouble);

                // The only answer, marked fully correct. An answer of "3.5" with a margin of 0.2
                // displays as "3.5±0.2".
                FlowAnswer flowAnswer = new FlowAnswer
                {
                    InternalId = "1",
                    DisplayValue = correctAnswerValue + "±" + errorMarginDouble,
                    Answer = correctAnswerValue,
                    IsCorrect = true,
                    PercentValue = 100
                };

                tempQuestion.getQuestionDefinition().Stem = Title;
                tempQuestion.getQuestionDefinition().QuestionType = QuestionType.Numeric;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Unknown;
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.Unknown;
                tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
                tempQuestion.getQuestionDefinition().Penalty = penalty;
                tempQuestion.getQuestionDefinition().Value = pointsForQuestionDouble;
                tempQuestion.getQuestionDefinition().UseLetters = false;
                tempQuestion.getQuestionDefinition().ErrorMargin = errorMarginDouble;
                // Numbered after the questions already in the session, so with 4 questions this
                // one becomes 5.
                tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
                tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
                tempQuestion.getQuestionDefinition().Answers.Add(flowAnswer);
                
                base.StartQuestion(usePartialScreenshot);
            }
        }

        /// <summary>
        /// Resets the answer and margin to "0", the penalty to 0% and the time to 90 seconds.
        /// Assigning MaxTimeSelectedSpinner also sets launchQuestion to true. When the session has
        /// no previous question it stops there; otherwise it carries over that question's time,
        /// penalty and points.
        /// </summary>
        public void SetOldInfoQuestion()
        {
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

            FlowQuestion lastQuestion = (FlowQuestion)currentSession.GetLastQuestion();
            CorrectAnswerNumeric = "0";
            ErrorMargin = "0";
            Penalty = 0 + "%";
            penalty = 0;
            maxtimeTS = new TimeSpan(0, 0, 90);
            MaxTimeSelectedSpinner = maxtimeTS.ToString();
            SetOldInfoQuestionMessage(QuestionType.Numeric);

            RaisePropertyChanged("CorrectAnswerNumeric");
            RaisePropertyChanged("ErrorMargin");

            if (lastQuestion == null)
            {
                return;
            }
            int newTime = 90;
            // The time goes through its seconds as text. 120 seconds gives "120" and so 00:02:00,
            // but text that is not a whole number, such as "90.5", fails to parse and leaves
            // newTime at 0.
            Int32.TryParse(lastQuestion.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out newTime);
            maxtimeTS = new TimeSpan(0, 0, newTime);
            MaxTimeSelectedSpinner = maxtimeTS.ToString();
            // Goes through setQuestionPenalty so that the "%" display and the number both change.
            setQuestionPenalty(lastQuestion.getQuestionDefinition().Penalty.ToString());
            QuestionValue = lastQuestion.getQuestionDefinition().Value.ToString();
            tQuestionValue = lastQuestion.getQuestionDefinition().Value.ToString();
        }
        /// <summary>
        /// Has side effects beyond checking: it stores the parsed time in maxtimeTS and sets
        /// launchQuestion, which gates both build paths.
        /// </summary>
        private void _validateTimespan(string value)
        {
            try
            {
                maxtimeTS = TimeSpan.Parse(value);
                launchQuestion = true;
            }
            catch (Exception)
            {
                launchQuestion = false;
            }
        }
        /// <summary>
        /// Same build as StartQuestion without the base call; SetupQuestion calls it and returns
        /// the result.
        /// </summary>
        public void EditQuestionForLaunch()
        {
            double errorMarginDouble = 0;
            double valueDouble = 0;
            double pointsForQuestionDouble = 0;
            string correctAnswerValue = string.Empty;
            string questionValue = string.Empty;
            string errorMarginValue = string.Empty;
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("en-US");

            tempQuestion = new FlowQuestion();
            if (launchQuestion)
            {
                FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;

                correctAnswerValue = CorrectAnswerNumeric.Replace(",", ".");
                errorMarginValue = ErrorMargin.Replace(",", ".");
                questionValue = QuestionValue.Replace(",", ".");

                if (!Double.TryParse(correctAnswerValue, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDouble))
                {
                    correctAnswerValue = "0";
                }
                Double.TryParse(errorMarginValue, NumberStyles.Any, CultureInfo.InvariantCulture, out errorMarginDouble);
                Double.TryParse(questionValue, NumberStyles.Any, CultureInfo.InvariantCulture, out pointsForQuestionDouble);

                FlowAnswer flowAnswer = new FlowAnswer
                {
                    InternalId = "1",
                    DisplayValue = correctAnswerValue + "±" + errorMarginDouble,
                    Answer = correctAnswerValue,
                    IsCorrect = true,
                    PercentValue = 100
                };

                tempQuestion.getQuestionDefinition().Stem = Title;
                tempQuestion.getQuestionDefinition().QuestionType = QuestionType.Numeric;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Unknown;
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.Unknown;
                tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
                tempQuestion.getQuestionDefinition().Penalty = penalty;
                tempQuestion.getQuestionDefinition().Value = pointsForQuestionDouble;
                tempQuestion.getQuestionDefinition().UseLetters = false;
                tempQuestion.getQuestionDefinition().ErrorMargin = errorMarginDouble;
                tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
                tempQuestion.QuestionSource = FlowQuestionSource.impromptu;
                tempQuestion.getQuestionDefinition().Answers.Add(flowAnswer);
            }
        }
    }
}
