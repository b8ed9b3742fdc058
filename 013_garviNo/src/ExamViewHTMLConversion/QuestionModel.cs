/*
 * Gathers what is needed to render one question: the source question, its stem, answer options as
 * text, image file names and rows, per-answer feedback, numbering, topic, standard, narrative,
 * rationale, objective text and keywords.
 */
using System.Collections.Generic;
using garviNo.ExamViewContent;

namespace garviNo.ExamViewHTMLConversion {
    public class QuestionModel {
        public bool GenerateFeedback {
            get;
            set;
        }

        public List<AnswerFeedbackModel> AnswerFeedbacks {
            get;
            set;
        }

        /// <summary>
        /// Each list starts as null, and nothing here keeps AnswerOptions,
        /// AnswerOptionImageFilenames and AnswerOptionRows the same length or in the same order.
        /// </summary>
        public List<string> AnswerOptions {
            get;
            set;
        }

        public List<string> AnswerOptionImageFilenames {
            get;
            set;
        }

        public List<List<string>> AnswerOptionRows {
            get;
            set;
        }

        public string QuestionStem {
            get;
            set;
        }

        public ExamViewQuestion Question {
            get;
            set;
        }

        /// <summary>
        /// Not checked against NumberOfQuestions, so a number above the count is accepted.
        /// </summary>
        public int QuestionNumber {
            get;
            set;
        }

        public int NumberOfQuestions {
            get;
            set;
        }

        public string Topic {
            get;
            set;
        }

        public string Standard {
            get;
            set;
        }

        public string NarrativeText {
            get;
            set;
        }

        public string RationaleText {
            get;
            set;
        }

        public string ObjectiveText {
            get;
            set;
        }

        public List<KeywordModel> Keywords {
            get;
            set;
        }

        public bool IsMac {
            get;
            set;
        }
    }
}
