/*
 * Per-question chart data: lists of labeled double values, lists of correctness flags and a text
 * summary.
 */
using System.Collections.Generic;
using garviNo.Cornerstone.DomainLibrary;

namespace FlowDomain
{
    public class FlowQuestionStatistics : Entity
    {
        public List<KeyValuePair<string, double>> AnswerDistribution;
        public List<KeyValuePair<string, double>> AnswerHistogramDistribution;
        public List<KeyValuePair<string, double>> AnswerOverTimeDistribution;
        public List<bool> AnswerIsCorrect;
        public List<bool> AnswerIsCorrectHistogram;
        public List<bool> ResponseIsCorrectTime;
        public string AnswerDistributionText;

        /// <summary>
        /// The constructor sets no fields, so every list stays null until a caller assigns it.
        /// </summary>
        public FlowQuestionStatistics()
        {
        }
    }
}
