/*
 * Builds a short-answer question for launch from the teacher's entries: correct text answers, a
 * time limit, a penalty and a score value. The time limit is edited as text through
 * MaxTimeSelectedSpinner. Its setter parses the text into maxtimeTS and sets the inherited
 * launchQuestion flag, and StartQuestion and EditQuestionForLaunch only fill the question while
 * that flag is true. Both methods rebuild tempQuestion from scratch each time. SetOldInfoQuestion
 * first resets the spinner and penalty to defaults, then copies the time, penalty and value of the
 * session's last question when there is one. UpTime and DownTime step the time through
 * EnumerationUtils and write it back through setMaxTimeStr.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using garviNo.Flow.Messages;
using garviNo.FlowUtils.Services;
using FlowDomain;
using garviNo.Flow.Services;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.Utility;
using Spinnaker.Core;
using garviNo.Cornerstone.Domain.Entities;
using System.Globalization;

namespace garviNo.Flow.ViewModels
{
    public class StQuestionViewModel : QuestionViewModel
    {
        private String timeSelected;
        String _Penaly;
        protected FlowDomain.FlowQuestionDefinition questionQuestionDefinition = new FlowQuestionDefinition();
        /// <summary>
        /// Rebuilt by StartQuestion and EditQuestionForLaunch and returned by SetupQuestion. In
        /// touch mode, setMaxTimeStr also writes the time straight into it.
        /// </summary>
        FlowQuestion tempQuestion = new FlowQuestion();
        /// <summary>
        /// Parsed time that is actually copied into the question. MaxTimeSelectedSpinner holds only
        /// its text form.
        /// </summary>
        TimeSpan maxtimeTS = new TimeSpan();

        public IEnumerable<KeyValuePair<string, int>> _questionPenalties = EnumerationUtils.QuestionPenalties;

        public StQuestionViewModel()
        {

        }


        /// <summary>
        /// Iterator over the label/number pairs in _questionPenalties. The body runs each time the
        /// sequence is enumerated, not when the property is read. SetOldInfoQuestion raises a
        /// change for it so bound lists re-enumerate.
        /// </summary>
        public  IEnumerable<KeyValuePair<string, int>> QuestionPenalties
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
        /// Display text of the penalty, such as "10%". The numeric form lives in the inherited
        /// penalty field, and setQuestionPenalty sets both together.
        /// </summary>
        public string Penalty 
        { 
            get { return _Penaly; }
            set { this.SetProperty(ref _Penaly, value); }
        }

        string maxTimeSelectedSpinner;
        public string MaxTimeSelectedSpinner
        {
            get { return maxTimeSelectedSpinner; }
            // Validation runs before the value is stored. Unparseable text is still kept for
            // display, but it turns launchQuestion off and leaves maxtimeTS at its last good
            // value.
            set
            {
                _validateTimespan(value);
                this.SetProperty(ref maxTimeSelectedSpinner, value);
               
            }
        }

        /// <summary>
        /// If the current text does not parse, the error is logged and stepping starts from zero
        /// seconds. For text "00:01:30", 90 is passed to addTime, and the result is truncated to
        /// whole seconds before being written back.
        /// </summary>
        public void UpTime()
        {
            TimeSpan time_entered = new TimeSpan();
            try
            {
                time_entered = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            { 
               FlowViewModel.log.Error(e.Message);
            }
            double val = EnumerationUtils.addTime(time_entered.TotalSeconds);
            setMaxTimeStr(new TimeSpan(0, 0, (int)val));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }
        /// <summary>
        /// Mirror of UpTime, stepping down through takeTime with the same fallback to zero on
        /// unparseable text.
        /// </summary>
        public void DownTime()
        {
            TimeSpan time_entered = new TimeSpan();
            try
            {
                time_entered = TimeSpan.Parse(MaxTimeSelectedSpinner);
            }
            catch (Exception e)
            { 
                FlowViewModel.log.Error(e.Message);
            }

            double setval = EnumerationUtils.takeTime(time_entered.TotalSeconds);
            setMaxTimeStr(new TimeSpan(0, 0, (int)setval));
            RaisePropertyChanged("MaxTimeSelectedSpinner");
        }

        /// <summary>
        /// The TimeSpan text (90 s gives "00:01:30") is assigned through the property setter. That
        /// text re-parses, so this call also sets launchQuestion back to true.
        /// </summary>
        public void setMaxTimeStr(TimeSpan timeSpanToSet)
        {
            this.maxtimeTS = timeSpanToSet;
            this.MaxTimeSelectedSpinner = timeSpanToSet.ToString();
            if (FlowBaseConfig.TouchMode && this.tempQuestion != null)
            {
                this.tempQuestion.getQuestionDefinition().MaxTime = timeSpanToSet;
            }
        }

        /// <summary>
        /// Returns a freshly built question. When launchQuestion is false it is an empty
        /// FlowQuestion with no answers or settings.
        /// </summary>
        protected override FlowQuestion SetupQuestion()
        {
            this.EditQuestionForLaunch();
            return tempQuestion;
        }

        protected override void SetTime(TimeSpan time)
        {
            this.setMaxTimeStr(time);
        }


        protected override QuestionType PrepQuestionForStart()
        {
            return QuestionType.ShortAnswer;
        }

        protected override void SetCorrectInfoDropDownMC(string val)
        {
        }

        public override void HandleChangeToTouchMode(TouchModeMessage msg)
        {

        }

        public override void Close()
        {
        }

        /// <summary>
        /// Like EditQuestionForLaunch, but it also adds a placeholder answer when nothing was
        /// entered and hands over to the base launch. If QuestionValue does not parse, the question
        /// value is 0.
        /// </summary>
        public override void StartQuestion(bool usePartialScreenshot)
        {
            double dblQuestionValue = 0.0;
            tempQuestion = new FlowQuestion();
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            double.TryParse(this.QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out dblQuestionValue);
            if (launchQuestion)
            {
                FlowAnswer answerAdded;
                // With no stored correct answers and no typed answer, one empty answer marked
                // correct at 100% is added, so the question still carries an answer.
                if ((this.correcttextAnswers.Count == 0) && string.IsNullOrEmpty(imputTextAnswer))
                {
                    
                    //add an empty text like it was done for multiple choice
                    answerAdded = new FlowAnswer
                    {
                        InternalId = "1",
                        Answer = string.Empty,
                        DisplayValue = string.Empty,
                        IsCorrect = true,
                        PercentValue = 100
                    };

                    tempQuestion.getQuestionDefinition().Answers.Add(answerAdded);    
                }
                else{
                    if (this.correcttextAnswers.Count > 0)
                    {
                        // InternalId is the list index, so blank entries leave gaps: entries
                        // "cat", "" and "dog" give ids "0" and "2". Answers are stored in upper
                        // case.
                        for (int i = 0; i < this.correcttextAnswers.Count; i++)
                        {
                            if (!String.IsNullOrEmpty(this.correcttextAnswers[i].CorrectAnswerShortAnswer))
                            {
                                answerAdded = new FlowAnswer
                                {
                                    InternalId = i.ToString(),
                                    Answer = this.correcttextAnswers[i].CorrectAnswerShortAnswer.ToUpper(),
                                    DisplayValue = this.correcttextAnswers[i].CorrectAnswerShortAnswer.ToUpper(),
                                    IsCorrect = true,
                                    PercentValue = 100
                                };

                                tempQuestion.getQuestionDefinition().Answers.Add(answerAdded);
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(this.imputTextAnswer))
                    {
                        // The typed answer is added when the list is empty or when any existing
                        // answer differs from its trimmed, upper-cased text. It is skipped only
                        // when every existing answer equals that text. The stored text is
                        // upper-cased but not trimmed.
                        if ( tempQuestion.getQuestionDefinition().Answers.Any(resps => !(resps.Answer.CompareTo(this.imputTextAnswer.Trim().ToUpper()) == 0))
                            || (tempQuestion.getQuestionDefinition().Answers.Count == 0) )
                        {
                                answerAdded = new FlowAnswer
                                {
                                    InternalId = "1",
                                    Answer = this.imputTextAnswer.ToUpper(),
                                    DisplayValue = this.imputTextAnswer.ToUpper(),
                                    IsCorrect = true,
                                    PercentValue = 100
                                };

                                tempQuestion.getQuestionDefinition().Answers.Add(answerAdded);
                        }
                    }
                }
                
                // Numbered as the next question after those already in the current session.
                tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
                tempQuestion.QuestionSource = (FlowQuestionSource)4;
                tempQuestion.getQuestionDefinition().Stem = this.Title;
                tempQuestion.getQuestionDefinition().QuestionType = QuestionType.ShortAnswer;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
                // Taken from the last successfully parsed spinner value, not from the current
                // text.
                tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
                tempQuestion.getQuestionDefinition().Penalty = this.penalty;
                tempQuestion.getQuestionDefinition().UseLetters = true;
                tempQuestion.getQuestionDefinition().Value = dblQuestionValue;

                // Called only after tempQuestion is fully built, and only when launchQuestion is
                // true.
                base.StartQuestion(usePartialScreenshot);
            }
        }


        /// <summary>
        /// Same construction as StartQuestion, minus the empty placeholder answer and the base
        /// launch. When no answers were entered, Answers stays empty.
        /// </summary>
        public void EditQuestionForLaunch()
        {
            double dblQuestionValue = 0.0;
            tempQuestion = new FlowQuestion();
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            double.TryParse(this.QuestionValue, NumberStyles.Any, CultureInfo.CurrentCulture, out dblQuestionValue);
            if (launchQuestion)
            {
                FlowAnswer answerAdded;

                if (this.correcttextAnswers.Count > 0)
                {
                    for (int i = 0; i < this.correcttextAnswers.Count; i++)
                    {
                        if (!String.IsNullOrEmpty(this.correcttextAnswers[i].CorrectAnswerShortAnswer))
                        {
                            answerAdded = new FlowAnswer
                            {
                                InternalId = i.ToString(),
                                Answer = this.correcttextAnswers[i].CorrectAnswerShortAnswer.ToUpper(),
                                DisplayValue = this.correcttextAnswers[i].CorrectAnswerShortAnswer.ToUpper(),
                                IsCorrect = true,
                                PercentValue = 100
                            };

                            tempQuestion.getQuestionDefinition().Answers.Add(answerAdded);
                        }
                    }
                }
                if (!String.IsNullOrEmpty(this.imputTextAnswer))
                {
                    if (tempQuestion.getQuestionDefinition().Answers.Any(resps => !(resps.Answer.CompareTo(this.imputTextAnswer.Trim().ToUpper()) == 0))
                        || (tempQuestion.getQuestionDefinition().Answers.Count == 0))
                    {
                        answerAdded = new FlowAnswer
                        {
                            InternalId = "1",
                            Answer = this.imputTextAnswer.ToUpper(),
                            DisplayValue = this.imputTextAnswer.ToUpper(),
                            IsCorrect = true,
                            PercentValue = 100
                        };

                        tempQuestion.getQuestionDefinition().Answers.Add(answerAdded);
                    }
                }
                

                tempQuestion.QuestionNumber = currentSession.Questions.Count + 1;
                tempQuestion.QuestionSource = (FlowQuestionSource)4;
                tempQuestion.getQuestionDefinition().Stem = this.Title;
                tempQuestion.getQuestionDefinition().QuestionType = QuestionType.ShortAnswer;
                tempQuestion.getQuestionDefinition().QuestionExtContentType = FlowContentType.Image;
                tempQuestion.getQuestionDefinition().FlowScreenShotType = FlowScreenShotType.FullScreenShot;
                tempQuestion.getQuestionDefinition().MaxTime = maxtimeTS;
                tempQuestion.getQuestionDefinition().Penalty = this.penalty;
                tempQuestion.getQuestionDefinition().UseLetters = true;
                tempQuestion.getQuestionDefinition().Value = dblQuestionValue;
            }
        }

        /// <summary>
        /// Expects a bare integer such as "10", which gives Penalty "10%" and penalty 10. Text like
        /// "10%" makes int.Parse throw.
        /// </summary>
        public void setQuestionPenalty(string selectedPenalty)
        {
            Penalty = selectedPenalty + "%";
            penalty = int.Parse(selectedPenalty);
        }
        
        /// <summary>
        /// Defaults are applied and announced before the base call and before the null check, so
        /// with no previous question the view shows 0% and 90 seconds.
        /// </summary>
        public void SetOldInfoQuestion()
        {
            FlowSession currentSession = ApplicationContainer.Instance.ResolveConcrete<SessionController>().currentSession;
            FlowQuestion question = (FlowQuestion)currentSession.GetLastQuestion();
            
            //Set dropdown empty 
            this.Penalty = (0) + "%";
            this.penalty = 0;
            this.maxtimeTS = new TimeSpan(0, 0, 90);
            this.MaxTimeSelectedSpinner = maxtimeTS.ToString();
            this.RaisePropertyChanged("QuestionPenalties");

            base.SetOldInfoQuestionMessage(QuestionType.ShortAnswer);

            if(question == null) return;          //there are no previous questions

            int val = 90; 
            // TotalSeconds is a double turned into text. A fractional value such as "90.5" fails
            // int.TryParse, which sets val to 0 rather than keeping 90.
            int.TryParse(question.getQuestionDefinition().MaxTime.TotalSeconds.ToString(), out val);
            this.maxtimeTS = new TimeSpan(0, 0, (val));
            this.MaxTimeSelectedSpinner = maxtimeTS.ToString();
            timeSelected = question.getQuestionDefinition().MaxTime.TotalSeconds.ToString();
            // Goes through setQuestionPenalty so that the display text and the numeric penalty
            // stay in step.
            setQuestionPenalty(question.getQuestionDefinition().Penalty.ToString());
            this.QuestionValue = question.getQuestionDefinition().Value.ToString();
            this.tQuestionValue = question.getQuestionDefinition().Value.ToString();
            
            
        }

        /// <summary>
        /// Any parse failure, including null input, is caught and only clears launchQuestion. A
        /// success updates both maxtimeTS and the flag.
        /// </summary>
        private void _validateTimespan(String value)
        {
            try
            {
                this.maxtimeTS = TimeSpan.Parse(value);
                this.launchQuestion = true;
            }
            catch (Exception)
            {

                this.launchQuestion = false;
            }
        }
    }
}
