/*
 * The whole question zone state goes through SetQuestionZoneState, along with the correct answers
 * for numeric and short-answer questions, prompts about response pads and a receiver-found flag.
 */
namespace Lightwave.Core.Views
{
    public interface IQuestionZoneView
    {
        void SetQuestionZoneState(QuestionZoneViewState state);

        void SetNumericCorrectAnswer(string answer, string moe, bool gradeFormat);
        void SetShortAnswerCorrectAnswer(string answer);
        void SetBrowseButtonEnabled(bool enabled);

        void ShowMixedResponsesPadsDetectedMessage();
        void ShowUpdateResponsePadsPrompt();

        /// <summary>
        /// The view supplies the short-answer length limit.
        /// </summary>
        int ShortAnswerMaxCharacters { get; }

        void SetSrsReceiverFound(bool found);
        void Reset();
    }
}
