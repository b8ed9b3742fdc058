namespace garviNo.Desktop
{
    using System.Drawing;
    using Cornerstone.Domain.Entities;
    using TagBase;

    /// <summary>
    /// Encodes question data into tags and decodes it back. CreateTag takes the same answer
    /// arguments as BuildPayload plus an orientation.
    /// </summary>
    public interface ISpectrumTagManager
    {
        void Start();

        Bitmap CreateTag(QuestionType questionType, AnswerFormat answerFormat, int numChoices, double correctNumericAnswer, double numericMarginOfError, string correctTextAnswer,
                MCAnswerChoice[] correctMcAnswers, bool correctYNOrTFAnswer, string description, uint standardId, TagOrientation orientation,bool hasAnyCorrectAnswer);

        /// <summary>
        /// Takes tagInfo by ref, so the caller's copy may be changed.
        /// </summary>
        IQuestion ExtractQuestionPayload(ref TagInfo tagInfo);

        byte[] BuildPayload(QuestionType questionType, AnswerFormat answerFormat, int numChoices, double correctNumericAnswer, double numericMarginOfError,
                    string correctTextAnswer, MCAnswerChoice[] correctMcAnswers, bool correctYNOrTFAnswer, string description, uint standardId, bool hasAnyCorrectAnswer);
        /// <summary>
        /// Scan the screen for tags
        /// </summary>
        void StartScanForAllTags();
        
        /// <summary>
        /// Scan the screen only if the mouse is hovering over a single tag
        /// </summary>
        void StartScanForSingleTag();

        /// <summary>
        /// Stop scanning the screen for tags, and turn off the tag detection process
        /// </summary>
        void StopScanning();

        /// <summary>
        /// Only used for debugging purposes.
        /// </summary>
        string GetLastTagFilename();
    }
}
