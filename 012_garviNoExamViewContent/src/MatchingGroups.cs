/*
 * Holds data for a matching-question group: its IDs, choice and column counts, variable group
 * record, word-processor content and variables. It also holds extracted values that pair each
 * question with its correct answer, alongside the question text and answer choices.
 */
using System.Collections.Generic;
namespace garviNo.ExamViewContent
{
    public class ExamViewMatchingGroups
    {
        public ExamViewMatchingGroups()
        {
            
        }
        public ulong GroupID { get; set; }
        public uint BankId { get; set; }
        public int NumChoices { get; set; }
        public int NumColumns { get; set; }
        public byte fixedWidth { get; set; }
        public VariableFileGroupRecord VarGroupRecord { get; set; }
        public WordProcessorData MatchingWPData { get; set; }
        public ExamViewVariables[] AllVariables { get; set; }
        public MatchingExtractedValues ExtractedValues { get; set; }
    }

    /// <summary>
    /// Every property starts null because the constructor assigns nothing.
    /// </summary>
    public class MatchingExtractedValues
    {
        public MatchingExtractedValues()
        {
            
        }
        /// <summary>
        /// Each entry pairs one Question string with its Answer string.
        /// </summary>
        public List<CorrectAnswer> CorrectAnswers { get; set; }
        public string QuestionText { get; set; }
        public string[] AnswerChoices { get; set; }

        
    }

    public class CorrectAnswer
    {
        public CorrectAnswer()
        {
            
        }
        public string Answer { get; set; }
        public string Question { get; set; }
    }
}
